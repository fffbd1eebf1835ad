/*
 * Defines the email and phone contact kinds, and an options contract that exposes the cloud sync
 * service and a view-enabled flag.
 */
using Sync.SMK;

namespace FTM.UI.Common.AccountOptions.ViewModel
{
    public enum AccountContactType
    {
        Email = 0,
        Phone = 1
    }

    public interface IAccountOptions
    {
        ICloudSyncService CloudSyncService { get; }

        bool IsEnabledView { get; set; }
    }
}
