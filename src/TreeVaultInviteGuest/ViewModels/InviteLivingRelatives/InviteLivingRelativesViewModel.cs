/*
 * Backs a dialog for choosing living relatives to invite as guests of a shared tree and collecting
 * an email address for each. When the dialog is shown, candidate people are loaded in the
 * background, skipping existing guests. The user can add more people through a people picker, hide
 * or remove rows, and check the ones to invite. Each row's email, check and edit events feed one
 * validation pass that blocks Continue on a self-invite or on a repeated or already-invited
 * address. Hidden people are stored in database settings, and the dialog closes through
 * CloseRequest with true for Continue or false for a confirmed cancel.
 */
using FTM.Data;
using FTM.Data.NextDB;
using FTM.Data.NextDB.Managers;
using FTM.Shared;
using FTM.Shared.Helpers;
using FTM.Shared.Services;
using FTM.Shared.ViewModels;
using FTM.Shared.Wpf.Services;
using FTM.UI.Common.Helpers;
using FTM.UI.Common.PeopleCollection.Views.PeopleCollectionListView;
using FTM.UI.Common.Services;
using FTM.UI.Common.TreeVaultInviteGuest.Controls;
using FTM.UI.Common.ValidationRules;
using Microsoft.Practices.CompositeUI;
using MyFamily.Shared;
using MyFamily.Shared.Contacts;
using MyFamily.Shared.Interfaces;
using MyFamily.Windows.Experiment.UI.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using SlideShowViewModel = FTM.UI.Common.Slideshows.ViewModels.SlideShowViewModel;

namespace FTM.UI.Common.TreeVaultInviteGuest.ViewModels.InviteLivingRelatives
{
	/// <summary>
	/// The hosting dialog closes the window and dispatches to the UI thread through the
	/// IDialogViewModel members; people are loaded only after it calls OnDialogShown.
	/// </summary>
	public class InviteLivingRelativesViewModel : ViewModelBase, IDialogViewModel
	{
		private readonly IDataService _dataService;
		private readonly WorkItem _workItem;
		private readonly ITreeVaultSharingService _treeVaultSharingService;

		/// <summary>
		/// Taken from the sharing service; when it is null the self-invite check always passes.
		/// </summary>
		public TreeInfoViewModel TreeInfo { get; set; }
		/// <summary>
		/// Raised after the people picker, carrying only the rows actually appended, so people
		/// already in the list are left out.
		/// </summary>
		public event EventHandler<IEnumerable<PersonContactsViewModel>> PersonsAdded;

		public InviteLivingRelativesViewModel(WorkItem workItem, ImportedContactCollection contacts)
		{
			_workItem = workItem;
			_dataService = workItem.Services.Get<IDataService>();
			Persons = new ObservableCollection<PersonContactsViewModel>();
			Persons.CollectionChanged += Persons_CollectionChanged;
			ImportedContacts = contacts;

			// This is a direct cast, so a registered service of another type throws here, while a
			// missing service leaves the field null.
			_treeVaultSharingService = (ITreeVaultSharingService)workItem.Services.Get<ITreeVaultSharingBaseService>();

			TreeInfo = _treeVaultSharingService?.TreeInfo;

			// Live filtering on IsHidden removes or restores a row in the view as soon as its
			// IsHidden changes, with no manual Refresh; Persons itself still holds hidden rows.
			PersonsView = new CollectionViewSource
			{
				Source = Persons,
				IsLiveFilteringRequested = true
			};

			PersonsView.LiveFilteringProperties.Add(nameof(PersonContactsViewModel.IsHidden));

			PersonsView.Filter += (s, e) =>
			{
				e.Accepted = e.Item is PersonContactsViewModel item && !item.IsHidden;
			};
		}

		#region IDialogViewModel interface
		public IntPtr OwnerHandle { get; set; }
		public IntPtr Handle { get; set; }
		public event EventHandler<bool?> CloseRequest;
		public event EventHandler<Action> InvokeInUIThreadRequest;
		#endregion

		public ImportedContactCollection ImportedContacts { get; }
		public ReadOnlyCollection<int> LivingPersons { get; private set; }
		/// <summary>
		/// Null unless the data service is a DataManager with a NextDB.
		/// </summary>
		public IDbSettingsManager SettingsManager => (_dataService as DataManager)?.NextDB?.DbSettingsManager;

