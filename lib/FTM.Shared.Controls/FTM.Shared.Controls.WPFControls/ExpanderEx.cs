using System.Windows.Controls;

namespace FTM.Shared.Controls.WPFControls
{
	/// <summary>The expander of the program's WPF panels: an expander that starts expanded.</summary>
	public class ExpanderEx : Expander
	{
		public ExpanderEx()
		{
			IsExpanded = true;
		}
	}
}
