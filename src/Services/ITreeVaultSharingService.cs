/*
 * Tree-sharing contract extending ITreeVaultSharingBaseService: a read-only observable guest list
 * and tree info for binding, asynchronous invitation sending and stop-sharing by email, a
 * completion event, and synchronous save and remove of guest view models.
 */
using FTM.UI.Common.TreeVaultInviteGuest;
using FTM.UI.Common.TreeVaultInviteGuest.ViewModels;
using MyFamily.Shared.Interfaces;
using Sync.SMK;
using Sync.SMK.FTMCloud.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace FTM.UI.Common.Services
{
    public interface ITreeVaultSharingService : ITreeVaultSharingBaseService
    {
        ReadOnlyObservableCollection<PersonViewModel> Guests { get; }

        TreeInfoViewModel TreeInfo { get; }
        Task<bool> SendInvitation(PersonalizedInvitation invitation);
        /// <summary>
        /// Because of params, callers can pass one email, several, or an array.
        /// </summary>
        Task<bool> StopSharing(params string[] emails);
        event EventHandler<TreeSharingOperationCompletedEventArgs> SharingOperationCompleted;

        void SaveGuests(IEnumerable<PersonViewModel> persons);

        void RemoveGuests(IEnumerable<PersonViewModel> guests);
    }
}
