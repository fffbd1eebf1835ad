/*
 * A NumericUpDown whose mouse-wheel handling can be turned off; when MouseWheelEnabled is false,
 * wheel events skip the base handler and the value stays unchanged.
 */
namespace FTM.UI.Common
{
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;

	[ToolboxItem(false)]
	public class NumericUpDownEx : NumericUpDown
	{
		protected Boolean mouseWheelEnabled = true;
		
		public Boolean MouseWheelEnabled
		{
			get { return mouseWheelEnabled; }
			set { mouseWheelEnabled = value; }
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			if (this.mouseWheelEnabled)
			{
				base.OnMouseWheel(e);
			}
		}
	}
}
