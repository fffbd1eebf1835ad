using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI;
using MyFamily.Shared.Contacts;
using MyFamily.Shared;
using FTM.Shared;
using FTM.Shared.Services;
using FTM.UI.Common;
using FTM.UI.Common.Services;
using FTM.UI.Common.Helpers;
using FTM.Shared.Services.MessageBoxService;
using FTM.UI.Common.TreeVaultInviteGuest.Controls;
using FTM.Shared.ViewModels;
using FTM.UI.Common.ValidationRules;
using FTM.Shared.Helpers;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common.TreeVaultInviteGuest.ViewModels
{
	public class SendInvitationEmailViewModel : ViewModelBase, IDialogViewModel
	{
		#region members
		private readonly WorkItem _workItem;

		private ITreeVaultSharingService _treeVaultSharingService;

		#endregion

		#region constructors

		public SendInvitationEmailViewModel(WorkItem workItem)
		{
			this._workItem = workItem;
			// A null service leaves TreeInfo null below. Guests, however, reads the service
			// directly.
			_treeVaultSharingService = (ITreeVaultSharingService)workItem.Services.Get<ITreeVaultSharingBaseService>();

			this.Emails = new ObservableCollection<IEmailAddressViewModel>();

			CollectionViewSource.GetDefaultView(this.Emails).CollectionChanged += Emails_CollectionChanged;

			this.MenuItems = new ObservableCollection<InviteGuestMenuItemViewModel>()
			{
				new InviteGuestMenuItemViewModel(GlobalStrings.EditAddress, OnEditMenuItemClick),
				new InviteGuestMenuItemViewModel(GlobalStrings.RemoveAddress, OnRemoveMenuItemClick),
			};

			this.TreeInfo = _treeVaultSharingService?.TreeInfo;
			this.EmailPreview = new InvitationEmailPreviewViewModel(workItem);

			var contacter = new Contacter(_workItem);
			this.ImportedContacts = new ImportedContactCollection(_workItem, contacter, ContactGrouping.Default);

			this.ImportedContacts.ContactsChanged += ImportedContacts_ContactsChanged;
		}
		#endregion

		#region public properties

		#region IDialogViewModel Members
		public IntPtr OwnerHandle { get; set; }

		public IntPtr Handle { get; set; }

		/// <summary>
		/// Fires when dialog close is requested.
		/// </summary>
		/// <param name="dialogResult">
		/// New value of DialogResult property.
		/// </param>
		public event EventHandler<bool?> CloseRequest;

		/// <summary>
		/// Event is invoked when new InvokeInUIThreadRequestEventArgs  object is instantiated in some thread.
		/// </summary>
		public event EventHandler<Action> InvokeInUIThreadRequest;
		#endregion

		/// <summary>
		/// Gets the menu items.
		/// </summary>
		/// <value>
		/// The menu items.
		/// </value>
		public ObservableCollection<InviteGuestMenuItemViewModel> MenuItems { get; }

		/// <summary>
		/// Gets the emails.
		/// </summary>
		/// <value>
		/// The emails.
		/// </value>
		public ObservableCollection<IEmailAddressViewModel> Emails { get; }

		/// <summary>
		/// Gets the Guests.
		/// </summary>
		public IReadOnlyCollection<PersonViewModel> Guests
		{
			get { return _treeVaultSharingService.Guests; }
		}

		/// <summary>
		/// Gets the UsedEmails in Guests.
		/// </summary>
		private HashSet<string> UsedEmailsInGuests
		{
			get 
			{
				// The set compares case-sensitively and is rebuilt on every read.
				return new HashSet<string>(_treeVaultSharingService.Guests.Where(x => !string.IsNullOrEmpty(x.PersonEmail)).Select(x => x.PersonEmail));
			}
		}

		/// <summary>
		/// Gets the tree information.
		/// </summary>
		/// <value>
		/// The tree information.
		/// </value>
		public TreeInfoViewModel TreeInfo { get; set; }

		/// <summary>
		/// Gets the email preview.
		/// </summary>
		/// <value>
		/// The email preview.
		/// </value>
		public InvitationEmailPreviewViewModel EmailPreview { get; }

		/// <summary>
		/// Gets or sets the imported contacts.
		/// </summary>
		/// <value>
		/// The imported contacts.
		/// </value>
		/// <remarks>It must be hold and reused
		/// otherwise each time it is accessed it
		/// looks for contacts inside users machines (and this takes usually several seconds...).</remarks>
		public ImportedContactCollection ImportedContacts { get; set; }

		/// <summary>
		/// Gets or sets the new email.
		/// </summary>
		/// <value>
		/// The new email.
		/// </value>
		public string NewEmail
		{
			get { return Get<string>(); }
			set { Set(value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether [are emails valid].
		/// </summary>
		/// <value>
		/// <c>true</c> if [are emails valid]; otherwise, <c>false</c>.
		/// </value>
		public bool AreEmailsValid
		{
			get { return Get<bool>(); }
			// This setter re-runs validation and refreshes the Send state, because several rules
			// consult this flag.
			set
			{
				Set(value);
				UpdateValidationMessage();
				SendCommand?.RaiseCanExecuteChanged();
			}
		}

		/// <summary>
		/// Gets the name of the tree.
		/// </summary>
		/// <value>
		/// The name of the tree.
		/// </value>
		public string TreeName
		{
			get
			{
				string result = FileUtils.GetFileNameWithoutExtension(FileUtils.FtmTreeDataFilePath);
				// "..." is shown when no tree file name is available.
				return string.IsNullOrWhiteSpace(result) ? "..." : result;
			}
		}

		/// <summary>
		/// Gets the subject.
		/// </summary>
		/// <value>
		/// The subject.
		/// </value>
		public string Subject { get; private set; }

		/// <summary>
		/// Gets the personal message.
		/// </summary>
		/// <value>
		/// The personal message.
		/// </value>
		public string PersonalMessage { get; private set; }

		/// <summary>
		/// Gets the validation message.
		/// </summary>
		/// <value>
		/// The validation message.
		/// </value>
		public FormatedText ValidationMessage
		{
			get { return Get<FormatedText>(); }
			private set { Set(value); }
		}
		#endregion

		#region methods

		/// <summary>
		/// Handlers are moved from removed items to added ones so edits to an entry keep
		/// re-validating. Validation runs after removal so removed entries no longer count.
		/// </summary>
		private void Emails_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.OldItems != null)
			{
				// Remove event handlers.
				foreach (var item in e.OldItems)
				{
					var itemModel = item as IEmailAddressViewModel;
					if (itemModel != null)
					{
						itemModel.PropertyChanged -= ItemData_PropertyChanged;
					}
				}
			}
			UpdateValidationMessage();
			if (e.NewItems != null)
			{
				// Add event handlers.
				foreach (var item in e.NewItems)
				{
					var itemModel = item as IEmailAddressViewModel;
					if (itemModel != null)
					{
						itemModel.PropertyChanged += ItemData_PropertyChanged;
					}
				}
			}
			SendCommand.RaiseCanExecuteChanged();
		}

		private void ItemData_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var emailAddressViewModel = sender as IEmailAddressViewModel;
			if (emailAddressViewModel != null)
			{
				// When editing ends, the entry is matched against imported contacts and takes
				// their address casing and name. Setting Email here does not re-enter the branch
				// below, because IsEditMode is already false.
				if (e.PropertyName == nameof(emailAddressViewModel.IsEditMode) && !emailAddressViewModel.IsEditMode)
				{
					// Check contact name/email after editing email. Update automatically.
					var contactContainer = GetContact(emailAddressViewModel.Email?.Trim());
					// The current name is kept only when the lookup yields a null name.
					emailAddressViewModel.Name = contactContainer.Name ?? emailAddressViewModel.Name;
					emailAddressViewModel.Email = contactContainer.Email;
				}

				// While an entry is being edited, each change to its address re-runs validation
				// and refreshes the Send state.
				if (emailAddressViewModel.IsEditMode && e.PropertyName == nameof(emailAddressViewModel.Email))
				{
					SendCommand?.RaiseCanExecuteChanged();
					UpdateValidationMessage();
				}
			}
		}

		private void UpdateValidationMessage()
		{
			FormatedText validationMessage = null;
			StringBuilder errorMessage = null;

			// Update email errormessage.
			if (!String.IsNullOrWhiteSpace(this.NewEmail) && this.NewEmail.IndexOfAny(EmailAddressesInput.EmailSplitChars) >= 0)
			{
				if (!this.AreEmailsValid)
				{
					var firstInvalidItem = this.NewEmail.Split(EmailAddressesInput.EmailSplitChars).FirstOrDefault(
						e => !String.IsNullOrWhiteSpace(e) && !EmailValidationRule.IsEmailAddressValid(e));
					if (firstInvalidItem != null)
					{
						errorMessage = errorMessage ?? new StringBuilder();
						validationMessage = validationMessage ?? new FormatedText();

						errorMessage.Append(GlobalStrings.SendInvitationEmail_InvalidEmailMessage);
						validationMessage.Values = new string[] { firstInvalidItem };
					}
				}
			}

			if (ContainsTreeOwnerEmail())
			{
				errorMessage = errorMessage ?? new StringBuilder();
				errorMessage.Append(GlobalStrings.YouCantInviteYourself);
			}

			// Update duplicate emails errormessage.
			var emailDuplicates = FindEmailDuplicates();
			if (emailDuplicates.Count > 0)
			{
				errorMessage = errorMessage ?? new StringBuilder();
				if (errorMessage.Length > 1)
				{
					errorMessage.Append(' ');
				}

				// A duplicate message replaces any earlier formatted value, so the shown value is
				// always the first duplicate.
				validationMessage = new FormatedText();

				errorMessage.Append(GlobalStrings.ThisEmailDuplicatedOrAlreadyInvitedFormatEmail);
				validationMessage.Values = new string[] { emailDuplicates.First() };
			}

			// A null message clears the display when no rule fails.
			if (validationMessage != null || errorMessage != null)
			{
				validationMessage = validationMessage ?? new FormatedText();
				validationMessage.Format = errorMessage?.Length > 0 ? errorMessage.ToString() : string.Empty;
				ValidationMessage = validationMessage;
			}
			else
			{
				ValidationMessage = null;
			}
		}

		private bool ContainsTreeOwnerEmail()
		{
			if (TreeInfo == null) return false;

			var containsEmail = Emails.Where(i => i != null).Any(x => x.Email.Equals(TreeInfo.OwnerEmail, StringComparison.OrdinalIgnoreCase));

			// The typed text is compared with the owner only when it is non-blank and marked
			// valid.
			if (!containsEmail && AreEmailsValid && !string.IsNullOrWhiteSpace(NewEmail))
			{
				return TreeInfo.OwnerEmail?.Equals(NewEmail, StringComparison.OrdinalIgnoreCase) ?? false;
			}

			return containsEmail;
		}

		private bool IsEmailValid(string email)
		{
			if (string.IsNullOrEmpty(email))
				return false;

			//Check if it is TreeOwner email
			if (email.Equals(TreeInfo?.OwnerEmail, StringComparison.OrdinalIgnoreCase))
				return false;

			bool result = !Guests.Any(y => !String.IsNullOrEmpty(y.PersonEmail) && email.Equals(y.PersonEmail, StringComparison.OrdinalIgnoreCase));

			return result;
		}

		// Returns list of the emails which are duplicated inside the email list.
		private List<string> FindEmailDuplicates()
		{
			var allEmails = new List<string>();

			// The typed text counts only once it is a valid address. The owner's address is left
			// out here because ContainsTreeOwnerEmail reports it separately.
			if (!string.IsNullOrEmpty(NewEmail) && AreEmailsValid)
			{
				//Allow Tree Owner Email to be used to send Sharing invitation
				if (!NewEmail.Equals(TreeInfo?.OwnerEmail, StringComparison.OrdinalIgnoreCase))
					allEmails.Add(NewEmail);
			}
			allEmails.AddRange(Emails.Where(x => !string.IsNullOrEmpty(x?.Email)).Select(x => x.Email));

			// Determines witch Emails are repeted in the email list
			var duplicates = allEmails.GroupBy(i => i, StringComparer.OrdinalIgnoreCase)
										.Where(g => g.Count() > 1)
										.Select(g => g.Key);

			// Also check Guests list
			var allGestEmails =  allEmails
				.Where(x => Guests.Any(y => !String.IsNullOrEmpty(y.PersonEmail) && y.PersonEmail.Equals(x, StringComparison.OrdinalIgnoreCase)))
				.Union(duplicates)
				.ToList();

			return allGestEmails;
		}



		/// <summary>
		/// Gets the help command.
		/// </summary>
		/// <value>
		/// The help command.
		/// </value>
		public ICommand HelpCommand
		{
			get
			{
				return Get<ICommand>() ??
						CreateCommand(HelpExecute);
			}
		}

		private void HelpExecute()
		{
			// Any failure opening help is ignored and the dialog stays open.
			try
			{
				HelpUtility.ShowHelp(Utils.GetHelpFilePath(), HelpNavigator.Topic, "c_Plan/Inviting_people_to_view_your_tree.htm");
			}
			catch (Exception) { }
		}

		/// <summary>
		/// Gets the cancel command.
		/// </summary>
		/// <value>
		/// The cancel command.
		/// </value>
		public ICommand CancelCommand
		{
			get
			{
				return Get<ICommand>() ??
						CreateCommand(CancelExecute);
			}
		}

		private void CancelExecute()
		{
			if (IsCancelApproved())
			{
				// Dialog close is requested.
				CloseRequest?.Invoke(this, false);
			}
		}

		/// <summary>
		/// The dialog closes without asking only when there are no entries and nothing is typed.
		/// Any choice other than the close button keeps it open.
		/// </summary>
		private bool IsCancelApproved()
		{
			//No changes were made
			if (Emails.All(x => x == null) && string.IsNullOrEmpty(NewEmail))
			{
				return true;
			}

			var leaveViewButton = MessageBoxButtonFactory.CreateClosingButton(GlobalStrings.GoBackCaption);
			var closeButton = MessageBoxPredefinedButtonInfoFactory.CreateClose();

			return FTMMessageBox.ShowAlertWithTwoButtons(_workItem, GlobalStrings.SendInvitationEmail_WindowTitle, closeButton, leaveViewButton, leaveViewButton,
										GlobalStrings.SendInvitationEmail_InvitationsNotSentTitle, GlobalStrings.SendInvitationEmail_InvitationsNotSentBody, Handle) == closeButton;
		}

		/// <summary>
		/// Gets the send command.
		/// </summary>
		/// <value>
		/// The send command.
		/// </value>
		public RelayCommand SendCommand
		{
			get
			{
				return Get<RelayCommand>() ??
						CreateCommand(SendExecute, CanSendExecute);
			}
		}

		/// <summary>
		/// Send needs a non-blank subject and valid typed text. When entries exist, none may be the
		/// owner and none may be a duplicate or a guest. When there are no entries, the typed text
		/// must not be blank.
		/// </summary>
		private bool CanSendExecute()
		{
			if (string.IsNullOrWhiteSpace(Subject))
				return false;

			if (!AreEmailsValid)
				return false;

			bool isValid = string.IsNullOrEmpty(NewEmail) || IsEmailValid(NewEmail);

			var emails = Emails.Where(i => i != null).Select(i => i.Email);

			if (isValid)
			{
				if (emails.Any())
				{
					isValid &= emails.All(email => !email.Equals(TreeInfo?.OwnerEmail, StringComparison.OrdinalIgnoreCase));

					if (isValid)
					{
						isValid &= FindEmailDuplicates()?.Count == 0;
					}
				}
				else
				{
					isValid = !string.IsNullOrWhiteSpace(NewEmail);
				}
			}

			return isValid;
		}

		private void SendExecute()
		{
			// An address that was typed but not yet added is appended lower-cased before closing,
			// so it is part of the result. Empty or rejected text is skipped.
			if(IsEmailValid(NewEmail))				
				Emails.Add(GetContact(NewEmail.ToLower()));

			// Dialog close is requested.
			CloseRequest?.Invoke(this, true);
		}

		/// <summary>
		/// Gets the add emails command.
		/// </summary>
		/// <value>
		/// The add emails command.
		/// </value>
		public ICommand AddEmailsCommand
		{
			get
			{
				return Get<ICommand>() ??
						CreateCommand(AddEmailsExecute);
			}
		}

		private void AddEmailsExecute()
		{
			var selectContactsDlg = new ContactListDialog();
			var vm = new ContactListDialogViewModel(ImportedContacts, false)
			{
				OwnerHandle = Handle,
			};
			selectContactsDlg.DataContext = vm;

			if (selectContactsDlg.ShowDialog() == true)
			{
				Dictionary<string, IContact> contactDictToAdd = new Dictionary<string, IContact>();

				// Contact IDs are de-duplicated, and the dictionary stops a contact that is
				// selected directly and also reached through a group from being added twice.
				foreach (var contactID in ImportedContacts.Items.Where(i => i.IsSelected).Select(i => i.ContactUID).Distinct())
				{
					var contactItem = ImportedContacts.GetContactByID(contactID);
					if (!string.IsNullOrEmpty(contactItem?.ProviderID))
					{
						if (!contactDictToAdd.TryGetValue(contactID, out IContact resultContact))
						{
							var selectedAsContactGroup = contactItem as IContactGroup;
							if (selectedAsContactGroup != null)
							{
								AddContactsFromGroup(selectedAsContactGroup, contactDictToAdd);
							}
							else
							{
								var selectedAsContact = contactItem as IContact;
								if (selectedAsContact != null)
								{
									contactDictToAdd.Add(contactID, selectedAsContact);
								}
							}
						}
					}
				}

				InsertContacts(contactDictToAdd);
			}
		}

		private void AddContactsFromGroup(IContactGroup contactGroup, Dictionary<string, IContact> contactDictToAdd)
		{
			// A null or empty group adds nothing.
			if ((contactGroup?.GroupContacts?.Count() ?? 0) == 0)
				return;

			foreach (var currentContactItem in contactGroup?.GroupContacts)
			{
				var providerID = currentContactItem?.ProviderID;
				if (!string.IsNullOrEmpty(providerID) && !contactDictToAdd.TryGetValue(providerID, out IContact resultContact))
				{
					// Nested groups are expanded recursively. An item that is both a group and a
					// contact is expanded and then also added itself.
					var selectedAsContactGroup = currentContactItem as IContactGroup;
					if (selectedAsContactGroup != null)
					{
						AddContactsFromGroup(selectedAsContactGroup, contactDictToAdd);
					}

					var selectedAsContact = currentContactItem as IContact;
					if (selectedAsContact != null)
					{
						contactDictToAdd.Add(providerID, selectedAsContact);
					}
				}
			}
		}

		private void OnRemoveMenuItemClick(object data)
		{
			Emails.Remove(data as IEmailAddressViewModel);
		}

		private void OnEditMenuItemClick(object data)
		{
			var model = data as IEmailAddressViewModel;
			if (model == null)
				return;

			model.IsEditMode = true;
		}

		void IDialogViewModel.OnDialogShown()
		{
			// The subject is set only when the dialog is shown, and Send stays disabled until then
			// because it requires a non-blank subject.
			this.Subject = string.Format(GlobalStrings.SendInvitationEmail_DefaultSubjectFormat, TreeName);

			// Contacts are loaded when the dialog is shown rather than in the constructor.
			this.ImportedContacts.LoadDefaultContacts();
			this.SendCommand.RaiseCanExecuteChanged();
		}

		void IDialogViewModel.OnDialogClosed()
		{
		}

		private void InsertContacts(Dictionary<string, IContact> contactDictToAdd)
		{
			// The set is keyed by ProviderID, so a contact already in the list is not added again.
			// Null entries contribute an empty key.
			var existEmailsSet = new HashSet<string>(Emails.Count > 0 ? Emails.Select(vm => (vm as EmailAddressViewModel)?.Contact?.ProviderID ?? string.Empty) : Enumerable.Empty<string>());
			foreach (var contact in contactDictToAdd.Values)
			{
				if (!string.IsNullOrEmpty(contact.ProviderID) && !existEmailsSet.Contains(contact.ProviderID))
				{
					string str = string.Empty;
					// The first address that no guest uses is taken, compared case-sensitively. If
					// every address is used, the entry gets an empty address.
					if (contact.EmailAddresses?.Any() == true)
					{
						foreach (var email in contact.EmailAddresses)
						{
							if (!UsedEmailsInGuests.Contains(email.Address) && string.IsNullOrEmpty(str))
								str = email.Address;
						}

					}
					var item = new EmailAddressViewModel
					{
						Name = contact.Name.DisplayName,
						Email = str,
						Contact = contact,
						Phone = contact.Phones?.FirstOrDefault() ?? string.Empty,
					};

					Emails.Add(item);
					existEmailsSet.Add(contact.ProviderID);
				}
			}
		}

		private void InsertEmails(string[] emails)
		{
			// Duplicates are compared after the contact lookup, on the exact address string.
			var existEmailsSet = new HashSet<string>(Emails.Count > 0 ? Emails.Select(vm => vm?.Email ?? string.Empty) : Enumerable.Empty<string>());

			foreach (var email in emails)
			{
				EmailAddressViewModel vm = GetContact(email);

				var newEmail = vm.Email ?? string.Empty;
				if (!existEmailsSet.Contains(newEmail))
				{
					Emails.Add(vm);
					existEmailsSet.Add(newEmail);
				}
			}
		}

		/// <summary>
		/// After imported contacts change, entries that still lack a name are looked up again. Only
		/// the name is filled in, never the address.
		/// </summary>
		private void ImportedContacts_ContactsChanged(object sender, EventArgs e)
		{
			// When Importing contackts, search contact is executed (which choices imported over the previous one). 
			// It was necessary to do the search a second time to obtain all the imported contacts to search again and update the name
			foreach (var emailsItem in Emails)
			{
				if (emailsItem != null && string.IsNullOrEmpty(emailsItem.Name))
				{
					var itemContainer = GetContact(emailsItem.Email);
					emailsItem.Name = itemContainer.Name;
				}
			}
		}

		private EmailAddressViewModel GetContact(string email)
		{
			var vm = new EmailAddressViewModel(email);

			if (string.IsNullOrEmpty(vm.Name))
			{
				var contact = ImportedContacts.Items.FirstOrDefault(c => string.Equals(c.Address, email, StringComparison.OrdinalIgnoreCase));

				if (contact != null)
				{
					vm.Name = contact.Name;
					vm.Email = contact.Address;
				}
			}

			return vm;
		}
		#endregion
	}
}
