namespace FTM.UI.Common
{
    /// <summary>The media link dialog as its presenter holds it.</summary>
    public interface IMediaLinkToPersonPlaceDialog
    {
    }
}
