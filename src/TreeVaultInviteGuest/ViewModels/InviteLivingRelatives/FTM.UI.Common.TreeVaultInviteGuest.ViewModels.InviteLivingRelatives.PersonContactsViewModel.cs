/*
 * Holds one tree person together with the email addresses entered for them, plus Edit and Remove
 * menu items that act on a single email entry. Collection changes and item property changes all
 * lead to a refresh of FormattedEmails and to the EmailsChanged event, and finishing an edit
 * raises EmailEdited. IsChecked raises IsCheckedChanged, and hiding the row clears its check.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace FTM.UI.Common.TreeVaultInviteGuest.ViewModels.InviteLivingRelatives
{
    using Shared;
    using Shared.ViewModels;
    using Controls;

    public class PersonContactsViewModel : ViewModelBase
    {
        public event EventHandler EmailsChanged;
        public event EventHandler<IEmailAddressViewModel> EmailEdited;
        public event EventHandler IsCheckedChanged;

        private readonly IPerson _person;

        public PersonContactsViewModel(IPerson person, bool changed)
        {
            _person = person;

            Emails = new ObservableCollection<IEmailAddressViewModel>();

            // Every add or remove in the collection refreshes FormattedEmails and hooks
            // or unhooks the item handlers.
            Emails.CollectionChanged += Emails_CollectionChanged;

            // Both menu items receive the command parameter, which the handlers expect to be an
            // IEmailAddressViewModel.
            MenuItems = new ObservableCollection<InviteGuestMenuItemViewModel>
            {
                new InviteGuestMenuItemViewModel(GlobalStrings.Edit, OnEditMenuItemClick),
                new InviteGuestMenuItemViewModel(GlobalStrings.Remove, OnRemoveMenuItemClick)
            };

            IsModifiedSinceLastVisit = changed;
        }

        public bool IsChecked
        {
            get => Get<bool>();
            set
            {
                // The early return makes IsCheckedChanged fire only when the value differs from
                // the stored one.
                if (value == Get<bool>())
                {
                    return;
                }

                Set(value);
                IsCheckedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool IsHidden
        {
            get => Get<bool>();
            set
            {
                // Hiding unchecks first, which can raise IsCheckedChanged before IsHidden is
                // stored; unhiding leaves IsChecked alone.
                if (value)
                {
                    IsChecked = false;
                }

                Set(value);
            }
        }

        public bool IsModifiedSinceLastVisit { get; }

        public BitmapSource Photo
        {
            get
            {
                if (_person is null)
                {
                    return null;
                }

                // The photo thumbnail wins, otherwise a placeholder picked by sex.
                var img = _person.Photo?.Thumbnail ?? _person.Sex switch
                {
                    Sex.Male => GlobalResources.male_blue,
                    Sex.Female => GlobalResources.female_pink,
                    _ => GlobalResources.silhouette_unknown
                };

                return img.ToBitmapSource();
            }
        }


        public string Name => _person.ToString();

        public PersonID PersonId => _person.ID;

        public IPerson Person => _person;

        public DateWrapper Birth => new DateWrapper(_person.Birth?.Date);

        public int Age
        {
            get
            {
                // A missing birth date gives -1, and dates that are not SDNDate are re-encoded as
                // in PersonViewModel.PersonAge. Unlike PersonAge, no bounds check is applied here;
                // AgeString hides any value of zero or below.
                var date = _person.Birth?.Date;

                if (date is null)
                {
                    return -1;
                }

                if (date is not SDNDate birthdate)
                {
                    birthdate = new SDNDate(SDNDate.Encode(date.Year, date.Month, date.Day, date.Modifier), date.Modifier);
                }

                return new Age(birthdate).Years;
            }
        }

        public string AgeString => Age <= 0
            ? string.Empty
            : Age.ToString(CultureInfo.InvariantCulture);

        public ObservableCollection<IEmailAddressViewModel> Emails { get; }

        public ObservableCollection<InviteGuestMenuItemViewModel> MenuItems { get; }

        public string FormattedEmails
        {
            get => Get<string>();
            private set => Set(value);
        }

        public string NewEmail
        {
            get => Get<string>();
            set
            {
                // EmailsChanged fires on every assignment, including when the value is the same.
                Set(value);
                EmailsChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool IsValid
        {
            get => Get<bool>();
            set => Set(value);
        }

        public void RefreshFormattedEmails()
        {
            // Null entries are skipped. For example, ("Ann", "a@x") and (null, "b@y") give "Ann
            // <a@x>,  b@y", with two spaces after the comma; with no entries the result is null.
            FormattedEmails = Emails.Any(e => e is not null)
                ? string.Join(",  ", Emails.Where(e => e is not null).Select(e => e.Name is not null ? $"{e.Name} <{e.Email}>" : e.Email))
                : null;
        }

        private void OnRemoveMenuItemClick(object data)
        {
            // A parameter that is not an email entry becomes null here. A successful removal
            // raises CollectionChanged, which unhooks the item and refreshes the text.
            Emails.Remove(data as IEmailAddressViewModel);
        }

        private void OnEditMenuItemClick(object data)
        {
            if (data is not IEmailAddressViewModel item)
            {
                return;
            }

            // This only switches the item into edit mode; EmailItem_PropertyChanged reacts once
            // the item leaves it.
            item.IsEditMode = true;
        }

        private void Emails_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Refreshes first, then hooks new items and unhooks removed ones so each entry's edits
            // are tracked, then raises EmailsChanged.
            RefreshFormattedEmails();

            if (e.NewItems?.Count > 0)
            {
                foreach (IEmailAddressViewModel item in e.NewItems)
                {
                    if (item is not null)
                    {
                        item.PropertyChanged += EmailItem_PropertyChanged;
                    }
                }
            }

            if (e.OldItems?.Count > 0)
            {
                foreach (IEmailAddressViewModel item in e.OldItems)
                {
                    if (item is not null)
                    {
                        item.PropertyChanged -= EmailItem_PropertyChanged;
                    }
                }
            }

            EmailsChanged?.Invoke(this, EventArgs.Empty);
        }

        private void EmailItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is not IEmailAddressViewModel item)
            {
                return;
            }

            // Property names are matched as literal strings. Leaving edit mode raises EmailEdited
            // before the text is refreshed.
            if (e.PropertyName == "IsEditMode" && !item.IsEditMode)
            {
                EmailEdited?.Invoke(this, item);
                RefreshFormattedEmails();
            }

            if (e.PropertyName == "Email")
            {
                // While an item is in edit mode the formatted text waits until the edit ends, but
                // EmailsChanged still fires on every Email change.
                if (!item.IsEditMode)
                {
                    RefreshFormattedEmails();
                }

                EmailsChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

}
