/*
 * Backs the dialog that sends invitations to view a tree. Recipients come from Emails, the
 * committed entries, and from NewEmail, the text still being typed. Any change to the collection,
 * or to an entry's edit state or address, reruns validation: this rebuilds ValidationMessage and
 * re-queries SendCommand. Validation rejects the tree owner's address, addresses already held by
 * guests, and addresses repeated across NewEmail and Emails, all compared ignoring case. Entry
 * names are filled in from ImportedContacts by address, both when entries are added and when that
 * collection changes. Send stays disabled until OnDialogShown sets Subject.
 */
using FTM.Shared;
using FTM.Shared.Helpers;
using FTM.Shared.RelayCommands;
using FTM.Shared.Services.MessageBoxService;
using FTM.Shared.ViewModels;
using FTM.UI.Common.Helpers;
using FTM.UI.Common.Services;
using FTM.UI.Common.TreeVaultInviteGuest.Controls;
using FTM.UI.Common.ValidationRules;
using Microsoft.Practices.CompositeUI;
using MyFamily.Shared.Interfaces;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Data;
using System.Windows.Input;
using HelpNavigator = System.Windows.Forms.HelpNavigator;

namespace FTM.UI.Common.TreeVaultInviteGuest.ViewModels
{
	public class SendInvitationEmailViewModel : ViewModelBase, IDialogViewModel
	{
		private readonly WorkItem _workItem;
		private ITreeVaultSharingService _treeVaultSharingService;

		public SendInvitationEmailViewModel(WorkItem workItem)
		{
			_workItem = workItem;
			// The base service from the work item is cast to the sharing interface that exposes
			// TreeInfo and Guests. An explicit cast throws if the object does not implement it.
			_treeVaultSharingService = (ITreeVaultSharingService)workItem.Services.Get<ITreeVaultSharingBaseService>();

			Emails = new ObservableCollection<IEmailAddressViewModel>();
			// The default collection view relays the collection's changes, so
			// Emails_CollectionChanged sees every add and remove on Emails.
			CollectionViewSource.GetDefaultView(Emails).CollectionChanged += Emails_CollectionChanged;

			MenuItems = new ObservableCollection<InviteGuestMenuItemViewModel>(new InviteGuestMenuItemViewModel[]
			{
				new InviteGuestMenuItemViewModel(GlobalStrings.EditAddress, OnEditMenuItemClick),
				new InviteGuestMenuItemViewModel(GlobalStrings.RemoveAddress, OnRemoveMenuItemClick)
			});
			// TreeInfo stays null without the service, and ContainsTreeOwnerEmail then reports no
			// owner match.
			TreeInfo = _treeVaultSharingService?.TreeInfo;
			EmailPreview = new InvitationEmailPreviewViewModel(workItem);
			ImportedContacts = new ImportedContactCollection(workItem);
			ImportedContacts.ContactsChanged += ImportedContacts_ContactsChanged;
		}

		#region Events

		public event EventHandler<bool?> CloseRequest;

		public event EventHandler<Action> InvokeInUIThreadRequest;

		#endregion Events

		#region Public Properties

		public IntPtr OwnerHandle { get; set; }

		public IntPtr Handle { get; set; }

		public ObservableCollection<InviteGuestMenuItemViewModel> MenuItems { get; }

		public ObservableCollection<IEmailAddressViewModel> Emails { get; }

		public System.Collections.Generic.IReadOnlyCollection<PersonViewModel> Guests => _treeVaultSharingService.Guests;

		public TreeInfoViewModel TreeInfo {get; set;}

		public InvitationEmailPreviewViewModel EmailPreview { get; }

		public ImportedContactCollection ImportedContacts { get; set; }

		public string NewEmail
		{
			get { return Get<string>(); }
			set
			{
				Set(value);
			}
		}

		public bool AreEmailsValid
		{
			get { return Get<bool>(); }
			set
			{
				// The value is stored before UpdateValidationMessage and CanSendExecute run,
				// because both read AreEmailsValid.
				Set(value);
				UpdateValidationMessage();
				SendCommand?.RaiseCanExecuteChanged();
			}
		}

		public string TreeName
		{
			get
			{
				// Falls back to "..." when the tree file path yields no usable name, so the
				// subject line never has an empty tree name.
				var name = FileUtils.GetFileNameWithoutExtension(FileUtils.FtmTreeDataFilePath);
				return !string.IsNullOrWhiteSpace(name) ? name : "...";
			}
		}

