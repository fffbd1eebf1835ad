/*
 * Lets the offers dialog pass a learn-more URL to its web view.
 */
namespace FTM.UI.Common.FenberaOffersDialog
{
    internal interface IFenberaOffersWebView
    {
        void SetLearnMoreUrl(string url);
    }
}
