/*
 * Wraps one imported contact for binding. Name and address are copied once from the IName and
 * IEmailAddress given to the constructor and cannot be changed afterwards. IsSelected and Source
 * remain settable and notify through the base class's Get/Set storage.
 */
using FTM.Shared.ViewModels;
using MyFamily.Shared.Contacts;

namespace FTM.UI.Common.TreeVaultInviteGuest.ViewModels
{
	public class ContactViewModel : ViewModelBase
	{
		#region Properties

		public string Name
		{
			get { return Get<string>(); }
			private set { Set(value); }
		}

		public string Address
		{
			get { return Get<string>(); }
			private set { Set(value); }
		}

		public bool IsSelected
		{
			get { return Get<bool>(); }
			set { Set(value); }
		}

		public ContactSources Source
		{
			get { return Get<ContactSources>(); }
			set { Set(value); }
		}

		/// <summary>
		/// A null or empty name yields the '\0' character rather than throwing. Otherwise, the
		/// first character is taken as is, so "anna" and "Anna" give different letters.
		/// </summary>
		public char GroupingLetter => string.IsNullOrEmpty(Name) ? default(char) : Name[0];

		#endregion Properties

		#region Construction

		public ContactViewModel(IName name, IEmailAddress email, ContactSources source = ContactSources.Unknown)
		{
			Name = name.DisplayName;
			Address = email.Address;
			Source = source;
		}

		public override string ToString()
		{
			return $"{Name} - {Address}";
		}

		#endregion Construction
	}
}
