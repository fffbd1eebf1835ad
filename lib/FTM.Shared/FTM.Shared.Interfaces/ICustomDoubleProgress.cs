namespace FTM.Shared.Interfaces
{
	/// <summary>
	/// Texts and values of a window with a total progress bar and a progress bar for the current
	/// step.
	/// </summary>
	public interface ICustomDoubleProgress
	{
		string HeaderText { get; set; }

		string BoldText1 { get; set; }

		string RegularText1 { get; set; }

		string BoldText2 { get; set; }

		string RegularText2 { get; set; }

		string TotalProgressText { get; set; }

		double TotalProgressValue { get; set; }

		double TotalProgressMax { get; set; }

		bool IsTotalProgressIndeterminate { get; set; }

		string ProgressText { get; set; }

		double ProgressValue { get; set; }

		double ProgressMax { get; set; }

		bool IsProgressIndeterminate { get; set; }
	}
}
