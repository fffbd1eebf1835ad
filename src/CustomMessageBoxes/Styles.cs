/*
 * Style choices for custom message box images and for how a message box lays out its content
 * header.
 */
namespace FTM.UI.Common.CustomMessageBoxes
{
    public enum ImageStyle
    {
        Common,
        Alert,
        Big
    }

    public enum ContentWithHeaderStyle
    {
        NoHeader,
        NoHeaderCentered,
        Simple,
        BoldHeader,
        FenberaSync
    }
}
