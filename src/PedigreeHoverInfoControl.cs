/*
 * Hover panel that shows birth and death captions beside their dates. OnLoad gives the captions a
 * bold font and the dates a regular font from the factory. MinimumHeight adds the table's
 * preferred height to the vertical margins and padding.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using FTM.Shared;

namespace FTM.UI.Common
{
	[ToolboxItem(false)]
	public partial class PedigreeHoverInfoControl: UserControl
	{
		public PedigreeHoverInfoControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The bare minimum height required to properly display without clipping,
		/// including margin and padding.
		/// </summary>
		public int MinimumHeight
		{
			get
			{
				// With margins of 3 and 3, padding of 2 and 2 and a table height of 40, this
				// returns 50.
				return this.Margin.Top + this.Margin.Bottom + this.Padding.Top + this.Padding.Bottom + this.tableLayoutPanel1.PreferredSize.Height;
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			this.labelBirth.Font = PedigreeHoverInfoFontsFactory.BoldFont;
			this.labelBirthDate.Font = PedigreeHoverInfoFontsFactory.RegularFont;
			this.labelDeath.Font = PedigreeHoverInfoFontsFactory.BoldFont;
			this.labelDeathDate.Font = PedigreeHoverInfoFontsFactory.RegularFont;
		}
	}
}
