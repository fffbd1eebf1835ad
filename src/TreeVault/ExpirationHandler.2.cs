/*
 * Works out whether the TreeVault subscription of the cloud-sync user profile has expired, then
 * reacts: it calls a wizard callback, runs the subscription management command or shows server
 * maintenance. CheckTreeVaultIsExpired drives the flow. It reads the state through GetIsExpired,
 * which also records a server-unavailable error in IsMaintenance and MaintenanceURL. It then shows
 * any UI, refreshes the profile, reads it again and applies the LastCheckExpirationPolicy. A flag
 * stops a second check from starting while one is awaiting, and all services and commands come
 * from the root work item.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Practices.CompositeUI;
using Sync.JALTALOR;
using Sync.JALTALOR.Services.GeneralClient;
using Sync.JALTALOR.Utils;
 
namespace FTM.UI.Common.TreeVault
{
    /// <summary>
    /// TreeVault expiration handler
    /// </summary>
    public class ExpirationHandler : IExpirationHandler
    {
        private readonly WorkItem _workItem;
        /// <summary>
        /// Set for the length of CheckTreeVaultIsExpired and reset in its finally block; while it
        /// is set, further calls return null at once.
        /// </summary>
        private bool _checkInProgress;
        public ExpirationHandler(WorkItem workItem)
        {
            // Keeps the root instead of the given work item, so service lookups and command names
            // resolve at the top level.
            _workItem = workItem.RootWorkItem;
        }
 
        private IUserProfileService UserProfileService
        {
            // Resolved on every read. Null when no cloud-sync service is registered or it returns
            // no profile service.
            get { return _workItem.Services.Get<ICloudSyncService>()?.GetUserProfileService(); }
        }

        public async Task<bool?> CheckTreeVaultIsExpired(LastCheckExpirationPolicy lastCheckExpirationPolicy,
            CancellationToken cancellationToken = default(CancellationToken), bool processMaintenance = false,
            Action<string, bool?, bool?> wizardExpireAction = null)
        {
            if (_checkInProgress) return null;
            _checkInProgress = true;
            try
            {
                var isExpired = await GetIsExpired(cancellationToken);
                // When not expired, the only reaction is the wizard callback for trial accounts,
                // passed false for expired plus the about-to-expire flag.
                if (isExpired == false)
                {
                    if (lastCheckExpirationPolicy == LastCheckExpirationPolicy.Wizard
                        && (UserProfileService?.IsTrialAccount ?? false)
                        && wizardExpireAction != null)
                    {
                        await Task.Yield();
                        wizardExpireAction(_workItem.Services.Get<ICloudSyncService>()?.Id, false, UserProfileService?.IsAboutToExpire);
                    }

                    return isExpired;
                }

                // Null means there was no profile or the read failed. The maintenance screen is
                // shown only when processMaintenance is set and GetIsExpired recorded a
                // server-unavailable error; the check then reports expired.
                if (processMaintenance && !isExpired.HasValue && IsMaintenance == true)
                {
                    DisplayMaintenance();
                    return true;
                }

                // Here a value can only be true. Any null result skips the UI and is returned
                // unchanged. So does a guest account whose cloud-sync service suppresses the
                // expiry notification, which returns true.
                if (isExpired.HasValue &&
                    (UserProfileService?.IsGuestAccount != true ||
                     (_workItem.Services.Get<ICloudSyncService>()?.SuppressIsExpiredNotification != true)))
                {
                    // Under the Wizard policy a trial account is reported through the callback, or
                    // not at all if none was passed. Every other account, and every other policy,
                    // gets the subscription management command.
                    if (lastCheckExpirationPolicy == LastCheckExpirationPolicy.Wizard)
                    {
                        if (UserProfileService?.IsTrialAccount ?? false)
                        {

                                if (wizardExpireAction != null)
                                {
                                    await Task.Yield();
                                    wizardExpireAction(_workItem.Services.Get<ICloudSyncService>()?.Id, UserProfileService?.IsExpired, UserProfileService?.IsAboutToExpire);

                                }
                            
                        }
                        else
                        {
                            ManageTreeVaultSubscription();
                        }
                    }
                    else
                    {
                        ManageTreeVaultSubscription();
                    }
                }
                else
                {
                    return isExpired;
                }

                // After the UI the profile is refreshed and read again, so a subscription renewed
                // meanwhile returns false here; a null from a failed read is returned too.
                await UpdateIsExpired(cancellationToken);
                isExpired = await GetIsExpired(cancellationToken);
                cancellationToken.ThrowIfCancellationRequested();
                if (isExpired != true)
                    return isExpired;
                // Example: if still expired under Proceed, a recheck starts in the background and
                // true returns at once; under InsertGet the caller waits five minutes and gets the
                // rechecked value.
                switch (lastCheckExpirationPolicy)
                {
                    case LastCheckExpirationPolicy.InsertGet:
                        isExpired = await LastCheckIsExpired(cancellationToken);
                        break;
                    case LastCheckExpirationPolicy.Proceed:
                        ScheduleUpdateIsExpired(cancellationToken);
                        break;
                    case LastCheckExpirationPolicy.Ignore:
                    default:
                        return true;
                }

                return isExpired;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Failures other than cancellation are logged through the adapter and reported as
                // null, meaning unknown.
                ExceptionToUserMessageAdapter.Process(ex, ExceptionToUserMessageAdapter.DefaultLogService);
                return null;
            }
            finally
            {
                // Reset even on cancellation; under Proceed the flag is already cleared while the
                // background recheck is still waiting.
                _checkInProgress = false;
            }
        }

        public void DisplayMaintenance()
        {
            if (IsMaintenance == true)
                ManageTreeVaultMaintenance(MaintenanceURL);
        }
        private void ManageTreeVaultMaintenance(string url)
        {
            // Both state entries are set only around the synchronous Execute call and cleared
            // straight after it, so they exist just while the subscription command runs.
            _workItem.State["IsServerMaintenance"] = true;
            _workItem.State["ServerMaintenanceURL"] = url;
            _workItem.Commands["ManageTreeVaultSubscription"].Execute();
            _workItem.State["ServerMaintenanceURL"] = null;
            _workItem.State["IsServerMaintenance"] = null;
        }
        private void ManageTreeVaultSubscription() => _workItem.Commands["ManageTreeVaultSubscription"].Execute();

        private async void ScheduleUpdateIsExpired(CancellationToken cancellationToken)
        {
            // The returned value is discarded, and the caller does not wait for this method.
            await LastCheckIsExpired(cancellationToken);
        }
 
        private async Task<bool?> LastCheckIsExpired(CancellationToken cancellationToken)
        {
            // Cancelling the token ends the five-minute wait early with an
            // OperationCanceledException.
            await Task.Delay(TimeSpan.FromMinutes(5), cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();
            return await GetIsExpired(cancellationToken);
        }
 
        private async Task<bool?> GetIsExpired(CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                // Cleared first, so IsMaintenance describes only this read. It ends false on
                // success or a non-maintenance HTTP error, true on a server-unavailable HTTP
                // error, and null after any other exception.
                IsMaintenance = null;
                MaintenanceURL = null;
                bool? isExpired = null;
                var subscriptionContract = UserProfileService;
                if (subscriptionContract != null)
                {
                    // With no profile service the read is skipped; null is returned and
                    // IsMaintenance is false.
                    isExpired = await subscriptionContract.GetIsExpired(cancellationToken);
                }

                cancellationToken.ThrowIfCancellationRequested();
                IsMaintenance = false;
                return isExpired;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (HttpApiException ex)
            {
                if (ex.IsServerUnavailableError())
                {
                    IsMaintenance = true;
                    // The explanation link from the error body, if present, is what
                    // DisplayMaintenance hands to the subscription command.
                    MaintenanceURL = ex.ErrorContent?.ExplanationURL;
                }
                else
                {
                    IsMaintenance = false;
                    MaintenanceURL = null;
                }

                ExceptionToUserMessageAdapter.Process(ex, ExceptionToUserMessageAdapter.DefaultLogService);
            }
            catch (Exception ex)
            {
                ExceptionToUserMessageAdapter.Process(ex, ExceptionToUserMessageAdapter.DefaultLogService);
            }

            return null;
        }

        private string MaintenanceURL
        {
            get;
            set;
        }

        private bool? IsMaintenance
        {
            get;
            set;
        }

        public bool IsExpired
        {
            get
            {
                // False when no profile service is available.
                return UserProfileService?.IsExpired == true;
            }
        }

        public Task UpdateIsExpired(CancellationToken cancellationToken)
        {
            // Completes at once when there is no profile service.
            return UserProfileService?.UpdateIsExpired(cancellationToken) ?? Task.CompletedTask;
        }

        private async Task UpdateSubscriptionPrices(CancellationToken cancellationToken)
        {
            var subscriptionService = UserProfileService?.SubscriptionService;
            if (subscriptionService != null)
            {
                try
                {
                    await subscriptionService.UpdateSubscriptionPrices(cancellationToken);
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
