/*
 * Drives the dialog for inviting living relatives from the family tree to view a shared tree
 * vault. When the dialog is shown it loads, on background tasks, people who are adult living or
 * have an email, leaving out those already listed or already linked to a guest. It attaches each
 * person's usable email facts, enriched from imported contacts, and restores the hidden flags kept
 * in the tree settings. Persons feeds a filtered CollectionViewSource that drops hidden rows, and
 * each row's events revalidate the entered emails and re-evaluate Continue. Commands add people
 * through a filter dialog, remove or hide rows, and close the dialog through CloseRequest.
 */
using FTM.UI.Common.TreeVaultInviteGuest.Controls;
using FTM.UI.Common.ValidationRules;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Utility;
using MyFamily.Shared;
using MyFamily.Shared.Contacts;
using MyFamily.Shared.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using FTM.Data;
using FTM.Data.NextDB;
using FTM.Data.NextDB.Managers;
using FTM.Shared;
using FTM.Shared.Helpers;
using FTM.Shared.ViewModels;
using HelpNavigator = System.Windows.Forms.HelpNavigator;
using DialogResult = System.Windows.Forms.DialogResult;
using FTM.Shared.Services;
using MessageBoxService = FTM.Shared.Services.MessageBoxService;
using FTM.UI.Common.Helpers;
using FTM.UI.Common.Services;

namespace FTM.UI.Common.TreeVaultInviteGuest.ViewModels.InviteLivingRelatives
{
  /// <summary>
  /// Dialog view model; commands and most properties are stored in the base class by name through
  /// Get, Set and CreateCommand.
  /// </summary>
  public class InviteLivingRelativesViewModel : ViewModelBase, IDialogViewModel
  {
    private readonly IDataService _dataService;
    private readonly WorkItem _workItem;
    /// <summary>
    /// Supplies the current guests and TreeInfo; guests are both excluded from loading and checked
    /// for email duplicates.
    /// </summary>
    private readonly ITreeVaultSharingService _treeVaultSharingService;

    public TreeInfoViewModel TreeInfo { get; set; }

    public InviteLivingRelativesViewModel(WorkItem workItem, ImportedContactCollection contacts)
    {
      // Persons is created and subscribed before anything is added, so every later row gets its
      // item events wired by Persons_CollectionChanged.
      _workItem = workItem;
      _dataService = workItem.Services.Get<IDataService>();
      Persons = new ObservableCollection<PersonContactsViewModel>();
      Persons.CollectionChanged += Persons_CollectionChanged;
      ImportedContacts = contacts;

      // The service is fetched by its base interface and cast to the sharing interface; TreeInfo
      // stays null when no service is registered.
      _treeVaultSharingService = (ITreeVaultSharingService)workItem.Services.Get<ITreeVaultSharingBaseService>();
      TreeInfo = _treeVaultSharingService?.TreeInfo;
      // Live filtering on IsHidden makes the view re-run the filter for a row as soon as its
      // IsHidden changes, without a manual refresh.
      PersonsView = new CollectionViewSource { Source = Persons, IsLiveFilteringRequested = true };
      PersonsView.LiveFilteringProperties.Add(nameof(PersonContactsViewModel.IsHidden));
      PersonsView.Filter += (s, e) =>
        {
          var vm = e.Item as PersonContactsViewModel;
          // Rows that are null or hidden are left out of the view but stay in Persons.
          e.Accepted = vm != null && !vm.IsHidden;
        };
    }

    #region COMMANDS 

    /// <summary>
    /// Raised by AddPersonExecute with the view models it just created.
    /// </summary>
    public event EventHandler<IEnumerable<PersonContactsViewModel>> PersonsAdded;

    public nint OwnerHandle { get; set; }

    /// <summary>
    /// Window handle passed as owner of the cancel confirmation box.
    /// </summary>
    public nint Handle { get; set; }

    /// <summary>
    /// The argument is true when Continue closes the dialog and false when a confirmed cancel
    /// closes it.
    /// </summary>
    public event EventHandler<bool?> CloseRequest;
    public event EventHandler<Action> InvokeInUIThreadRequest;

    public ImportedContactCollection ImportedContacts { get; }

    /// <summary>
    /// Set only by LoadPersons, to the ids of every row present right after loading.
    /// </summary>
    public ReadOnlyCollection<int> LivingPersons { get; private set; }

