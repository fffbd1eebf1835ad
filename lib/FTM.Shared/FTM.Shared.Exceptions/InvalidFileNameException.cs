using System;

namespace FTM.Shared.Exceptions
{
	/// <summary>A file whose name can't be stored (empty, or with characters the target refuses).</summary>
	public class InvalidFileNameException : Exception
	{
		public InvalidFileNameException(string fileName, string message = null)
			: base(message ?? "Invalid file name: " + fileName)
		{
			FileName = fileName;
		}

		/// <summary>The refused name; null or empty when the file has none.</summary>
		public string FileName { get; }
	}
}
