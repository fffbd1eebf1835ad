/*
 * Drives the dialog where an invitation email is edited before sending. The subject, salutation,
 * signature and personal message read and write straight through to the IInvitationEmail.
 * Recipients are kept in Emails, and the first non-null entry is the address in use. CanContinue
 * and ErrorMessage are computed values that views refresh only when UpdateErrorMessage or
 * UpdateSender raises their notifications. The sender can be replaced through a find-person
 * dialog, and the recipient can be picked from ImportedContacts, which loads its default contacts
 * when the dialog is shown. Preview and Send both validate first and then close the dialog through
 * CloseRequest with true; Cancel closes it with false.
 */
#region

using FTM.Shared;
using FTM.Shared.ViewModels;
using FTM.UI.Common.TreeVaultInviteGuest.Controls;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.SmartClient.Library;
using MyFamily.Shared.Interfaces;
using Sync.SMK.FTMCloud.Api;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

#endregion

namespace FTM.UI.Common.TreeVaultInviteGuest.ViewModels
{
    public class InvitationEmailCustomizeViewModel : ViewModelBase, IDialogViewModel
    {
        #region Privates properties

        /// <summary>
        /// Replaced by FindPersonExecute and pushed into Email through UpdateSender.
        /// </summary>
        private IPerson Sender { get; set; }

        /// <summary>
        /// The address the dialog opened with, or null if none was given. This address is exempt
        /// from the duplicate-guest check, so re-editing an existing guest does not flag itself.
        /// </summary>
        private string InitialEmailAddress { get; }

        private IInvitationEmail Email { get; set; }

        private WorkItem WorkItem { get; }

        #endregion Privates properties

        #region Events

        /// <summary>
        /// Starts with an empty handler, so raising this event never needs a null check.
        /// </summary>
        public event EventHandler<Action> InvokeInUIThreadRequest = (sender, action) => { };

        #endregion Events

        #region Constructors

        public InvitationEmailCustomizeViewModel(IPerson sender, IEmailAddressViewModel emailAddress, IInvitationEmail email, WorkItem wi)
        {
            Sender = sender;
            Email = email;
            WorkItem = wi;
            Emails = new ObservableCollection<IEmailAddressViewModel>();
            // With no starting address, Emails starts empty and CanContinue stays false until an
            // address is added.
            if (emailAddress != null)
            {
                InitialEmailAddress = emailAddress.Email;
                Emails.Add(emailAddress);
            }
            MenuItems =
                new ObservableCollection<InviteGuestMenuItemViewModel>
                {
                    new InviteGuestMenuItemViewModel(GlobalStrings.Edit, OnEditMenuItemClick),
                    new InviteGuestMenuItemViewModel(GlobalStrings.Remove, OnRemoveMenuItemClick)
                };
            ImportedContacts = new ImportedContactCollection(WorkItem, new Contacter(WorkItem));
        }

        #endregion Constructors

        #region Properties

        public string SenderName => Email.SenderName;

        public string Subject
        {
            get { return Email.Subject; }
            set { Email.Subject = value; RaisePropertyChanged(); }
        }

        public string Salutation
        {
            get { return Email.Salutation; }
            set { Email.Salutation = value; RaisePropertyChanged(); }
        }

        public string Signature
        {
            get { return Email.Signature; }
            set { Email.Signature = value; RaisePropertyChanged(); }
        }

