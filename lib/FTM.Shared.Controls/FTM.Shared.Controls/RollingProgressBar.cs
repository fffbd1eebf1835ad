using System.Windows.Forms;

namespace FTM.Shared.Controls
{
	/// <summary>
	/// A progress bar whose PerformStep starts again from the minimum once the maximum is passed,
	/// for work whose length is not known.
	/// </summary>
	public class RollingProgressBar : ProgressBar
	{
		public new void PerformStep()
		{
			if (Value + Step > Maximum)
			{
				Value = Minimum;
			}
			else
			{
				base.PerformStep();
			}
		}
	}
}
