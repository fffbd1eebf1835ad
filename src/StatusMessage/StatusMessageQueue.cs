/*
 * Queues status messages and shows them one at a time through the display controller, with a 100
 * ms pause between them. ShowMessage enqueues under a lock and starts a processing task if none is
 * running. That task drains the queue and clears its own reference once the queue is empty, so the
 * next ShowMessage starts a fresh one. StopDisplayMessage cancels the message on screen.
 */
namespace FTM.UI.Common.StatusMessage
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using FTM.Shared;

    public class StatusMessageQueue
    {
        private readonly StatusMessageDisplayController _displayController;
        private readonly TimeSpan _delayBetweenMessages = TimeSpan.FromMilliseconds(100);
        private readonly Queue<FtmStatusMessage> _messageQueue = new Queue<FtmStatusMessage>();
        private readonly object _queueLock = new object();
        
        /// <summary>
        /// The message being displayed, or null between messages; read by the duplicate check and
        /// by Current.
        /// </summary>
        private FtmStatusMessage _message;
        private Task _processQueueTask;
        private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

        public StatusMessageQueue(StatusMessageDisplayController displayController)
        {
            _displayController = displayController;
        }

        public void ShowMessage(FtmStatusMessage message)
        {
            lock (_queueLock)
            {
                // At most one changes-not-uploaded message is shown or waiting at a time; later
                // ones are dropped.
                if (message is IFtmTreeVaultChangesNotUploadedMessage && 
                    (_message is IFtmTreeVaultChangesNotUploadedMessage || _messageQueue.Any(m => m is IFtmTreeVaultChangesNotUploadedMessage)))
                {
                    return; // no need to display such a message if it's already displaying or in the queue
                }
            
                _messageQueue.Enqueue(message);

                // True when no task exists or the last one has ended, including by an exception or
                // cancellation, which leaves the field set but completed.
                if (_processQueueTask?.IsCompleted != false)
                {
                    _processQueueTask = Task.Run(() => ProcessQueue());
                }
            }
        }

        private async Task ProcessQueue()
        {
            // The queue is read here on a pool thread and written by ShowMessage on the caller's
            // thread, both under _queueLock.
            while (true)
            {
                FtmStatusMessage message;
                lock (_queueLock)
                {
                    // Clearing the field under the same lock as the emptiness check means a
                    // message enqueued right after is seen by ShowMessage as needing a new task.
                    if (!_messageQueue.Any())
                    {
                        _processQueueTask = null;
                        break;
                    }
                    message = _messageQueue.Dequeue();
                    _message = message;
                }
                try
                {
                    // The source is read at each use, so once StopDisplayMessage has replaced it,
                    // later messages get an uncancelled token.
                    await _displayController.DisplayMessage(message, _cancellationTokenSource.Token);
                }
                finally
                {
                    _message = null;
                }
                await Task.Delay(_delayBetweenMessages, _cancellationTokenSource.Token);
            }
        }

        public void StopDisplayMessage()
        {
            // Cancelling ends the current DisplayMessage, which catches the cancellation and hides
            // the panel; messages already queued stay in the queue.
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource?.Dispose();
            _cancellationTokenSource = new CancellationTokenSource();
        }

        public FtmStatusMessage Current
        {
            get { return _message; }
        }
    }
}
