namespace FTM.Shared.Services
{
	/// <summary>
	/// A view model that needs the message box it is shown in.
	/// </summary>
	public interface IMessageBoxContextRequired
	{
		IMessageBox MessageBox { get; set; }
	}
}
