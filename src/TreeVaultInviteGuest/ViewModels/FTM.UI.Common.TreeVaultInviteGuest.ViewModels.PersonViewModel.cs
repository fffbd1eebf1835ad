/*
 * Represents a tree person as a guest-list row: it holds the IPerson together with contact and
 * invitation fields and derives display values such as picture, age and status text. Values are
 * kept in the base Get/Set storage. The setters for email, birth date, status and invitation flag
 * raise change notifications for the computed properties that read them. Several getters prefer a
 * value set on the row and fall back to data in Person, using Person only when PersonId is above
 * zero.
 */
using System;
using System.Linq;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using System.Windows.Media.Imaging;
using System.Diagnostics;
using System.Globalization;
using ContactProvider = MyFamily.Shared.Contacts.ContactProvider;

namespace FTM.UI.Common.TreeVaultInviteGuest.ViewModels
{
    using Shared;
    using Shared.ViewModels;
    using Shared.TreeVault;
    using static Shared.TreeVault.ViewerDocument;

    [DebuggerDisplay("PersonName:{PersonName} Email:{PersonEmail} ContactId:{ContactRecordId} ContactDetailId:{ContactDetailRecordId}")]
    public class PersonViewModel : ViewModelBase, IGuestPersonListItem
    {
        public IPerson Person
        {
            get => Get<IPerson>();
            private set => Set(value);
        }

        /// <summary>
        /// The owner flag is applied after the shared constructor has stored the person.
        /// </summary>
        public PersonViewModel(bool treeOwner, IPerson person)
            :
            this(person)
        {
            IsOwner = treeOwner;
        }

        public PersonViewModel(IPerson person)
        {
            // Stored first as the fallback sex; a null person gives Unknown.
            PersonSex = person?.Sex ?? Sex.Unknown;
            // Passes false so that no picture or age notifications are raised while the object is
            // still being built.
            UpdatePerson(person, false);

            IsEditable = false;
        }

        /// <summary>
        /// The public path also raises PersonPicture, PersonAge and PersonAgeString, because they
        /// can read the new person's data.
        /// </summary>
        public void UpdatePerson(IPerson person)
        {
            UpdatePerson(person, true);
        }

        private void UpdatePerson(IPerson person, bool notifyAgeAndPictureChanged)
        {
            Person = person;
            // A null person counts as not alive, since the missing IsDead defaults to true.
            IsAlive = !(person?.IsDead ?? true);

            if (!notifyAgeAndPictureChanged)
            {
                return;
            }

            RaisePropertyChanged(nameof(PersonPicture));
            RaisePropertyChanged(nameof(PersonAge));
            RaisePropertyChanged(nameof(PersonAgeString));
        }

        /// <summary>
        /// The ID is converted through int? to long?, and a null person gives null.
        /// </summary>
        public long? PersonId => (long?)(int?)Person?.ID;

        /// <summary>
        /// A stored non-empty name wins; otherwise the name is built from FTMPersonName with format
        /// "R" and becomes null if that text is empty or unknown. Without FTMPersonName the stored
        /// value comes back as is.
        /// </summary>
        public string PersonName
        {
            get
            {
                var personName = Get<string>();

                if (string.IsNullOrEmpty(personName) && FTMPersonName is not null)
                {
                    personName = FTMPersonName.ToString("R");
                    return MyFamily.Shared.PersonName.IsEmptyOrUnknown(personName) ? null : personName;
                }

                return personName;
            }
            set => Set(value);
        }

        public IPersonName FTMPersonName
        {
            get => Get<IPersonName>();
            set
            {
                Set(value);
                // Raised because the PersonName getter can derive its text from this value.
                RaisePropertyChanged(nameof(PersonName));
            }
        }

        public string PersonEmail
        {
            get => Get<string>();
            set
            {
                // HaveEmail is refreshed only when Set returns true.
                if (Set(value))
                {
                    RaisePropertyChanged(nameof(HaveEmail));
                }
            }
        }

        public bool HaveEmail => !string.IsNullOrEmpty(PersonEmail);

        public string PersonPhone { get { return Get<string>(); } set { Set(value); } }

        public IDate PersonBirthdate
        {
            get { return Get<IDate>(); }
            set
            {
                if (Set(value))
                {
                    RaisePropertyChanged(nameof(PersonAge));
                    RaisePropertyChanged(nameof(PersonAgeString));
                    RaisePropertyChanged(nameof(FormattedBirthdate));
                }
            }
        }

        public StatusEnum Status
        {
            get => Get<StatusEnum>();
            set
            {
                if (Set(value))
                {
                    RaisePropertyChanged(nameof(StatusMessage));
                }
            }
        }

        /// <summary>
        /// Reads both Status and InvitationSent, which is why both of those setters raise
        /// StatusMessage.
        /// </summary>
        public string StatusMessage => Status.GetStatusMessage(InvitationSent);

