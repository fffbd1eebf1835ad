/*
 * Lists the two rotation directions for account option views: CW is 0 and CCW is 1.
 */
namespace FTM.UI.Common.AccountOptions.View
{
    public enum RotateDirection
    {
        CW = 0,
        CCW = 1
    }
}
