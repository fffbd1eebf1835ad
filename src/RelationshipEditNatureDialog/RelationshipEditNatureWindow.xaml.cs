/*
 * Modal WPF dialog, owned by the first open WinForms form, for changing the nature and status of
 * relationships. The view model is never typed here: every value is read from the DataContext by
 * property name through TypeDescriptor, so the context must expose RelationshipsTypes,
 * RelationshipsStatuses, the two select commands and IsCurrentRelationCouple. Clicking the type or
 * status control builds a fresh context menu from the matching description list, and each item
 * sends its own description to the select command. The status column starts out removed and is
 * shown or hidden whenever IsCurrentRelationCouple changes. The window subscribes to that property
 * when a context arrives and unsubscribes when the context is replaced or the window unloads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using FTM.UI.Common.PeopleFilterDialogWPF.Helpers;
using FTM.UI.WindowCustomizer;

namespace FTM.UI.Common.RelationshipEditNatureDialog
{
    public partial class RelationshipEditNatureWindow : Window
    {
        public RelationshipEditNatureWindow()
        {
            InitializeComponent();
            DataContextChanged += DataContextChangedHandler;
            // Parents the WPF window to the first WinForms form's handle so it stays above the
            // host application.
            new WindowInteropHelper(this).Owner = System.Windows.Forms.Application.OpenForms?[0].Handle ?? IntPtr.Zero;
            // Hidden until the data context reports a current couple; see
            // UpdateStateColumnVisibility.
            _gridView.Columns.Remove(_statusGridViewColumn);
            Unloaded += RelationshipEditNatureWindow_Unloaded;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            WindowHelper.HideIcon(this);
            WPFIntegration.HideMinimizeAndMaximizeButtons(this);
        }

        /// <summary>
        /// Centres the window on the given form; e.g. form width 1000 at Left 100 and window width
        /// 400 give xPos 300 and Left 400.
        /// </summary>
        public bool? ShowDialog(System.Windows.Forms.Form mainForm)
        {
            WindowStartupLocation = WindowStartupLocation.Manual;
            var xPos = (mainForm.Width - Width) / 2.0;
            var yPos = (mainForm.Height - Height) / 2.0;

            Left = mainForm.Left + xPos;
            Top = mainForm.Top + yPos;
            return ShowDialog();
        }

        private void relationshipsTypeCtrl_Click(object sender, RoutedEventArgs e)
        {
            var contextMenu = CreateRelationsTypeMenu();
            // Sizes the menu to the button's rendered width so the dropdown lines up under it.
            contextMenu.Width = relationshipsTypeCtrl.ActualWidth;
            contextMenu.PlacementTarget = relationshipsTypeCtrl;
            contextMenu.Placement = PlacementMode.Relative;
            contextMenu.HorizontalOffset = 0;
            contextMenu.VerticalOffset = 0;
            contextMenu.IsOpen = true;
        }

        private ContextMenu CreateRelationsTypeMenu()
        {
            var contextMenu = new ContextMenu
            {
                HasDropShadow = false,
                StaysOpen = true
            };

            // Read by name rather than through a typed view model, so renaming these properties on
            // the view model breaks the menu.
            var menuItemsInfo = TypeDescriptor.GetProperties(DataContext)["RelationshipsTypes"].GetValue(DataContext) as IList<RelationTypeDescription>;
            var contextMenuCmd = TypeDescriptor.GetProperties(DataContext)["SelectRelationshipTypeCommand"].GetValue(DataContext) as ICommand;

            foreach (var menuItemInfo in menuItemsInfo)
            {
                var menuItem = new MenuItem
                {
                    Header = menuItemInfo.Title,
                    IsChecked = menuItemInfo.IsChecked,
                    Command = contextMenuCmd,
                    CommandParameter = menuItemInfo
                };

                // Items with children become submenus; the parent item still carries the command
                // and its own description.
                if (menuItemInfo.NestedItems?.Count > 0)
                {
                    AddMenuItems(menuItemInfo, menuItem, contextMenuCmd);
                }

                contextMenu.Items.Add(menuItem);
            }

            return contextMenu;
        }

        /// <summary>
        /// Recurses to any depth, adding each child to the given menu item with the same shared
        /// command.
        /// </summary>
        private void AddMenuItems(RelationTypeDescription menuItemInfo, MenuItem menuItem, ICommand contextMenuCmd)
        {
            foreach (var nestedMenuInfo in menuItemInfo.NestedItems)
            {
                var nestedMenuItem = new MenuItem
                {
                    Header = nestedMenuInfo.Title,
                    IsChecked = nestedMenuInfo.IsChecked,
                    Command = contextMenuCmd,
                    CommandParameter = nestedMenuInfo
                };
                
                if (nestedMenuInfo.NestedItems?.Count > 0)
                {
                    AddMenuItems(nestedMenuInfo, nestedMenuItem, contextMenuCmd);
                }

                menuItem.Items.Add(nestedMenuItem);
            }
        }

        /// <summary>
        /// Unlike the type menu, no width is set here, so the status menu sizes to its content.
        /// </summary>
        private void relationshipsStatusCtrl_Click(object sender, RoutedEventArgs e)
        {
            var contextMenu = CreateRelationsStatusMenu();
            contextMenu.PlacementTarget = relationshipStatusCtrl;
            contextMenu.Placement = PlacementMode.Relative;
            contextMenu.HorizontalOffset = 0;
            contextMenu.VerticalOffset = 0;
            contextMenu.IsOpen = true;
        }

        /// <summary>
        /// Builds a flat list only; status descriptions are not checked for nested items.
        /// </summary>
        private ContextMenu CreateRelationsStatusMenu()
        {
            var contextMenu = new ContextMenu
            {
                HasDropShadow = false,
                StaysOpen = true
            };

            var menuItemsInfo = TypeDescriptor.GetProperties(DataContext)["RelationshipsStatuses"].GetValue(DataContext) as IList<RelationStatusDescription>;
            var contextMenuCmd = TypeDescriptor.GetProperties(DataContext)["SelectRelationshipStatusCommand"].GetValue(DataContext) as ICommand;
            
            foreach (var menuItemInfo in menuItemsInfo)
            {
                var menuItem = new MenuItem
                {
                    Header = menuItemInfo.Title,
                    IsChecked = menuItemInfo.IsChecked,
                    Command = contextMenuCmd,
                    CommandParameter = menuItemInfo
                };

                contextMenu.Items.Add(menuItem);
            }

            return contextMenu;
        }

        /// <summary>
        /// Moves the change subscription from the old context to the new one, so an old view model
        /// cannot keep updating this window, and applies the new context's value at once.
        /// </summary>
        private void DataContextChangedHandler(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue != null)
            {
                TypeDescriptor.GetProperties(e.OldValue)["IsCurrentRelationCouple"].RemoveValueChanged(e.OldValue, IsCurrentRelationCoupleChanged);
            }

            if (e.NewValue != null)
            {
                TypeDescriptor.GetProperties(e.NewValue)["IsCurrentRelationCouple"].AddValueChanged(e.NewValue, IsCurrentRelationCoupleChanged);
                UpdateStateColumnVisibility(e.NewValue);
            }
        }

        /// <summary>
        /// The null-conditional call tolerates a context that lacks the property; the
        /// DataContextChanged path does not.
        /// </summary>
        private void RelationshipEditNatureWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            if (DataContext != null)
            {
                TypeDescriptor.GetProperties(DataContext)["IsCurrentRelationCouple"]?.RemoveValueChanged(DataContext, IsCurrentRelationCoupleChanged);
            }
        }

        private void IsCurrentRelationCoupleChanged(object sender, EventArgs e)
        {
            UpdateStateColumnVisibility(DataContext);
        }

        /// <summary>
        /// Only an explicit true or false changes the columns; a null or non-bool value leaves them
        /// as they are.
        /// </summary>
        private void UpdateStateColumnVisibility(object dataContext)
        {
            var isCurrentRelationCouple = TypeDescriptor.GetProperties(dataContext)["IsCurrentRelationCouple"].GetValue(dataContext) as bool?;

            if (isCurrentRelationCouple is true)
            {
                // The Contains check keeps repeated true notifications from adding the column a
                // second time.
                if (!_gridView.Columns.Contains(_statusGridViewColumn))
                    _gridView.Columns.Add(_statusGridViewColumn);
            }
            else if (isCurrentRelationCouple is false)
            {
                // Removing a column that is already absent does nothing, so repeated false values
                // are harmless.
                _gridView.Columns.Remove(_statusGridViewColumn);
            }
        }
    }
}
