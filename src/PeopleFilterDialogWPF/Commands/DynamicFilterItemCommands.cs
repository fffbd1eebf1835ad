/*
 * Declares three routed commands, Edit, Delete and RetrieveFilters, each named and owned by
 * DynamicFilterItemCommands. A RoutedCommand holds no logic of its own, so invoking one runs
 * whichever CommandBinding for it is found along the element tree.
 */
using System.Windows.Input;

namespace FTM.UI.Common.PeopleFilterDialogWPF.Commands
{
    public static class DynamicFilterItemCommands
    {
        public static ICommand Edit { get; } = new RoutedCommand("Edit", typeof(DynamicFilterItemCommands));
        public static ICommand Delete { get; } = new RoutedCommand("Delete", typeof(DynamicFilterItemCommands));
        
        public static ICommand RetrieveFilters { get; } = new RoutedCommand("RetrieveFilters", typeof(DynamicFilterItemCommands));

    }
}
