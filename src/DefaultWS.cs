/*
 * Workspaces selectable as a default, numbered 0 through 8, with LastUsedWS as 8.
 */
namespace FTM.UI.Common
{
    public enum DefaultWS
    {
        PlanWS = 0,
        PeopleWS = 1,
        PlacesWS = 2,
        MediaWS = 3,
        SourcesWS = 4,
        PublishWS = 5,
        WebSearchWS = 6,
        ConnectWS = 7,
        LastUsedWS = 8
    }
}
