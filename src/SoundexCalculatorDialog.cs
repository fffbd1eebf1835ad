/*
 * A modal dialog that shows the Soundex code of a typed or chosen name and recomputes it on every
 * text change. The injected presenter supplies a family name from a person search when
 * buttonChoose is clicked. GetSmartPartInfo tells the hosting workspace how to frame the window.
 * F1 or the help button opens the help file set in the constructor. Compute is static and works
 * without a dialog instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;
using Microsoft.Practices.CompositeUI.WinForms;
using Microsoft.Practices.SmartClient.Library.Workspaces;
using FTM.Shared;

namespace FTM.UI.Common {
  [ToolboxItem(false), SmartPart]
  public partial class SoundexCalculatorDialog : UserControl, ISoundexCalculatorDialog, ISmartPartInfoProvider {
    SoundexCalculatorDialogPresenter _presenter;

    public SoundexCalculatorDialog() {
      InitializeComponent();
      helpProvider.HelpNamespace = FTM.Shared.Utils.GetHelpFilePath();
    }

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
      bool retValue = base.ProcessCmdKey(ref msg, keyData);

      if(keyData == Keys.F1) {
        buttonHelp_Click(null, null);
        retValue = true;
      }

      return retValue;
    }

    /// <summary>
    /// CreateNew has the object builder construct a fresh presenter for this view; the setter links
    /// this control back as the presenter's View.
    /// </summary>
    [CreateNew]
    public SoundexCalculatorDialogPresenter Presenter {
      set {
        _presenter = value;
        _presenter.View = this;
      }
    }

    public ISmartPartInfo GetSmartPartInfo(Type smartPartInfoType) {
      ISmartPartInfo info;

      // True when the requested type is WindowSmartPartInfo or one of its bases, such as
      // ISmartPartInfo, so a window workspace gets the fixed modal settings.
      if(smartPartInfoType.IsAssignableFrom(typeof(WindowSmartPartInfo))) {
        WindowSmartPartInfo wspi = new WindowSmartPartInfo();
        //Enable Modal Mode
        wspi.Modal = true;
        wspi.MinimizeBox = false;
        wspi.MaximizeBox = false;
        wspi.ControlBox = true;
        wspi.Keys["FormBorderStyle"] = FormBorderStyle.FixedDialog;
        // Close is both accept and cancel button, so Enter and Esc both trigger it.
        wspi.Keys["AcceptButton"] = buttonClose;
        wspi.Keys["CancelButton"] = buttonClose;
        wspi.Keys["FormStartPosition"] = FormStartPosition.CenterParent;
        wspi.Keys["ShowInTaskBar"] = false;
        
        info = wspi;
      } else {
        //Create direct instance of the info type.
        info = Activator.CreateInstance(smartPartInfoType) as ISmartPartInfo;
      }

      info.Description = GlobalStrings.SoundexCalculatorDialogDescription;
      info.Title = GlobalStrings.SoundexCalculatorDialogTitle;

      return info;
    }

    #region UI
    /// <summary>
    /// Soundex digit classes for both letter cases; vowels plus H, W and Y map to '0', which
    /// Compute never writes, and 'ß' groups with S. Characters missing from the table reuse the
    /// previous code and so add nothing.
    /// </summary>
    private static readonly Dictionary<char, char> _charToCodeDict =
      new Dictionary<char, char>(128) {
      {'A', '0' }, {'E', '0' }, {'I', '0' }, {'O', '0' }, {'U', '0' }, {'H', '0' }, {'W', '0' }, {'Y', '0' },
      {'B', '1' }, {'F', '1' }, {'P', '1' }, {'V', '1' },
      {'C', '2' }, {'G', '2' }, {'J', '2' }, {'K', '2' }, {'Q', '2' }, {'S', '2' }, {'X', '2' }, {'Z', '2' },
      {'D', '3' }, {'T', '3' },
      {'L', '4' },
      {'M', '5' }, {'N', '5' },
      {'R', '6' },
      {'a', '0' }, {'e', '0' }, {'i', '0' }, {'o', '0' }, {'u', '0' }, {'h', '0' }, {'w', '0' }, {'y', '0' },
      {'b', '1' }, {'f', '1' }, {'p', '1' }, {'v', '1' },
      {'c', '2' }, {'g', '2' }, {'j', '2' }, {'k', '2' }, {'q', '2' }, {'s', '2' }, {'x', '2' }, {'z', '2' },
      {'d', '3' }, {'t', '3' },
      {'l', '4' },
      {'m', '5' }, {'n', '5' },
      {'r', '6' },
      {'ß', '2' }
      };

    /// <summary>
    /// Only a name other than the empty string replaces the text box; setting it fires TextChanged,
    /// which fills in the code.
    /// </summary>
    public void InitSoundexDialog(string name) {
      if(name != "")
        textBoxName.Text = name;

      buttonChoose.Image = GlobalResources.index_sm;
    }

    public static string SoundexCodeConverter(string s_String) {
      return SoundexCalculatorDialog.Compute(s_String, 4);
    }

    /// <summary>
    /// Keeps the upper-cased first character, then appends digits for later characters, skipping
    /// '0' codes and repeats of the previous code. It stops at length and pads with '0'. Example:
    /// "Robert" with 4 gives R, b→1, r→6, t→3, so "R163". One character or fewer returns an empty
    /// string.
    /// </summary>
    public static string Compute(string word, int length) {
      //* returns basic soundex if length is 4
      //*         extended soundex if length is 8

      //*** WORKING variables
      string result = "";
      int i;
      int workingWordLength = word.Length;

      if(workingWordLength > 1) {
        char[] ch = word.ToCharArray();
        StringBuilder codes = new StringBuilder(ch.Length);
        codes.Length = 0;
        char memoryChar;
        char charCode = '0';
        memoryChar = charCode;

        // The loop still starts at index 0 so the first letter's code seeds memoryChar; in
        // "Pfister" the f (1) matches P's code and is dropped, giving "P236".
        codes.Append(char.ToUpper(ch[0]));

        for(i = 0; i < workingWordLength; i++) {
          char ss;
          if(_charToCodeDict.TryGetValue(ch[i], out ss))
            charCode = ss;

          // A '0' code is never written but still updates memoryChar, so a digit repeated across a
          // vowel is written twice, as in "Tymczak" giving "T522".
          if((charCode != memoryChar) && ((charCode) != '0') && (i != 0))
            codes.Append(charCode);
          memoryChar = charCode;
          if(codes.Length == length)
            break;
        }

        workingWordLength = codes.Length;

        // Short codes are padded with zeros; "Lee" yields only "L" from the loop, so the result is
        // "L000".
        if(workingWordLength < length)
          codes.Append('0', length - workingWordLength);

        result = codes.ToString();
      }

      return result;
    }

    private void textBoxName_TextChanged(object sender, EventArgs e) {
      // An empty box clears the result; a single character also shows nothing because Compute
      // returns an empty string for it.
      if(textBoxName.Text != "")
        labelSoundexValueText.Text = SoundexCodeConverter(textBoxName.Text);
      else
        labelSoundexValueText.Text = "";
    }

    private void buttonChoose_Click(object sender, EventArgs e) {
      // Null means no person with a family name came back, so the text box keeps its value.
      string name = _presenter.GetPersonName();
      if(name == null)
        return;
      
      textBoxName.Text = name;
    }

    /// <summary>
    /// Uses the navigator and keyword set on the dialog itself, so F1 and the button open the same
    /// topic.
    /// </summary>
    private void buttonHelp_Click(object sender, EventArgs e) {
      HelpUtility.ShowHelp(helpProvider.HelpNamespace,
                           helpProvider.GetHelpNavigator(this),
                           helpProvider.GetHelpKeyword(this));
    } 
    #endregion
  }
}
