namespace FTM.Shared.Constants
{
	/// <summary>
	/// Names of the commands shared by the modules; each module's own class derives from this one
	/// and adds its names.
	/// </summary>
	public class CommandNames
	{
	}
}
