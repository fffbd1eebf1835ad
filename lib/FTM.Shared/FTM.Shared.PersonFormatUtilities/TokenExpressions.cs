using System.Collections.Generic;

namespace FTM.Shared.PersonFormatUtilities
{
	/// <summary>
	/// A tag that a custom fact sentence may hold, e.g. "{Date}".
	/// </summary>
	public class CustomSentenceFactToken
	{
		public CustomSentenceFactToken(string dataTag)
		{
			DataTag = dataTag;
		}

		public string DataTag { get; private set; }
	}

	/// <summary>
	/// The tags a custom fact sentence is written with.
	/// </summary>
	public static class TokenExpressions
	{
		private static readonly List<CustomSentenceFactToken> tokens = new List<CustomSentenceFactToken>
		{
			new CustomSentenceFactToken("{Name}"),
			new CustomSentenceFactToken("{Date}"),
			new CustomSentenceFactToken("{Place}"),
			new CustomSentenceFactToken("{Description}"),
			new CustomSentenceFactToken("{Age}")
		};

		public static IEnumerable<CustomSentenceFactToken> Tokens
		{
			get { return tokens; }
		}
	}
}
