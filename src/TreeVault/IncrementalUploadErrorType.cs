/*
 * Incremental upload error kinds; None is first, so it is the default value.
 */
namespace FTM.UI.Common.TreeVault
{
    public enum IncrementalUploadErrorType
    {
        None,
        SizeLimitExceeded,
        CloudDbError,
        HttpService,
        Login
    }
}
