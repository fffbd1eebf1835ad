/*
 * Backs the agreement step of account creation. AgreementRead gates CanContinue, and PrivacyPolicy
 * opens the privacy policy address of the current location set. Register and LogIn call the cloud
 * sync service with details gathered earlier: Register takes names, email, password and birth date
 * from an EnterCredentialsVM. Both calls turn any exception into a (false, message) tuple instead
 * of letting it reach the caller.
 */
using System;
using System.Threading.Tasks;
using FTM.Shared.ViewModels;
using FTM.Shared;
using MyFamily.Shared.LocationConfiguration;
using System.Diagnostics;
using Sync.SMK;
using System.Threading;
using Sync.SMK.SSO.Services;
using Sync.SMK.SSO.Model;

namespace FTM.UI.Common.TreeVaultAccountCreate.ViewModels
{
    public class AgreementControlVM : ViewModelBase, ICanContinue, ICanCancelWaiting
    {
        private RelayCommand _more;
        private RelayCommand _privacyPolicy;
        private bool _agreementRead;
        private bool _canContinue;

        /// <summary>
        /// Created on first read and reused afterwards, so every binding to PrivacyPolicy shares
        /// one command instance.
        /// </summary>
        public RelayCommand PrivacyPolicy => _privacyPolicy ?? (_privacyPolicy = new RelayCommand(PrivacyPolicyExecuted));

        public RelayCommand More => _more ?? (_more = new RelayCommand(MoreExecuted));

        private void PrivacyPolicyExecuted()
        {
            Process.Start(((ILocationSet)LocationProvider.Current).GarrivikPrivacyPolicyURL.AbsoluteUri);
        }

        private void MoreExecuted()
        {
        }

        public bool AgreementRead
        {
            get
            {
                return _agreementRead;
            }
            set
            {
                _agreementRead = value;
                // CanContinue is updated before this property's own change is raised, so it
                // already matches when handlers run.
                UpdateCanContinue();
                RaisePropertyChanged(nameof(AgreementRead));
            }
        }

        public bool UserCreated { get; set; }

        public bool CanContinue
        {
            get { return _canContinue; }
            set
            {
                _canContinue = value;
                RaisePropertyChanged(nameof(CanContinue));
            }
        }

        public void UpdateCanContinue()
        {
            // CanContinue simply mirrors AgreementRead; nothing else on this step affects it.
            CanContinue = AgreementRead;
        }

        public void CancelWaiting()
        {
        }

        public async Task<Tuple<bool, string>?> Register(ICloudSyncService _cloudSyncService, EnterCredentialsVM vm, CancellationTokenSource? cts = null)
        {
            Tuple<bool, string>? correct;
            var errorMessage = "";
            try
            {
                // Building the birth date throws ArgumentOutOfRangeException for an impossible
                // day, such as day 31 with month 2. That lands in the catch below and comes back
                // as (false, message) before any service call is made. A null cts means the call
                // cannot be cancelled.
                await _cloudSyncService.SSORegisterAsync(vm.Email, vm.FirstName, vm.LastName, vm.Password, new DateTime(vm.BirthYear, vm.BirthMonth, vm.BirthDay), "US", "AR", string.Empty, "en", cts == null ? CancellationToken.None : cts.Token);
                Settings.Default.SCldUN = vm.Email;
                Settings.Default.SCldPD = vm.Password;
                Settings.Default.Save();
                correct = Tuple.Create(true, "");
            }
            catch (Exception errMessage)
            {
                errorMessage = errMessage.Message;
                // A cancelled token ends up here too, since OperationCanceledException is an
                // Exception, so callers see cancellation as an ordinary failure with its message;
                // both paths assign a tuple, so the result is not null.
                correct = Tuple.Create(false, errorMessage);
            }
            return correct;
        }

        public async Task<Tuple<bool, string>?> LogIn(ICloudSyncService _cloudSyncService, string email, string password, CancellationTokenSource? cts = null)
        {
            Tuple<bool, string>? correct;
            var errorMessage = "";
            try
            {
                await _cloudSyncService.SSOLoginAsync(email, password, cts == null ? CancellationToken.None : cts.Token);
                correct = Tuple.Create(true, "");
            }
            catch (Exception errMessage)
            {
                errorMessage = errMessage.Message;
                correct = Tuple.Create(false, errorMessage);
            }
            return correct;

        }
    }
}
