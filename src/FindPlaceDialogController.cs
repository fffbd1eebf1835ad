/*
 * Runs one place-picking session: hands the dialog the starting place and title, shows it in the
 * modal window workspace, and once it closes keeps the chosen place only if the hosting form ended
 * with OK, otherwise null. The work item is then terminated; callers read Place afterwards.
 */
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.ObjectBuilder;
using Microsoft.Practices.SmartClient.Library;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common {
	public class FindPlaceDialogController : WorkItemController {
        private FindPlaceDialog _FindPlaceDialog = null;
        private string _title = "";
        private IPlace _Place;

        public IPlace Place {
            get {
                return _Place;
            }
            set {
                _Place = value;
            }
        }

        public string Title {
            get {
                return _title;
            }
            set {
                _title = value;
            }
        }

        public override void Run() {
            if (_FindPlaceDialog == null) {
                // Created through the work item so the injected presenter is wired in.
                _FindPlaceDialog = WorkItem.Items.AddNew<FindPlaceDialog>();
                _FindPlaceDialog.Dock = System.Windows.Forms.DockStyle.Fill;
            }
            _FindPlaceDialog.PlaceSelected = _Place;
            _FindPlaceDialog.TitleText = _title;
            WorkItem.Workspaces["ModalWindows"].Show(_FindPlaceDialog);
            if (System.Windows.Forms.DialogResult.OK == (_FindPlaceDialog.Parent as System.Windows.Forms.Form).DialogResult) {
                _Place = _FindPlaceDialog.PlaceSelected;
            } else {
                _Place = null;
            }
            WorkItem.Terminate();
        }
    }
}