		public ICommand HelpCommand => Get<ICommand>() ??
			CreateCommand(HelpExecute);

		private void HelpExecute()
		{
			try
			{
				// Exceptions from opening the help topic are caught and ignored.
				HelpUtility.ShowHelp(Utils.GetHelpFilePath(), System.Windows.Forms.HelpNavigator.Topic, "c_Plan/Inviting_people_to_view_your_tree.htm");
			}
			catch (Exception)
			{
			}
		}

		public ICommand CancelCommand => Get<ICommand>() ??
			CreateCommand(CancelExecute);

		private void CancelExecute()
		{
			if (ConfirmCancellation())
			{
				CloseRequest?.Invoke(this, false);
			}
		}

		/// <summary>
		/// Returns true at once when there are no rows. Otherwise the user is asked, and only a
		/// result equal to the Close button returns true, so any other outcome keeps the dialog
		/// open.
		/// </summary>
		private bool ConfirmCancellation()
		{
			if (Persons.Any() == false)
			{
				return true;
			}

			var goBackButton = MessageBoxButtonFactory.CreateClosingButton(GlobalStrings.GoBackCaption);
			var closeButton = MessageBoxPredefinedButtonInfoFactory.CreateClose(horizontalAlignment: MessageBoxService.ButtonInfo.HorizontalAlignment.Right);
			var result = FTMMessageBox.ShowAlertWithTwoButtons(
				_workItem,
				GlobalStrings.SendInvitationEmail_WindowTitle,
				closeButton,
				goBackButton,
				goBackButton,
				GlobalStrings.SendInvitationEmail_InvitationsNotSentTitle,
				GlobalStrings.SendInvitationEmail_InvitationsNotSentBody,
				Handle,
				MessageBoxService.Image.Exclamation);

			return result == closeButton;
		}

		public RelayCommand ContinueCommand => Get<RelayCommand>() ??
			CreateCommand(ContinueExecute, ContinueCanExecute);

		/// <summary>
		/// Continue needs at least one checked row and no validation message. This is only re-read
		/// on RaiseCanExecuteChanged, so every handler that changes rows, checks or emails raises
		/// it afterwards.
		/// </summary>
		private bool ContinueCanExecute()
		{
			return Persons.Any(p => p.IsChecked) && ValidationMessage == null;
		}

		private void ContinueExecute()
		{
			CloseRequest?.Invoke(this, true);
		}

		public RelayCommand AddPersonCommand => Get<RelayCommand>() ??
			CreateCommand(AddPersonExecute, CanAddPersonExecute);

		private bool CanAddPersonExecute()
		{
			return !IsPeopleLoading;
		}

		/// <summary>
		/// The picker runs modally first, and IsPeopleLoading covers only the appending. Picked
		/// people whose ID is already in Persons are skipped: with rows for IDs 3 and 5 and picks 5
		/// and 7, only 7 is appended and reported.
		/// </summary>
		private void AddPersonExecute()
		{
			var selectedPersons = SelectPersons();

			IsPeopleLoading = true;

			List<PersonContactsViewModel> addedPersons = new List<PersonContactsViewModel>();
			HashSet<PersonID> currentPeopleIds = new HashSet<PersonID>(Persons.Select(x => x.PersonId));
			foreach (var person in selectedPersons.Where(x => currentPeopleIds.Contains(x.ID) == false))
			{
				var item = new PersonContactsViewModel(person);
				Persons.Add(item);
				addedPersons.Add(item);
			}

			IsPeopleLoading = false;

			// An existing selection is kept; otherwise the first visible row is chosen, which
			// stays null if every row is hidden.
			if (SelectedPerson == null && Persons.Count > 0)
			{
				SelectedPerson = Persons.FirstOrDefault(p => !p.IsHidden);
			}

			ContinueCommand.RaiseCanExecuteChanged();

			// Fires whenever anything was picked, even if every pick was already present and
			// addedPersons is empty.
			if (selectedPersons.Any())
			{
				PersonsAdded?.Invoke(this, addedPersons);
			}
		}

