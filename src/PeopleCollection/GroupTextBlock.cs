/*
 * Builds a TextBlock's inline content from a list of TextLine entries, making bold runs where
 * asked and turning HyperlinkLine entries into links that pass the line's LinkData to
 * SelectPersonCommand. Assigning Texts redraws the whole block through the property callback.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using FTM.Shared.Controls;

namespace FTM.UI.Common.PeopleCollection
{
    public class GroupTextBlock : TextBlock
    {
        public List<TextLine> Texts
        {
            get { return (List<TextLine>) GetValue(TextsProperty); }
            set { SetValue(TextsProperty, value); }
        }

        public ICommand SelectPersonCommand
        {
            get { return (ICommand) GetValue(SelectPersonCommandProperty); }
            set { SetValue(SelectPersonCommandProperty, value); }
        }

        /// <summary>
        /// The callback fires only when a different list is assigned; adding to the current list in
        /// place does not redraw.
        /// </summary>
        public static readonly DependencyProperty TextsProperty =
            DependencyProperty.Register("Texts", typeof(List<TextLine>), typeof(GroupTextBlock),
                                        new PropertyMetadata((o, e) => { (o as GroupTextBlock).DrawText(); }));

        public static readonly DependencyProperty SelectPersonCommandProperty =
            DependencyProperty.Register("SelectPersonCommand", typeof(ICommand), typeof(GroupTextBlock));

        public void DrawText()
        {
            // Clearing first keeps repeated draws from appending a second copy of the lines.
            Inlines.Clear();

            if (Texts != null)
            {
                foreach (var text in Texts)
                {
                    var run = new Run(text.Text);
                    Inline inline = run;

                    if (text.IsBold)
                    {
                        // Bold wraps the run, and a hyperlink below wraps that result, so a line
                        // can be both bold and linked.
                        inline = new Bold(run);
                    }

                    if (text is HyperlinkLine linkLine)
                    {
                        var hyperlink = new Hyperlink(inline) { CommandParameter = linkLine.LinkData };
                        // Binding instead of copying the current value lets links already drawn
                        // pick up a command set after Texts.
                        var binding = new Binding
                        {
                            Source = this,
                            Path = new PropertyPath(nameof(SelectPersonCommand)),
                            Mode = BindingMode.OneWay,
                            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                        };
                        BindingOperations.SetBinding(hyperlink,
                            Hyperlink.CommandProperty, binding);
                        inline = hyperlink;
                    }

                    Inlines.Add(inline);
                }
            }
        }
    }
}
