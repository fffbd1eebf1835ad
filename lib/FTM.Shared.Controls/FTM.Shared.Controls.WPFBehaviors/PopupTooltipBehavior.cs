using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace FTM.Shared.Controls.WPFBehaviors
{
	/// <summary>
	/// Shows the element's ToolTip in a popup below it while the mouse is over the element or the
	/// popup; an element without a ToolTip shows none.
	/// </summary>
	public class PopupTooltipBehavior : Behavior<FrameworkElement>
	{
		private Popup _popup;

		protected override void OnAttached()
		{
			base.OnAttached();
			AssociatedObject.MouseEnter += OnMouseEnter;
			AssociatedObject.MouseLeave += OnMouseLeave;
		}

		protected override void OnDetaching()
		{
			ClosePopup();
			AssociatedObject.MouseEnter -= OnMouseEnter;
			AssociatedObject.MouseLeave -= OnMouseLeave;
			base.OnDetaching();
		}

		public void ClosePopup()
		{
			if (_popup != null)
			{
				_popup.IsOpen = false;
			}
		}

		private void OnMouseEnter(object sender, MouseEventArgs e)
		{
			if (AssociatedObject.ToolTip == null)
			{
				return;
			}

			if (_popup == null)
			{
				_popup = new Popup
				{
					PlacementTarget = AssociatedObject,
					Placement = PlacementMode.Bottom,
					AllowsTransparency = true,
					StaysOpen = true
				};
				_popup.MouseLeave += OnMouseLeave;
			}

			_popup.Child = new Border
			{
				Background = SystemColors.InfoBrush,
				BorderBrush = SystemColors.ActiveBorderBrush,
				BorderThickness = new Thickness(1),
				Padding = new Thickness(4),
				Child = new ContentPresenter { Content = AssociatedObject.ToolTip }
			};
			_popup.IsOpen = true;
		}

		private void OnMouseLeave(object sender, MouseEventArgs e)
		{
			if (!AssociatedObject.IsMouseOver && !(_popup?.IsMouseOver ?? false))
			{
				ClosePopup();
			}
		}
	}
}
