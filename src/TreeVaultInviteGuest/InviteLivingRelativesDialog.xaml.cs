using FTM.Shared;
using FTM.UI.WindowCustomizer;

using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Threading;
using FTM.UI.Common.ValidationRules;
using FTM.UI.Common.TreeVaultInviteGuest.ViewModels.InviteLivingRelatives;
using FTM.UI.Common.TreeVaultInviteGuest.Controls;
using System.Threading.Tasks;
using FTM.UI.Extensions;
using FTM.UI.Common.TreeVaultInviteGuest.Behavior;

namespace FTM.UI.Common.TreeVaultInviteGuest
{
    /// <summary>
    /// Interaction logic for InviteLivingRelativesDialog.xaml
    /// </summary>
    // Behavior reference https://stackoverflow.com/a/16791523
    public partial class InviteLivingRelativesDialog : Window
    {
        /// <summary>
        /// Set in OnClosing so that focus loss while the window closes does not pop up validation
        /// messages.
        /// </summary>
        private bool _closing;
        /// <summary>
        /// Reentrancy guard. Validation changes selection and focus, which raises SelectionChanged
        /// and LostFocus again.
        /// </summary>
        private bool _lockValidationHandler;
        /// <summary>
        /// This holds the person to focus until the list view has generated containers for it.
        /// </summary>
        private PersonContactsViewModel _personToSelect;

        public InviteLivingRelativesDialog()
        {
            this.InitializeComponent();

            this.DataContextChanged += this.OnDataContextChanged;

            GridViewSort.ApplySort(this.ListView, nameof(PersonContactsViewModel.Age), true);
        }
        protected override void OnSourceInitialized(EventArgs e) {
            base.OnSourceInitialized(e);
            WindowHelper.HideIcon(this);
        }

        private void ListView_Loaded(object sender, RoutedEventArgs e) {
            // Need this, otherwise there seems to be an IsMouseOver timing issue with the PlaceHolder visibility toggling
            this.ListView.Focus();
        }

        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Prohibit multi-selection
            if (this.ListView.SelectedItems.Count > 1)
            {
                // This runs before the lock check, so selection is reduced to the most recently
                // added item even during validation. Setting it raises SelectionChanged again with
                // a single item.
                this.ListView.SelectedItem = this.ListView.SelectedItems[this.ListView.SelectedItems.Count - 1];
            }

            if (this._lockValidationHandler)
            {
                return;
            }

            this._lockValidationHandler = true;
            // Only the row being left is validated, and only the first removed item.
            if (e.RemovedItems.Count > 0 && sender == this.ListView)
            {
                if (e.RemovedItems[0] is PersonContactsViewModel oldVM)
                {
                    Validate(oldVM);
                }
            }
            this._lockValidationHandler = false;
        }

        private void ListView_LostFocus(object sender, RoutedEventArgs e)
        {
            // if we are in the middle of validation, return out of method
            if (this._lockValidationHandler || this._closing
                || FocusManager.GetFocusedElement(this) is Button { IsCancel: true })
            {
                return;
            }
            this._lockValidationHandler = true;
            var element = FocusManager.GetFocusedElement(this) as FrameworkElement;
            // Validation runs only when focus leaves the list view and everything inside it.
            // Moving between inputs of the rows does not count as leaving.
            if (element != this.ListView && element?.FindParent<ListView>() != this.ListView)
            {
                if (this.ListView.SelectedItem is PersonContactsViewModel vm)
                {
                    Validate(vm);
                    e.Handled = true;
                }
            }
            this._lockValidationHandler = false;
        }

        /// <summary>
        /// Stops at the first invalid address and warns about only that one. Blank and null entries
        /// are ignored. NewEmail is checked only when every existing address passed.
        /// </summary>
        private void Validate(PersonContactsViewModel vm)
        {
            if (_closing)
            {
                return;
            }
            // Validation Rule:
            // If exist email address in input control but does not pass validation,
            // Show validation message
            // Focus and select the invalid email input control; The item WILL lose focus
            foreach (var email in vm.Emails.Where(i => i != null))
            {
                if (!string.IsNullOrWhiteSpace(email.Email) && !EmailValidationRule.IsEmailAddressValid(email.Email))
                {
                    ShowValidationMessage(vm, email);
                    return;
                }
            }

            // Validation Rule: 
            // If exist email address in the NewEmailAddressBox but does not pass validation,
            // Show validation message
            // Focus and select the invalid new email input control; The item WILL lose focus
            if (!string.IsNullOrWhiteSpace(vm.NewEmail) && !EmailValidationRule.IsEmailAddressValid(vm.NewEmail))
            {
                ShowValidationMessage(vm);
            }
        }

