using System.Drawing;
using System.Windows.Forms;

namespace FTM.Shared.Controls
{
	public static class ControlExtensions
	{
		/// <summary>The font set on the control itself; null when it uses its parent's.</summary>
		public static Font GetOwnFont(this Control control)
		{
			if (control == null)
				return null;
			if (control.Parent == null)
				return control.Font;
			return ReferenceEquals(control.Font, control.Parent.Font) ? null : control.Font;
		}
	}
}
