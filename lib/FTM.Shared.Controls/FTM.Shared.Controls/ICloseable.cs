using System;

namespace FTM.Shared.Controls
{
	/// <summary>
	/// A view model that asks its window to close; the argument is the dialog result.
	/// </summary>
	public interface ICloseable
	{
		event EventHandler<bool> CloseRequest;
	}
}
