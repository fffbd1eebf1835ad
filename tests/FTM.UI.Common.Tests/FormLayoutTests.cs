/*
 * Opens a designer-built dialog and checks that it has a caption and at least one visible control.
 * It then walks the control tree recursively: each visible control must have a nonzero size, each
 * label and button must have text, and no two visible siblings may have intersecting bounds.
 */
using System.Linq;
using System.Windows.Forms;
using FTM.UI.Common.RestoreFtmDatabase;
using Xunit;

namespace FTM.UI.Common.Tests
{
	public class FormLayoutTests
	{
		[Fact]
		public void DesignerFormIsLaidOutFromItsResources()
		{
			using (EnterPasswordDialog form = new EnterPasswordDialog())
			{
				form.Show();
				Assert.False(string.IsNullOrEmpty(form.Text));
				Assert.NotEmpty(form.Controls.Cast<Control>().Where(c => c.Visible));
				AssertLaidOut(form);
				form.Close();
			}
		}

		/// <summary>Visible controls have a size, labels and buttons a text, and no two siblings overlap.</summary>
		private static void AssertLaidOut(Control parent)
		{
			Control[] shown = parent.Controls.Cast<Control>().Where(c => c.Visible).ToArray();
			foreach (Control control in shown)
			{
				Assert.True(control.Width > 0 && control.Height > 0, control.Name + " has no size");
				if (control is Label || control is Button)
					Assert.False(string.IsNullOrEmpty(control.Text), control.Name + " has no text");
				// Only siblings are compared here; a control's children are compared among
				// themselves in the recursive call, never against their parent.
				foreach (Control other in shown.Where(o => o != control))
					Assert.False(control.Bounds.IntersectsWith(other.Bounds), control.Name + " overlaps " + other.Name);
				AssertLaidOut(control);
			}
		}
	}
}
