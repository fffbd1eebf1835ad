/*
 * Eight pages of the account manager dialog; Account is zero and so the default.
 */
namespace FTM.UI.Common.TreeVaultAccountManagerDialog
{
    public enum TreeVaultManagerView
    {
        Account,
        Subscription,
        RestorePassword,
        NextOfKin,
        FtmConnect,
        FtmAlbumWALK,
        NextOfKinAbout,
        GuestInvite
    }
}
