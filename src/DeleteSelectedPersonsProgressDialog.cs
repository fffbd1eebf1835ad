/*
 * Deletes a list of persons on a background thread while a modal progress form shows a
 * remaining-count label and a Cancel button. The worker starts when the form is shown and runs the
 * optional update callback. It then deletes one person per loop pass, marshaling each data-store
 * call onto the UI thread with Invoke, and records the returned PersonData and the person's name
 * and ID in a delete command. Cancel and completion are flags guarded by lockObj and checked by
 * the loop. When the loop ends, the worker passes the deleted persons to the optional callback and
 * closes the form through BeginInvoke. Closing waits up to three seconds for the worker.
 */
using System;
using System.Collections.Generic;
using FTM.Data;
using FTM.Data.Commands.CommandCreators;
using FTM.Data.Commands.Person;
using FTM.Shared;
using FTM.Shared.Controls;
using Microsoft.Practices.CompositeUI.SmartParts;
using MyFamily.Shared.Interfaces;
using IDataService = MyFamily.Shared.Interfaces.IDataService;
using Thread = System.Threading.Thread;
using ThreadStart = System.Threading.ThreadStart;

namespace FTM.UI.Common {
    [System.ComponentModel.ToolboxItem(false)]
    public class DeleteSelectedPersonsProgressDialog : System.Windows.Forms.Form {

        protected IList<IPerson> selectedPersons;
        protected IDataService dataManager;
        protected IPerson homePerson;
        /// <summary>
        /// Set once any deleted person equals homePerson; read through HomePersonDeleted.
        /// </summary>
        protected bool homePersonDeleted;
        protected Thread thread;
        protected bool operationCanceled;
        protected bool operationComplete;
        /// <summary>
        /// These delegates let the worker re-enter methods on the UI thread through Invoke or
        /// BeginInvoke.
        /// </summary>
        protected delegate PersonData DeletePersonInvoker(IPerson person);
        protected delegate int PeopleCountInvoker();
        protected delegate void ThreadSafeCloseInvoker();
        protected delegate void UpdateLabelCountInvoker(int count);
        /// <summary>
        /// Receives the persons actually deleted, after the loop, on the worker thread.
        /// </summary>
        private Action<IList<IPerson>> _inCommandAction;
        /// <summary>
        /// Runs on the worker thread before the first deletion.
        /// </summary>
        private Action _inCommandUpdateTasks;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Label label_Info;
        private System.Windows.Forms.Label label_Count;
        /// <summary>
        /// One entry per deletion, in deletion order; its count drives the remaining-count label.
        /// </summary>
        protected IList<PersonData> deletedPersonsDatum = new List<PersonData>();
        protected object lockObj = new object();

        public DeleteSelectedPersonsProgressDialog() {
            InitializeComponent();
        }

        public DeleteSelectedPersonsProgressDialog(
            IList<IPerson> selectedPersons,
            IDataService dataManager,
            IPerson homePerson,
            Action<IList<IPerson>> inCommandAction,
            Action inCommandUpdateTasks)
            : this() {
            this.selectedPersons = selectedPersons;
            this.dataManager = dataManager;
            this.homePerson = homePerson;
            this._inCommandAction = inCommandAction;
            this._inCommandUpdateTasks = inCommandUpdateTasks;
            // The worker is built here but not started until OnShown.
            this.thread = new Thread(new ThreadStart(DeletePersons));
            this.thread.Priority = System.Threading.ThreadPriority.Lowest;
            // As a background thread it does not keep the process alive on exit.
            this.thread.IsBackground = true;
        }

        private void DeleteSelectedPersonsProgressDialog_Load(object sender, System.EventArgs e) {
        }

        protected override void OnShown(System.EventArgs e) {
            base.OnShown(e);

            // Started only once the form is shown, so the window handle needed by the worker's
            // Invoke and BeginInvoke calls exists.
            this.thread.Start();
        }

