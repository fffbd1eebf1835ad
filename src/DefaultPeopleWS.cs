namespace FTM.UI.Common
{
    /// <summary>
    /// The view the People workspace opens on; stored as a number in the tree's
    /// LastUsedPeopleSubWorkspace setting.
    /// </summary>
    public enum DefaultPeopleWS
    {
        FamilyWS = 0,
        PersonWS = 1
    }
}
