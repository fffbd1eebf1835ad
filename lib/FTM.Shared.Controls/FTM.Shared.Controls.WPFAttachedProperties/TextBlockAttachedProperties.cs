using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace FTM.Shared.Controls.WPFAttachedProperties
{
	public static class TextBlockAttachedProperties
	{
		/// <summary>
		/// Text shown in the TextBlock with its simple markup applied: &lt;b&gt;...&lt;/b&gt; is
		/// bold, &lt;br&gt; or &lt;br/&gt; and new lines break the line.
		/// </summary>
		public static readonly DependencyProperty ParseTextProperty =
			DependencyProperty.RegisterAttached("ParseText", typeof(string), typeof(TextBlockAttachedProperties),
				new PropertyMetadata(null, OnParseTextChanged));

		private static readonly Regex _tokens = new Regex(@"(<b>|</b>|<br\s*/?>|\r?\n)", RegexOptions.IgnoreCase);

		public static string GetParseText(TextBlock textBlock)
		{
			return (string)textBlock.GetValue(ParseTextProperty);
		}

		public static void SetParseText(TextBlock textBlock, string value)
		{
			textBlock.SetValue(ParseTextProperty, value);
		}

		private static void OnParseTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var textBlock = d as TextBlock;
			if (textBlock == null)
			{
				return;
			}

			textBlock.Inlines.Clear();
			var text = e.NewValue as string;
			if (string.IsNullOrEmpty(text))
			{
				return;
			}

			bool bold = false;
			foreach (string part in _tokens.Split(text))
			{
				if (part.Length == 0)
				{
					continue;
				}

				if (string.Equals(part, "<b>", StringComparison.OrdinalIgnoreCase))
				{
					bold = true;
				}
				else if (string.Equals(part, "</b>", StringComparison.OrdinalIgnoreCase))
				{
					bold = false;
				}
				else if (_tokens.IsMatch(part))
				{
					textBlock.Inlines.Add(new LineBreak());
				}
				else
				{
					var run = new Run(part);
					textBlock.Inlines.Add(bold ? (Inline)new Bold(run) : run);
				}
			}
		}
	}
}
