namespace FTM.UI.Common
{
    /// <summary>
    /// How the contact picker groups contacts: by the first letter of the name (Default) or by the
    /// address-book group they belong to.
    /// </summary>
    public enum ContactGrouping
    {
        Default,
        GroupName
    }
}
