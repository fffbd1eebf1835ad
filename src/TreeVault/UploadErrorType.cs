/*
 * Internal upload error kinds; None is zero, so unset values read None.
 */
namespace FTM.UI.Common.TreeVault
{
    internal enum UploadErrorType
    {
        None,
        SizeLimitExceeded,
        SubscriptionExpired,
        BetaDocumentsAmountExceeded,
        InvalidFileName,
        CloudDbError,
        Other
    }
}
