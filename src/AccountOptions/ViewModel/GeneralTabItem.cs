/*
 * Shows the signed-in user's name and ID on the general tab. The ID starts from settings. An async
 * load started in the constructor then replaces the names and the ID with the cloud profile
 * values. Editing either name marks the tab as changed, which Save checks.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using FTM.Shared;
using Settings = FTM.Shared.Settings;

namespace FTM.UI.Common.AccountOptions.ViewModel {
	public class GeneralTabItem : BaseTabItem {
		private string _firstName;
		private string _lastName;
		private string _treeVaultId;

		public GeneralTabItem(IAccountOptions accountOptions) :
			base("General", accountOptions) {
			TreeVaultId = Settings.Default.SCldUN;
			LoadUserProfile();
		}

		public string FirstName {
			get { return _firstName; }
			set {
				_firstName = value;
				RaisePropertyChanged(nameof(FirstName));

				_isChanged = true;
			}
		}

		public string LastName {
			get { return _lastName; }
			set {
				_lastName = value;
				RaisePropertyChanged(nameof(LastName));

				_isChanged = true;
			}
		}

		public string TreeVaultId {
			get { return _treeVaultId; }
			set {
				_treeVaultId = value;
				RaisePropertyChanged(nameof(TreeVaultId));
			}
		}

		private async void LoadUserProfile() {
			_accountOptions.IsEnabledView = false;
			try {
				var client = _accountOptions.CloudSyncService.GetUserProfileService();
				if (client != null) {
					var profile = await client.GetProfileAsync(CancellationToken.None);
					LastName = profile.LastName;
					FirstName = profile.FirstName;
					TreeVaultId = profile.Email;
				}
			} catch (Exception) {
			}

			// The flag is cleared after loading so that names filled in by the fetch do not count
			// as user edits. A skipped or failed fetch still reaches this point and re-enables the
			// view.
			_isChanged = false;
			_accountOptions.IsEnabledView = true;
		}

		public override async Task Save(CancellationToken token) {
			if (_isChanged) {
				await Task.Delay(TimeSpan.FromSeconds(20), token);
			}
			await base.Save(token);
		}
	}
}
