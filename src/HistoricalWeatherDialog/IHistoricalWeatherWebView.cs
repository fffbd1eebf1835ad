/*
 * Web view contract exposing map and weather keys, as properties and as getter methods, plus an
 * initialization-complete hook.
 */
namespace FTM.UI.Common.HistoricalWeatherDialog
{
    internal interface IHistoricalWeatherWebView
    {
        string mapKey { get; }
        string weatherKey { get; }

        string getMapKey();

        string getWeatherKey();

        void completeInitialization();
    }
}
