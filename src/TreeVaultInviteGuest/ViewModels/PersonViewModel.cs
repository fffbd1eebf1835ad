/*
 * Wraps an IPerson as a row in an invite list, keeping name, email, birth date, status and flags
 * in ViewModelBase storage. Picture, birth date text and age come from the person's own data when
 * present and otherwise fall back to PersonBirthdate, so the view model also works with a null
 * person.
 */
using System;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using FTM.Shared;
using FTM.Shared.TreeVault.ViewerDocument;
using FTM.Shared.ViewModels;
using FTM.Shared.Viewer;

namespace FTM.UI.Common.TreeVaultInviteGuest.ViewModels
{
    public class PersonViewModel : ViewModelBase
    {
        private DateWrapper _dateWrapper;

        public IPerson Person { get; }

        public PersonViewModel(IPerson person)
        {
            Person = person;
        }

        public long? PersonId => Person?.ID;

        public string PersonName
        {
            get => Get<string>(nameof(PersonName));
            set => Set(value, nameof(PersonName));
        }

        public string PersonEmail
        {
            get => Get<string>(nameof(PersonEmail));
            set => Set(value, nameof(PersonEmail));
        }

        public IDate PersonBirthdate
        {
            get => Get<IDate>(nameof(PersonBirthdate));
            set
            {
                // PersonAge is computed from this date, so it is announced as changed whenever Set
                // reports a change.
                if (Set(value, nameof(PersonBirthdate)))
                    RaisePropertyChanged(nameof(PersonAge));
            }
        }

        public StatusEnum Status
        {
            get => Get<StatusEnum>(nameof(Status));
            set => Set(value, nameof(Status));
        }

        public bool InvitationSent
        {
            get => Get<bool>(nameof(InvitationSent));
            set => Set(value, nameof(InvitationSent));
        }

        public bool IsBusy
        {
            get => Get<bool>(nameof(IsBusy));
            set => Set(value, nameof(IsBusy));
        }

        public bool Hidden
        {
            get => Get<bool>(nameof(Hidden));
            set => Set(value, nameof(Hidden));
        }

        /// <summary>
        /// Built once on first read and cached; later changes to PersonBirthdate do not replace it.
        /// </summary>
        public DateWrapper FormattedBirthdate => _dateWrapper ?? (_dateWrapper = new DateWrapper(Person?.Birth?.Date ?? PersonBirthdate));

        /// <summary>
        /// A null Person gives the unknown silhouette; otherwise the thumbnail, then a default
        /// image by sex.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapSource PersonPicture => (Person == null 
            ? GlobalResources.silhouette_unknown 
            : Person.Photo?.Thumbnail ?? (Person.Sex == Sex.Male 
                ? GlobalResources.male_blue 
                : (Person.Sex == Sex.Female ? GlobalResources.female_pink : GlobalResources.silhouette_unknown))).ToBitmapSource();

        public int PersonAge
        {
            get
            {
                var birth = Person?.Birth?.Date ?? PersonBirthdate;
                // Returns 0 when neither the person nor PersonBirthdate supplies a date.
                if (birth == null)
                    return 0;

                var date = birth as SDNDate ?? new SDNDate(SDNDate.Encode(birth.Year, birth.Month, birth.Day, birth.Modifier), birth.Modifier);
                var age = new Age(date);
                return age.Years;
            }
        }

        public int StatusSortOrder
        {
            get
            {
                // EmailPending, Invite and ConfirmedAlert rank 0, 1 and 2; any other status gives
                // -1 and so sorts ahead of them in ascending order.
                switch (Status)
                {
                    case StatusEnum.EmailPending:
                        return 0;
                    case StatusEnum.Invite:
                        return 1;
                    case StatusEnum.ConfirmedAlert:
                        return 2;
                    default:
                        return -1;
                }
            }
        }

        /// <summary>
        /// An overload, not an override of object.Equals: compares PersonEmail ignoring case, so
        /// "ABC" matches "abc", and two nulls count as equal.
        /// </summary>
        public bool Equals(string email) => string.Equals(PersonEmail, email, StringComparison.OrdinalIgnoreCase);

    }
}
