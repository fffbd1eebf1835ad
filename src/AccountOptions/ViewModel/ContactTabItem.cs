/*
 * Backs the contact tab. Activated fetches the SSO user profile through PhoneProcessing and
 * disables the owning view during the call. It turns the profile into a contact list headed by the
 * account's own entry, plus a birth date split into year, month and day. Later activations keep
 * the loaded data unless NeedToReloadData is set. Setting the month rebuilds the day range, so the
 * birthday must be written year, month, then day. CancelAsyncOperations cancels the shared fetch
 * source.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using FTM.Shared;
using FTM.UI.Common.TreeVaultAccountCreate.ViewModels;
using FTM.UI.PlanModule.Views.SyncUI.TreeVaultAccountCreate;
using Sync.SMK;
using Sync.SMK.FTMCloud.Model;
using Sync.SMK.SSO.Services;
using Settings = FTM.Shared.Settings;

namespace FTM.UI.Common.AccountOptions.ViewModel {
	public class ContactTabItem : BaseTabItem {
		private CancellationTokenSource _cts;
		private ObservableCollection<AccountContact> _contactList;
		private IEnumerable<int> _monthNames;
		private IEnumerable<int> _years;
		private IEnumerable<int> _days;
		private int _birthYear;
		private int _birthDay;
		private int _birthMonth;
		private bool _isAnnouncements;
		private bool _isTreeVaultService;

		public ContactTabItem(IAccountOptions accountOptions) : base("Contact", accountOptions) {
			// The defaults give 1 January of the current year with both boolean options on. Days
			// stays null until BirthMonth is first assigned.
			var now = DateTime.Now;
			_birthYear = now.Year;
			_birthDay = 1;
			_birthMonth = 1;
			_isAnnouncements = true;
			_isTreeVaultService = true;
			_monthNames = Enumerable.Range(1, 12);
			// Years holds the 100 years ending with the current year, starting 99 years back.
			now = DateTime.Now.AddYears(-99);
			_years = Enumerable.Range(now.Year, 100);
		}

		public ObservableCollection<AccountContact> ContactList {
			get => _contactList;
			set {
				_contactList = value;
				RaisePropertyChanged(nameof(ContactList));
			}
		}

		public IEnumerable<int> MonthNames {
			get => _monthNames;
			set {
				_monthNames = value;
				RaisePropertyChanged(nameof(MonthNames));
			}
		}

		public IEnumerable<int> Years {
			get => _years;
			set {
				_years = value;
				RaisePropertyChanged(nameof(Years));
			}
		}

		public IEnumerable<int> Days {
			get => _days;
			set {
				_days = value;
				RaisePropertyChanged(nameof(Days));
			}
		}

		public int BirthYear {
			get => _birthYear;
			set {
				_birthYear = value;
				RaisePropertyChanged(nameof(BirthYear));
			}
		}

		public int BirthDay {
			get => _birthDay;
			set {
				_birthDay = value;
				RaisePropertyChanged(nameof(BirthDay));
			}
		}

		public int BirthMonth {
			get => _birthMonth;
			set {
				_birthMonth = value;
				RaisePropertyChanged(nameof(BirthMonth));

				// Days is rebuilt from the month's length in the current year, not BirthYear, and
				// the day resets to 1. For example, month 2 in a non-leap current year gives days
				// 1 to 28 even when BirthYear is a leap year.
				var days = DateTime.DaysInMonth(DateTime.Now.Year, _birthMonth);
				Days = Enumerable.Range(1, days);
				BirthDay = Days.First();
			}
		}

		public bool IsAnnouncements {
			get => _isAnnouncements;
			set {
				_isAnnouncements = value;
				RaisePropertyChanged(nameof(IsAnnouncements));
			}
		}

		public bool IsTreeVaultService {
			get => _isTreeVaultService;
			set {
				_isTreeVaultService = value;
				RaisePropertyChanged(nameof(IsTreeVaultService));
			}
		}


		/// <summary>
		/// When true, the next Activated fetches again even though ContactList is already filled.
		/// Activated clears the flag before fetching.
		/// </summary>
		public bool NeedToReloadData { get; set; } = false;

		private List<AccountContact> GetFakeContact() {
			return new List<AccountContact> {
				new AccountContact(Settings.Default.SCldUN, true, true),
				new AccountContact("1", "5550100001", true, false),
				new AccountContact("1", "5550100002", true, false),
				new AccountContact("user@mail.example", false, false),
				new AccountContact("1", "5550100003", false, false)
			};
		}

		public override async void Activated() {
			if (ContactList != null && !NeedToReloadData) {
				return;
			}
			NeedToReloadData = false;

			// The source is created once and reused by later reloads.
			if (_cts == null) {
				_cts = new CancellationTokenSource();
			}

			ISSOUserProfile client = _accountOptions.CloudSyncService.SSOGetUserProfileService();
			_accountOptions.IsEnabledView = false;
			var (success, message, result) = await PhoneProcessing.GetUserProfileAsync(client, _cts);
			_accountOptions.IsEnabledView = true;
			if (!success) {
				return;
			}

			if (result != null) {
				// Each contact string splits into everything before its last ten characters as the
				// country code and those ten as the number. For example, 15550100001 gives 1 and
				// 5550100001. A string shorter than ten characters makes Substring throw.
				var contactList =
					result.Contacts?.Select(c =>
						new AccountContact(c.Contact.Substring(0, c.Contact.Length - 10),
							c.Contact.Substring(c.Contact.Length - 10), c.IsVerified.GetValueOrDefault(), false));
				ContactList = new ObservableCollection<AccountContact>(contactList ?? Enumerable.Empty<AccountContact>());
				// The account's own entry from settings goes first, ahead of the fetched contacts.
				ContactList.Insert(0, new AccountContact(Settings.Default.SCldUN, true, true));
				// A missing or unparsable birthday leaves the birth fields unchanged.
				if (DateTime.TryParseExact(result.Birthday, "yyyy-MM-dd",
					System.Globalization.CultureInfo.InvariantCulture,
					System.Globalization.DateTimeStyles.None, out var birthday)) {
					BirthYear = birthday.Year;
					// BirthDay has to be set after BirthMonth, because the month setter resets the
					// day to 1.
					BirthMonth = birthday.Month;
					BirthDay = birthday.Day;
				}
			}
		}

		public override void CancelAsyncOperations() {
			_cts?.Cancel();
			base.CancelAsyncOperations();
		}
	}
}
