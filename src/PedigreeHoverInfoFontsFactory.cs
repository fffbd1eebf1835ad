using System.Drawing;

namespace FTM.UI.Common
{
	/// <summary>
	/// The fonts of the pedigree hover cards, made once and shared by every card: the fact names
	/// in bold, their dates and places in the regular face.
	/// </summary>
	public static class PedigreeHoverInfoFontsFactory
	{
		private static Font _boldFont;
		private static Font _regularFont;

		public static Font BoldFont
		{
			get { return _boldFont ?? (_boldFont = new Font(SystemFonts.MessageBoxFont.FontFamily, 8.25f, FontStyle.Bold)); }
		}

		public static Font RegularFont
		{
			get { return _regularFont ?? (_regularFont = new Font(SystemFonts.MessageBoxFont.FontFamily, 8.25f, FontStyle.Regular)); }
		}
	}
}
