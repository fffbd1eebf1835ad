/*
 * Shared context for TreeVault views: an owner window handle, a CompositeUI WorkItem, sync,
 * connection and message-box services, plus the settable current content view model and a
 * view-enabled flag.
 */
using System;

using System.Windows;

using Microsoft.Practices.CompositeUI;


using Sync.SMK;

using FTM.Connectivity;
using FTM.Shared.Services;
using FTM.UI.Common;
namespace FTM.UI.Common.ViewModel
{
    public interface ITreeVaultService
    {
        IntPtr OwnerHandle { get; }
        WorkItem WorkItem { get; }
        ICloudSyncService CloudSyncService { get; }
        IConnectionManager ConnectionManager { get; }
        IMessageBoxService MessageBoxService { get; }

        BaseTreeVaultVM Content { get; set; }
        bool IsEnabledView { get; set; }

    }

}
