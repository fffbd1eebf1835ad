namespace FTM.UI.Common
{
    /// <summary>
    /// The find and replace dialog as its presenter sees it.
    /// </summary>
    public interface IFindAndReplaceDialog
    {
    }
}
