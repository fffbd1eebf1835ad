/*
 * Represents one person in the invite-living-relatives list, holding that person's editable email
 * addresses and display data drawn from the IPerson. Every add or remove on Emails goes through
 * Emails_CollectionChanged, which rebuilds FormattedEmails, hooks or unhooks each item's
 * PropertyChanged, and raises EmailsChanged. Edits inside an item reach EmailItem_PropertyChanged,
 * which raises EmailEdited and refreshes the text when an edit ends.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using FTM.Shared;
using FTM.Shared.ViewModels;
using FTM.Shared.Viewer;
using FTM.UI.Common.TreeVaultInviteGuest.Controls;

namespace FTM.UI.Common.TreeVaultInviteGuest.ViewModels.InviteLivingRelatives
{
    public class PersonContactsViewModel : ViewModelBase
    {
        /// <summary>
        /// Stored without a null check; Name, PersonId, Birth and Age dereference it directly, and
        /// only Photo guards against null.
        /// </summary>
        private readonly IPerson _person;

        public event EventHandler EmailsChanged;

        public event EventHandler<IEmailAddressViewModel> EmailEdited;

        public event EventHandler IsCheckedChanged;

        public PersonContactsViewModel(IPerson person, bool changed)
        {
            _person = person;
            Emails = new ObservableCollection<IEmailAddressViewModel>();
            // Subscribing to the collection itself, so every add or remove is seen.
            Emails.CollectionChanged += Emails_CollectionChanged;
            // Both handlers take the email item as their data argument; Edit ignores data of any
            // other type.
            MenuItems = new ObservableCollection<InviteGuestMenuItemViewModel>(new[]
            {
                new InviteGuestMenuItemViewModel(GlobalStrings.Edit, OnEditMenuItemClick),
                new InviteGuestMenuItemViewModel(GlobalStrings.Remove, OnRemoveMenuItemClick)
            });
            IsModifiedSinceLastVisit = changed;
        }

        public bool IsChecked
        {
            get => Get<bool>(nameof(IsChecked));

            set
            {
                // Only a real change stores the value and raises IsCheckedChanged, so assigning
                // the same value twice fires no event.
                if (value == Get<bool>(nameof(IsChecked)))
                    return;

                Set(value, nameof(IsChecked));
                IsCheckedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool IsHidden
        {
            get => Get<bool>(nameof(IsHidden));
            set
            {
                // Setting true clears IsChecked, which raises IsCheckedChanged if the person was
                // checked.
                if (value)
                    IsChecked = false;
            }
        }
       
        public bool IsModifiedSinceLastVisit { get; }

        /// <summary>
        /// Uses the photo thumbnail when there is one, else a default image by sex, with the
        /// unknown silhouette for any sex other than male or female.
        /// </summary>
        public BitmapSource Photo => (_person == null 
            ? null 
            : _person.Photo?.Thumbnail ?? (_person.Sex == Sex.Male 
                ? GlobalResources.male_blue 
                : (_person.Sex == Sex.Female ? GlobalResources.female_pink : GlobalResources.silhouette_unknown))).ToBitmapSource();

        public string Name => ((IFormattableEx) _person).ToString();

        public PersonID PersonId => _person.ID;

        public IPerson Person => _person;

        public DateWrapper Birth => new DateWrapper(_person.Birth?.Date);

        public int Age
        {
            get
            {
                var birth = _person.Birth?.Date;
                if (birth == null)
                    return -1;

                // A birth date that is not already an SDNDate is rebuilt from its year, month, day
                // and modifier so Age can use it.
                var date = birth as SDNDate ??
                    new SDNDate(SDNDate.Encode(birth.Year, birth.Month, birth.Day, birth.Modifier), birth.Modifier);
                var age = new Age(date);
                return age.Years;
            }
        }

        /// <summary>
        /// Empty both for -1 (no birth date) and for 0; otherwise plain digits, e.g. Age 34 gives
        /// "34".
        /// </summary>
        public string AgeString => Age <= 0 ? string.Empty : Age.ToString(CultureInfo.InvariantCulture);

        public ObservableCollection<IEmailAddressViewModel> Emails { get; }

        public ObservableCollection<InviteGuestMenuItemViewModel> MenuItems { get; }

        public string FormattedEmails
        {
            get => Get<string>(nameof(FormattedEmails));

            private set => Set(value, nameof(FormattedEmails));
        }

        public string NewEmail
        {
            get => Get<string>(nameof(NewEmail));

            set
            {
                // EmailsChanged fires on every assignment, even when the text is unchanged.
                Set(value, nameof(NewEmail));
                EmailsChanged?.Invoke(this, EventArgs.Empty);
                
            }
        }

        public bool IsValid
        {
            get => Get<bool>(nameof(IsValid));

            set => Set(value, nameof(IsValid));
        }

        public void RefreshFormattedEmails()
        {
            // Skips null entries, writes each as "Name <Email>", or just Email when Name is null,
            // and joins them with a comma and two spaces, e.g. "N <e1>,  e2". With no non-null
            // entries the result is null, not empty.
            FormattedEmails = Emails.Any(e => e != null)
                ? string.Join(",  ", Emails.Where(e => e != null)
                    .Select(e => e.Name != null ? $"{e.Name} <{e.Email}>" : e.Email))
                : null;
        }

        private void OnRemoveMenuItemClick(object data)
        {
            Emails.Remove(data as IEmailAddressViewModel);
        }

        private void OnEditMenuItemClick(object data)
        {
            if (data is IEmailAddressViewModel email)
                email.IsEditMode = true;
        }

        private void Emails_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RefreshFormattedEmails();
            if (e.NewItems?.Count > 0)
            {
                // Hooking new items lets later Email or IsEditMode changes reach
                // EmailItem_PropertyChanged.
                foreach (var item in e.NewItems)
                {
                    var vm = item as IEmailAddressViewModel;
                    if (vm != null)
                    {
                        vm.PropertyChanged += EmailItem_PropertyChanged;
                    }
                }
            }

            if (e.OldItems?.Count > 0)
            {
                foreach (var item in e.OldItems)
                {
                    var vm = item as IEmailAddressViewModel;
                    if (vm != null)
                    {
                        vm.PropertyChanged -= EmailItem_PropertyChanged;
                    }
                }
            }

            EmailsChanged?.Invoke(this, EventArgs.Empty);
        }

        private void EmailItem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (sender is IEmailAddressViewModel vm)
            {
                // IsEditMode turning false marks a finished edit: listeners get the edited item,
                // then the text is rebuilt.
                if (e.PropertyName == nameof(IEmailAddressViewModel.IsEditMode) && !vm.IsEditMode)
                {
                    EmailEdited?.Invoke(this, vm);
                    RefreshFormattedEmails();
                }

                if (e.PropertyName == nameof(IEmailAddressViewModel.Email))
                {
                    // While the item is still in edit mode the text is left as is and catches up
                    // when edit mode ends; EmailsChanged fires either way.
                    if (!vm.IsEditMode)
                        RefreshFormattedEmails();

                    EmailsChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
    }

}
