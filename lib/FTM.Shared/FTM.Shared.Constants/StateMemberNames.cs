namespace FTM.Shared.Constants
{
	/// <summary>
	/// Names of the work item state members shared by the modules; each module's own class derives
	/// from this one and adds its names.
	/// </summary>
	public class StateMemberNames
	{
	}
}
