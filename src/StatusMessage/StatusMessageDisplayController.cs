/*
 * Shows one status message as a bar that slides in from above, stays for a set time and slides
 * out, driving an IStatusMessageHost that does the drawing. DisplayMessage runs the whole cycle as
 * one async method, awaiting short delays between animation steps. The same object also serves as
 * the close controller: DenyClose keeps the bar open while it has focus, and AllowClose restarts
 * the display timer. Because of this, DisplayMessage re-checks both the flag and the deadline in
 * loops rather than waiting once.
 */
namespace FTM.UI.Common.StatusMessage
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    using FTM.Shared;

    public class StatusMessageDisplayController : IStatusMessageCloseController
    {
        private readonly IStatusMessageHost _host;
        private readonly TimeSpan _messageShowDuration = TimeSpan.FromSeconds(5);
        private readonly TimeSpan _messageAnimateStep = TimeSpan.FromMilliseconds(20);
        private readonly TimeSpan _messageFocusCheckStep = TimeSpan.FromMilliseconds(100);
        
        /// <summary>
        /// Set by DenyClose and cleared by AllowClose; CanClose reports its negation.
        /// </summary>
        private bool _hasFocus;
        /// <summary>
        /// Deadline for the shown phase; it is written both by DisplayMessage and by AllowClose, so
        /// the wait below recomputes it on every pass.
        /// </summary>
        private DateTime _displayTill;

        public StatusMessageDisplayController(IStatusMessageHost host)
        {
            _host = host;
        }

        public async Task DisplayMessage(FtmStatusMessage message, CancellationToken cancellationToken)
        {
            try
            {
                // Messages whose type is switched off in settings are dropped before anything is
                // configured or shown.
                if (IsSuppressed(message))
                {
                    return;
                }

                _host.ConfigurePanelViewByMessage(message);
                if (!_host.TrySetFont())
                {
                    return;
                }

                _host.StartDisplayMessage();

                // Animate at the top of the window every _messageAnimateStep
                _displayTill = DateTime.Now + _messageShowDuration;
                // The deadline is set before opening, so the slide-in counts toward the five
                // seconds. Each pass moves the bar 2 pixels; a bar starting 40 pixels above the
                // top needs 20 passes, about 400 ms plus delay overhead.
                while (_host.CanAnimateOpen())
                {
                    _host.AnimateMessage(2);
                    await Task.Delay(_messageAnimateStep, cancellationToken);
                    cancellationToken.ThrowIfCancellationRequested();
                }
                _host.SetMessagePosition(0);

                do
                {
                    // Blocks while the close controller reports focus; the token-aware delay ends
                    // this wait on cancellation.
                    while (!StatusMessageCloseController.CanClose)
                    {
                        await Task.Delay(_messageFocusCheckStep, cancellationToken); // wait a little to avoid heavy processing
                    }
                    TimeSpan waitTime;
                    // Repeats because AllowClose can move _displayTill later while this delay
                    // runs, after which the next pass waits out the new deadline.
                    do
                    {
                        waitTime = _displayTill - DateTime.Now;
                        if (waitTime.TotalMilliseconds > 0)
                        {
                            await Task.Delay(waitTime, cancellationToken);
                        }
                        cancellationToken.ThrowIfCancellationRequested();
                    }
                    while (waitTime.TotalMilliseconds > 0);

                    // Sliding out stops as soon as focus is regained; FinalizeAnimationStep then
                    // snaps the bar to fully hidden or fully shown, and the outer loop repeats the
                    // wait if it was left shown.
                    while (_host.CanAnimateClose() && StatusMessageCloseController.CanClose)
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        _host.AnimateMessage(-2);
                        await Task.Delay(_messageAnimateStep, cancellationToken);
                    }
                    _host.FinalizeAnimationStep();

                    cancellationToken.ThrowIfCancellationRequested();
                }
                while (!StatusMessageCloseController.CanClose);
            }
            catch (OperationCanceledException)
            {
                // just completed
            }
            finally
            {
                // Runs on every exit path, including suppression, a failed font setup and
                // cancellation, so the panel is hidden each time.
                _host.EndDisplayMessage();
            }
        }

        private static bool IsSuppressed(FtmStatusMessage message)
        {
            // Warning, Error and Info are each tied to their own setting; any other status type is
            // never suppressed.
            return (message.StatusType == FtmStatusType.Warning && !Shared.Settings.Default.DisplayImprobableDataWarnings)
                   || (message.StatusType == FtmStatusType.Error && !Shared.Settings.Default.DisplayNonCriticalWarnings)
                   || (message.StatusType == FtmStatusType.Info && !Shared.Settings.Default.DisplayInformationalStatus);
        }

        public IStatusMessageCloseController StatusMessageCloseController
        {
            get { return this; }
        }

        bool IStatusMessageCloseController.CanClose
        {
            get { return !_hasFocus; }
        }

        void IStatusMessageCloseController.DenyClose()
        {
            _hasFocus = true;
        }

        void IStatusMessageCloseController.AllowClose()
        {
            // Restarting the deadline here gives the user a full five seconds after focus leaves
            // before the bar starts closing.
            _displayTill = DateTime.Now + _messageShowDuration;
            _hasFocus = false;
        }
    }
}