        private async void ShowValidationMessage(PersonContactsViewModel vm, IEmailAddressViewModel emailAddress = null)
        {
            try
            {
                // The selection is set while the caller holds the lock, so the resulting
                // SelectionChanged does not validate again.
                this.ListView.SelectedItem = vm;
                MessageBox.Show(this, string.Format(GlobalStrings.InviteLivingRelatives_EmailValidationMessageFormat, emailAddress?.Email ?? vm.NewEmail), GlobalStrings.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);

                // Hacking Async forced Synchronization context to get the focus to work
                // See https://stackoverflow.com/a/23673537 for a solution
                await Task.Yield();
                this.ListView.Focus(); // Move focus off input control to the listview

                // https://www.codeproject.com/Tips/209278/Get-an-Element-from-an-ItemsControl-By-Specifying
                // Get again after focus changed ListView, or this will be stale
                var c = this.ListView.ItemContainerGenerator.ContainerFromItem(vm) as FrameworkElement;
                var emailsInput = c?.FirstChildOfType<EmailAddressesInput>();
                if (emailsInput != null)
                {
                    if (emailAddress != null)
                    {
                        var container = emailsInput.ItemContainerGenerator.ContainerFromItem(emailAddress);
                        if (container != null)
                        {
                            emailAddress.IsEditMode = true;
                            var input = container.FirstChildOfType<TextBox>();
                            if (input != null)
                            {
                                emailsInput.SelectedItem = emailAddress;
                                input.SelectAll();
                                input.Focus();
                            }
                        }
                    }
                    else
                    { // focus on new email input control
                        // No address means the invalid value is NewEmail, so focus goes to the
                        // input control within the list view's focus scope.
                        FocusManager.SetFocusedElement(this.ListView, emailsInput);
                        emailsInput.FirstChildOfType<TextBox>()?.SelectAll();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // The flag is set before base so that focus changes raised during closing are already
            // suppressed.
            this._closing = true;
            base.OnClosing(e);
        }

        private async void txtMouseOverPlaceHolder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            //Focus on the email address input box
            if (((FrameworkElement)sender).TemplatedParent is FrameworkElement fe)
            {
                // Hacking Async forced Synchronization context to get the focus to work
                // See https://stackoverflow.com/a/23673537 for a solution
                await Task.Yield(); // &*&*% voodoo
                // Queued at Loaded priority so the input is laid out before it takes focus.
                await this.Dispatcher.InvokeAsync(() => fe.FirstChildOfType<EmailAddressesInput>()?.Focus(), DispatcherPriority.Loaded); // Wait until it is loaded, then set focus in loaded state
            }
        }

        /// <summary>
        /// Unhooks the replaced view model so its later additions no longer move the selection.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is InviteLivingRelativesViewModel oldViewModel)
            {
                oldViewModel.PersonsAdded -= ViewModel_PersonsAdded;
            }

            if (e.NewValue is InviteLivingRelativesViewModel newViewModel)
            {
                newViewModel.PersonsAdded += ViewModel_PersonsAdded;
            }
        }

        private void ViewModel_PersonsAdded(object sender, IEnumerable<PersonContactsViewModel> people)
        {
            // Pick the first person, try to give them an email address if they don't have one
            this._personToSelect = people.FirstOrDefault(p => p.Emails.Count == 0 || p.Emails.All(e => (e == null)));
            if (this._personToSelect != null)
            {
                this.ListView.SelectedItem = this._personToSelect;
                this.ListView.ScrollIntoView(this._personToSelect);
                // The row may not have a container yet after scrolling, so focus waits for the
                // generator to finish.
                this.ListView.ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged;
            }
        }

        private async void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            if (this.ListView.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                this.ListView.ItemContainerGenerator.StatusChanged -= ItemContainerGenerator_StatusChanged; // Unhook, we only needed to handle this once.

                var container = this.ListView.ItemContainerGenerator.ContainerFromItem(this._personToSelect) as FrameworkElement;
                if (container != null)
                {
                    // Hacking Async forced Synchronization context to get the focus to work
                    // See https://stackoverflow.com/a/23673537 for a solution
                    await Task.Yield(); // &*&*% voodoo
                    await this.Dispatcher.InvokeAsync(() => container.FirstChildOfType<EmailAddressesInput>()?.Focus(), DispatcherPriority.Loaded); // Wait until it is loaded, then set focus in loaded state
                }
                // Cleared even when no container was found, so a later generator event cannot
                // reuse a stale person.
                this._personToSelect = null; // Clear reference.
            }
        }

    }
}
