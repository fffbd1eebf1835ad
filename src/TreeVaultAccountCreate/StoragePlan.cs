/*
 * Storage plan tiers; SmartFamily is zero and so the default.
 */
namespace FTM.UI.Common.TreeVaultAccountCreate
{
    public enum StoragePlan
    {
        SmartFamily,
        BigFamily,
        MegaFamily
    }
}
