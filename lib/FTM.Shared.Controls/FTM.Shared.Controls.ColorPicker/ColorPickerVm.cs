using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using FTM.Shared.ViewModels;

namespace FTM.Shared.Controls.ColorPicker
{
	/// <summary>The colours being picked: one entry a colour of the choice, each typed as "#RRGGBB" or a colour name.</summary>
	public class ColorPickerVm
	{
		public ColorPickerVm(CustomColorSelectorType colorSelectorType, List<Brush> brushes, int swatchSize)
		{
			ColorSelectorType = colorSelectorType;
			SwatchSize = swatchSize;
			Colors = new ObservableCollection<PickedColorVm>((brushes ?? new List<Brush>()).Select(b => new PickedColorVm((b as SolidColorBrush)?.Color ?? System.Windows.Media.Colors.White)));
		}

		public CustomColorSelectorType ColorSelectorType { get; }

		/// <summary>The side of the preview of each colour.</summary>
		public int SwatchSize { get; }

		public ObservableCollection<PickedColorVm> Colors { get; }

		public IList<Color> GetColors() => Colors.Select(c => c.Color).ToList();
	}

	/// <summary>One colour: its text, and the colour that text last named.</summary>
	public class PickedColorVm : ViewModelBase
	{
		private Color _color;
		private string _text;

		public PickedColorVm(Color color)
		{
			_color = color;
			_text = ToText(color);
		}

		public Color Color
		{
			get => _color;
			private set
			{
				_color = value;
				RaisePropertyChanged(nameof(Color));
				RaisePropertyChanged(nameof(Brush));
			}
		}

		public Brush Brush => new SolidColorBrush(_color);

		/// <summary>A text that names no colour leaves the colour as it was.</summary>
		public string Text
		{
			get => _text;
			set
			{
				_text = value;
				RaisePropertyChanged(nameof(Text));
				try
				{
					if (ColorConverter.ConvertFromString(value?.Trim() ?? string.Empty) is Color color)
						Color = Color.FromRgb(color.R, color.G, color.B);
				}
				catch (System.Exception e) when (e is System.FormatException || e is System.NotSupportedException)
				{
				}
			}
		}

		private static string ToText(Color color) => $"#{color.R:X2}{color.G:X2}{color.B:X2}";
	}
}
