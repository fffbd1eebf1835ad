/*
 * Declares a WPF control with no logic of its own, whose look comes from the default style keyed
 * to its type.
 */
using System.Windows;
using System.Windows.Controls;

namespace FTM.UI.Common.HistoryTreeListView.Controls
{
    public class HistoryRowExpander : Control
    {
        static HistoryRowExpander()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HistoryRowExpander), 
                new FrameworkPropertyMetadata(typeof(HistoryRowExpander)));
        }
    }
}
