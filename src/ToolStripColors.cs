/*
 * Singleton view model that exposes WPF brushes for menu items matching the current WinForms tool
 * strip renderer. When the global renderer is professional and not using system colors, the
 * brushes come from its color table; otherwise WPF system brushes are used. User preference and
 * renderer changes raise change notifications for all three brush properties, so bindings read
 * them again. Brush properties are computed on every get.
 */
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media;
using FTM.Shared.ViewModels;
using Microsoft.Win32;

namespace FTM.UI.Common
{
	public class ToolStripColors : ViewModelBase
	{
		private static ToolStripColors _instance;

		/// <summary>
		/// Created on first access and kept for the life of the process.
		/// </summary>
		public static ToolStripColors Instance => _instance ?? (_instance = new ToolStripColors());

		public Brush MenuItemHighlightBorderBrush => !UseProColors() ? SystemColors.MenuHighlightBrush : new SolidColorBrush(ProColors.MenuItemBorder.ColorCast());

		public Brush MenuItemHighlightBrush
		{
			get
			{
#pragma warning disable 618
				// Two stops of the same colour at 0 and 1 give a gradient brush that paints a
				// solid selected-item colour.
				return !UseProColors()
					? SystemColors.MenuHighlightBrush
					: new LinearGradientBrush(
					new GradientStopCollection(
					[
						new GradientStop(ProColors.MenuItemSelected.ColorCast(), 0.0),
						new GradientStop(ProColors.MenuItemSelected.ColorCast(), 1.0)
					]));
#pragma warning restore 618
			}
		}

		public Brush MenuItemGrayTextBrush => SystemColors.GrayTextBrush;

		/// <summary>
		/// The private constructor enforces the single instance. The two static event subscriptions
		/// keep that instance notified of color changes.
		/// </summary>
		private ToolStripColors()
		{
			SystemEvents.UserPreferenceChanged += SystemEvents_UserPreferenceChanged;
			ToolStripManager.RendererChanged += ToolStripManager_RendererChanged;
		}

		private void SystemEvents_UserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
		{
			RaiseColorsChanged();
		}

		private void ToolStripManager_RendererChanged(object sender, System.EventArgs e)
		{
			RaiseColorsChanged();
		}

		private void RaiseColorsChanged()
		{
			RaisePropertyChanged("MenuItemHighlightBorderBrush");
			RaisePropertyChanged("MenuItemHighlightBrush");
			RaisePropertyChanged("MenuItemGrayTextBrush");
		}

		/// <summary>
		/// Professional colours apply only when a professional renderer with a color table is
		/// active and its table is not set to system colors.
		/// </summary>
		private static bool UseProColors()
		{
			var renderer = ToolStripManager.Renderer as ToolStripProfessionalRenderer;
#pragma warning disable 618
			return renderer != null && renderer.ColorTable != null && renderer.ColorTable.UseSystemColors == false;
#pragma warning restore 618
		}

		/// <summary>
		/// Falls back to a default table when the renderer is not professional.
		/// </summary>
		private static ProfessionalColorTable ProColors =>
			((ToolStripManager.Renderer as ToolStripProfessionalRenderer)?.ColorTable ?? new ProfessionalColorTable());
	}
}
