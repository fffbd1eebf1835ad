namespace FTM.Shared.Instrumentation
{
	/// <summary>Where a tree file that failed to come in was coming from (the App.FileSourceFailed event's source).</summary>
	public enum AppFileSourceFailedSource
	{
		Restore
	}
}
