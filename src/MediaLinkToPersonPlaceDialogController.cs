/*
 * Runs the modal dialog that links selected media to a person or place. It fills the dialog from
 * work-item state, shows it, and, if a container was chosen, writes the choice back to state. It
 * then fires the MediaLinkMedia command and records the last person linked in root state.
 */
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Collections;
using Microsoft.Practices.SmartClient.Library;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common
{
    public class MediaLinkToPersonPlaceDialogController : WorkItemController
    {
        /// <summary>
        /// Created on the first Run and reused afterwards, so later runs show the same dialog
        /// instance with refreshed inputs.
        /// </summary>
        private MediaLinkToPersonPlaceDialog linkDialog;

        public override void Run()
        {
            if (linkDialog == null)
            {
                linkDialog = WorkItem.Items.AddNew<MediaLinkToPersonPlaceDialog>();
                linkDialog.Dock = DockStyle.Fill;
            }

            // Local state is preferred; root state is the fallback when the local entry is missing
            // or is not an IList<IMedia>.
            linkDialog.MediaItems = WorkItem.State["SelectedMedia"] as IList<IMedia>;

            if (linkDialog.MediaItems == null)
            {
                linkDialog.MediaItems = WorkItem.RootWorkItem.State["SelectedMedia"] as IList<IMedia>;
            }
            
            // Convert.ToBoolean gives false for a null entry, so a missing flag leaves LinkPerson
            // false.
            linkDialog.LinkPerson = Convert.ToBoolean(WorkItem.State["MediaLinkToPerson"]);
            
            // The lines below read the dialog's chosen container, so they depend on the selection
            // being set by the time Show returns.
            WorkItem.Workspaces["ModalWindows"].Show(linkDialog);

            // Nothing is linked when the dialog closes with neither a single container nor a
            // non-empty container list.
            if (linkDialog.MediaContainer != null
                || (linkDialog.MediaContainerList != null && linkDialog.MediaContainerList.Count > 0))
            {
                WorkItem.State["SelectedMedia"] = linkDialog.MediaItems;
                WorkItem.State["SelectedMediaContainer"] = linkDialog.MediaContainer;
                WorkItem.State["SelectedMediaContainerList"] = linkDialog.MediaContainerList;
                WorkItem.Commands["MediaLinkMedia"].Execute();

                // SelectedMedia is read again after the command runs, so if the command clears it,
                // LastPersonLinked is not updated.
                if (WorkItem.State["SelectedMedia"] != null)
                {
                    if (linkDialog.MediaContainer is IPerson)
                    {
                        WorkItem.RootWorkItem.State["LastPersonLinked"] = linkDialog.MediaContainer as IPerson;
                    }
                    else if (linkDialog.MediaContainerList != null && linkDialog.MediaContainerList.Count > 0)
                    {
                        // Only the final list entry is considered; if it is not a person,
                        // LastPersonLinked keeps its previous value.
                        var p = linkDialog.MediaContainerList.LastOrDefault() as IPerson;

                        if (p != null)
                        {
                            WorkItem.RootWorkItem.State["LastPersonLinked"] = p;
                        }
                    }
                }
            }
        }
    }
}