    /// <summary>
    /// Reached through the data service cast to DataManager; it persists the ids of hidden rows
    /// between sessions.
    /// </summary>
    public IDbSettingsManager SettingsManager => ((DataManager)_dataService)?.NextDB?.DbSettingsManager;

    #region HelpCommand

    public ICommand HelpCommand
    {
      get
      {
        // The command is created on first access and cached under its name, so later reads return
        // the same instance.
        return Get<ICommand>(nameof(HelpCommand)) ?? CreateCommand(HelpExecute, nameof(HelpCommand));
      }
    }

    private void HelpExecute()
    {
      // Topic path inside the help file that the help viewer opens.
      const string HowToInvitePersonalInfoFileName = "c_Plan/Inviting_people_to_view_your_tree.htm";
      try
      {
        HelpUtility.ShowHelp(
          Utils.GetHelpFilePath(),
          HelpNavigator.Topic,
          HowToInvitePersonalInfoFileName);
      }
      catch (Exception) { /* Ignore any error */ }
    }
    #endregion

    #region CancelCommand

    public ICommand CancelCommand
    {
      get
      {
        return Get<ICommand>(nameof(CancelCommand)) ?? CreateCommand(CancelExecute, nameof(CancelCommand));
      }
    }

    private void CancelExecute()
    {
      // The dialog closes only when the user confirms, or when nothing has been added.
      if (ConfirmCancellation())
      {
        CloseRequest?.Invoke(this, false);
      }
    }

    private bool ConfirmCancellation()
    {
      // With no rows there is nothing to lose, so the dialog closes without asking.
      if (!Persons.Any())
      {
        return true;
      }

      var goBackButtonInfo = MessageBoxButtonFactory.CreateClosingButton(GlobalStrings.GoBackCaption);
      var closeButtonInfo = MessageBoxPredefinedButtonInfoFactory.CreateClose();

      var result = FTMMessageBox.ShowAlertWithTwoButtons(_workItem,
        GlobalStrings.SendInvitationEmail_WindowTitle, closeButtonInfo, goBackButtonInfo, goBackButtonInfo,
        GlobalStrings.SendInvitationEmail_InvitationsNotSentTitle,
        GlobalStrings.SendInvitationEmail_InvitationsNotSentBody, Handle,
        MessageBoxService.Image.Warning);
      // Only the Close button instance, compared by reference, counts as consent; any other result
      // keeps the dialog open.
      return ReferenceEquals(closeButtonInfo, result);
    }
    #endregion

    #region ContinueCommand

    public RelayCommand ContinueCommand
    {
      get
      {
        return Get<RelayCommand>(nameof(ContinueCommand)) ?? CreateCommand(ContinueExecute, ContinueCanExecute, nameof(ContinueCommand));
      }
    }

    private bool ContinueCanExecute()
    {
      // Continue needs at least one checked row and no validation message; every change to either
      // is followed by RaiseCanExecuteChanged.
      return Persons.Any(p => p.IsChecked) && ValidationMessage == null;
    }

    private void ContinueExecute()
    {
      CloseRequest?.Invoke(this, true);
    }
    #endregion

    #region AddPersonCommand
    public RelayCommand AddPersonCommand
    {
      get
      {
        return Get<RelayCommand>(nameof(AddPersonCommand)) ?? CreateCommand(AddPersonExecute,
          CanAddPersonExecute, nameof(AddPersonCommand));
      }
    }
    private bool CanAddPersonExecute()
    {
      return !IsPeopleLoading;
    }

    private void AddPersonExecute()
    {
      // SelectPersons shows a modal dialog and returns only after it closes, so the loading flag
      // covers just the adding loop.
      IEnumerable<IPerson> persons = SelectPersons();

      IsPeopleLoading = true;

      var addedPersonsViewModel = new List<PersonContactsViewModel>();

      // Ids already listed are skipped; if the dialog returns persons 5 and 7 and 5 is listed,
      // only 7 is added.
      var currentPeopleIds = new HashSet<PersonID>(Persons.Select(x => x.PersonId));

      foreach (var person in persons.Where(x => !currentPeopleIds.Contains(x.ID)))
      {
        // Passes false where GetPersons passes whether the person is among the changed ids.
        PersonContactsViewModel viewModel = new PersonContactsViewModel(person, false);
        // Adding fires Persons_CollectionChanged, which subscribes the row's email and check
        // events.
        Persons.Add(viewModel);
        addedPersonsViewModel.Add(viewModel);
      }

      IsPeopleLoading = false;

      // An existing selection is kept; otherwise the first visible row is chosen, which is null
      // when all rows are hidden.
      if (SelectedPerson == null && Persons.Count > 0)
      {
        SelectedPerson = Persons.FirstOrDefault(p => !p.IsHidden);
      }

      ContinueCommand.RaiseCanExecuteChanged();

      if (persons.Any())
      {
        PersonsAdded?.Invoke(this, addedPersonsViewModel);
      }
    }

