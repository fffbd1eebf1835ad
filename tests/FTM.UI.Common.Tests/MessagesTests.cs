/*
 * Exercises the splash form, host start-up and tree opening, the message box view models, the
 * status banner queue, the progress control and the date entry error dialog. UI waits run on this
 * thread: PumpUntil pumps the Windows Forms message loop until a condition holds. Message boxes
 * are built by the real helpers but handed to FakeMessageBoxService, which records each view
 * model. Its FakeMessageBox stands in for the window: ShowDialog may tick the footer, then runs
 * the command of the button at a fixed index, and that command closes the box with its index.
 * Tests that change shared settings put them back in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using FTM.Host;
using FTM.Shared;
using FTM.Shared.Controls;
using FTM.Shared.Helpers;
using FTM.Shared.Services;
using FTM.Shared.Services.MessageBoxService;
using FTM.UI.Common.CustomMessageBoxes;
using FTM.UI.Common.StatusMessage;
using FTM.UI.Common.StatusMessage.Templates;
using Xunit;

namespace FTM.UI.Common.Tests
{
	/// <summary>
	/// The splash, the start workspace, message boxes, the status banner, progress and the date
	/// entry dialog.
	/// </summary>
	public class MessagesTests
	{
		[Fact]
		public void SplashShowsStatusLinesInOrderAndClosesOnlyAfterAllowToClose()
		{
			// The splash's worker reports to the context it starts on: this thread's, pumped below.
			System.Threading.SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
			using (SplashForm splash = new SplashForm())
			using (new ThisThreadPosts(splash))
			{
				splash.Show();
				Label status = (Label)splash.Controls.Find("labelStatus", true).Single();
				List<string> seen = new List<string>();
				status.TextChanged += (s, e) => seen.Add(status.Text);
				// The first status is queued with an extra argument of 200. The test only requires
				// that both texts reach the label, in queue order.
				splash.EnqueueStatusText("Loading", 200);
				splash.EnqueueStatusText("Opening");
				PumpUntil(() => seen.Contains("Opening"));
				Assert.Equal(new[] { "Loading", "Opening" }, seen.ToArray());

				// Until AllowToClose is called, a Close request leaves the splash open; after it,
				// the same request closes the form.
				splash.Close();
				Assert.False(splash.IsFormClosed);
				splash.AllowToClose();
				splash.Close();
				Assert.True(splash.IsFormClosed);
			}
		}

		/// <summary>After AllowToClose the splash closes itself (on its thread) before it signals that it closed.</summary>
		[Fact]
		public void SplashClosesItselfAfterAllowToClose()
		{
			System.Threading.SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
			using (SplashForm splash = new SplashForm())
			using (new ThisThreadPosts(splash))
			{
				splash.Show();
				splash.EnqueueStatusText("Loading");
				splash.AllowToClose();
				// Polling the handle with a zero timeout keeps this thread pumping, which the
				// splash needs because it closes itself on this thread.
				PumpUntil(() => splash.SplashClosedWaitHandle.WaitOne(0));
				Assert.True(splash.IsFormClosed);
			}
		}

		[Fact]
		public void OpeningATreeShowsTheBannerAndSwitchesToTheStartWorkspace()
		{
			string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".ftm");
			using (MainForm host = new MainForm())
			{
				host.Show();
				host.OpenTree(path);
				// The status names the plan view command as soon as OpenTree returns. The banner
				// panel only becomes visible later, so the test pumps until it appears.
				Assert.Equal("View: Plan_View", host.StatusText);
				PumpUntil(() => host.StatusPanel.Visible);
				host.CloseTree();
			}
			File.Delete(path);
		}

		[Fact]
		public void ClosingTheHostSavesTheSharedSettings()
		{
			// Settings.Default is shared and persisted, so the value is saved here and written
			// back in finally.
			bool info = Settings.Default.DisplayInformationalStatus;
			try
			{
				MainForm host = new MainForm();
				host.Show();
				Settings.Default.DisplayInformationalStatus = !info;
				host.Close();
				// Reload reads back the stored settings, so this check passes only if closing the
				// host saved the flipped value.
				Settings.Default.Reload();
				Assert.Equal(!info, Settings.Default.DisplayInformationalStatus);
			}
			finally
			{
				Settings.Default.DisplayInformationalStatus = info;
				Settings.Default.Save();
			}
		}

		[Fact]
		public void StartWorkspaceIsTheSettingsViewWithATreeAndPlanWithout()
		{
			string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".ftm");
			int defaultWS = Settings.Default.DefaultWS;
			try
			{
				using (MainForm host = new MainForm())
				{
					List<string> views = new List<string>();
					// Each view command the host executes is recorded by name, in order, so the
					// test can check which workspace every switch chose.
					foreach (string name in new[] { "Plan_View", "People_View", "People_ViewFamily", "Media_View" })
						host.RootWorkItem.Commands[name].ExecuteAction += (s, e) => views.Add(((Microsoft.Practices.CompositeUI.Commands.Command)s).Name);

					Settings.Default.DefaultWS = (int)DefaultWS.PeopleWS;
					// With no tree open, the switch gives Plan even though the People default is
					// set.
					Assert.True(WorkspaceSwitcher.TrySwitchWorkspace(host.RootWorkItem));
					host.OpenTree(path);
					// Opening the tree has already run People_View and People_ViewFamily; this
					// switch follows the Media default.
					Settings.Default.DefaultWS = (int)DefaultWS.MediaWS;
					Assert.True(WorkspaceSwitcher.TrySwitchWorkspace(host.RootWorkItem));
					host.CloseTree();

					// No tree: Plan; the tree opens with People (family view); then Media.
					Assert.Equal(new[] { "Plan_View", "People_View", "People_ViewFamily", "Media_View" }, views.ToArray());
				}
			}
			finally
			{
				Settings.Default.DefaultWS = defaultWS;
				File.Delete(path);
			}
		}

		[Fact]
		public void SimpleDialogIsBuiltForTheServiceWithOneOkButton()
		{
			using (MainForm host = new MainForm())
			{
				// Index 0 makes the fake press the first and, here, only button, so ShowDialog
				// returns 0.
				FakeMessageBoxService service = new FakeMessageBoxService(0);
				IMessageBox box = service.CreateSimpleDialog("Top", "Bottom");
				Assert.Equal(0, box.ShowDialog());

				MessageBoxViewModel viewModel = (MessageBoxViewModel)service.ViewModel;
				Assert.Equal(GlobalStrings.ProductName, viewModel.Title);
				ImageContentViewModel image = (ImageContentViewModel)viewModel.Content;
				Assert.Equal(Image.Information, image.Image);
				ContentWithHeaderViewModel text = (ContentWithHeaderViewModel)image.Content;
				Assert.Equal("Top", text.HeaderText);
				Assert.Equal("Bottom", text.MessageText.Format);
				IMessageBoxButtonsViewModel buttons = viewModel.Buttons;
				Assert.Same(buttons.Buttons.Single(), buttons.DefaultButton);
				Assert.Null(buttons.CancelButton);
			}
		}

		[Fact]
		public void DefaultIsTheSecondToLastButtonAndCancelTheLastUnlessGiven()
		{
			ButtonInfo yes = MessageBoxButtonFactory.CreateClosingButton("Yes");
			ButtonInfo no = MessageBoxButtonFactory.CreateClosingButton("No");
			ButtonInfo cancel = MessageBoxButtonFactory.CreateClosingButton("Cancel", null, ButtonInfo.HorizontalAlignment.Right);

			// No roles are given here, so they follow position. Of yes, no and cancel, the default
			// is the second to last (no) and the cancel is the last. The right-aligned cancel goes
			// to RightButtons, and yes and no stay on the left with no as default.
			ButtonsViewModel byPosition = new ButtonsViewModel(new[] { yes, no, cancel }) { MessageBox = new FakeMessageBox(null) };
			IMessageBoxButtonsViewModel roles = byPosition;
			Assert.Same(no, roles.DefaultButton);
			Assert.Same(cancel, roles.CancelButton);
			Assert.Equal(new[] { "Yes", "No" }, byPosition.LeftButtons.Select(b => b.Text).ToArray());
			Assert.True(byPosition.LeftButtons.Last().IsDefault);
			Assert.True(byPosition.RightButtons.Single().IsCancel);

			// Roles passed in explicitly override the positional choice.
			ButtonsViewModel given = new ButtonsViewModel(new[] { yes, no, cancel }, cancelButton: no, defaultButton: yes) { MessageBox = new FakeMessageBox(null) };
			Assert.Same(yes, ((IMessageBoxButtonsViewModel)given).DefaultButton);
			Assert.Same(no, ((IMessageBoxButtonsViewModel)given).CancelButton);
		}

		[Fact]
		public void AClickedButtonClosesTheBoxWithItsIndex()
		{
			// The help button's command does not close the box, so ClosedWith stays null. OK is
			// second in the left-to-right list, so it closes the box with index 1.
			ButtonInfo keep = MessageBoxPredefinedButtonInfoFactory.CreateHelp("topic.htm");
			ButtonInfo ok = MessageBoxPredefinedButtonInfoFactory.CreateOk();
			IMessageBoxViewModel viewModel = MessageBoxViewModelFactory.StandardDialog("Title", "", "Details", Image.Warning, new[] { keep, ok }, ok, null);
			FakeMessageBox box = new FakeMessageBox(viewModel);

			((ButtonsViewModel)viewModel.Buttons).LeftButtons.First().Command.Execute(null);
			Assert.Null(box.ClosedWith);
			((ButtonsViewModel)viewModel.Buttons).LeftButtons.Last().Command.Execute(null);
			Assert.Equal(1, box.ClosedWith);
			// An empty message leaves no header line.
			Assert.Equal(ContentWithHeaderStyle.NoHeader, ((ContentWithHeaderViewModel)((ImageContentViewModel)((MessageBoxViewModel)viewModel).Content).Content).Style);
		}

		[Fact]
		public void BackupWarningIsYesOnTheFirstButtonAndStaysAwayOnceTicked()
		{
			// The current flag is saved here because the tick below clears it, and the finally
			// block writes it back.
			bool show = Settings.Default.ShowBackupWarningDialog;
			try
			{
				using (MainForm host = new MainForm())
				{
					Settings.Default.ShowBackupWarningDialog = true;
					// Index 0 is Yes and gives true; index 1 gives false.
					Assert.True(new FakeMessageBoxService(0).ShowBackupWarningDialog());
					Assert.False(new FakeMessageBoxService(1).ShowBackupWarningDialog());

					FakeMessageBoxService ticking = new FakeMessageBoxService(0) { TickFooter = true };
					// Ticking the footer clears the setting. After that, the service returns false
					// without building a box, so its recorded view model stays null.
					Assert.True(ticking.ShowBackupWarningDialog());
					Assert.False(Settings.Default.ShowBackupWarningDialog);
					FakeMessageBoxService after = new FakeMessageBoxService(0);
					Assert.False(after.ShowBackupWarningDialog());
					Assert.Null(after.ViewModel);
				}
			}
			finally
			{
				Settings.Default.ShowBackupWarningDialog = show;
				Settings.Default.TrySave();
			}
		}

		[Fact]
		public void DeletePersonBoxReturnsTheConfirmAndTheTickedItems()
		{
			using (MainForm host = new MainForm())
			{
				FakeMessageBoxService service = new FakeMessageBoxService(0) { TickFooter = true };
				// The footer's media count is the fourth argument, 3. Ticking the footer sets its
				// media flag, which the result returns as isCheckedMedia.
				var result = service.ShowDeleteOrphanedItemsDialog("Ann", 2, 1, 3, 0);
				Assert.True(result.deleteConfirm);
				Assert.True(result.isCheckedMedia);
				OrphanedItemsViewModel footer = (OrphanedItemsViewModel)service.Footer;
				Assert.Equal(3, footer.MediaCount);
				Assert.False(new FakeMessageBoxService(1).ShowDeleteOrphanedItemsDialog("Ann", 2, 1, 3, 0).deleteConfirm);
			}
		}

		[Fact]
		public void RemoveGuestBoxConfirmsOnRemoveAndNamesAnInvitedGuestsWithdrawnInvitation()
		{
			using (MainForm host = new MainForm())
			{
				FakeMessageBoxService remove = new FakeMessageBoxService(0);
				// For a temporarily invited guest, the message uses the invited format with the
				// guest's name, and the last left button is the default.
				Assert.True(remove.ShowDeleteForPersonSharingTreeDialog("Ann", Shared.TreeVault.ViewerDocument.StatusEnum.InvitedTemporary));
				ContentWithHeaderViewModel text = (ContentWithHeaderViewModel)((ImageContentViewModel)((MessageBoxViewModel)remove.ViewModel).Content).Content;
				Assert.Equal(string.Format(GlobalStrings.DeleteForSelectedPersonTreeDialogDescWithParamInvited, "Ann"), text.MessageText.Format);
				Assert.Same(((ButtonsViewModel)remove.ViewModel.Buttons).LeftButtons.Last().Info, ((IMessageBoxButtonsViewModel)remove.ViewModel.Buttons).DefaultButton);

				FakeMessageBoxService cancel = new FakeMessageBoxService(1);
				// For an accepted guest with an empty name, the plain description is shown
				// instead, and index 1 returns false.
				Assert.False(cancel.ShowDeleteForPersonSharingTreeDialog("", Shared.TreeVault.ViewerDocument.StatusEnum.Accepted));
				text = (ContentWithHeaderViewModel)((ImageContentViewModel)((MessageBoxViewModel)cancel.ViewModel).Content).Content;
				Assert.Equal(GlobalStrings.DeleteForSelectedPersonTreeDialogDesc, text.MessageText.Format);
			}
		}

		[Fact]
		public void UploadErrorReportIsSentOnAgreementThenSuccessOrFailureIsShown()
		{
			string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			// A user is registered and signed in on a local cloud in a temp folder, so the report
			// file can be found under that folder's errorlogs directory.
			global::Sync.SMK.LocalCloudSyncService cloud = new global::Sync.SMK.LocalCloudSyncService(new global::Sync.SMK.LocalCloud(folder));
			cloud.SSORegisterAsync("ann@example.org", "Ann", "Lee", "secret123", new DateTime(1970, 1, 1), "US", "AR", "", "en", CancellationToken.None).Wait();
			cloud.SSOLoginAsync("ann@example.org", "secret123", CancellationToken.None).Wait();

			FakeMessageBoxService send = new FakeMessageBoxService(0);
			// Signed in, the report is written as one log file that contains the job id, and the
			// box shows the success header.
			TreeVault.TreeVaultDbExceptionHelper.HandleUploadSendErrorReport(send, cloud, "job-7");
			Assert.Contains("job-7", File.ReadAllText(Directory.GetFiles(Path.Combine(folder, "errorlogs")).Single()));
			Assert.Equal(GlobalStrings.ReportSentSuccessfully, ((ContentWithHeaderViewModel)((ImageContentViewModel)((MessageBoxViewModel)send.ViewModel).Content).Content).HeaderText);

			// After sign-out, sending fails: the box shows the failure header and no second log
			// file appears.
			cloud.SSOLogoutAsync().Wait();
			FakeMessageBoxService failed = new FakeMessageBoxService(0);
			TreeVault.TreeVaultDbExceptionHelper.HandleUploadSendErrorReport(failed, cloud, "job-8");
			Assert.Equal(GlobalStrings.SendSyncMessageFailedTitle, ((ContentWithHeaderViewModel)((ImageContentViewModel)((MessageBoxViewModel)failed.ViewModel).Content).Content).HeaderText);
			Assert.Single(Directory.GetFiles(Path.Combine(folder, "errorlogs")));
		}

		[Fact]
		public void TryAgainBoxIsTrueOnlyForTryAgainWhichItMayLeaveOut()
		{
			using (MainForm host = new MainForm())
			{
				// Get assistance, Try again, Cancel.
				Assert.True(new FakeMessageBoxService(1).ShowWarningWithTryAgainDialog("m", "d"));
				Assert.False(new FakeMessageBoxService(2).ShowWarningWithTryAgainDialog("m", "d"));
				// Without Try again the second button is Cancel.
				Assert.False(new FakeMessageBoxService(1).ShowWarningWithTryAgainDialog("m", "d", false));
			}
		}

		[Fact]
		public void BannerQueueShowsMessagesInOrderAndStopShowingSuppressesThatType()
		{
			// Both display settings are saved first and restored in finally, so the suppression
			// set below does not carry over to other tests.
			bool info = Settings.Default.DisplayInformationalStatus;
			bool nonCritical = Settings.Default.DisplayNonCriticalWarnings;
			try
			{
				FakeStatusHost host = new FakeStatusHost();
				StatusMessageQueue queue = new StatusMessageQueue(new StatusMessageDisplayController(host));
				queue.ShowMessage(new FtmStatusMessage("first", FtmStatusType.Info));
				queue.ShowMessage(new FtmStatusMessage("second", FtmStatusType.Error));
				// The first stays its 5 seconds, then the second comes.
				PumpUntil(() => host.Shown.Count == 1);
				// The one-second pause falls inside the first message's display time, so a second
				// entry at this point would mean the queue did not wait.
				Thread.Sleep(1000);
				Assert.Single(host.Shown);
				PumpUntil(() => host.Shown.Count == 2);
				queue.StopDisplayMessage();
				Assert.Equal(new[] { "first", "second" }, host.Shown.ToArray());

				// "Stop showing" on the banner of each type, then that type is no longer shown.
				using (StatusMessageCommonTemplate template = new StatusMessageCommonTemplate())
				{
					foreach (FtmStatusType type in new[] { FtmStatusType.Info, FtmStatusType.Error })
					{
						template.LoadMessage(new FtmStatusMessage("stop", type) { CanBeStoppedShowing = true });
						CheckBox stop = (CheckBox)template.Controls.Find("chkStopShowing", true).Single();
						// OnClick is protected, so it is called through reflection to act as a
						// user click, which ticks the box and stops that message type.
						typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(stop, new object[] { EventArgs.Empty });
						Assert.True(stop.Checked);
					}
				}
				host.Shown.Clear();
				queue.ShowMessage(new FtmStatusMessage("info", FtmStatusType.Info));
				queue.ShowMessage(new FtmStatusMessage("error", FtmStatusType.Error));
				queue.ShowMessage(new FtmStatusMessage("warning", FtmStatusType.Warning));
				// Once info and error are stopped, only the warning of the three reaches the host.
				// Stopping after the first shown message keeps nothing else from arriving.
				PumpUntil(() => host.Shown.Count == 1);
				queue.StopDisplayMessage();
				Assert.Equal(new[] { "warning" }, host.Shown.ToArray());
			}
			finally
			{
				Settings.Default.DisplayInformationalStatus = info;
				Settings.Default.DisplayNonCriticalWarnings = nonCritical;
			}
		}

		[Fact]
		public void ProgressControlRunsItsWorkerToTheEndOrUntilCancelled()
		{
			// A cancel step of -1 matches no step, so the worker runs all 100 steps. At 30, the
			// worker signals cancel and stops once IsCancelling is seen, so the position lands
			// between 30 and 99.
			Assert.Equal(100, RunProgress(cancelAt: -1));
			int stoppedAt = RunProgress(cancelAt: 30);
			Assert.True(stoppedAt >= 30 && stoppedAt < 100, "stopped at " + stoppedAt);
		}

		[Fact]
		public void DateEntryErrorDialogClosesWithOkCancelAndIgnore()
		{
			using (MainForm host = new MainForm())
			{
				// Each pair is the close result and the Ignore flag: OK gives (true, false),
				// Cancel gives (false, false) and Ignore gives (false, true).
				Assert.Equal(Tuple.Create<bool?, bool>(true, false), CloseDateDialog(vm => vm.OkCommand.Execute(null)));
				Assert.Equal(Tuple.Create<bool?, bool>(false, false), CloseDateDialog(vm => vm.CancelCommand.Execute(null)));
				Assert.Equal(Tuple.Create<bool?, bool>(false, true), CloseDateDialog(vm => vm.IgnoreCommand.Execute(null)));

				// With AllowIgnore off, the ignore command cannot run. The owner handle resolves
				// to the open host's window handle.
				DateEntryErrorDialogViewModel noIgnore = new DateEntryErrorDialogViewModel(null, "x", "", "Birth") { AllowIgnore = false };
				Assert.False(noIgnore.IgnoreCommand.CanExecute(null));
				Assert.Equal(host.Handle, ((IDialogViewModel)noIgnore).OwnerHandle);
			}
		}

		private static Tuple<bool?, bool> CloseDateDialog(Action<DateEntryErrorDialogViewModel> click)
		{
			DateEntryErrorDialogViewModel viewModel = new DateEntryErrorDialogViewModel(null, "31 Feb 1900", "", "Birth");
			// The result stays null if the command never raises CloseRequest, which a tuple check
			// would show as a missing close.
			bool? result = null;
			((IDialogViewModel)viewModel).CloseRequest += (s, r) => result = r;
			click(viewModel);
			return Tuple.Create(result, viewModel.Ignore);
		}

		/// <summary>
		/// A worker stepping to 100 in a progress control shown in a form; the control starts it
		/// when it loads. Cancelling signals the control's cancel event at the given step.
		/// </summary>
		private static int RunProgress(int cancelAt)
		{
			// The variable is declared before the worker so that the lambda can capture it. The
			// worker only runs after the control starts it on load, when the variable is already
			// set.
			ProgressControl progress = null;
			Thread worker = new Thread(() =>
			{
				// IsCancelling is checked before every step, so after cancelling at step 30 the
				// loop ends and does not step to 31.
				for (int i = 1; i <= 100 && !progress.IsCancelling; i++)
				{
					progress.StepTo(i);
					if (i == cancelAt)
						progress.CancelEvent.Set();
				}
			});
			progress = new ProgressControl("Working", false, 100, worker, "step||Step:|");
			using (Form form = new Form())
			{
				form.Controls.Add(progress);
				form.Show();
				// Pumping until the worker thread stops lets the control process its steps on this
				// thread, and Position then holds the last step reached.
				PumpUntil(() => worker.ThreadState == System.Threading.ThreadState.Stopped);
				return progress.Position;
			}
		}

		private static void PumpUntil(Func<bool> condition)
		{
			// Conditions are checked every 10 ms, with DoEvents between checks so that work posted
			// to this thread runs. The test fails after 30 seconds.
			Stopwatch watch = Stopwatch.StartNew();
			while (!condition())
			{
				Assert.True(watch.ElapsedMilliseconds < 30000, "timed out");
				Application.DoEvents();
				Thread.Sleep(10);
			}
		}

		/// <summary>
		/// Stands for the WPF window: ShowDialog ticks the footer when asked and clicks the button
		/// at the given index, whose click closes the box.
		/// </summary>
		private class FakeMessageBox : IMessageBox
		{
			private readonly IMessageBoxViewModel _viewModel;
			private readonly int _click;

			public FakeMessageBox(IMessageBoxViewModel viewModel, int click = -1)
			{
				_viewModel = viewModel;
				_click = click;
				// View models that need their box are given this fake, so their button commands
				// close it through Close and set ClosedWith.
				if (viewModel is IMessageBoxContextRequired context)
					context.MessageBox = this;
			}

			public int? ClosedWith { get; private set; }

			public bool TickFooter { get; set; }

			public int? ShowDialog()
			{
				// The footer is reached through the message box, image and footer content layers;
				// if any layer has another type, footer is null and nothing is ticked.
				object footer = (((_viewModel as MessageBoxViewModel)?.Content as ImageContentViewModel)?.Content as ContentWithFooterViewModel)?.Footer;
				if (TickFooter)
				{
					if (footer is DoNotShowAgainViewModel doNotShow)
						doNotShow.IsDoNotShowAgain = true;
					if (footer is OrphanedItemsViewModel orphans)
						orphans.IsCheckedMedia = true;
				}
				// The click index counts the left buttons first, then the right buttons.
				ButtonViewModel button = ((ButtonsViewModel)_viewModel.Buttons).LeftButtons.Concat(((ButtonsViewModel)_viewModel.Buttons).RightButtons).ElementAt(_click);
				button.Command.Execute(null);
				// ClosedWith holds the value the button's command passed to Close, and stays null
				// if the command did not close the box.
				return ClosedWith;
			}

			public void Close(int? resultButtonIndex)
			{
				ClosedWith = resultButtonIndex;
			}

			public void Disable()
			{
			}

			public void Enable()
			{
			}
		}

		internal class FakeMessageBoxService : IFTMMessageBoxService
		{
			private readonly int _click;

			public FakeMessageBoxService(int click)
			{
				_click = click;
			}

			public bool TickFooter { get; set; }

			public IMessageBoxViewModel ViewModel { get; private set; }

			public IMessageBoxContentViewModel Footer
			{
				get { return (((ViewModel as MessageBoxViewModel)?.Content as ImageContentViewModel)?.Content as ContentWithFooterViewModel)?.Footer; }
			}

			public IMessageBox CreateMessageBox(IMessageBoxViewModel viewModel)
			{
				// Each new box replaces the recorded view model, so tests inspect only the last
				// dialog a service method built.
				ViewModel = viewModel;
				return new FakeMessageBox(viewModel, _click) { TickFooter = TickFooter };
			}

			public IMessageBox CreateMessageBox(IMessageBoxViewModel viewModel, IntPtr ownerHandle)
			{
				// The owner handle is dropped; a box is created the same way with or without an
				// owner.
				return CreateMessageBox(viewModel);
			}

			public IMessageBox CreateStandardDialog(string title, string messageText, string detailedText, Image image, IEnumerable<ButtonInfo> leftToRightButtons, ButtonInfo defaultButton, IntPtr ownerHandle)
			{
				// The real helper builds the standard dialog with this service, so its view model
				// comes back through CreateMessageBox and is recorded.
				return CustomMessageBoxHelper.CreateStandardDialog(this, title, messageText, detailedText, image, leftToRightButtons, defaultButton, ownerHandle);
			}

			public IMessageBox CreateStandardDialogFormatedDetails(string title, string messageText, string formatDetailedText, string[] formatDetailedValues, Image image, IEnumerable<ButtonInfo> leftToRightButtons, ButtonInfo defaultButton, ButtonInfo cancelButton, IntPtr ownerHandle)
			{
				return CustomMessageBoxHelper.CreateStandardDialogFormatedDetails(this, title, messageText, formatDetailedText, formatDetailedValues, image, leftToRightButtons, defaultButton, cancelButton, ownerHandle);
			}
		}

		/// <summary>A banner that records the messages it is given and animates at once.</summary>
		private class FakeStatusHost : IStatusMessageHost
		{
			public List<string> Shown { get; } = new List<string>();

			public void ConfigurePanelViewByMessage(FtmStatusMessage message)
			{
				// Additions are made under a lock on the list itself, because tests read the list
				// while pumping.
				lock (Shown)
					Shown.Add(message.Message);
			}

			public bool TrySetFont() => true;
			public void StartDisplayMessage() { }
			public void StopDisplayMessage() { }
			public void EndDisplayMessage() { }
			public void FinalizeAnimationStep() { }
			public void AnimateMessage(int step) { }
			public void SetMessagePosition(int value) { }
			public bool CanAnimateOpen() => false;
			public bool CanAnimateClose() => false;
		}
	}
}