        public DateTime? DocViewedDate { get { return Get<DateTime?>(); } set { Set(value); } }
        public DateTime? AcceptedModifyDate { get { return Get<DateTime?>(); } set { Set(value); } }

        public bool IsAlive { get { return Get<bool>(); } set { Set(value); } }

        public bool InvitationSent
        {
            get { return Get<bool>(); }
            set
            {
                if (Set(value))
                {
                    RaisePropertyChanged(nameof(StatusMessage));
                }
            }
        }
        public bool IsBusy { get { return Get<bool>(); } set { Set(value); } }
        public bool IsOwner { get { return Get<bool>(); } private set { Set(value); } }
        public bool Hidden { get { return Get<bool>(); } set { Set(value); } }

        public string AuthorId { get { return Get<string>(); } set { Set(value); } }

        public string GuestId { get { return Get<string>(); } set { Set(value); } }

        public string NameText { get { return Get<string>(); } set { Set(value); } }

        public Sex PersonSex
        {
            get
            {
                // The person's own sex wins only for a person with a positive id and a non-null
                // sex; otherwise the value from the constructor or the setter is used.
                if (PersonId is { } personId and > 0 && Person?.Sex is { } sex)
                {
                    return sex;
                }

                return Get<Sex>();
            }
            set => Set(value);
        }

        public string Notes { get { return Get<string>(); } set { Set(value); } }

        public ContactProvider Provider { get { return Get<ContactProvider>(); } set { Set(value); } }
        public string ProviderId { get { return Get<string>(); } set { Set(value); } }
        public bool IsEditable { get { return Get<bool>(); } set { Set(value); } }

        public long ContactRecordId { get { return Get<long>(); } set { Set(value); } }
        public long ContactDetailRecordId { get { return Get<long>(); } set { Set(value); } }

        public long? PrefferedEmailContact { get { return Get<long?>(); } set { Set(value); } }

        /// <summary>
        /// A null birth date gives an empty string.
        /// </summary>
        public string FormattedBirthdate => ((IFormattableEx)PersonBirthdate)?.ToString(DateFormatInfo.Default) ?? string.Empty;

        public System.Drawing.Image PersonImage { get { return Get<System.Drawing.Image>(); } set { Set(value); } }
        public BitmapSource PersonPicture => PersonImage?.ToBitmapSource();
        /// <summary>
        /// Order of choice: an explicitly set PersonImage, then the photo thumbnail of a person
        /// with a positive id, then a default picture for the sex.
        /// </summary>
        public BitmapSource PersonPictureWithDefault
        {
            get
            {
                if (PersonImage is not null)
                {
                    return PersonImage.ToBitmapSource();
                }

                if (PersonId is { } personId and > 0)
                {
                    if (Person?.Photo?.Thumbnail is not null)
                    {
                        return Person.Photo.Thumbnail.ToBitmapSource();
                    }
                }

                return PersonSex switch
                {
                    Sex.Male => GlobalResources.male_blue.ToBitmapSource(),
                    Sex.Female => GlobalResources.female_pink.ToBitmapSource(),
                    _ => GlobalResources.silhouette_unknown_connectWS.ToBitmapSource()
                };
            }
        }

        public int PersonAge
        {
            get
            {
                //take date from birthdate cell (because it can be edited by user)
                //or when it isn't set take it saved in Person
                IDate date = PersonBirthdate ?? Person?.Birth?.Date;

                if (date is null)
                {
                    return 0;
                }

                // Dates of other types are re-encoded from year, month, day and modifier into an
                // SDNDate so Age can work on them.
                var birthdate = date as SDNDate;

                if (birthdate is null)
                {
                    birthdate = new SDNDate(SDNDate.Encode(date.Year, date.Month, date.Day, date.Modifier), date.Modifier);
                }

                // A result of 0 therefore stands for no date, a date not in the past, or an
                // implausible age alike.
                var age = new Age(birthdate);

                //age isn't negative and also isn't questionably high
                return age.InDays > 0 && age.Years <= DataChecker.DeathAgeQuestionable ? age.Years : 0;
            }
        }

        /// <summary>
        /// Hides the 0 cases, so the age cell stays blank instead of showing "0".
        /// </summary>
        public string PersonAgeString => PersonAge <= 0
            ? string.Empty
            : PersonAge.ToString(CultureInfo.InvariantCulture);

        /// <summary>
        /// NoResponse 0, Declined 1, Processed 2; any other status gets -1, so it sorts ahead of
        /// them in ascending order.
        /// </summary>
        public int StatusSortOrder
        {
            get
            {
                return Status switch
                {
                    StatusEnum.NoResponse => 0,
                    StatusEnum.Declined => 1,
                    StatusEnum.Processed => 2,
                    _ => -1
                };
            }
        }

        public bool Equals(string email)
        {
            return string.Equals(PersonEmail, email, StringComparison.OrdinalIgnoreCase);
        }
    }
}
