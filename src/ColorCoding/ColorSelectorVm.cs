/*
 * Backs a custom color selector. Clicking it opens a color picker seeded with the current brushes,
 * writes the confirmed colors back into this collection, and marks the selector as checked.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using FTM.Shared;
using FTM.Shared.Controls;
using FTM.Shared.Controls.ColorPicker;

namespace FTM.UI.Common.ColorCoding
{
	/// <summary>
	/// View model for Custom Color Selector.
	/// </summary>
	internal class ColorSelectorVm : ColorSelectorBaseVm, ICustomColorSelector
	{
		#region fields

		/// <summary>
		/// Field for <see cref="IsEnabled"/>
		/// </summary>
		private bool _isEnabled = true;

		private bool _isChecked;

		private ColorPickerDialog _colorPickerDialog;

		#endregion

		#region constructors

		/// <summary>
		/// Initialize a new instance of <see cref="ColorSelectorVm"/>
		/// </summary>
		public ColorSelectorVm(CustomColorSelectorType colorSelectorType) : base(null)
		{
			ColorSelectorType = colorSelectorType;
			CommandColorSelectorClick = new RelayCommand(ColorSelectorClick);
		}

		#endregion

		#region public properties

		public RelayCommand CommandColorSelectorClick { get; }

		public bool IsChecked
		{
			get => _isChecked;
			set
			{
				if (_isChecked != value)
				{
					_isChecked = value;
					RaisePropertyChanged(nameof(IsChecked));
				}
			}
		}

		public bool IsEnabled
		{
			get => _isEnabled;
			set
			{
				if (_isEnabled != value)
				{
					_isEnabled = value;
					RaisePropertyChanged(nameof(IsEnabled));
				}
			}
		}

		private void ColorSelectorClick()
		{
			// The picker receives a copied list of the current colors, and a false or null dialog
			// result returns before anything here is touched.
			_colorPickerDialog = new ColorPickerDialog(new ColorPickerVm(ColorSelectorType, this.Select(color => color).ToList(), 190));
			var result = _colorPickerDialog.ShowDialog();
			if (!result.GetValueOrDefault())
				return;

			var colors = _colorPickerDialog.GetColors();
			for (var index = 0; index < colors.Count; index++)
			{
				// Only entries whose color differs are replaced. Each entry must be a
				// SolidColorBrush, and this collection must hold at least as many entries as the
				// picker returns.
				if (((SolidColorBrush)this[index]).Color != colors[index])
				{
					this[index] = new SolidColorBrush(colors[index]);
				}
			}

			// If the selector is already checked, the notification is raised anyway so listeners
			// react to the new colors; otherwise the setter raises it.
			if (IsChecked)
				RaisePropertyChanged(nameof(IsChecked));
			else
				IsChecked = true;
		}

		#endregion
	}
}
