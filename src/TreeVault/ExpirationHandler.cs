/*
 * Decides whether the TreeVault subscription is expired by querying the user profile service, and
 * reacts to the answer. It may show a trial wizard, open the subscription command, refresh and
 * re-query, or show a server-maintenance page. CheckTreeVaultIsExpired is the entry point.
 * GetIsExpired performs each query and records in IsMaintenance and MaintenanceURL whether a
 * failure was a server outage, which DisplayMaintenance later reads. Results are true, false, or
 * null when the check could not finish; cancellation is rethrown, and other errors are logged and
 * become null.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using FTM.Shared.TreeVault;
using FTM.Shared.ViewModels;
using Microsoft.Practices.CompositeUI;
using Sync.SMK.Services.GeneralClient;
using Sync.SMK;
using Sync.SMK.Utils;

namespace FTM.UI.Common.TreeVault
{
    public class ExpirationHandler : IExpirationHandler
    {
        #region Private Fields

        private readonly WorkItem _workItem;

        private bool _checkInProgress;

        #endregion Private Fields

        #region Constructors

        public ExpirationHandler(WorkItem workItem)
        {
            // Only the root work item is kept, so services, state and commands are always resolved
            // at the root, whatever work item is passed in.
            _workItem = workItem.RootWorkItem;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// This is resolved on every access, so it reflects whichever cloud sync service is
        /// registered at that moment and is null when none is.
        /// </summary>
        private IUserProfileService UserProfileService => _workItem.Services.Get<ICloudSyncService>()?.GetUserProfileService();

        /// <summary>
        /// Reads the profile's flag without a server query; an unknown value counts as not expired.
        /// </summary>
        public bool IsExpired => this.UserProfileService?.IsExpired == true;

        private string MaintenanceURL { get; set; }

        /// <summary>
        /// This is null until a query finishes. It is true when the last query failed with a
        /// server-unavailable error, and false otherwise.
        /// </summary>
        private bool? IsMaintenance { get; set; }

        /// <summary>
        /// Check if treevault is expired.
        /// </summary>
        /// <returns>True if treevault is expired, false if it is not expired and null if the check could not be completed</returns>
        public async Task<bool?> CheckTreeVaultIsExpired(LastCheckExpirationPolicy lastCheckExpirationPolicy, CancellationToken cancellationToken = default(CancellationToken), bool processMaintenance = false, bool? userLoginAction = null, Func<string, bool?, bool?, bool?> wizardExpireFunc = null)
        {
            try
            {
                // Check is ordered to avoid multiple calls.
                // Preventing handler is checking on initialization and container just synced devices,
                //  which would result in both handler checking right away and handling a result after a few seconds
                if (_checkInProgress)
                {
                    // A call made while another check is running returns null without querying the
                    // server.
                    return null;
                }

                _checkInProgress = true;

                var isExpired = await GetIsExpired(cancellationToken);

                if (isExpired == false)
                {
                    // When the account is not expired, a trial account under ShowWizard still sees
                    // the wizard, told it is not expired. The wizard's result is ignored.
                    if (lastCheckExpirationPolicy == LastCheckExpirationPolicy.ShowWizard
                        && UserProfileService?.IsTrialAccount == true && wizardExpireFunc != null)
                    {
                        await Task.Yield();
                        wizardExpireFunc(_workItem.Services.Get<ICloudSyncService>()?.Id, false, UserProfileService?.IsAboutToExpire);
                    }

                    return isExpired;
                }

                // Only an unknown result can be a maintenance case, because GetIsExpired sets
                // IsMaintenance to true only on a path that returns null. True is reported so
                // callers treat the tree as unavailable.
                if (processMaintenance && isExpired is null && IsMaintenance == true)
                {
                    DisplayMaintenance();
                    return true;
                }

                // Past this point isExpired is true. Unknown results, and guest accounts with
                // expiry notices suppressed, return here without any UI.
                if (isExpired is null || (UserProfileService?.IsGuestAccount == true && _workItem.Services.Get<ICloudSyncService>()?.SuppressIsExpiredNotification == true))
                {
                    return isExpired;
                }

                if (lastCheckExpirationPolicy == LastCheckExpirationPolicy.ShowWizard && UserProfileService?.IsTrialAccount == true)
                {
                    if (wizardExpireFunc != null)
                    {
                        await Task.Yield();
                        // The subscription command opens only when the wizard returns false and
                        // the check came from a user login. A true or null answer from the wizard
                        // does nothing more.
                        if (wizardExpireFunc(_workItem.Services.Get<ICloudSyncService>()?.Id, UserProfileService?.IsExpired, UserProfileService?.IsAboutToExpire) == false && userLoginAction == true)
                        {
                            await ManageTreeVaultSubscription();
                        }
                    }
                }
                else if (userLoginAction == true)
                {
                    await ManageTreeVaultSubscription();
                }

                // After the user had a chance to act, the status is refreshed and queried again; a
                // false or null answer ends the check.
                await UpdateIsExpired(cancellationToken);

                isExpired = await GetIsExpired(cancellationToken);

                cancellationToken.ThrowIfCancellationRequested();

                if (!isExpired.GetValueOrDefault())
                {
                    return isExpired;
                }

                // With CheckIsExpired, the method waits five minutes and returns the re-queried
                // result. With CheckSchedule, it starts that delayed check in the background and
                // returns true at once. ShowWizard and IgnoreCheck fall to the default and return
                // true.
                switch (lastCheckExpirationPolicy)
                {
                    case LastCheckExpirationPolicy.CheckIsExpired:
                        // Last chance to update expiration to avoid dead end situation.
                        isExpired = await LastCheckIsExpired(cancellationToken);
                        break;
                    case LastCheckExpirationPolicy.CheckSchedule:
                        ScheduleUpdateIsExpired(cancellationToken);
                        break;
                    case LastCheckExpirationPolicy.IgnoreCheck:
                    default:
                        return true;
                }

                return isExpired;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception exception)
            {
                ExceptionToUserMessageAdapter.Process(exception, ExceptionToUserMessageAdapter.DefaultLogService);
                return null;
            }
            finally
            {
                _checkInProgress = false;
            }
        }

        public void DisplayMaintenance()
        {
            if (this.IsMaintenance == true)
            {
                ManageTreeVaultMaintenance(this.MaintenanceURL);
            }
        }

        private void ManageTreeVaultMaintenance(string url)
        {
            // These state keys are set just before Execute and cleared right after it returns, so
            // they exist only while the command runs.
            _workItem.State["IsServerMaintenance"] = true;
            _workItem.State["ServerMaintenanceURL"] = url;

            _workItem.Commands["ManageTreeVaultSubscription"].Execute();

            _workItem.State["ServerMaintenanceURL"] = null;
            _workItem.State["IsServerMaintenance"] = null;
        }

        private async Task ManageTreeVaultSubscription()
        {
            await Task.Yield();
            _workItem.Commands["ManageTreeVaultSubscription"].Execute();
        }

        /// <summary>
        /// Nothing awaits this method, so every exception, cancellation included, ends here, and
        /// the re-queried result is discarded.
        /// </summary>
        private async void ScheduleUpdateIsExpired(CancellationToken cancellationToken)
        {
            try
            {
                await LastCheckIsExpired(cancellationToken);
            }
            catch
            {
                // Logging exceptions shouldn't be needed.
            }
        }

        private async Task<bool?> LastCheckIsExpired(CancellationToken cancellationToken)
        {
            await Task.Delay(TimeSpan.FromMinutes(5.0f), cancellationToken);

            cancellationToken.ThrowIfCancellationRequested();

            return await GetIsExpired(cancellationToken);
        }

        private async Task<bool?> GetIsExpired(CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                // Maintenance state is cleared first, so a cancelled query never leaves the
                // previous call's values in place.
                IsMaintenance = null;
                MaintenanceURL = null;

                bool? isExpired = null;

                if (UserProfileService != null)
                {
                    // With no profile service the result stays null, yet IsMaintenance still
                    // becomes false below.
                    isExpired = await UserProfileService.GetIsExpired(cancellationToken);
                }

                cancellationToken.ThrowIfCancellationRequested();

                IsMaintenance = false;

                return isExpired;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (HttpApiException exception)
            {
                // Only a server-unavailable error marks maintenance and keeps the error's
                // explanation URL, which may be null. Other API errors count as a plain unknown
                // result.
                if (exception.IsServerUnavailableError())
                {
                    IsMaintenance = true;
                    MaintenanceURL = exception.ErrorContent?.ExplanationURL;
                }
                else
                {
                    IsMaintenance = false;
                    MaintenanceURL = null;
                }
                ExceptionToUserMessageAdapter.Process(exception, ExceptionToUserMessageAdapter.DefaultLogService);

                return null;
            }
            catch (Exception exception)
            {
                ExceptionToUserMessageAdapter.Process(exception, ExceptionToUserMessageAdapter.DefaultLogService);

                return null;
            }
        }

        public Task UpdateIsExpired(CancellationToken cancellationToken)
        {
            // Completes immediately when no profile service is available.
            return this.UserProfileService?.UpdateIsExpired(cancellationToken) ?? Task.CompletedTask;
        }

        private async Task UpdateSubscriptionPrices(CancellationToken cancellationToken)
        {
            var subscriptionService = this.UserProfileService?.SubscriptionService;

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

        #endregion Properties
    }
}
