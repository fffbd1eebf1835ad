namespace FTM.Shared.TreeVault
{
	/// <summary>
	/// A person a shared tree is shown to, with the state of the invitation.
	/// </summary>
	public class ViewerDocument
	{
		public enum StatusEnum
		{
			New,
			Accepted,
			NonAccepted,
			InvitedTemporary
		}
	}
}
