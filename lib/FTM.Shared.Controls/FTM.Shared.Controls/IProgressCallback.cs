using System.Threading;

namespace FTM.Shared.Controls
{
	/// <summary>
	/// What a worker reports to a progress display, and how it learns of a cancel.
	/// </summary>
	public interface IProgressCallback
	{
		/// <summary>
		/// A negative bound leaves that bound as it is.
		/// </summary>
		void SetRange(int minimum, int maximum);

		void SetText(int textLabel, string text);

		void SetText(string name, string text);

		void SetPosition(int val);

		void PerformStep();

		void StepTo(int val);

		void Increment(int val);

		bool IsCancelling { get; set; }

		/// <summary>
		/// Set when the user cancels.
		/// </summary>
		ManualResetEvent CancelEvent { get; }

		/// <summary>
		/// Set once the display is up and the worker may report.
		/// </summary>
		ManualResetEvent InitEvent { get; }
	}

	public enum ProgressUpdateType
	{
		Min,
		Max,
		Text,
		Position,
		PerformStep,
		StepTo,
		Increment
	}
}