    #endregion

    #region RemovePersonCommand

    public RelayCommand RemovePersonCommand
    {
      get
      {
        return Get<RelayCommand>(nameof(RemovePersonCommand)) ?? CreateCommand(RemovePersonExecute,
          CanRemovePersonExecute, nameof(RemovePersonCommand));
      }
    }
    private bool CanRemovePersonExecute()
    {
      return !IsPeopleLoading && SelectedPerson != null;
    }

    private void RemovePersonExecute()
    {
      if (SelectedPerson == null)
      {
        return;
      }

      // Removal unsubscribes the row's events, and validation is rerun because the removed emails
      // may have caused a duplicate message.
      Persons.Remove(SelectedPerson);
      UpdateValidationMessage();
      ContinueCommand.RaiseCanExecuteChanged();
    }

    #endregion

    #region HidePersonCommand

    public ICommand HidePersonCommand
    {
      get
      {
        return Get<ICommand>(nameof(HidePersonCommand)) ?? CreateCommand<PersonContactsViewModel>(HidePersonExecute, nameof(HidePersonCommand));
      }
    }

    /// <summary>
    /// The row to hide arrives as the command parameter.
    /// </summary>
    private void HidePersonExecute(PersonContactsViewModel person)
    {
      if (person == null)
      {
        return;
      }

      // Live filtering removes the row from PersonsView, but it stays in Persons and still counts
      // for validation and Continue.
      person.IsHidden = true;

      // The stored ids are copied, extended only when missing, and written back, so each id is
      // saved once.
      var ids = SettingsManager.TreeIndexDialogHiddenPersonsIds.ToList();

      if (!ids.Contains(person.PersonId))
      {
        ids.Add(person.PersonId);
      }

      SettingsManager.TreeIndexDialogHiddenPersonsIds = ids;
    }
    #endregion

    #region ShowHiddenPersonsCommand

    public ICommand ShowHiddenPersonsCommand
    {
      get
      {
        return Get<ICommand>(nameof(ShowHiddenPersonsCommand)) ?? CreateCommand(ShowHiddenPersonsExecute, nameof(ShowHiddenPersonsCommand));
      }
    }

    private void ShowHiddenPersonsExecute()
    {
      foreach (var person in Persons)
      {
        person.IsHidden = false;
      }

      // Unhides every row and clears the saved hidden ids together.
      SettingsManager.TreeIndexDialogHiddenPersonsIds = Enumerable.Empty<PersonID>();
    }
    #endregion

    #endregion

    #region PROPERTIES

    public bool IsPeopleLoading
    {
      get { return Get<bool>(nameof(IsPeopleLoading)); }
      // Add and Remove are disabled while loading, so their availability is re-evaluated on each
      // change.
      set
      {
        Set(value, nameof(IsPeopleLoading));
        AddPersonCommand.RaiseCanExecuteChanged();
        RemovePersonCommand.RaiseCanExecuteChanged();
      }
    }

    public CollectionViewSource PersonsView { get; }

    public ObservableCollection<PersonContactsViewModel> Persons { get; }
    /// <summary>
    /// Null means the entered emails are acceptable; a non-null value disables Continue and is set
    /// only by UpdateValidationMessage.
    /// </summary>
    public MessageBoxService.FormatedText ValidationMessage
    {
      get
      {
        return Get<MessageBoxService.FormatedText>(nameof(ValidationMessage));
      }
      private set
      {
        Set<MessageBoxService.FormatedText>(value, nameof(ValidationMessage));
      }
    }

    public PersonContactsViewModel SelectedPerson
    {
      get { return Get<PersonContactsViewModel>(nameof(SelectedPerson)); }
      // Remove depends on a selection, and HasSelectedPerson is re-announced for bindings.
      set
      {
        Set<PersonContactsViewModel>(value, nameof(SelectedPerson));
        RemovePersonCommand.RaiseCanExecuteChanged();
        RaisePropertyChanged(nameof(HasSelectedPerson));
      }
    }


