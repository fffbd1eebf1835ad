using System.Collections.Generic;
using MyFamily.Shared.Contacts;

namespace MyFamily.Shared.Interfaces
{
	/// <summary>The guests the open tree is shared with, as the rest of the program asks about them.</summary>
	public interface ITreeVaultSharingBaseService
	{
		/// <summary>True when the tree keeps any guest.</summary>
		bool HasLocalGuests { get; }

		bool ContainsGuest(string email);

		bool ContainsGuest(ContactProvider provider, string providerId);

		/// <summary>The ids of the tree's people who are adult and living, or have an e-mail.</summary>
		IEnumerable<int> GetAdultLivingOrHasEmailIDs();
	}
}
