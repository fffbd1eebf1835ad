namespace FTM.UI.Common.AlbumWalkGallery
{
    /// <summary>
    /// The order of the gallery's albums and stories: by name A to Z, or by creation or
    /// modification date, newest first.
    /// </summary>
    public enum SortingType
    {
        Name,
        Creation,
        Modification
    }
}
