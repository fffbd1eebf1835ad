/*
 * Keeps the task tab's view in step with the selected person's tasks. UpdateTasks reloads the
 * person's tasks into _taskList and asks the view to refresh; this runs when the work item is
 * activated and when a TaskAdded, TaskChanged or TaskDeleted event arrives. The presenter
 * subscribes to the same topic names it publishes, so the view's create, edit, complete and remove
 * actions can drive their own refresh. Each of those actions changes the person's task container
 * inside a command from TaskCommandCreator and then raises the matching event. The Activated
 * handler is attached in OnBuiltUp and detached in OnTearingDown.
 */
using FTM.Data.Commands;
using FTM.Data.Commands.CommandCreators;
using FTM.Data.Commands.Tasks;
using FTM.Shared;
using FTM.Shared.Commands;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.SmartClient.Library;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace FTM.UI.Common
{
    public class TaskTabViewPresenter : Presenter<ITaskTabView>
    {
        #region Dependencies

        [ServiceDependency]
        public IDataService DataService { get; set; }

        #endregion Dependencies

        /// <summary>
        /// Stays null until UpdateTasks first gets a non-null container, which is why HasTasks
        /// checks for null before Count.
        /// </summary>
        IList<ITask> _taskList;

        internal bool IsReadOnly
        {
            get { return DataService.IsReadOnly; }
        }

        internal IList<ITask> TaskList
        {
            get { return _taskList; }
        }

        internal bool HasTasks
        {
            get { return _taskList != null && _taskList.Count > 0; }
        }

        internal ITask Current { get; set; }

        internal IPerson SelectedPerson
        {
            get
            {
                // Read from the root work item's state on every access. A null entry makes
                // person.ID throw, and the person is looked up again by ID through
                // DataService.People rather than returned as stored.
                IPerson person = (IPerson)WorkItem.RootWorkItem.State["SelectedPerson"];
                return DataService.People.Get(person.ID);
            }
        }

        #region Events

        [EventPublication("Publish_TaskListReport")]
        public event EventHandler<EventArgs<Tuple<IPerson, bool>>> PublishTaskListReport;

        [EventPublication("TaskAdded")]
        public event EventHandler<EventArgs<ITask>> TaskAdded;

        [EventPublication("TaskChanged")]
        public event EventHandler<EventArgs<ITask>> TaskChanged;

        [EventPublication("TaskDeleted")]
        public event EventHandler<EventArgs<TaskData>> TaskDeleted;

        #endregion Events

        public TaskTabViewPresenter()
        {
        }

        #region Base Overrides -- OnBuiltUp, OnTearingDown

        public override void OnBuiltUp(string id)
        {
            // Without the matching removal in OnTearingDown, the work item would keep calling this
            // presenter after teardown.
            WorkItem.Activated += WorkItem_Activated;
            base.OnBuiltUp(id);
        }

        public override void OnTearingDown()
        {
            WorkItem.Activated -= WorkItem_Activated;
            base.OnTearingDown();
        }

        #endregion Base Overrides -- OnBuiltUp, OnTearingDown

        #region Event Subscriptions

        [EventSubscription("ProgramSettingsChanged", ThreadOption = ThreadOption.UserInterface)]
        public void OnProgramSettingsChanged(object sender, EventArgs<ProgramSettingsInfoChanged.SettingsChanged> args)
        {
            View.PreferencesChanged(args.Data);
        }

        #region Task Events

        [EventSubscription("TaskAdded", ThreadOption = ThreadOption.UserInterface)]
        public void HandleTaskAdded(object sender, EventArgs<ITask> args)
        {
            Current = args.Data;
            // If the selected person is not an ITaskContainer, the as-cast yields null and
            // UpdateTasks leaves the list and view untouched.
            UpdateTasks(SelectedPerson as ITaskContainer);
        }

        [EventSubscription("TaskChanged", ThreadOption = ThreadOption.UserInterface)]
        public void HandleTaskChanged(object sender, EventArgs<ITask> args)
        {
            Current = args.Data;
            UpdateTasks(SelectedPerson as ITaskContainer);
        }

        [EventSubscription("TaskDeleted", ThreadOption = ThreadOption.UserInterface)]
        public void HandleTaskDeleted(object sender, EventArgs<TaskData> args)
        {
            // The deleted task arrives as TaskData, so the selection is matched by ID, and Current
            // is cleared only when it was the deleted task.
            if (Current != null && Current.ID == args.Data.ID)
                Current = null;

            UpdateTasks(SelectedPerson as ITaskContainer);
        }

        #endregion Task Events

        #endregion Event Subscriptions

        #region Actions

        internal void PrintTaskList(bool showComplete)
        {
            PublishTaskListReport.Raise(this, new EventArgs<Tuple<IPerson, bool>>(Tuple.Create(SelectedPerson, showComplete)));
        }

        #endregion Actions

        #region ActionImpl

        internal void UpdateTasks(ITaskContainer container)
        {
            // A null container keeps the previous list and skips the view refresh.
            if (container != null)
            {
                _taskList = container.Tasks.GetAll();
                View.RefreshTasks();
            }
        }

        internal void CreateTask()
        {
            using (AddEditTaskDialog taskDialog = new AddEditTaskDialog(WorkItem.Services.Get<IWorkItemActivationService>().ActiveWorkItem))
            {
                taskDialog.DialogTitle = string.Format(GlobalStrings.TaskAddDlgTitle, SelectedPerson.Name.ToString());
                taskDialog.CategoryList = null;
                if (taskDialog.ShowDialog() == DialogResult.OK)
                {
                    // The command is created before the container check, so the early return below
                    // only disposes the command and makes no change.
                    using (ITaskCreateCommand cmd = TaskCommandCreator.Create<CommandCreateTask>(CommandOwner.TaskView))
                    {
                        ITaskContainer container = SelectedPerson as ITaskContainer;

                        // can't create a task in this case.
                        if (container == null)
                            return;

                        // TaskAdded is raised only after the categories below are attached, so
                        // subscribers see the task with its categories.
                        ITask newTask = container.Tasks.Create(taskDialog.TaskData);
                        cmd.Update(SelectedPerson);

                        bool AddedCategories = false;
                        foreach (string catStr in taskDialog.CategoryList)
                        {
                            newTask.Categories.Add(catStr);
                            AddedCategories = true;
                        }

                        TaskAdded.Raise(this, new EventArgs<ITask>(newTask));

                        // Reloads once more, but only when at least one category was attached
                        // after the task was created.
                        if (AddedCategories)
                            UpdateTasks(container);
                    }
                }
            }
        }

        internal void EditTask(ITask task)
        {
            using (AddEditTaskDialog taskDialog = new AddEditTaskDialog(WorkItem.Services.Get<IWorkItemActivationService>().ActiveWorkItem))
            {
                taskDialog.DialogTitle = string.Format(GlobalStrings.TaskEditDlgTitle, SelectedPerson.Name.ToString());
                taskDialog.Task = task;
                // The dialog gets a copy of the categories, so its edits do not reach the task
                // unless OK is pressed.
                taskDialog.CategoryList = new List<string>(task.Categories);
                if (taskDialog.ShowDialog() == DialogResult.OK)
                {
                    using (TaskCommandCreator.Create<CommandEditTask>(SelectedPerson))
                    {
                        TaskData taskData = taskDialog.TaskData;

                        // On OK the category set is replaced as a whole: cleared, then refilled
                        // from the dialog's list.
                        task.Categories.Clear();
                        foreach (string catStr in taskDialog.CategoryList)
                        {
                            task.Categories.Add(catStr);
                        }

                        task.IsComplete = taskData.Complete;
                        task.DueDate = taskData.DueDate;
                        task.Priority = taskData.Priority;
                        task.Text = taskData.Text;

                        TaskChanged.Raise(this, new EventArgs<ITask>(task));
                    }
                }
            }
        }

        internal void TaskCompleted(ITask task, bool completed)
        {
            // If the state is unchanged, no command is created and no TaskChanged event is raised.
            if (task.IsComplete == completed)
                return;

            using (TaskCommandCreator.Create<CommandEditTask>(SelectedPerson))
            {
                task.IsComplete = completed;

                TaskChanged.Raise(this, new EventArgs<ITask>(task));
            }
        }

        internal void RemoveTask(ITask task)
        {
            // The count of 1 matches the single deletion here. RemoveTasks passes the whole list's
            // count instead.
            using (TaskCommandCreator.Create<CommandDeleteTask>(1, SelectedPerson))
            {
                // This direct cast throws if the selected person is not a task container, unlike
                // the as-casts used for refreshing.
                TaskData data = ((ITaskContainer)SelectedPerson).Tasks.Delete(task);
                TaskDeleted.Raise(this, new EventArgs<TaskData>(data));
            }
        }

        internal void RemoveTasks(List<ITask> tasks)
        {
            // A null list is ignored. An empty list still creates a command, with a count of 0,
            // and deletes nothing.
            if (tasks == null)
                return;

            using (TaskCommandCreator.Create<CommandDeleteTask>(tasks.Count, SelectedPerson))
            {
                // pass one at a time; older records might have
                // same ID ranges; we don't support batch right now.
                foreach (ITask t in tasks)
                {
                    // Each deletion raises its own TaskDeleted event, so deleting three tasks
                    // reloads the list three times through HandleTaskDeleted.
                    TaskData data = ((ITaskContainer)SelectedPerson).Tasks.Delete(t);
                    TaskDeleted.Raise(this, new EventArgs<TaskData>(data));
                }
            }
        }

        #endregion ActionImpl

        void WorkItem_Activated(object sender, EventArgs args)
        {
            UpdateTasks(SelectedPerson as ITaskContainer);
        }
    }
}
