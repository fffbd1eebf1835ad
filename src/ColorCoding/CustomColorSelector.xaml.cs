using System.Windows.Controls;

namespace FTM.UI.Common.ColorCoding
{
	/// <summary>
	/// label for custom color.
	/// </summary>
	public partial class CustomColorSelector
	{
		/// <summary>
		/// Creates new instance of <see cref="CustomColorSelector"/>
		/// </summary>
		public CustomColorSelector()
		{
			// Loads the XAML-defined content of the control.
			InitializeComponent();
		}
	}
}