        public string PersonalMessage
        {
            get { return Email.PersonalMessage; }
            set { Email.PersonalMessage = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// Skips null entries, so the address in use is the first non-null one; it is null when
        /// there is none.
        /// </summary>
        public string EmailAddress => Emails.FirstOrDefault(e => e != null)?.Email;
        public ObservableCollection<InviteGuestMenuItemViewModel> MenuItems { get; }

        private void OnRemoveMenuItemClick(object data)
        {
            Emails.Remove(data as IEmailAddressViewModel);
        }

        private void OnEditMenuItemClick(object data)
        {
            // Menu data that is not an email view model is ignored.
            if (!(data is IEmailAddressViewModel emailViewModel))
                return;
            emailViewModel.IsEditMode = true;
        }

        public string NewEmail
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        #endregion Properties

        #region Own Properties

        /// <summary>
        /// Nothing in this class sets this value; it must be set from outside before CanContinue
        /// can be true.
        /// </summary>
        public bool AreEmailsValid
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public ObservableCollection<IEmailAddressViewModel> Emails { get; }

        public ImportedContactCollection ImportedContacts { get; }

        #endregion Own Properties

        #region Own

        public string ErrorMessage
        {
            get
            {
                // Checks run in order: a duplicate guest wins, then an invalid address, and
                // otherwise the required-fields message is returned, even when all fields are
                // filled.
                return EmailAddressAlreadyInGuestList
                    ? GlobalStrings.EmailIsAlreadyPresentError
                    : (!AreEmailsValid
                        ? GlobalStrings.IncorrectEmailMessage
                        : GlobalStrings.InvitationEmailRequiredFieldsError);
            }
        }

        /// <summary>
        /// The personal message is optional, while the subject, salutation, signature and at least
        /// one non-null address are required.
        /// </summary>
        public bool CanContinue => !string.IsNullOrEmpty(this.Subject) &&
                                   !string.IsNullOrEmpty(this.Salutation) &&
                                   !string.IsNullOrEmpty(this.Signature) &&
                                   Emails.Any(e => e != null) &&
                                   AreEmailsValid &&
                                   !EmailAddressAlreadyInGuestList;

        /// <summary>
        /// These computed properties have no setters, so their change notifications must be raised
        /// by hand after anything they depend on changes.
        /// </summary>
        private void UpdateErrorMessage()
        {
            RaisePropertyChanged(nameof(CanContinue));
            RaisePropertyChanged(nameof(ErrorMessage));
        }

        private void UpdateSender()
        {
            // UpdateSender on the email may rewrite the sender-dependent text, so every bound text
            // property is re-announced afterwards.
            Email.UpdateSender(Sender);
            RaisePropertyChanged(nameof(SenderName));
            RaisePropertyChanged(nameof(Subject));
            RaisePropertyChanged(nameof(Salutation));
            RaisePropertyChanged(nameof(Signature));
            RaisePropertyChanged(nameof(PersonalMessage));
            RaisePropertyChanged(nameof(CanContinue));
        }

        private bool EmailAddressAlreadyInGuestList
        {
            get
            {
                if (EmailAddress == null)
                {
                    return false;
                }
                if (EmailAddress.Equals(InitialEmailAddress ?? string.Empty, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
                return WorkItem?.Services.Get<ITreeVaultSharingBaseService>()?.ContainsGuest(EmailAddress) == true;
            }
        }

        #endregion Own

        #region FindPersonCommand

        public ICommand FindPersonCommand => Get<ICommand>() ?? CreateCommand(FindPersonExecute);

        private void FindPersonExecute()
        {
            try
            {
                // Opens the find-person dialog as a child work item of the active one. The
                // controller's Person is cleared first, so a non-null value after Run means a
                // choice was made. Any exception is swallowed and leaves the sender unchanged.
                var workItemActivationSvc = WorkItem.Services.Get<IWorkItemActivationService>(true) as WorkItemActivationService;
                var workItem = workItemActivationSvc.ActiveWorkItem.WorkItems.AddNew<ControlledWorkItem<FindPersonDialogController>>();
                workItem.Controller.Person = null;
                workItem.Run();
                if (workItem.Controller.Person != null)
                {
                    Sender = workItem.Controller.Person;
                    UpdateSender();
                }
            }
            catch (Exception ex)
            {
            }
        }

        #endregion FindPersonCommand

        #region HelpCommand

        public ICommand HelpCommand => Get<ICommand>() ?? CreateCommand(HelpExecute);

        private void HelpExecute()
        {
        }

        #endregion HelpCommand

        #region PreviewCommand

        public ICommand PreviewCommand => Get<ICommand>() ?? CreateCommand(PreviewExecute);

        private async void PreviewExecute()
        {
            // Refreshes the validation notifications and stops if the form is incomplete. A true
            // result from the preview dialog goes through SendExecute, which validates again and
            // then closes this dialog.
            UpdateErrorMessage();
            if (!CanContinue)
                return;
            try
            {
                var vm = new InvitationEmailPreviewViewModel2(Email) { OwnerHandle = Handle };
                var dialog = new InvitationEmailPreviewWindow2("HTML") { DataContext = vm };
                // Waits 300 ms before opening the preview window.
                await Task.Delay(300);
                if (dialog.ShowDialog() == true)
                {
                    SendExecute();
                }
            }
            catch (Exception ex)
            {
            }
        }

        #endregion PreviewCommand

        #region SendCommand

        public ICommand SendCommand => Get<ICommand>() ?? CreateCommand(SendExecute);

        private async void SendExecute()
        {
            UpdateErrorMessage();
            if (!CanContinue)
                return;
            try
            {
                await Task.Delay(300);
                // Closes with true, which reports to the dialog host that the invitation should be
                // sent.
                CloseRequest?.Invoke(this, true);
            }
            catch
            {
            }
        }

        #endregion SendCommand

        #region CancelCommand

        public ICommand CancelCommand => Get<ICommand>() ?? CreateCommand(CancelExecute);

        private void CancelExecute()
        {
            CloseRequest?.Invoke(this, false);
        }

        #endregion CancelCommand

        #region IDialogViewModel

        public IntPtr OwnerHandle { get; set; }

        public IntPtr Handle { get; set; }

        public event EventHandler<bool?> CloseRequest;

        public void OnDialogClosed()
        {
        }

        public void OnDialogShown()
        {
            // Refreshes validation so the initial state shows at once, then loads the default
            // contacts, which are the Windows contacts.
            UpdateErrorMessage();
            ImportedContacts.LoadDefaultContacts();
        }

        #endregion IDialogViewModel

        #region AddEmailsCommand

        public ICommand AddEmailsCommand => Get<ICommand>() ?? CreateCommand(AddEmailsExecute);

        /// <summary>
        /// The chosen contact's address overwrites the first entry instead of being added as a new
        /// one. With no entries, the address is discarded, but validation is still refreshed.
        /// </summary>
        private void AddEmailsExecute()
        {
            var dlg = new ContactListDialog();
            var vm = new ContactListDialogViewModel(ImportedContacts, true) { OwnerHandle = Handle };
            dlg.DataContext = vm;
            if (dlg.ShowDialog() == true && vm.SelectedItem != null)
            {
                var ev = Emails.FirstOrDefault();
                if (ev != null)
                {
                    ev.Email = vm.SelectedItem.Address;
                }
                UpdateErrorMessage();
            }
        }

        #endregion AddEmailsCommand
    }
}