    /// <summary>
    /// Started without awaiting by OnDialogShown. It excludes rows already listed and persons
    /// linked to guests, and drops email facts equal to a guest email.
    /// </summary>
    private async void LoadPersons()
    {
      try
      {
        IsPeopleLoading = true;

        // Guests with a PersonId of zero or less are not linked to a tree person and exclude
        // nobody.
        var selectedPersonIds = _treeVaultSharingService.Guests.Where(x => x.PersonId > 0).Select(x => (PersonID)(int)x.PersonId);
        var guestsEmail = _treeVaultSharingService.Guests?.Where(x => !String.IsNullOrEmpty(x.PersonEmail)).Select(x => x.PersonEmail) ?? Enumerable.Empty<string>();
        var usersEmails = new HashSet<string>(guestsEmail);

        // The exclusion list combines the ids already in Persons with the guest-linked ids.
        var persons = await GetPersons(usersEmails, Persons.Select(x => x.PersonId).Union(selectedPersonIds));

        Persons.AddRange(persons);

        // The selection is reset to the first row that is not hidden.
        SelectedPerson = Persons.FirstOrDefault(p => !p.IsHidden);

        LivingPersons = new ReadOnlyCollection<int>(Persons.Select(x => (int)x.PersonId).ToList());

      }
      catch (Exception)
      {
      }
      finally
      {
        // Runs even when loading fails, so Add and Remove become available again.
        IsPeopleLoading = false;
      }

      ContinueCommand.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Emails of checked rows plus the NewEmail of every row, checked or not; for checked A with
    /// a@x and unchecked B typing b@x, it yields a@x and b@x.
    /// </summary>
    private IEnumerable<string> EnteredEmails =>
      Persons.Where(p => p.IsChecked).SelectMany(p => p.Emails).Select(i => i?.Email)
        .Concat(Persons.Select(p => p.NewEmail))
        .Where(i => !string.IsNullOrEmpty(i));

    /// <summary>
    /// Builds one message from two checks: an own-email notice first, then a duplicate notice whose
    /// format value is the first duplicate found.
    /// </summary>
    private void UpdateValidationMessage()
    {
      FTM.Shared.Services.MessageBoxService.FormatedText formatedText = null;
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
        if (sb.Length > 1) // is it first item ?
        {
          sb.Append(' ');
        }
        formatedText = new FTM.Shared.Services.MessageBoxService.FormatedText();

        sb.Append(GlobalStrings.ThisEmailDuplicatedOrAlreadyInvitedFormatEmail);
        // Only the first duplicate is shown, even when several exist.
        formatedText.Values =
          new[]
          {
              duplicates.First(),
          };
      }

      // When both checks pass, the message is cleared, and callers then re-enable Continue.
      if ( formatedText != null || sb != null )
      {
        formatedText = formatedText ?? new FTM.Shared.Services.MessageBoxService.FormatedText();
        formatedText.Format = sb?.Length > 0 ? sb.ToString() : string.Empty;
        ValidationMessage = formatedText;
      }
      else
      {
        ValidationMessage = null;
      }
    }

    /// <summary>
    /// Returns entered emails that match an existing guest email, plus any email entered more than
    /// once; both comparisons ignore case.
    /// </summary>
    private IEnumerable<string> FindEmailDuplicates()
    {
      var emails = new List<string>();
      emails.AddRange(EnteredEmails);

      var duplicatesFromEnterEmails = emails.GroupBy(i => i, StringComparer.OrdinalIgnoreCase).Where(g => g.Count() > 1).Select(g => g.Key);

      return emails.Where(x => _treeVaultSharingService.Guests.Any(y => (y.PersonEmail == null && x == null) || (y.PersonEmail?.Equals(x, StringComparison.OrdinalIgnoreCase) ?? false)))
        .Union(duplicatesFromEnterEmails);
    }

