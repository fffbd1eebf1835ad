/*
 * Builds a TextBlock from a FormatedText, replacing every {n} placeholder in Format with Values[n]
 * as its own Run, which can carry FormatValueStyle; the text between placeholders becomes plain
 * Runs. Convert substitutes one index at a time. For each value it re-splits only the string
 * pieces through InsertValue and passes earlier Runs through unchanged, so text inside an inserted
 * value is never expanded again. Without values, the raw value goes to the attached ParseText
 * property instead.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using FTM.Shared.Controls.WPFAttachedProperties;
using FTM.Shared.Services.MessageBoxService;

namespace FTM.UI.Common.Converters
{
    public class FormatedTextToTextBlockConverter : IValueConverter
    {
        /// <summary>
        /// The inner value to style the inserted values seperately.
        /// Style for <see cref="Run"/>.
        /// </summary>
        public Style FormatValueStyle { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var textBlock = new TextBlock();

            var customTextElementStyle = parameter as Style;
            // The parameter style is used only when its TargetType is exactly TextBlock; a style
            // aimed at a base type is ignored.
            if (customTextElementStyle != null && customTextElementStyle.TargetType == typeof(TextBlock))
            {
                textBlock.Style = parameter as Style;
            }

            var formatedText = value as FormatedText;
            // Null or empty Values take the fallback even if Format contains placeholders.
            if (formatedText?.Values != null && formatedText.Values.Length > 0)
            {
                var texts = new List<object>();
                texts.Add(formatedText.Format);                
                // Example: Format "Hi {0}, see {1}" with Values ["Ann", "Bob"] gives ["Hi ", Run
                // Ann, ", see {1}"] after index 0, then ["Hi ", Run Ann, ", see ", Run Bob] after
                // index 1.
                for (var index = 0; index < formatedText.Values.Length; ++index)
                {
                    var inputTexts = new List<object>(texts);
                    texts = new List<object>();

                    foreach (var text in inputTexts)
                    {
                        if (text is string)
                        {
                            texts.AddRange(InsertValue(text as string, index, formatedText.Values[index]));
                        }
                        else
                        {
                            texts.Add(text);
                        }
                    }
                }

                for (int i = 0; i < texts.Count; ++i)
                {
                    if (texts[i] is string)
                    {
                        textBlock.Inlines.Add(new Run(texts[i] as string));
                    }
                    else
                    {
                        // Non-string pieces are the Runs made by CreateFormatValueInline.
                        textBlock.Inlines.Add(texts[i] as Inline);
                    }
                }                
            }
            else
            {
                // Fallback: If no value was passed (no FormatText) use the FormatedText as plain text of the TextBlock
                TextBlockAttachedProperties.SetParseText(textBlock, value != null ? value.ToString() : null);
            }

            return textBlock;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private List<object> InsertValue(string formatText, int index, string formatValue)
        {
            // Tripled braces yield literal braces, so index 2 searches for "{2}".
            var searchIndex = $"{{{index}}}";

            List<object> texts = new List<object>();
            int occurrence = formatText.IndexOf(searchIndex);
            if (occurrence >= 0 && !String.IsNullOrEmpty(formatText))
            {
                // A placeholder at the very start adds an empty string here, which later becomes
                // an empty Run.
                texts.Add(formatText.Substring(0, occurrence));
                texts.Add(CreateFormatValueInline(formatValue));
                // Recursing on the text after the match replaces every occurrence, not just the
                // first. An empty remainder returns an empty list, so nothing trails the last
                // inserted value.
                var remaining = InsertValue(formatText.Substring(occurrence + searchIndex.Length), index, formatValue);
                if (remaining.Count > 0)
                {
                    texts.AddRange(remaining);
                }
            }
            else if (!String.IsNullOrEmpty(formatText))
            {
                texts.Add(formatText);
            }

            return texts;
        }

        private Run CreateFormatValueInline(string value)
        {
            var run = new Run(value);
            // Like the TextBlock style, FormatValueStyle applies only when its TargetType is
            // exactly Run.
            if (FormatValueStyle != null && FormatValueStyle.TargetType == typeof(Run))
            {
                run.Style = FormatValueStyle;
            }

            return run;
        }        
    }
}