		public RelayCommand RemovePersonCommand => Get<RelayCommand>() ??
			CreateCommand(RemovePersonExecute, CanRemovePersonExecute);

		private bool CanRemovePersonExecute()
		{
			return IsPeopleLoading == false && SelectedPerson != null;
		}

		private void RemovePersonExecute()
		{
			if (SelectedPerson == null)
			{
				return;
			}

			// Removing the row raises CollectionChanged, which unhooks its handlers; validation
			// then reruns because the row's addresses no longer count.
			Persons.Remove(SelectedPerson);

			UpdateValidationMessage();
			ContinueCommand.RaiseCanExecuteChanged();
		}

		public ICommand HidePersonCommand => Get<ICommand>() ??
			CreateCommand<PersonContactsViewModel>(HidePersonExecute);

		/// <summary>
		/// Hides the row in the view and adds its ID to the persisted hidden list once; the setting
		/// is read, copied to a list and written back whole.
		/// </summary>
		private void HidePersonExecute(PersonContactsViewModel person)
		{
			if (person == null)
			{
				return;
			}

			person.IsHidden = true;

			var ids = SettingsManager.TreeIndexDialogHiddenPersonsIds.ToList();
			if (ids.Contains(person.PersonId) == false)
			{
				ids.Add(person.PersonId);
			}

			SettingsManager.TreeIndexDialogHiddenPersonsIds = ids;
		}

		public ICommand ShowHiddenPersonsCommand => Get<ICommand>() ??
			CreateCommand(ShowHiddenPersonsExecute);

		/// <summary>
		/// Unhides every row and clears the persisted list, so IDs hidden earlier but not loaded
		/// now are dropped from the setting too.
		/// </summary>
		private void ShowHiddenPersonsExecute()
		{
			foreach (var item in Persons)
			{
				item.IsHidden = false;
			}

			SettingsManager.TreeIndexDialogHiddenPersonsIds = Enumerable.Empty<PersonID>();
		}

		/// <summary>
		/// Each change re-evaluates Add and Remove, so neither can run while people are being
		/// appended or loaded.
		/// </summary>
		public bool IsPeopleLoading
		{
			get => Get<bool>();
			set
			{
				Set(value);
				AddPersonCommand.RaiseCanExecuteChanged();
				RemovePersonCommand.RaiseCanExecuteChanged();
			}
		}

		public CollectionViewSource PersonsView { get; }
		public ObservableCollection<PersonContactsViewModel> Persons { get; }

		public MessageBoxService.FormatedText ValidationMessage
		{
			get => Get<MessageBoxService.FormatedText>();
			private set => Set(value);
		}

		/// <summary>
		/// HasSelectedPerson is derived from this property, so its change notification is raised
		/// here.
		/// </summary>
		public PersonContactsViewModel SelectedPerson
		{
			get => Get<PersonContactsViewModel>();
			set
			{
				Set(value);
				RemovePersonCommand.RaiseCanExecuteChanged();
				RaisePropertyChanged(nameof(HasSelectedPerson));
			}
		}

		/// <summary>
		/// Because this is async void, OnDialogShown returns at the first await. Any exception is
		/// caught and dropped here, and finally clears the loading flag in every case. Rows already
		/// present and people linked to guests are excluded, and guest emails are passed on so
		/// those addresses are not offered again.
		/// </summary>
		private async void LoadPersons()
		{
			try
			{
				IsPeopleLoading = true;

				// Only guests with a positive person ID map to a tree person; the nullable value
				// is narrowed to int before becoming a PersonID.
				IEnumerable<PersonID> useInviteGuestsPersonIds = _treeVaultSharingService.Guests
					.Where(x => x.PersonId > 0)
					.Select(x => (PersonID)(int)x.PersonId.Value);

				var users_emails = new HashSet<string>(_treeVaultSharingService.Guests?.Where(x => string.IsNullOrEmpty(x.PersonEmail) == false).Select(x => x.PersonEmail) ?? Enumerable.Empty<string>());

				var allUserPersonIds = Persons.Select(x => x.PersonId).Union(useInviteGuestsPersonIds);

				var updatedItems = await GetPersons(users_emails, allUserPersonIds);

				Persons.AddRange(updatedItems);

				SelectedPerson = Persons.FirstOrDefault(p => p.IsHidden == false);

				// Snapshots the IDs as plain ints at load time; later adds and removes do not
				// update it.
				LivingPersons = new ReadOnlyCollection<int>(Persons.Select(x => (int)x.PersonId).ToList());
			}
			catch (Exception)
			{
			}
			finally
			{
				IsPeopleLoading = false;
			}

			// Runs after the finally block, even after a dropped exception, so Continue reflects
			// whatever rows did load.
			ContinueCommand.RaiseCanExecuteChanged();
		}