    private bool ContainsTreeOwnerEmail()
    {
      if (TreeInfo == null)
      {
        return false;
      }

      return EnteredEmails.Any(x => x.Equals(TreeInfo.OwnerEmail, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Returns an empty sequence when the people manager does not implement
    /// IFtmPersonManagerForMerge.
    /// </summary>
    private async Task<IEnumerable<PersonContactsViewModel>> GetPersons(HashSet<string> usersEmails,
      IEnumerable<PersonID> personIdsToExclude = null)
    {
      var ftmPersonManagerForMerge = _dataService?.People as FTM.Data.IFtmPersonManagerForMerge; // FtmPersonManager
      if (ftmPersonManagerForMerge != null)
      {
        // An email fact is kept only when it is non-empty, passes EmailValidationRule and is not
        // already a guest email.
        bool isEmailAllow(string email) => !string.IsNullOrEmpty(email) && EmailValidationRule.IsEmailAddressValid(email) && !usersEmails.Contains(email);
        // The person query and exclusion filtering run on a worker thread so the dialog stays
        // responsive.
        IPerson[] persons = await Task.Run(() =>
        {
          HashSet<PersonID> personIdsToExcludeHash = new HashSet<PersonID>(personIdsToExclude ?? Enumerable.Empty<PersonID>());
          bool isAllowed(IPerson x) => !personIdsToExcludeHash.Contains(x.ID);
          var allowedPersons = ftmPersonManagerForMerge.GetAdultLivingOrHasEmail(x => true).Where(isAllowed).ToArray();
          return allowedPersons;
        });


        // Persons reported as changed get true as the second constructor argument.
        var changedPersonIds = ftmPersonManagerForMerge.FilterChangedAdultLivingOrHasEmail(persons);
        var changedPersonIdsHash = new HashSet<PersonID>(changedPersonIds ?? Enumerable.Empty<PersonID>());
        List<PersonContactsViewModel> result = persons.Select(p => new PersonContactsViewModel(p,
          changedPersonIdsHash.Contains(p.ID))).ToList();

        // Every loaded person gets an entry, possibly an empty array, so the lookup below finds a
        // key for each result row.
        var emailFacts = new Dictionary<PersonID, FTM.UI.Common.TreeVaultInviteGuest.Controls.EmailAddressViewModel[]>();

        // speed up..
        await Task.Run(() =>
        {
          foreach (var person in persons)
          {
            // Runs on the worker thread and calls GetContact, which reads ImportedContacts there.
            var facts = person.Facts.FindAll(FactTypeID.Email)
              .Where(f => isEmailAllow(f.Text)).Select(f => GetContact(f.Text)).ToArray();
            emailFacts[person.ID] = facts;
          }
        });


        // Hidden ids are read once and applied to every loaded row.
        var hiddenPersons = SettingsManager.TreeIndexDialogHiddenPersonsIds.ToList();

        foreach (var item in result)
        {
          item.Emails.AddRange(emailFacts[item.PersonId]);
          item.IsHidden = hiddenPersons.Contains(item.PersonId);
        }

        return result;
      }

      return Enumerable.Empty<PersonContactsViewModel>();
    }

    /// <summary>
    /// True when a checked row already has a non-empty email, otherwise when a checked row has a
    /// NewEmail that passes EmailValidationRule.
    /// </summary>
    public bool HasSelectedEmails
    {
      get
      {
        var hasAnyValue = Persons.Where(p => p.IsChecked)
          .SelectMany(x => x.Emails.Where(e => e != null).Select(contact => contact.Email))
          .Where(email => !string.IsNullOrEmpty(email)).Any();

        if (!hasAnyValue)
        {
          return Persons.Any(p => p.IsChecked && p.NewEmail != null
                                  && EmailValidationRule.IsEmailAddressValid(p.NewEmail));
        }

        return true;
      }
    }

    public bool HasSelectedPerson => SelectedPerson != null;

    private void MatcherOnPersonMatchCompleted(object sender, PersonContactMatchesEventArgs e)
    {
      InvokeInUIThreadRequest?.Invoke(this, () =>
      {

        var person = Persons.FirstOrDefault(x => x.PersonId == e.PersonId);
        if (person == null)
        {
          return;
        }

        foreach (var match in e.Matches)
        {
          var existingEmails = person.Emails.Where(i => i != null).Select(i => i.Email);

          var newEmails = match.Contact.EmailAddresses.Select(a => a.Address)
            .Except(existingEmails, StringComparer.OrdinalIgnoreCase)
            .Select(GetContact);
          person.Emails.AddRange(newEmails);
        }
        ContinueCommand.RaiseCanExecuteChanged();
      });
    }

    /// <summary>
    /// Shows the people filter dialog modally and returns the chosen persons, or an empty list when
    /// it is not closed with OK.
    /// </summary>
    private IEnumerable<IPerson> SelectPersons()
    {
      IDataService dbManager = _workItem.Services.Get<IDataService>();

      using (PeopleFilterDialog filterDialog = _workItem.Items.AddNew<PeopleFilterDialog>())
      {
        // Any of the three name options selects the LastNameFirstH order; otherwise LastNameFirst
        // is used.
        FtmPersonSortOrder sortOrder = Settings.Default.NameOptionsUseAKA ||
                                       Settings.Default.NameOptionsUseTitle ||
                                       Settings.Default.NameOptionsUseMarriedName
          ? FtmPersonSortOrder.LastNameFirstH
          : FtmPersonSortOrder.LastNameFirst;

        FtmPersonManager manager = (FtmPersonManager)dbManager.People;

        filterDialog.ViewModel = new FTM.UI.Common.PeopleCollection.Views.PeopleCollectionListView.ChangedFilterItem("Untitled", new List<int>(), 0);
        filterDialog.DataManager = dbManager;

        // Two separate identical sorted-list tasks are passed, one as the full list and one as the
        // filtered list.
        var personListTask = manager.GetSortedBySortOrder(sortOrder, FtmSortDirection.Ascending, PersonFormatInfo.Default);
        var filteredPersonListTask = manager.GetSortedBySortOrder(sortOrder, FtmSortDirection.Ascending, PersonFormatInfo.Default);

        filterDialog.SetPersonListTask(personListTask, filteredPersonListTask);
        // Starts empty; on OK it holds the ids chosen in the dialog, which are resolved to
        // persons.
        filterDialog.FilterList = new List<int>();

        var result = filterDialog.ShowDialog() == DialogResult.OK
                       ? filterDialog.FilterList.ToList().ConvertAll(id => dbManager.People.Get(id))
                       : new List<IPerson>();
        // The dialog is removed from the work item before the using block disposes it.
        _workItem.Items.Remove(filterDialog);

        return result;
      }
    }

    /// <summary>
    /// Keeps the item event subscriptions in step with Persons, so removed rows no longer trigger
    /// validation.
    /// </summary>
    private void Persons_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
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

    private EmailAddressViewModel GetContact(string email)
    {
      var contact = new EmailAddressViewModel(email);
      // get first name + last name from entered email
      if (string.IsNullOrEmpty(contact.Name))
      {
        var importedContact = ImportedContacts.Items.FirstOrDefault(c => string.Equals(c.Address, email, StringComparison.OrdinalIgnoreCase));
        if (importedContact != null)
        {
          contact.Name = importedContact.Name;
          contact.Email = importedContact.Address;
        }
      }

      return contact;
    }

    /// <summary>
    /// A row's email list changed, so duplicates and Continue are re-evaluated.
    /// </summary>
    private void Item_EmailsChanged(object sender, EventArgs e)
    {
      UpdateValidationMessage();
      ContinueCommand.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// The edited address is trimmed and normalised through GetContact; the old name is kept when
    /// no contact name is found.
    /// </summary>
    private void Item_EmailEdited(object sender, IEmailAddressViewModel e)
    {
      var contact = GetContact(e.Email.Trim());
      e.Email = contact.Email;
      e.Name = contact.Name ?? e.Name;
    }

    /// <summary>
    /// Checking or unchecking changes which emails count in EnteredEmails, so validation and
    /// Continue are rerun.
    /// </summary>
    private void Item_IsCheckedChanged(object sender, EventArgs e)
    {
      UpdateValidationMessage();
      ContinueCommand.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// After the imported contacts change, blank names are filled from them and each row's
    /// formatted emails are rebuilt.
    /// </summary>
    private void ImportedContacts_ContactsChanged(object sender, EventArgs e)
    {
      foreach (var personContactsViewModel in Persons)
      {
        foreach (var emailAddressViewModel in personContactsViewModel.Emails)
        {
          if (emailAddressViewModel != null && string.IsNullOrEmpty(emailAddressViewModel.Name))
          {
            var contact = GetContact(emailAddressViewModel.Email);
            emailAddressViewModel.Name = contact.Name;
          }
        }

        personContactsViewModel.RefreshFormattedEmails();
      }
    }

    void IDialogViewModel.OnDialogShown()
    {
      // Loading starts without waiting for it; the contacts subscription is made right after.
      LoadPersons();
      ImportedContacts.ContactsChanged += ImportedContacts_ContactsChanged;
    }

    void IDialogViewModel.OnDialogClosed()
    {
      // Undoes the subscription made in OnDialogShown.
      ImportedContacts.ContactsChanged -= ImportedContacts_ContactsChanged;
    }
    #endregion

  }
}