        public void DeletePersons() {
            // With an empty list no command is made and OperationComplete stays false, so the form
            // closes without DialogResult OK.
            if (selectedPersons.Count != 0) {
                var command = (IDeletePersonCommand)PersonCommandCreator.Create<CommandDeletePerson>();

                try {

                    this._inCommandUpdateTasks?.Invoke();

                    var inCommandPersons = new List<IPerson>(selectedPersons.Count);
                    var startTime = DateTime.Now;
                    int nIndex = 0;

                    do {
                        // In a do-while, continue jumps to the condition, which is false once
                        // canceled, so the loop ends without further deletions.
                        if (OperationCanceled) {
                            continue;
                        }

                        var deletedPerson = selectedPersons[nIndex++];

                        // The last person left in the tree is never deleted: with 3 persons in the
                        // tree and all 3 selected, two are deleted, then PeopleCount returns 1 and
                        // the third is skipped but still counted in nIndex.
                        if (PeopleCount() != 1) {
                            homePersonDeleted |= homePerson.Equals(deletedPerson);

                            var nameOfPersonToBeDeleted = deletedPerson.ToString();
                            var deletedPersonData = DeletePerson(deletedPerson);

                            inCommandPersons.Add(deletedPerson);
                            deletedPersonsDatum.Add(deletedPersonData);
                            command.OnPersonDeleted(nameOfPersonToBeDeleted, (int)deletedPerson.ID);
                        }

                        // Completion depends on the index, so skipped persons count as processed.
                        OperationComplete = nIndex >= selectedPersons.Count;

                        var elapsed = DateTime.Now - startTime;

                        // The label refreshes at most every 1.5 s; between refreshes the thread
                        // only yields. For example, with 10 selected and 4 deleted, the label
                        // shows 6.
                        if (elapsed.TotalMilliseconds <= 1500) {
                            Thread.Sleep(millisecondsTimeout: 0);

                            continue;
                        }

                        startTime = DateTime.Now;
                        UpdateLabelCount(count: selectedPersons.Count - deletedPersonsDatum.Count);
                        Thread.Sleep(millisecondsTimeout: 30);
                    } while (OperationCanceled == false && OperationComplete == false);

                    // Color coding is checked only when something was deleted, and runs on the UI
                    // thread.
                    if (inCommandPersons.Count > 0) {
                        CheckDeletedPersonsColorCoding(deletedPersons: inCommandPersons);
                    }

                    this._inCommandAction?.Invoke(obj: inCommandPersons);
                }
                finally {
                    // Runs even if a deletion throws: Dispose is called when at least one deletion
                    // was recorded, otherwise CancelCommand.
                    if (command.DeletedCount > 0)
                        command.Dispose();
                    else
                        command.CancelCommand();

                    command = null;
                }
            }

            // OK is set only when every index was reached; a cancel leaves DialogResult unchanged.
            if (OperationComplete) {
                DialogResult = System.Windows.Forms.DialogResult.OK;
            }

            ThreadSafeClose();
        }

        public bool HomePersonDeleted {
            get {
                var retVal = false;

                lock (this.lockObj) {
                    retVal = this.homePersonDeleted;
                }

                return retVal;
            }
        }

        public IPerson CurrentPerson {
            get {
                IPerson retVal = null;

                lock (this.lockObj) {
                    retVal = this.dataManager.People.Get(this.dataManager.CurrentPerson);
                }

                return retVal;
            }
        }

        /// <summary>
        /// Returns the list the worker appends to, not a copy.
        /// </summary>
        public IList<PersonData> DeletedPersonsDatum {
            get {
                IList<PersonData> retVal = null;

                lock (this.lockObj) {
                    retVal = this.deletedPersonsDatum;
                }

                return retVal;
            }
        }

        /// <summary>
        /// Sets the cancel flag, which the worker checks at the start of its next pass, then
        /// closes; FormClosing does the waiting.
        /// </summary>
        private void buttonCancel_Click(object sender, System.EventArgs e) {
            CancelOperations();

            if(OperationCanceled || OperationComplete) {
                Close();
            }
        }

        /// <summary>
        /// Also reached when the worker's ThreadSafeClose runs; it joins the worker for up to 3000
        /// ms and keeps the form open if the thread still has not stopped.
        /// </summary>
        private void DeleteSelectedPersonsProgressDialog_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e) {
            CancelOperations();

            if(OperationCanceled == false && OperationComplete == false && e.CloseReason == System.Windows.Forms.CloseReason.UserClosing) {
                e.Cancel = true;

                return;
            }

            this.thread.Join(3000);

            if(this.thread.ThreadState != System.Threading.ThreadState.Stopped) {
                e.Cancel = true;
            }
        }

