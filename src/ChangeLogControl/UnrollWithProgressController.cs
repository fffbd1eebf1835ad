using System;
using System.Windows.Forms;

using FTM.Data.NextDB;
using FTM.Shared;
using FTM.Shared.Commands;
using FTM.Shared.Controls;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using System.Threading;
using System.Threading.Tasks;
using Sync.SMK;
namespace FTM.UI.Common.ChangeLogControl
{
    /// <summary>
    /// Rollback Changes Controller handles UI responses to rollback changes action
    /// </summary>
    public class UnrollWithProgressController : IRunWithProgressContext
    {
        /// <summary>
        /// Progress is reported as a fraction from 0 to 1 and scaled to this range. For example,
        /// 0.257 becomes 25.7, which rounds to 26.
        /// </summary>
        private const int UnrollProgressMaxValue = 100;

        private ProgressDialog _progressDlg;

        private System.Progress<double> _progress;

        /// <summary>
        /// Gets the progress reporter of the operation
        /// </summary>
        public IProgress<double> Progress => _progress;

        CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// Gets the Cancellation Token for the whole operation, only active while inside 'Run' method
        /// </summary>
        public CancellationToken CancellationToken { get; private set; }

       
        /// <summary>
        /// Gets data service instance
        /// </summary>
        private IDataService DataService { get; }

        /// <summary>
        /// Gets next database instance
        /// </summary>
        private IFtmDatabaseNext NextDb { get; }

        /// <summary>
        /// Gets kinship manager transaction service instance
        /// </summary>
        private IKinshipManagerTransactionService KinshipTransService { get; }

        /// <summary>
        /// Gets smkcloud service controller instance 
        /// </summary>
        private IFileSyncSmkCloudServiceController JaltalorCloudController { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="UnrollWithProgressController"/> class.
        /// </summary>
        /// <param name="dataManager">Data manager.</param>
        /// <param name="nextDb">NextDB instance.</param>
        /// <param name="kinshipTransService">Kinship Transaction service.</param>
        /// <param name="jaltalorCloudController">JALTALORCloud Sync Service</param>
        public UnrollWithProgressController(IDataService dataManager, IFtmDatabaseNext nextDb, IKinshipManagerTransactionService kinshipTransService, IFileSyncSmkCloudServiceController jaltalorCloudController, CancellationToken ct)
        {
            // Linked so that either the caller's token or the dialog's Cancel button cancels the
            // operation.
            _cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(ct);
            CancellationToken = _cancellationTokenSource.Token;

            DataService = dataManager;
            NextDb = nextDb;
            KinshipTransService = kinshipTransService;
            JaltalorCloudController = jaltalorCloudController;
        }

        /// <summary>
        /// Run using Progress Dialog to track the progress
        /// Returns false in case of any exceptions or error(roll back the data)
        /// </summary>
        /// <param name="actionToExecute"></param>
        /// <param name="progressDialogTitle"></param>
        /// <returns></returns>
        public bool Run(Action<IRunWithProgressContext> actionToExecute, string progressDialogTitle)
        {
            // If the token is already cancelled, the task never runs its body.
            var task = new System.Threading.Tasks.Task(() => { RunInternal(actionToExecute); }, CancellationToken);

            _progressDlg = new ProgressDialog(progressDialogTitle, true, UnrollProgressMaxValue, task, new string[] { })
            {
                CanCancel = true,
                WaitForTaskOnClosing = true
            };

            _progressDlg.Canceled += ProgressDlg_Canceled;

            // Progress<T> captures the synchronization context of the thread calling Run, so
            // SetPosition runs on that thread and not on the worker.
            _progress = new System.Progress<double>((double x) =>
            {
                _progressDlg?.SetPosition((int)Math.Round(x * UnrollProgressMaxValue));
            });

            _progressDlg.ShowDialog();

            // A cancelled run surfaces as OperationCanceledException instead of a false return.
            CancellationToken.ThrowIfCancellationRequested();

            // False when the action or the commit threw and the kinship transaction was rolled
            // back.
            return _succeed;
        }

        private bool _succeed = true;
        private void RunInternal(object param)
        {
            Action<IRunWithProgressContext> actionToExecute = param as Action<IRunWithProgressContext>;

            DataService?.SuspendAutoSaveAllChanges(); //AutoSave has to be off when there are both Destructive and NonDestructive modifications
            NextDb?.SuspendUpdateOperations();
            JaltalorCloudController?.SuspendSync();
            
            try
            {
                // Everything below runs with auto-save, update operations and sync suspended. The
                // finally block resumes them in reverse order.
                KinshipTransService?.BeginTransaction();
                // use scope to avoid the rollback's DisableHistoryScope skipping undo changes
                using (var transactionScope = new FtmTransactionScope(false))
                {
                    actionToExecute.Invoke(this); //rollback manager 

                    // Checked after the action, so a cancel during it still rolls everything back
                    // through the catch block.
                    CancellationToken.ThrowIfCancellationRequested();

                    // Invoke is synchronous: cancelling is disabled and the bar shows 100 before
                    // the commit starts, so the commit cannot be interrupted.
                    _progressDlg?.Invoke(new MethodInvoker(() =>
                    {
                        _progressDlg.Canceled -= ProgressDlg_Canceled;
                        _progressDlg.SetCancellable(false);
                        _progressDlg.SetPosition(UnrollProgressMaxValue);
                    }));

                    // Not reached on any exception, so the scope is disposed without being
                    // completed.
                    transactionScope.Complete();

                    KinshipTransService?.CommitTransaction();
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex);
                // Every failure, including cancellation, rolls back the kinship transaction.
                KinshipTransService?.RollbackTransaction();
                _succeed = false;
            }
            finally
            {
                // Runs on both success and failure, in the reverse order of the suspend calls.
                JaltalorCloudController?.ResumeSync();
                NextDb?.ResumeUpdateOperations();
                DataService?.ResumeAutoSaveAllChanges();
            }

            // Closes from the worker thread through BeginInvoke. DialogResult is OK even on
            // failure; callers read the outcome from Run's return.
            if (_progressDlg.IsHandleCreated)
            {
                _progressDlg.BeginInvoke(new MethodInvoker(()=> { _progressDlg.DialogResult = DialogResult.OK; _progressDlg.Close(); }));
            }
        }

        /// <summary>
        /// Cancel is one-shot. The source is cancelled, disposed and nulled, and the handler is
        /// detached, so a second click does nothing.
        /// </summary>
        private void ProgressDlg_Canceled(object sender, EventArgs e)
        {
            if (_cancellationTokenSource != null)
            {
                _cancellationTokenSource.Cancel();
                _cancellationTokenSource.Dispose();
                _cancellationTokenSource = null;
            }

            _progressDlg.Canceled -= ProgressDlg_Canceled;
        }
    }
}