		public string Subject { get; private set; }

		public string PersonalMessage { get; private set; }

		public FormatedText ValidationMessage
		{
			get { return Get<FormatedText>(); }
			private set { Set(value); }
		}

		#endregion Public Properties

		#region Private Implementation

		/// <summary>
		/// Removed entries are unhooked so that later edits to them no longer trigger validation.
		/// The message is recomputed and new entries are hooked before Send is re-queried.
		/// </summary>
		private void Emails_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.OldItems != null)
			{
				foreach (var item in e.OldItems)
				{
					if (item is IEmailAddressViewModel itemViewModel)
					{
						itemViewModel.PropertyChanged -= ItemData_PropertyChanged;
					}
				}
			}
			UpdateValidationMessage();
			if (e.NewItems != null)
			{
				foreach (var item in e.NewItems)
				{
					if (item is IEmailAddressViewModel itemViewModel)
					{
						itemViewModel.PropertyChanged += ItemData_PropertyChanged;
					}
				}
			}
			SendCommand.RaiseCanExecuteChanged();
		}

		private void ItemData_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var itemViewModel = sender as IEmailAddressViewModel;
			if (itemViewModel != null)
			{
				// Leaving edit mode re-resolves the trimmed address through GetContact. If it
				// matches an imported contact, that contact's name and address replace the entry's
				// values; otherwise, the existing name is kept.
				if (e.PropertyName == nameof(itemViewModel.IsEditMode) && !itemViewModel.IsEditMode)
				{
					var contact = GetContact(itemViewModel.Email?.Trim());
					itemViewModel.Name = contact.Name ?? itemViewModel.Name;
					itemViewModel.Email = contact.Email;
				}

				// While an entry is still being edited, each change to its Email refreshes the
				// Send state and the message.
				if (itemViewModel.IsEditMode && e.PropertyName == nameof(itemViewModel.Email))
				{
					SendCommand?.RaiseCanExecuteChanged();
					UpdateValidationMessage();
				}
			}
		}

		private void UpdateValidationMessage()
		{
			FormatedText vm = null;
			StringBuilder message = null;
			if (!string.IsNullOrWhiteSpace(NewEmail))
			{
				var isSeparated = NewEmail.IndexOfAny(EmailAddressesInput.EmailSplitChars) >= 0;
				if (isSeparated && !AreEmailsValid)
				{
					var invalidEmail = NewEmail.Split(EmailAddressesInput.EmailSplitChars).FirstOrDefault(e => !string.IsNullOrWhiteSpace(e) && !EmailValidationRule.IsEmailAddressValid(e));
					if (invalidEmail != null)
					{
						message = message ?? new StringBuilder();
						vm = vm ?? new FormatedText();
						message.Append(GlobalStrings.SendInvitationEmail_InvalidEmailMessage);
						vm.Values = new string[] { invalidEmail };
					}
				}
			}
			
			if (ContainsTreeOwnerEmail())
			{
				message = message ?? new StringBuilder();
				message.Append(GlobalStrings.YouCantInviteYourself);
			}

			var duplicates = FindEmailDuplicates();

			if (duplicates.Count > 0)
			{
				message = message ?? new StringBuilder();
				if (message.Length > 1)
				{
					message.Append(" ");
				}
				vm = new FormatedText();
				message.Append(GlobalStrings.ThisEmailDuplicatedOrAlreadyInvitedFormatEmail);
				vm.Values = new string[]
				{
					duplicates.First()
				};
			}

			if(vm != null || message != null)
			{
				vm = vm ?? new FormatedText();
				vm.Format = message?.Length > 0 ? message.ToString() : string.Empty;
				ValidationMessage = vm;
				return;
			}

			ValidationMessage = null;
		}

		private bool ContainsTreeOwnerEmail()
		{
			if (TreeInfo == null)
			{
				// no data
				return false;
			}

			// A null entry is skipped, and the owner is matched against committed entries first,
			// ignoring case.
			var hasDuplicate = Emails
				.Where(i => i != null)
				.Any(x => x.Email.Equals(TreeInfo.OwnerEmail, StringComparison.OrdinalIgnoreCase));
			
			// NewEmail counts only when it is non-blank and AreEmailsValid holds.
			if (!hasDuplicate && AreEmailsValid && !string.IsNullOrWhiteSpace(NewEmail))
			{
				return TreeInfo.OwnerEmail?.Equals(NewEmail, StringComparison.OrdinalIgnoreCase) == true;
			}
			return hasDuplicate;
		}

		/// <summary>
		/// Checks only that the address is non-empty and belongs to neither the owner nor an
		/// existing guest; it does not check syntax.
		/// </summary>
		private bool IsEmailValid(string email)
		{
			if (string.IsNullOrEmpty(email))
			{
				return false;
			}

			return !email.Equals(TreeInfo?.OwnerEmail, StringComparison.OrdinalIgnoreCase)
				&& !Guests.Any(y => !string.IsNullOrEmpty(y.PersonEmail) && email.Equals(y.PersonEmail, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// Returns key - duplicated email
		/// </summary>
		private System.Collections.Generic.List<string> FindEmailDuplicates()
		{
			var list = new System.Collections.Generic.List<string>();
			if (!string.IsNullOrEmpty(NewEmail) && AreEmailsValid)
			{
				if (!NewEmail.Equals(TreeInfo?.OwnerEmail, StringComparison.OrdinalIgnoreCase))
				{
					list.Add(NewEmail);
				}
			}

			list.AddRange(Emails
				.Where(x => x != null)
				.Select(x => x.Email)
			);

			var dupEmails = list.GroupBy(i => i, StringComparer.OrdinalIgnoreCase)
							.Where(g => g.Count() > 1)
							.Select(g => g.Key);

			return list.Where(x => Guests.Any(y => !string.IsNullOrEmpty(y.PersonEmail) && y.PersonEmail.Equals(x, StringComparison.OrdinalIgnoreCase)))
						.Union(dupEmails).ToList();
		}
		#endregion Private Implementation

		#region Command - HelpCommand

		public ICommand HelpCommand
		{
			get { return Get<ICommand>() ?? CreateCommand(HelpExecute); }
		}

		private void HelpExecute()
		{
			try
			{
				HelpUtility.ShowHelp(Utils.GetHelpFilePath(), HelpNavigator.Topic, "c_Plan/Inviting_people_to_view_your_tree.htm");
			}
			catch (Exception)
			{
			}
		}

		#endregion Command - HelpCommand

		#region Command - CancelCommand

		public ICommand CancelCommand
		{
			get { return Get<ICommand>() ?? CreateCommand(CancelExecute); }
		}

		private void CancelExecute()
		{
			if (IsCancelApproved())
			{
				CloseRequest?.Invoke(this, false);
			}
		}

		private bool IsCancelApproved()
		{
			// The dialog closes without a prompt when there are no entries and no typed text.
			if (Emails.All(x => x == null) && string.IsNullOrEmpty(NewEmail))
				return true;

			var buttonBack = MessageBoxButtonFactory.CreateClosingButton(GlobalStrings.GoBackCaption, null, ButtonInfo.HorizontalAlignment.Right);
			var buttonClose = MessageBoxPredefinedButtonInfoFactory.CreateClose(null, ButtonInfo.HorizontalAlignment.Right);
			// Only a result that is the same Close button instance approves cancelling. Go back,
			// or any other result, keeps the dialog open.
			return ReferenceEquals(buttonClose, FTMMessageBox.ShowAlertWithTwoButtons(_workItem,
				GlobalStrings.SendInvitationEmail_WindowTitle,
				buttonClose, buttonBack, buttonBack,
				GlobalStrings.SendInvitationEmail_InvitationsNotSentTitle,
				GlobalStrings.SendInvitationEmail_InvitationsNotSentBody,
				Handle,
				FTM.Shared.Services.MessageBoxService.Image.Warning));
		}

		#endregion Command - CancelCommand

		#region Command - SendCommand

		public RelayCommand SendCommand
		{
			get { return Get<RelayCommand>() ?? CreateCommand(SendExecute, CanSendExecute); }
		}

		private bool CanSendExecute()
		{
			// Subject is empty until OnDialogShown sets it, so Send starts disabled.
			if (string.IsNullOrWhiteSpace(Subject))
				return false;

			if (!AreEmailsValid)
				return false;

			// Example: with no entries and an empty NewEmail, emailValid becomes false on the else
			// branch, so there is nothing to send.
			var emailValid = string.IsNullOrEmpty(NewEmail) || IsEmailValid(NewEmail);
			var _emails = Emails.Where(i => i != null).Select(i => i.Email);
			if (emailValid)
			{
				if (_emails.Any())
				{
					emailValid &= _emails.All(email => !email.Equals(TreeInfo?.OwnerEmail, StringComparison.OrdinalIgnoreCase));
					if (emailValid)
					{
						emailValid &= FindEmailDuplicates()?.Count == 0;
					}
				}
				else
				{
					emailValid = !string.IsNullOrWhiteSpace(NewEmail);
				}
			}
			return emailValid;
		}

		private void SendExecute()
		{
			// A still-typed address that passes IsEmailValid is lowercased and added as an entry
			// before closing, so it ends up in Emails with the other recipients.
			if (IsEmailValid(NewEmail))
				Emails.Add(GetContact(NewEmail.ToLower()));
			CloseRequest?.Invoke(this, true);
		}

		#endregion Command - SendCommand

		#region Command - AddEmailsCommand

		public ICommand AddEmailsCommand
		{
			get { return Get<ICommand>() ?? CreateCommand(AddEmailsExecute); }
		}

		private void AddEmailsExecute()
		{
			var dlg = new ContactListDialog();
			// The picker opens in multi-selection mode over the same ImportedContacts, so the
			// selections made there are read back from its items.
			var dlgViewModel = new ContactListDialogViewModel(ImportedContacts)
			{
				OwnerHandle = Handle
			};
			dlg.DataContext = dlgViewModel;
			var result = dlg.ShowDialog();
			if (result == true)
			{
				// Filter out selected contacts that already exist in Emails
				var distinctEmails = ImportedContacts.Items
					.Where(i => i.IsSelected && !Emails.Any(e => e != null && e.Email.Equals(i.Address, StringComparison.OrdinalIgnoreCase)))
					.Select(i => i.Address)
					.ToArray();

				InsertEmails(distinctEmails);
			}
		}

		#endregion Command - AddEmailsCommand

		#region Command - RemoveEmailCommand

		private void OnRemoveMenuItemClick(object data)
		{
			Emails.Remove(data as IEmailAddressViewModel);
		}

		#endregion Command - RemoveEmailCommand

		#region Command - EditEmailCommand

		private void OnEditMenuItemClick(object data)
		{
			var editModeItemData = data as IEmailAddressViewModel;
			if (editModeItemData == null)
				return;
			// Only the later change back to false makes ItemData_PropertyChanged re-resolve the
			// entry against the contacts.
			editModeItemData.IsEditMode = true;
		}
		#endregion Command - EditEmailCommand


		#region IDialogViewModel implementation

		void IDialogViewModel.OnDialogShown()
		{
			// Subject is set without notification, so Send is re-queried explicitly afterwards.
			Subject = string.Format(GlobalStrings.SendInvitationEmail_DefaultSubjectFormat, TreeName);
            ImportedContacts.LoadDefaultContacts();
			SendCommand.RaiseCanExecuteChanged();
        }

		void IDialogViewModel.OnDialogClosed()
		{
		}

		#endregion IDialogViewModel implementation

		private void InsertEmails(string[] emails)
		{
			// The HashSet uses case-sensitive comparison, so this pass drops exact repeats within
			// the batch; a null entry counts as "".
			var existedEmails = new System.Collections.Generic.HashSet<string>(Emails.Count > 0
				? Emails.Select(vm => vm?.Email ?? string.Empty) : Enumerable.Empty<string>());
			foreach (var email in emails)
			{
				var vm = GetContact(email);
				var itemEmail = vm.Email ?? string.Empty;
				if (!existedEmails.Contains(itemEmail))
				{
					Emails.Add(vm);
					existedEmails.Add(itemEmail);
				}
			}
		}

		/// <summary>
		/// Entries still without a name take the name of the contact that matches their address.
		/// </summary>
		private void ImportedContacts_ContactsChanged(object sender, EventArgs e)
		{
			foreach(var item in Emails)
			{
				if(item != null && string.IsNullOrEmpty(item.Name))
				{
					var contact = GetContact(item.Email);
					item.Name = contact.Name;
				}
			}
		}

		private EmailAddressViewModel GetContact(string email)
		{
			var emailAddress = new EmailAddressViewModel(email);
			if(string.IsNullOrEmpty(emailAddress.Name))
			{
				var contact = ImportedContacts.Items.FirstOrDefault(c => string.Equals(c.Address, email, StringComparison.OrdinalIgnoreCase));
				if(contact != null)
				{
					emailAddress.Name = contact.Name;
					emailAddress.Email = contact.Address;
				}
			}

			return emailAddress;
		}
	}
}
