/*
 * A work item controller that creates the Soundex dialog once, seeds it with the name passed to
 * InitSoundexController, shows it in the modal window workspace and then terminates its work item.
 */
using Microsoft.Practices.SmartClient.Library;
using System.Windows.Forms;

namespace FTM.UI.Common {
  public class SoundexCalculatorDialogController : WorkItemController {
    private SoundexCalculatorDialog _soundexCalculator;
    private string _name;

    public override void Run() {
      if(_soundexCalculator == null)
        _soundexCalculator = WorkItem.Items.AddNew<SoundexCalculatorDialog>();
      
      _soundexCalculator.InitSoundexDialog(_name);

      WorkItem.Workspaces["ModalWindows"].Show(_soundexCalculator);
      WorkItem.Terminate();
    }

    public void InitSoundexController(string name) {
      _name = name;
    }
  }
}
