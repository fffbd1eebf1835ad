/*
 * Runs a bound command when the user double-clicks a selected item in the attached ListView. The
 * behavior adds a PreviewMouseDoubleClick handler to each item's container when the item is
 * selected and removes it when the item is deselected. When the container generator finishes, it
 * hooks every currently selected item again, so items whose containers did not exist at selection
 * time get the handler then. The clicked item is not passed to the command; only CommandParameter
 * is passed.
 */
namespace FTM.UI.Common.PeopleFilterDialogWPF.Behaviors
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Interactivity;

    public class ListViewItemDoubleClickBehavior : Behavior<System.Windows.Controls.ListView>
    {
        /// <summary>
        /// Defaults to null, and a double-click then does nothing.
        /// </summary>
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(ListViewItemDoubleClickBehavior), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(ListViewItemDoubleClickBehavior), new PropertyMetadata(null));


        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the command parameter.
        /// </summary>
        /// <value>The command parameter.</value>
        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        /// <summary>
        /// These two subscriptions are the ones OnDetaching removes.
        /// </summary>
        protected override void OnAttached()
        {
            this.AssociatedObject.SelectionChanged += this.OnSelectionChanged;
            this.AssociatedObject.ItemContainerGenerator.StatusChanged += this.OnGeneratorStatusChanged;
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.SelectionChanged -= this.OnSelectionChanged;
            this.AssociatedObject.ItemContainerGenerator.StatusChanged -= this.OnGeneratorStatusChanged;
        }

        private void OnGeneratorStatusChanged(object sender, System.EventArgs e)
        {
            // Status passes through several values while containers are produced. Only the final
            // ContainersGenerated state is handled, because containers are available from then on.
            if (this.AssociatedObject.ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
            {
                return;
            }

            foreach (var item in this.AssociatedObject.SelectedItems)
            {
                var obj = this.AssociatedObject.ItemContainerGenerator.ContainerFromItem(item) as ListViewItem;
                if (obj != null)
                {
                    // Removing a delegate that is not attached does nothing, so removing first and
                    // then adding leaves exactly one handler. This holds even when
                    // OnSelectionChanged has already hooked the same container.
                    obj.PreviewMouseDoubleClick -= this.OnItemMouseDoubleClick;
                    obj.PreviewMouseDoubleClick += this.OnItemMouseDoubleClick;
                }
            }
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            foreach (var item in e.AddedItems)
            {
                // ContainerFromItem returns null for an item whose container is not generated, for
                // example one virtualized out of view; such an item gets its handler when its
                // container is generated.
                var obj = this.AssociatedObject.ItemContainerGenerator.ContainerFromItem(item) as ListViewItem;
                if (obj != null)
                {
                    obj.PreviewMouseDoubleClick += this.OnItemMouseDoubleClick;
                }
            }

            // Unhooking deselected items means only items that are selected when the double-click
            // arrives run the command.
            foreach (var item in e.RemovedItems)
            {
                var obj = this.AssociatedObject.ItemContainerGenerator.ContainerFromItem(item) as ListViewItem;
                if (obj != null)
                {
                    obj.PreviewMouseDoubleClick -= this.OnItemMouseDoubleClick;
                }
            }
        }

        private void OnItemMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // If CanExecute returns false for the current CommandParameter, the double-click is
            // ignored.
            if (this.Command == null || !this.Command.CanExecute(this.CommandParameter))
            {
                return;
            }

            // The event is not marked handled, so it keeps routing to other handlers after the
            // command runs.
            this.Command.Execute(this.CommandParameter);
        }
    }
}
