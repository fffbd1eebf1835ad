namespace FTM.UI.Common.PeopleFilterDialogWPF.Collections.Interfaces
{
    /// <summary>
    /// Interface to connect item with person.
    /// </summary>
    public interface IViewModelItem
    {
        /// <summary>
        /// Get ID of person from item.
        /// </summary>
        int PersonId { get; }
    }
}
