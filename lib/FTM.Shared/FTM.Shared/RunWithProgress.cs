using System;
using System.Threading;

namespace FTM.Shared
{
	/// <summary>
	/// Runs an action while a progress window is shown.
	/// </summary>
	public interface IRunWithProgressService
	{
		/// <summary>
		/// Returns false when the action failed; with showAlertOnFail the failure is reported
		/// instead.
		/// </summary>
		bool RunWithProgress(Action<IRunWithProgressContext> actionToExecute, string actionTitle, bool showAlertOnFail);
	}

	/// <summary>
	/// What the action gets: where to report progress (0 to 1) and the token that cancels it.
	/// </summary>
	public interface IRunWithProgressContext
	{
		IProgress<double> Progress { get; }

		CancellationToken CancellationToken { get; }
	}
}