        private void CancelOperations() {
            OperationCanceled = true;
        }

        public void UpdateLabelCount(int count) {
            if(
                true 
                == this.InvokeRequired) {


                try {
                  
                    // Queued without waiting; any exception from queuing is caught and that update
                    // is dropped.
                    BeginInvoke(new DeleteSelectedPersonsProgressDialog.UpdateLabelCountInvoker(UpdateLabelCount), count);
                }
                catch {
                }
            }
            else
                label_Count.Text = count.ToString();
        }

        public void ThreadSafeClose() {
            if(true 
                == InvokeRequired) {
                // Re-enters this method on the UI thread and returns at once, so the worker can
                // finish.
                BeginInvoke(new ThreadSafeCloseInvoker(ThreadSafeClose));

                return;
            }

            Close();
        }

        private PersonData DeletePerson(IPerson person) {
            PersonData deletedPersonData = null;

            if(true 
                == this.InvokeRequired)
               {

                try {
                 
                    // Invoke blocks the worker until the UI thread finishes the delete; an
                    // exception is caught and null is returned and recorded.
                    deletedPersonData = (PersonData)Invoke(new DeleteSelectedPersonsProgressDialog.DeletePersonInvoker(DeletePerson), person);
                }
                catch {
                }
            }
            else
                deletedPersonData = this.dataManager.DeletePerson(person);

            return deletedPersonData;
        }

        private void CheckDeletedPersonsColorCoding(IEnumerable<IPerson> deletedPersons) {
            if(true 
                == InvokeRequired)
              {
              
                // There is no catch here, so an exception reaches the worker and the command's
                // finally block still runs.
                Invoke((Action<IEnumerable<IPerson>>)CheckDeletedPersonsColorCoding, deletedPersons);
            }
            else
                dataManager.DynamicFilter.CheckPersonsColorCoding(deletedPersons);
        }

        public int PeopleCount() {
            int retVal = 0;

            if(
                true 
                == InvokeRequired)
                 {


                try {
                    
                    // An exception is caught and 0 is returned, which the loop treats as not being
                    // the last person.
                    retVal = (int)Invoke(new DeleteSelectedPersonsProgressDialog.PeopleCountInvoker(PeopleCount));
                }
                catch {
                }
            }
            else
                retVal = this.dataManager.People.Count;

            return retVal;
        }

        /// <summary>
        /// Read by the worker and set from the UI thread, so both flags go through lockObj.
        /// </summary>
        protected bool OperationCanceled {
            get {
                var retVal = false;

                lock (this.lockObj) {
                    retVal = this.operationCanceled;
                }

                return retVal;
            }
            set {
                lock (this.lockObj) {
                    this.operationCanceled = value;
                }
            }
        }

        protected bool OperationComplete {
            get {
                var retVal = false;

                lock (this.lockObj) {
                    retVal = this.operationComplete;
                }

                return retVal;
            }
            set {
                lock (this.lockObj) {
                    this.operationComplete = value;
                }
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing ) {
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof( DeleteSelectedPersonsProgressDialog ));
            this.buttonCancel = new System.Windows.Forms.Button();
            this.label_Info = new System.Windows.Forms.Label();
            this.label_Count = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // label_Info
            // 
            resources.ApplyResources(this.label_Info, "label_Info");
            this.label_Info.Name = "label_Info";
            // 
            // label_Count
            // 
            resources.ApplyResources(this.label_Count, "label_Count");
            this.label_Count.Name = "label_Count";
            // 
            // DeleteSelectedPersonsProgressDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ControlBox = false;
            this.Controls.Add(this.label_Count);
            this.Controls.Add(this.label_Info);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DeleteSelectedPersonsProgressDialog";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DeleteSelectedPersonsProgressDialog_FormClosing);
            this.Load += new System.EventHandler(this.DeleteSelectedPersonsProgressDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