		IEnumerable<string> EnteredEmails
		{
			get
			{
				// Checked rows contribute all their known addresses, while NewEmail is taken from
				// every row, checked or not; null and empty strings are dropped.
				return Persons
					.Where(p => p.IsChecked)
					.SelectMany(p => p.Emails).Select(i => i?.Email).Concat(Persons.Select(p => p.NewEmail))
					.Where(i => !string.IsNullOrEmpty(i));
			}
		}

		/// <summary>
		/// Builds one message with up to two parts: the self-invite text, then, after a space, the
		/// duplicate text whose placeholder gets the first offending address. When neither problem
		/// exists, ValidationMessage becomes null.
		/// </summary>
		private void UpdateValidationMessage()
		{
			MessageBoxService.FormatedText validationMessage = null;
			StringBuilder sb = null;

			if (ContainsTreeOwnerEmail())
			{
				sb = sb ?? new StringBuilder();
				sb.Append(GlobalStrings.YouCantInviteYourself);
			}

			var duplicates = FindEmailDuplicates();

			if (duplicates.Any())
			{
				sb = sb ?? new StringBuilder();
				if (sb.Length > 1)
				{
					sb.Append(' ');
				}

				validationMessage = new MessageBoxService.FormatedText();
				sb.Append(GlobalStrings.ThisEmailDuplicatedOrAlreadyInvitedFormatEmail);
				validationMessage.Values = new string[] { duplicates.First() };
			}

			if (validationMessage != null || sb != null)
			{
				validationMessage = validationMessage ?? new MessageBoxService.FormatedText();
				validationMessage.Format = sb?.Length > 0 ? sb.ToString() : string.Empty;
				ValidationMessage = validationMessage;
			}
			else
			{
				ValidationMessage = null;
			}
		}

		private IEnumerable<string> FindEmailDuplicates()
		{
			List<string> emails = new List<string>();
			emails.AddRange(EnteredEmails);

			var duplicates = emails
				.GroupBy(i => i, StringComparer.OrdinalIgnoreCase)
				.Where(g => g.Count() > 1)
				.Select(g => g.Key);

			return emails
				.Where(x => _treeVaultSharingService.Guests.Any(y => (y.PersonEmail == null && x == null) || (y.PersonEmail?.Equals(x, StringComparison.OrdinalIgnoreCase) ?? false)))
				.Union(duplicates);
		}

