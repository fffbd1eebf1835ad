using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;

namespace FTM.Shared.Controls.ColorPicker
{
	/// <summary>
	/// The brushes of a custom colour choice, one a colour: one for a group, four for a four-colour
	/// group. A colour not yet picked is white.
	/// </summary>
	public class ColorSelectorBaseVm : ObservableCollection<Brush>
	{
		private CustomColorSelectorType _colorSelectorType;

		public ColorSelectorBaseVm(IEnumerable<Brush> brushes) : base(brushes ?? Enumerable.Empty<Brush>())
		{
			Fill();
		}

		/// <summary>Setting it gives the choice as many brushes as the type has colours.</summary>
		public CustomColorSelectorType ColorSelectorType
		{
			get => _colorSelectorType;
			protected set
			{
				_colorSelectorType = value;
				Fill();
				RaisePropertyChanged(nameof(ColorSelectorType));
			}
		}

		public static int ColorCount(CustomColorSelectorType type) => type == CustomColorSelectorType.QuadGroupColorSelector ? 4 : 1;

		protected void RaisePropertyChanged(string propertyName) => OnPropertyChanged(new PropertyChangedEventArgs(propertyName));

		private void Fill()
		{
			while (Count < ColorCount(_colorSelectorType))
				Add(new SolidColorBrush(Colors.White));
		}
	}
}
