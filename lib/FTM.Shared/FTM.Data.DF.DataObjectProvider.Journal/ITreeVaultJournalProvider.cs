using System;

namespace FTM.Data.DF.DataObjectProvider.Journal
{
	/// <summary>The cloud journal of a tree uploaded to TreeVault.</summary>
	public interface ITreeVaultJournalProvider
	{
		/// <summary>The id of the tree's cloud document; null when the tree is not uploaded.</summary>
		Guid? SyncId { get; }
	}
}