		/// <summary>
		/// With no tree info there is no owner address to compare, so this returns false.
		/// </summary>
		private bool ContainsTreeOwnerEmail()
		{
			if (TreeInfo == null)
			{
				return false;
			}

			return EnteredEmails.Any(x => x.Equals(TreeInfo.OwnerEmail, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// Returns nothing unless the people manager implements IFtmPersonManagerForMerge.
		/// Candidate IDs come from the sharing service on a worker thread, minus the excluded IDs,
		/// and a row is flagged when FilterChangedAdultLivingOrHasEmail returns its ID. Email facts
		/// are kept only if non-empty, valid and absent from usersEmails, which is a case-sensitive
		/// set. Hidden state from settings is applied last.
		/// </summary>
		private async Task<IEnumerable<PersonContactsViewModel>> GetPersons(HashSet<string> usersEmails, IEnumerable<PersonID> personIdsToExclude = null)
		{
			var dbManager = _dataService?.People;

			if (dbManager is IFtmPersonManagerForMerge ftmPersonManagerForMerge)
			{
				var personIDs = await Task.Run<int[]>(() =>
				{
					var personIdsToExcludeHash = new HashSet<PersonID>(personIdsToExclude ?? Enumerable.Empty<PersonID>());
					return _treeVaultSharingService.GetAdultLivingOrHasEmailIDs().Where(pid => personIdsToExcludeHash.Contains(pid) == false).ToArray();
				});

				bool IsEmailOk(string email) => !string.IsNullOrEmpty(email) && EmailValidationRule.IsEmailAddressValid(email) && !usersEmails.Contains(email);

				var changedPersonIdsHash = new HashSet<PersonID>(ftmPersonManagerForMerge.FilterChangedAdultLivingOrHasEmail(personIDs) ?? Enumerable.Empty<PersonID>());
				var result = personIDs.Select(pid => new PersonContactsViewModel(
					dbManager?.Get(pid),
					changedPersonIdsHash.Contains(pid))).ToList();

				// Filled on a worker thread with one entry per candidate ID, then read after the
				// await.
				var emailFacts = new Dictionary<PersonID, EmailAddressViewModel[]>();

				await Task.Run(() =>
				{
					foreach (var pid in personIDs)
					{
						emailFacts[pid] = dbManager?.Get(pid).Facts.FindAll(FactType.EmailAddress)
						  .Where(f => IsEmailOk(f.Text))
						  .Select(f => GetContact(f.Text))
						  .ToArray();
					}
				});

				var hiddenIds = SettingsManager.TreeIndexDialogHiddenPersonsIds.ToList();

				foreach (var person in result)
				{
					person.Emails.AddRange(emailFacts[person.PersonId]);
					person.IsHidden = hiddenIds.Contains(person.PersonId);
				}

				return result;
			}

			return Enumerable.Empty<PersonContactsViewModel>();
		}

		/// <summary>
		/// True when a checked row has a non-empty known address, or a checked row has a NewEmail
		/// that passes the email rule.
		/// </summary>
		public bool HasSelectedEmails
		{
			get
			{
				if (Persons.Where(p => p.IsChecked).SelectMany(x => x.Emails.Where(e => e != null).Select(contact => contact.Email)).Where(email => !string.IsNullOrEmpty(email)).Any())
				{
					return true;
				}

				return Persons.Any(p => p.IsChecked && p.NewEmail != null ? EmailValidationRule.IsEmailAddressValid(p.NewEmail) : false);
			}
		}

		public bool HasSelectedPerson
		{
			get { return SelectedPerson != null; }
		}

		/// <summary>
		/// Runs through the host's UI-thread request and appends each matched contact's addresses
		/// that the row lacks, ignoring case; the existing addresses are re-read for each match, so
		/// an address added by an earlier match is skipped.
		/// </summary>
		private void MatcherOnPersonMatchCompleted(object sender, PersonContactMatchesEventArgs e)
		{
			InvokeInUIThreadRequest?.Invoke(this, () =>
			{
				var person = Persons.FirstOrDefault(x => x.PersonId == e.PersonId);

				if (person == null)
				{
					return;
				}

				foreach (var item in e.Matches)
				{
					var emails = person.Emails.Where(i => i != null).Select(i => i.Email);
					var extras = item.Contact.EmailAddresses.Select(a => a.Address).Except(emails, StringComparer.OrdinalIgnoreCase).Select(GetContact);
					person.Emails.AddRange(extras);
				}

				ContinueCommand.RaiseCanExecuteChanged();
			});
		}


		/// <summary>
		/// Opens the modal people picker sorted by last name, using the H sort order when any AKA,
		/// title or married-name option is on. It returns the chosen people, or an empty list for
		/// any result other than OK.
		/// </summary>
		private IEnumerable<IPerson> SelectPersons()
		{
			var dbManager = _workItem.Services.Get<IDataService>();
			// We have to use FtmPeopleManager directly for correct sort descriptors.
			using (var peopleFilterDialog = _workItem.Items.AddNew<PeopleFilterDialog>())
			{
				var sortOrder = Settings.Default.NameOptionsUseAKA || Settings.Default.NameOptionsUseTitle || Settings.Default.NameOptionsUseMarriedName ? FtmPersonSortOrder.LastNameFirstH : FtmPersonSortOrder.LastNameFirst;
				var manager = (FtmPersonManager)dbManager.People;
				peopleFilterDialog.ViewModel = new ChangedFilterItem("Untitled", new List<int>(), 0);
				peopleFilterDialog.DataManager = dbManager;
				var script = manager.GetSortedBySortOrder(sortOrder, FtmSortDirection.Ascending, PersonFormatInfo.Default);
				var script2 = manager.GetSortedBySortOrder(sortOrder, FtmSortDirection.Ascending, PersonFormatInfo.Default);
				peopleFilterDialog.SetPersonListTask(script, script2);
				peopleFilterDialog.FilterList = new List<int>();
				var result = peopleFilterDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK
					? peopleFilterDialog.FilterList.ToList().ConvertAll(id => dbManager.People.Get(id))
					: new List<IPerson>();
				_workItem.Items.Remove(peopleFilterDialog);
				return result;
			}

		}

		/// <summary>
		/// Hooks the events of added rows and unhooks those of removed rows, so removed rows no
		/// longer trigger validation or Continue updates.
		/// </summary>
		private void Persons_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			if (e.NewItems?.Count > 0)
			{
				foreach (PersonContactsViewModel item in e.NewItems)
				{
					item.EmailsChanged += Item_EmailsChanged;
					item.EmailEdited += Item_EmailEdited;
					item.IsCheckedChanged += Item_IsCheckedChanged;
				}
			}

			if (e.OldItems?.Count > 0)
			{
				foreach (PersonContactsViewModel item in e.OldItems)
				{
					item.EmailsChanged -= Item_EmailsChanged;
					item.EmailEdited -= Item_EmailEdited;
					item.IsCheckedChanged -= Item_IsCheckedChanged;
				}
			}
		}

		/// <summary>
		/// Starts from the address alone; if no name results, the first imported contact with the
		/// same address, ignoring case, supplies its name and its own spelling of the address.
		/// </summary>
		private EmailAddressViewModel GetContact(string email)
		{
			var contact = new EmailAddressViewModel(email);

			if (string.IsNullOrEmpty(contact.Name))
			{
				var item = ImportedContacts.Items.FirstOrDefault(c => string.Equals(c.Address, email, StringComparison.OrdinalIgnoreCase));
				if (item != null)
				{
					contact.Name = item.Name;
					contact.Email = item.Address;
				}
			}

			return contact;
		}

		private void Item_EmailsChanged(object sender, EventArgs e)
		{
			UpdateValidationMessage();
			ContinueCommand.RaiseCanExecuteChanged();
		}

		private void Item_EmailEdited(object sender, IEmailAddressViewModel e)
		{
			// Trims the edited address and may replace it with an imported contact's spelling; the
			// old name is kept when the lookup gives a null name.
			var contact = GetContact(e.Email.Trim());
			e.Email = contact.Email;
			e.Name = contact.Name ?? e.Name;
		}

		private void Item_IsCheckedChanged(object sender, EventArgs e)
		{
			UpdateValidationMessage();
			ContinueCommand.RaiseCanExecuteChanged();
		}

		/// <summary>
		/// Only addresses without a name are looked up again when imported contacts change, and
		/// each row's formatted email text is then rebuilt.
		/// </summary>
		private void ImportedContacts_ContactsChanged(object sender, EventArgs e)
		{
			foreach (var person in Persons)
			{
				foreach (var contact in person.Emails)
				{
					if (contact != null && string.IsNullOrEmpty(contact.Name))
					{
						var updated = GetContact(contact.Email);
						contact.Name = updated.Name;
					}
				}

				person.RefreshFormattedEmails();
			}
		}

		void IDialogViewModel.OnDialogShown()
		{
			// Loading starts before the contact subscription, and since LoadPersons is async void,
			// it may still be running when the subscription is made.
			LoadPersons();

			ImportedContacts.ContactsChanged += ImportedContacts_ContactsChanged;
		}

		void IDialogViewModel.OnDialogClosed()
		{
			// Unsubscribes so the contact collection passed to the constructor no longer calls
			// back into this view model after close.
			ImportedContacts.ContactsChanged -= ImportedContacts_ContactsChanged;
		}
	}
}
