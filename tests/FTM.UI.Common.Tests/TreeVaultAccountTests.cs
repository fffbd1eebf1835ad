/*
 * Tests the account and cloud parts of the UI: plan expiry through ExpirationHandler, the OAuth
 * local-redirect listener, field checks on the account-creation pages, how a registered password
 * is stored, the dialogs and retries chosen for upload errors, and the companion guide lookup.
 * Several tests start from SignedIn, which registers and logs in a user on a LocalCloudSyncService
 * and puts it on a WorkItem as ICloudSyncService. Handlers on WorkItem.Commands count or record
 * the commands the code fires. Static or machine-wide state that a test changes (OpenUrl,
 * LocationProvider.Current, a registry key) is put back in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using FTM.Shared.TreeVault;
using FTM.UI.Common.AccountOptions.ViewModel;
using FTM.UI.Common.OAuthDialog;
using FTM.UI.Common.TreeVaultAccountCreate.ViewModels;
using FTM.UI.Common.TreeVault;
using Microsoft.Practices.CompositeUI;
using Sync.SMK;
using Sync.SMK.Services.GeneralClient;
using WebServiceProxies.OAuth2;
using Xunit;

namespace FTM.UI.Common.Tests
{
	public class TreeVaultAccountTests
	{
		// TreeVaultLoginVM holds WPF types (RelayCommand<Window>), which don't load under Mono:
		// its sign-in is followed through the code, not run here.
		private static async Task<(WorkItem, LocalCloudSyncService)> SignedIn()
		{
			// A random folder under the temp path for each call, so no two tests share one cloud's
			// accounts or plan.
			var cloud = new LocalCloudSyncService(new LocalCloud(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())));
			// Registration comes first: the login below uses the same email and password and would
			// find no account without it.
			await cloud.SSORegisterAsync("ann@example.org", "Ann", "Lee", "secret123", new System.DateTime(1970, 1, 1), "US", "AR", "", "en", CancellationToken.None);
			await cloud.SSOLoginAsync("ann@example.org", "secret123", CancellationToken.None);
			var workItem = new WorkItem();
			// The handlers get only the WorkItem, so they reach this cloud through this service;
			// changing the returned cloud changes what they see.
			workItem.Services.Add<ICloudSyncService>(cloud);
			return (workItem, cloud);
		}

		[Fact]
		public async Task ExpiredProfileIsReportedAndLeadsToSubscription()
		{
			// A newly registered account has no paid plan, so it counts as expired until
			// SetPaidPlanForTest(true).
			var (workItem, cloud) = await SignedIn();
			int manage = 0;
			workItem.Commands["ManageTreeVaultSubscription"].ExecuteAction += (s, e) => manage++;
			var handler = new ExpirationHandler(workItem);

			Assert.True(handler.IsExpired);
			// On an expired account with userLoginAction set, the check returns true and fires
			// ManageTreeVaultSubscription once.
			Assert.True(await handler.CheckTreeVaultIsExpired(LastCheckExpirationPolicy.IgnoreCheck, userLoginAction: true));
			Assert.Equal(1, manage);

			cloud.SetPaidPlanForTest(true);
			// With a paid plan the check returns false, and the count stays at 1: no second
			// subscription command.
			Assert.False(await handler.CheckTreeVaultIsExpired(LastCheckExpirationPolicy.IgnoreCheck, userLoginAction: true));
			Assert.Equal(1, manage);
		}

		[Fact]
		public async Task ExpiryCheckWithoutSignInGivesNoAnswer()
		{
			var (workItem, cloud) = await SignedIn();
			// After logout the check returns null, neither expired nor not, and fires no command.
			await cloud.SSOLogoutAsync();
			int manage = 0;
			workItem.Commands["ManageTreeVaultSubscription"].ExecuteAction += (s, e) => manage++;

			Assert.Null(await new ExpirationHandler(workItem).CheckTreeVaultIsExpired(LastCheckExpirationPolicy.IgnoreCheck, userLoginAction: true));
			Assert.Equal(0, manage);
		}

		[Fact]
		public void OAuthReturnsTheCodeOfTheLocalRedirect()
		{
			// The view model's await resumes on this thread's context; a WinForms one left by an
			// earlier test would post it where nothing pumps.
			System.Threading.SynchronizationContext.SetSynchronizationContext(null);
			// OpenUrl is static and shared by every test, so it is saved here and put back in
			// finally.
			var previous = OAuthRedirectLocalHostListener.OpenUrl;
			// The provider's page, as a browser would follow it: straight back to the redirect.
			OAuthRedirectLocalHostListener.OpenUrl = url => new System.Threading.Thread(() => new WebClient().DownloadString(url.Query.Substring("?redirect_uri=".Length) + "?code=abc123")).Start();
			try
			{
				// The factory builds the provider's address from whichever of the three ports the
				// listener gets.
				var vm = new OAuthViewModel(port => new Uri("http://127.0.0.1:4780/oauth?redirect_uri=http://localhost:" + port + "/"), new[] { 4511, 5511, 6511 }, true);
				var closed = new TaskCompletionSource<bool>();
				vm.CloseRequest += (s, ok) => closed.TrySetResult(ok);
				vm.InitializeListenerAndProcessAuth();
				// CloseRequest carries true once a code has come back; 60 seconds is the limit
				// before the test fails.
				Assert.True(closed.Task.Wait(TimeSpan.FromSeconds(60)));
				Assert.True(closed.Task.Result);
				Assert.Equal("abc123", vm.Result);
				vm.DisposeListener();
			}
			finally
			{
				OAuthRedirectLocalHostListener.OpenUrl = previous;
			}
		}

		[Fact]
		public void OAuthCancelGivesNoCode()
		{
			var previous = OAuthRedirectLocalHostListener.OpenUrl;
			// An OpenUrl that does nothing: no redirect ever arrives, so only Cancel can end the
			// wait. The ports differ from the other OAuth test's.
			OAuthRedirectLocalHostListener.OpenUrl = url => { };
			try
			{
				var vm = new OAuthViewModel(port => new Uri("http://127.0.0.1:4780/oauth"), new[] { 4501, 5501, 6501 }, false);
				bool? closed = null;
				vm.CloseRequest += (s, ok) => closed = ok;
				vm.InitializeListenerAndProcessAuth();
				vm.CancelCommand.Execute(null);
				vm.DisposeListener();
				Assert.False(closed);
				Assert.Null(vm.Result);
			}
			finally
			{
				OAuthRedirectLocalHostListener.OpenUrl = previous;
			}
		}

		[Fact]
		public void AccountPagesValidateTheirFields()
		{
			// The indexer gives an error text for a field, or null if it is valid: "A" and the
			// six-letter "secret" get one, "Lee" none.
			var credentials = new EnterCredentialsVM { FirstName = "A", LastName = "Lee", Email = "ann@example", Password = "secret", ConfirmPassword = "secret" };
			credentials.UpdateCanContinue();
			Assert.False(credentials.CanContinue);
			Assert.NotNull(credentials["FirstName"]);
			Assert.Null(credentials["LastName"]);
			Assert.NotNull(credentials["Password"]);

			credentials.FirstName = "Ann";
			credentials.Email = "ann@example.org";
			credentials.Password = "secret123";
			// Passwords that differ by one letter give an error on ConfirmPassword and keep
			// CanContinue false.
			credentials.ConfirmPassword = "secret124";
			// CanContinue is read after each UpdateCanContinue call, once the fields are set.
			credentials.UpdateCanContinue();
			Assert.False(credentials.CanContinue);
			Assert.NotNull(credentials["ConfirmPassword"]);

			credentials.ConfirmPassword = "secret123";
			credentials.UpdateCanContinue();
			Assert.True(credentials.CanContinue);
			Assert.Null(credentials["Email"]);
			Assert.Null(credentials["Password"]);

			// Nine digits are rejected, ten accepted, and the full number gets "+1" in front.
			var phone = new EnterPhoneNumberVM { PhoneNumber = "555010000" };
			Assert.False(phone.CanContinue);
			phone.PhoneNumber = "5550100001";
			Assert.True(phone.CanContinue);
			Assert.Equal("+15550100001", phone.FullPhoneNumber);

			// All six boxes must be filled; their digits join in order, "1" to "6" giving
			// "123456".
			var code = new VerificationCodeVM(null) { Code1 = "1", Code2 = "2", Code3 = "3", Code4 = "4", Code5 = "5" };
			Assert.False(code.CanContinue);
			code.Code6 = "6";
			Assert.True(code.CanContinue);
			Assert.Equal("123456", code.VerificationCode);
		}

		/// <summary>A new account's password is saved for the next sign-in encrypted, not as text in the settings file.</summary>
		[Fact]
		public async Task ARegisteredPasswordIsSavedEncrypted()
		{
			var cloud = new LocalCloudSyncService(new LocalCloud(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())));
			var credentials = new EnterCredentialsVM { FirstName = "Ann", LastName = "Lee", Email = "ann@example.org", Password = "secret123", BirthYear = 1970, BirthMonth = 1, BirthDay = 1 };
			// The first item of the returned pair reports whether registration succeeded.
			Assert.True((await new AgreementControlVM().Register(cloud, credentials)).Item1);
			// The indexer reads the stored text of SCldPD, the property its decoded value: the
			// stored text must not contain the password, while the property gives it back.
			Assert.DoesNotContain("secret123", (string)FTM.Shared.Settings.Default["SCldPD"]);
			Assert.Equal("secret123", FTM.Shared.Settings.Default.SCldPD);
		}

		[Fact]
		public async Task UploadErrorsChooseTheirDialogCommandsAndRetry()
		{
			var (workItem, cloud) = await SignedIn();
			var commands = new System.Collections.Generic.List<string>();
			foreach (var name in new[] { "Plan_View", "Plan_View_Current", "ManageTreeVaultSubscription" })
				workItem.Commands[name].ExecuteAction += (s, e) => commands.Add(name);
			// The fake service keeps the view model of the last message box shown, read back
			// through Header.
			var box = new MessagesTests.FakeMessageBoxService(0);
			workItem.Services.Add<FTM.Shared.Services.IFTMMessageBoxService>(box);
			var handler = new TreeVaultExceptionHandler(workItem, null, new ExpirationHandler(workItem));

			// Size limit: the plan pages, then the subscription; no retry, the free space did not grow.
			var full = new HttpApiException(400, "full", new global::Sync.SMK.FTMCloud.Model.Error(global::Sync.SMK.FTMCloud.Model.Error.CodeEnum.PlanSizeLimitExceeded, "full"));
			// The size-limit error shows no message box and fires the three commands in this
			// order.
			Assert.Equal((false, false, false), await handler.ProcessTreeVaultException(full, "doc"));
			Assert.Equal(new[] { "Plan_View", "Plan_View_Current", "ManageTreeVaultSubscription" }, commands);
			Assert.Null(box.ViewModel);

			// Expired (as the SSO reports it): the plan pages and the expiry check; still expired, no retry.
			commands.Clear();
			// The same expiry can be reported as an SSO error with status 403; the handler's
			// result here depends on the plan at the time of the call.
			var expired = new HttpApiException(403, "expired", new global::Sync.SMK.SSO.Model.Error(global::Sync.SMK.SSO.Model.Error.CodeEnum.ExpiredSubscription, "expired"));
			Assert.False((await handler.ProcessTreeVaultException(expired, "doc")).bRepeat);
			Assert.Equal(new[] { "Plan_View", "Plan_View_Current" }, commands.Take(2));
			// Paid meanwhile: the upload is tried again.
			cloud.SetPaidPlanForTest(true);
			// Once the plan is paid, the same error gives bRepeat true.
			Assert.True((await handler.ProcessTreeVaultException(expired, "doc")).bRepeat);

			// The cloud database failed: compact and try again is offered (and taken) ...
			var database = new HttpApiException(500, "db", new global::Sync.SMK.Services.GeneralClient.ApiErrorContent { Message = "SequelizeDatabaseError", JobId = "job7" });
			// A cloud database error on a first try offers compacting and a retry.
			Assert.Equal((true, true, false), await handler.ProcessTreeVaultException(database, "doc"));
			// ... and failing again after the compact, the error report of the job is sent.
			Assert.False((await handler.ProcessTreeVaultException(database, "doc", bRepeat: true)).bRepeat);
			Assert.Equal(FTM.Shared.GlobalStrings.ReportSentSuccessfully, Header(box));

			// A name the cloud refuses: a warning, no retry; anything else: the general error.
			Assert.False((await handler.ProcessTreeVaultException(new FTM.Shared.Exceptions.InvalidFileNameException(""), "doc")).bRepeat);
			Assert.Equal(FTM.Shared.GlobalStrings.UploadToTreeVaultEmptyFileNameMessage, Header(box));
			// Any other exception falls through to the general error result.
			Assert.Equal((false, false, true), await handler.ProcessTreeVaultException(new InvalidOperationException(), "doc"));
		}

		private static string Header(MessagesTests.FakeMessageBoxService box)
		{
			// The header sits three view models deep; a box of another layout throws
			// InvalidCastException here.
			return ((CustomMessageBoxes.ContentWithHeaderViewModel)((CustomMessageBoxes.ImageContentViewModel)((CustomMessageBoxes.MessageBoxViewModel)box.ViewModel).Content).Content).HeaderText;
		}

		[Fact]
		public void CompanionGuideOfferClosesForARegisteredEmailTheCloudKnowsAndShowsOtherwise()
		{
			// As in the OAuth test: the awaits must not resume on a context left by an earlier
			// test that nothing pumps.
			SynchronizationContext.SetSynchronizationContext(null);
			var previous = MyFamily.Shared.LocationConfiguration.LocationProvider.Current;
			var listener = new HttpListener();
			// Random.Next excludes its upper bound, so the port lies in 20000 to 29999.
			int port = new Random().Next(20000, 30000);
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			string posted = null;
			var answer = HttpStatusCode.OK;
			// The server keeps the path and body of the last request and answers with whatever
			// answer holds at that moment, so the test can switch it to NotFound between the two
			// cases.
			Task.Run(async () =>
			{
				while (listener.IsListening)
				{
					var context = await listener.GetContextAsync();
					using (var reader = new StreamReader(context.Request.InputStream))
						posted = context.Request.Url.AbsolutePath + " " + reader.ReadToEnd();
					context.Response.StatusCode = (int)answer;
					context.Response.Close();
				}
			});
			using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(InstallerLib.Registration.RegistrationTools.RegistrationKey))
				key.SetValue("t_email", " Ann@Example.org ");
			try
			{
				// The view model's requests go to the listener through this provider.
				MyFamily.Shared.LocationConfiguration.LocationProvider.Current = new MyFamily.Shared.LocationConfiguration.LocationProvider(new Uri("http://127.0.0.1:" + port + "/"));
				var known = new FTM.UI.Common.CompanionGuide.CompanionGuideViewModel();
				var closed = new TaskCompletionSource<bool?>();
				known.CloseRequest += (s, result) => closed.TrySetResult(result);
				known.OnDialogShown();
				// An OK answer for the hashed email closes the dialog with true and OpenOnScreen.
				Assert.True(closed.Task.Wait(TimeSpan.FromSeconds(60)));
				Assert.True(closed.Task.Result);
				Assert.Equal(FTM.UI.Common.CompanionGuide.CompanionGuideActions.OpenOnScreen, known.Result);
				Assert.Equal("/cloud-cglookup " + SharedFTMSecure.HashUtil.GetSHA256Hash("ann@example.org"), posted);

				answer = HttpStatusCode.NotFound;
				var unknown = new FTM.UI.Common.CompanionGuide.CompanionGuideViewModel();
				var shown = new TaskCompletionSource<bool>();
				// Any property change triggers the check; the wait ends once IsShowContent turns
				// true.
				unknown.PropertyChanged += (s, e) => { if (unknown.IsShowContent) shown.TrySetResult(true); };
				unknown.OnDialogShown();
				Assert.True(shown.Task.Wait(TimeSpan.FromSeconds(60)));
				// For an email the cloud does not know, the content is shown and DoNotShowAgain
				// stays false.
				Assert.False(unknown.DoNotShowAgain);
			}
			finally
			{
				MyFamily.Shared.LocationConfiguration.LocationProvider.Current = previous;
				// The false argument makes a missing key no error.
				Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(InstallerLib.Registration.RegistrationTools.RegistrationKey, false);
				// Stopping the listener ends the server loop, which checks IsListening.
				listener.Stop();
			}
		}
	}
}
