/*
 * Module-level controller that keeps a hidden browser view hosted in the main workspace and
 * handles the global edit-categories command. The constructor maps the command name to its
 * handler. Once the framework has built the controller, its work item's RunStarted and Terminated
 * events attach and detach that handler on the root work item's command, so the command is wired
 * only while this work item runs. The handler opens a category dialog as a child of whichever work
 * item is active and returns the chosen categories through that work item's State.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.SmartClient.Library;

namespace FTM.UI.Common
{

	/// <summary>
	/// The controller for this module.  This is instantiated when the module is loaded and
	/// establishes objects to be maintained for the lifetime of the client process.  Examples
	/// include controls that always remain on the screen.
	/// </summary>
    internal class ModuleController : WorkItemController
    {
        /// <summary>
        /// Map from command name to handler, read by both the attach and the detach handler so that
        /// they add and remove the same delegates.
        /// </summary>
        private Dictionary<string, EventHandler> globalCommands;
        public ModuleController()
        {
            this.globalCommands = new Dictionary<string, EventHandler>();
            this.globalCommands.Add("CategoyEditCategories", this.OnCategoyEditCategories);
        }

        /// <summary>
        /// Overridden to create a single instance of the browser control and allow its existence
        /// for the lifetime of the process.
        /// </summary>
        public override void Run()
        {
            HiddenBrowserView browserView = HiddenBrowserView.Instance;
            this.WorkItem.SmartParts.Add(browserView);
            // The view is hidden only after being shown, so it is hosted in the main workspace
            // without appearing.
            this.WorkItem.Workspaces["MainWorkspace"].Show(browserView);
            browserView.Visible = false;    // Never make this visible.
        }
        [CommandHandler("CategoyEditCategories")]
        public void OnCategoyEditCategories(Object sender, EventArgs args)
        {
            WorkItemActivationService activationService = (WorkItemActivationService)this.WorkItem.Services.Get<IWorkItemActivationService>();
            WorkItem workItem = activationService.ActiveWorkItem;
            ControlledWorkItem<CategorizeViewController> categoryWorkItem = workItem.WorkItems.AddNew<ControlledWorkItem<CategorizeViewController>>();
            categoryWorkItem.State["CategoryType"] = workItem.State["CategoryType"];
            categoryWorkItem.State["SelectedMedia"] = workItem.State["SelectedMedia"];
            categoryWorkItem.State["UseAlternateFlowForEditCategoryDialog"] = workItem.State["UseAlternateFlowForEditCategoryDialog"];
            categoryWorkItem.Run();
            // In the normal flow, SelectedCategories is read straight after Run and the child work
            // item is ended at once.
            if (categoryWorkItem.Controller.UseAlternateFlowForEditCategoryDialog == false)
            {
                workItem.State["SelectedCategories"] = categoryWorkItem.Controller.SelectedCategories;
                categoryWorkItem.Terminate();
                return;
            }
            workItem.State["CategoryApplyActions"] = categoryWorkItem.Controller.CategoryApplyActions;
            Func<IList<String>> getCategories = categoryWorkItem.Controller.GetSelectedCategoriesFunc;
            // Combining with += makes a multicast delegate. Invoking it runs the controller's
            // function first and then this lambda, and it yields the lambda's result, which is the
            // categories the lambda has just copied into State. The Status check lets the child be
            // ended only once.
            getCategories += () =>
            {
                workItem.State["SelectedCategories"] = categoryWorkItem.Controller.SelectedCategories;
                if (categoryWorkItem.Status != WorkItemStatus.Terminated)
                {
                    categoryWorkItem.Terminate();
                }
                return (IList<String>)workItem.State["SelectedCategories"];
            };
            workItem.State["GetSelectedCategoriesFunc"] = getCategories;
        }
        protected override void OnBuiltUp()
        {
            this.WorkItem.RunStarted += new EventHandler(this.WorkItem_RunStarted);
            this.WorkItem.Terminated += new EventHandler(this.WorkItem_Terminated);
        }

        private void WorkItem_RunStarted(object sender, EventArgs args)
        {
            foreach (var key in globalCommands.Keys)
            {
                this.WorkItem.RootWorkItem.Commands[key].ExecuteAction += globalCommands[key];
            }
        }

        private void WorkItem_Terminated(object sender, EventArgs args)
        {
            foreach (var key in globalCommands.Keys)
            {
                this.WorkItem.RootWorkItem.Commands[key].ExecuteAction -= globalCommands[key];
            }
        }
    }
}
