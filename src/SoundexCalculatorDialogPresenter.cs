/*
 * The presenter for the Soundex dialog; it holds the view and its injected work item, and obtains
 * a family name by running a person-search dialog.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.CompositeUI.WinForms;
using Microsoft.Practices.SmartClient.Library;
using Microsoft.Practices.SmartClient.Library.Workspaces;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common {
  public class SoundexCalculatorDialogPresenter : IDisposable {
    private ISoundexCalculatorDialog _view;
    private WorkItem _workItem;

    ~SoundexCalculatorDialogPresenter() {
      Dispose(false);
    }

    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Explicit disposal removes this presenter from its work item's items; the finalizer path does
    /// nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing) {
      if(disposing) {
        if(_workItem != null)
          _workItem.Items.Remove(this);
      }
    }

    ///// Shared Stuff /////

    public ISoundexCalculatorDialog View { set { _view = value; } }

    [ServiceDependency]
    public WorkItem WorkItem { set { _workItem = value; } }

    internal string GetPersonName() {
      // The search runs as a new child of whichever work item is currently active, and its Person
      // is read right after Run returns.
      ControlledWorkItem<FindPersonDialogController> cw2 = (_workItem.Services.Get<IWorkItemActivationService>(true) as WorkItemActivationService).ActiveWorkItem.WorkItems.AddNew<ControlledWorkItem<FindPersonDialogController>>();
      cw2.Run();
      IPerson person2 = cw2.Controller.Person;
      // Returns null when no person was chosen or the person has no family name.
      if(person2 != null && person2.Name.FamilyName != null)
        return person2.Name.FamilyName.ToString();
      else
        return null;
    }
  }
}
