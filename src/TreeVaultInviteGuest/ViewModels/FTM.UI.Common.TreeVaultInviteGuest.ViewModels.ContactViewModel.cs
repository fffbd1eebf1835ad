/*
 * Wraps either one contact with a single email address or a whole contact group as one list item,
 * through two constructors that fill the same display properties. Name, Address, IsSelected,
 * IsChecked and Source are kept in the base Get/Set storage, while the identity values are fixed
 * once built. Key joins the source and the provider id, so equal ids from different sources stay
 * apart.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using MyFamily.Shared.Contacts;

namespace FTM.UI.Common.TreeVaultInviteGuest.ViewModels
{
    using Shared.ViewModels;
    using Shared;

    public class ContactViewModel : ViewModelBase, IFromListToListItemViewModel, INotifyPropertyChanged
    {
        public IContact Contact { get; }
        public IContactGroup ContactGroup { get; }
        public string Name { get { return Get<string>(); } private set { Set(value); } }
        public string Address { get { return Get<string>(); } private set { Set(value); } }

        public IEnumerable<ContactViewModel> ContactsInCurrentGroup { get; } = new List<ContactViewModel>();
        public bool IsSelected { get { return Get<bool>(); } set { Set(value); } }
        public bool IsChecked { get { return Get<bool>(); } set { Set(value); } }
        public ContactSources Source { get => Get<ContactSources>(); set => Set(value); }

        public string ContactUID { get; }
        public string GroupName { get; }
        public string Letter { get; }
        public bool IsGroup { get; }

        public long ContactRecordId { get; set; }
        public long ContactDetailRecordId { get; set; }

        public ContactViewModel(IContact contact, string email, ContactGrouping grouping, ContactSources source = ContactSources.Unknown, string groupName = null, IEnumerable<ContactViewModel> currentGroup = null)
        {
            Contact = contact;
            // A missing or blank display name falls back to the unknown-person text, and Letter
            // below repeats the same test so such contacts file under "#".
            Name = string.IsNullOrWhiteSpace(contact.Name?.DisplayName)
                ? GlobalStrings.PersonNameUnknown
                : contact.Name?.DisplayName;

            Address = email;
            Source = source;
            ContactUID = contact.ProviderID;
            IsGroup = false;

            Grouping = grouping;
            // Otherwise Letter is the first character of Name, for example "Anna" gives "A".
            Letter = string.IsNullOrWhiteSpace(contact.Name?.DisplayName) ? "#" : Name?.ToCharArray().FirstOrDefault().ToString();

            GroupName = groupName ?? GlobalStrings.None;
            // A null currentGroup replaces the empty list from the initializer, so
            // ContactsInCurrentGroup can be null for contacts.
            ContactsInCurrentGroup = currentGroup;
            // For example, source Unknown with provider id "42" gives the key "Unknown_42".
            Key = $"{source}_{ContactUID}";
        }

        /// <summary>
        /// Group items leave Contact null and Grouping at its default, and keep the empty
        /// ContactsInCurrentGroup list.
        /// </summary>
        public ContactViewModel(IContactGroup contactGroup, ContactSources source = ContactSources.Unknown)
        {
            ContactGroup = contactGroup;
            Name = contactGroup.Name;
            Address = string.Empty;
            Source = source;
            ContactUID = contactGroup.ProviderID;
            IsGroup = true;
            // A null group name makes Letter null, since the whole chain short-circuits.
            Letter = Name?.ToCharArray().FirstOrDefault().ToString();
            GroupName = contactGroup.Name;
            Key = $"{source}_{ContactUID}";
        }

        /// <summary>
        /// Lets derived types build an instance with every get-only value unset.
        /// </summary>
        protected ContactViewModel() { }

        public override string ToString()
        {
            return Name + " - " + Address;
        }

        public ContactGrouping Grouping { get; }
        public string Key { get; }
        public bool? IsIncluded { get; set; }
    }
}
