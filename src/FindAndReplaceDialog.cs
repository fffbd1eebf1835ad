/*
 * Runs a find-and-replace dialog that searches the checked record kinds through a background
 * helper taken from the presenter, shows each match as HTML in two embedded browsers, and can
 * replace one occurrence or all of them. Checkbox state becomes a FindOptions flag set and the
 * search text becomes a Regex. The helper raises MatchFound, ProgressChanged and FindCompleted,
 * and is resumed with Resume to move past a match. Find stores its mode in buttonFind.Tag,
 * starting a new search or stepping to the next occurrence. Replace All attaches its own handlers,
 * and flags such as _replaceAllRunning and disableEvents change how the UI reacts meanwhile.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using FTM;
using FTM.Data.Commands;
using FTM.Shared;
using FTM.Shared.Commands;
using FTM.UI.Common;
using FTM.UI.Common.Properties;
using FTM.Shared.Services;
using InstallerLib;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common
{
    [ToolboxItem(false), SmartPart]
    public partial class FindAndReplaceDialog : Form, IFindAndReplaceDialog, IDisposable
    {
        /// <summary>
        /// Set through the Presenter property; supplies the find helper, navigation, place-name
        /// handling and the read-only check.
        /// </summary>
        private FindAndReplaceDialogPresenter _presenter;
        private FindAndReplaceViewModel _vm;
        /// <summary>
        /// Window heights for the collapsed and expanded layouts; these initial values are
        /// overwritten in the constructor with heights computed from control positions.
        /// </summary>
        private int COLLAPSED_HEIGHT = 230;
        private int EXPANDED_HEIGHT = 442;
        /// <summary>
        /// Read once at construction; when true, Go To is allowed for fewer result kinds in both
        /// displayResult and EnableUI.
        /// </summary>
        private bool isStarterEdition;
        /// <summary>
        /// True only between SetWaitCursor and RestoreCursor, so RestoreCursor resets the cursor
        /// once however many helper events call it.
        /// </summary>
        private bool _isCursorChanged = false;
        /// <summary>
        /// Flag set rebuilt by SetSearchTables before every Find and Replace All.
        /// </summary>
        private FindOptions _tablesToSearch;
        private Regex _currentSearchCriteria;
        /// <summary>
        /// The match being shown and stepped through; null means nothing is shown, which leaves
        /// Replace and Go To disabled.
        /// </summary>
        private FoundResult _currentResult = null;
        private FindReplaceHelper _helper = null;
        /// <summary>
        /// Set while innerMatchFound adds the search text to FindMru and selects it; the selection
        /// change runs resetFindButton, and this flag stops resetFindHelper from cancelling the
        /// search that just produced the match.
        /// </summary>
        private bool disableEvents = false;
        /// <summary>
        /// Counts matches actually displayed in the current Find run; FindCompleted shows the
        /// no-results message when it is still zero, then resets it.
        /// </summary>
        private int totalMatches = 0;
        /// <summary>
        /// Every object the current Find has matched, in order; Replace All skips objects still in
        /// this list.
        /// </summary>
        private List<object> _foundResults = new List<object>();
        /// <summary>
        /// Replacement text captured when Replace All starts, so the match handler does not read
        /// the combo box while the search runs.
        /// </summary>
        private string _currentReplaceText = "";
        /// <summary>
        /// Set when a Find run ends without cancellation; Find Next then offers to restart instead
        /// of resuming the helper.
        /// </summary>
        private bool _findComplete = false;
        /// <summary>
        /// Set after any replacement; on closing, the presenter is told through ReplaceOccurred.
        /// </summary>
        private bool _replaceOccurred = false;
        /// <summary>
        /// While true, hideStatus and EnableUI do nothing, so the status strip stays visible and
        /// controls stay disabled across both passes of Replace All.
        /// </summary>
        private bool _replaceAllRunning = false;
        /// <summary>
        /// True when Replace All started with objects already passed by an earlier Find;
        /// UpdateAndEnableUI then offers a second run from the beginning.
        /// </summary>
        private bool _needSecondRun = false;
        /// <summary>
        /// Command that spans one Replace All; disposed when the run finishes, before a new one is
        /// created, and in Dispose.
        /// </summary>
        private CommandReplaceAllText _replaceAllCommand;
        /// <summary>
        /// True while Replace All runs its first, places-only pass.
        /// </summary>
        private bool placesFirst = false;
        /// <summary>
        /// True during a second Replace All run; it suppresses the backup warning and the restart
        /// prompt.
        /// </summary>
        private bool _replaceAllSecondTimeThru = false;
        /// <summary>
        /// Replacements made in the current Replace All; shown in the upper pane and reset when the
        /// run ends without restarting.
        /// </summary>
        private int numReplaced = 0;

        public FindAndReplaceDialog(FindAndReplaceViewModel vm)
        {
            _vm = vm;

            // Captured before InitializeComponent so the Go To rules can rely on it from the first
            // result.
            isStarterEdition = RegistryManager.IsStarterEdition;

            InitializeComponent();
            // Each scope checkbox carries its FindOptions flag, and buttonFind.Tag carries the
            // FindMode that buttonFind_Click branches on.
            checkBoxFacts.Tag = FindOptions.Facts;
            checkBoxMedia.Tag = FindOptions.Media;
            checkBoxNotes.Tag = FindOptions.Notes;
            checkBoxPlaces.Tag = FindOptions.Places;
            checkBoxSources.Tag = FindOptions.Sources;
            checkBoxTasks.Tag = FindOptions.Tasks;
            buttonFind.Tag = FindMode.Find;
            // Collapsed height cuts the window off just above panel1, hiding both result panes;
            // expanded reaches the bottom of panel2. Example: caption 23, panel1.Top 150, status
            // strip 22 gives 23 + 150 + 22 - 8 = 187.
            COLLAPSED_HEIGHT = SystemInformation.CaptionHeight + this.panel1.Top + this.statusStrip1.Height - 8;
            EXPANDED_HEIGHT = SystemInformation.CaptionHeight + this.panel2.Top + this.panel2.Height + this.statusStrip1.Height + 18;

            // Replaces the designer's type-only data source with the real view model, so the
            // combos and checkboxes read and write its properties and MRU lists.
            bindingSource.DataSource = _vm;
            // Mono's BindingSource drops the MRU lists' DataMember set while bindingSource had no type yet.
            findMruBindingSource.DataMember = "FindMru";
            replaceMruBindingSource.DataMember = "ReplaceMru";
            // Starts with the result panes hidden; CollapseForm also hides the status items.
            CollapseForm();
            buttonFind.Tag = FindMode.Find;
            // Points the help provider at the application's help file; buttonHelp_Click reads it
            // back from HelpNamespace.
            helpProvider.HelpNamespace = Utils.GetHelpFilePath();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Cleared after load so neither combo starts with an MRU entry selected.
            comboBoxFind.SelectedIndex = -1;
            comboBoxReplaceWith.SelectedIndex = -1;
        }

        /// <summary>
        /// Have to override this method rather than implement the F1 keydown event because
        /// for some reason that event is not being fired.
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="keyData"></param>
        /// <returns></returns>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // The base runs first so other command keys keep their normal handling; F1 always
            // opens help and is reported as handled.
            bool processed = base.ProcessCmdKey(ref msg, keyData);

            if ( keyData == Keys.F1 )
            {
                buttonHelp_Click(null, null);
                processed = true;
            }
            return processed;
        }

        /// <summary>
        /// The injection container creates a new presenter and sets it here.
        /// </summary>
        [CreateNew]
        public FindAndReplaceDialogPresenter Presenter
        {
            set
            {
                this._presenter = value;
                // Links the presenter back to this view; for a read-only file all replace controls
                // are hidden, leaving only Find and Go To.
                this._presenter.View = this;
                if ( this._presenter.IsFileReadOnly )
                {
                    buttonReplace.Visible = buttonReplaceAll.Visible = comboBoxReplaceWith.Visible = labelReplaceWith.Visible = false;
                } 
            }
        }

        private void ExpandForm()
        {
            // If have results to display, expand the form
            Height = EXPANDED_HEIGHT;
        }

        private void CollapseForm()
        {
            Height = COLLAPSED_HEIGHT;
            hideStatus();
        }

        /// <summary>
        /// SetSearchTables adds Places whenever Facts is checked, so the Places box is disabled
        /// while Facts is checked.
        /// </summary>
        private void checkBoxFacts_CheckedChanged(object sender, EventArgs e)
        {
            // if we are asking for ALL Facts then force Places to not be selected
            checkBoxPlaces.Enabled = !checkBoxFacts.Checked;
            resetFindButton();
        }

        /// <summary>
        /// Runs on any text or option change: the previous search no longer applies, so a running
        /// helper is cancelled, _findComplete is cleared, and the Find button returns to new-search
        /// mode. Find and Replace All need non-empty text.
        /// </summary>
        private void resetFindButton()
        {
            if ( String.IsNullOrEmpty(comboBoxFind.Text) )
            {
                buttonFind.Enabled = buttonReplaceAll.Enabled = false;
            }
            else
            {
                buttonFind.Enabled = buttonReplaceAll.Enabled = true;
            }
            buttonReplace.Enabled = (_currentResult != null) ? _currentResult.CanReplace : false;
            // Go To can only stay enabled or become disabled here, never become enabled.
            buttonGoTo.Enabled = buttonGoTo.Enabled && _currentResult != null;
            _findComplete = false;
            resetFindHelper();
            buttonFind.Text = Resources.FindButtonText;
            buttonFind.Tag = FindMode.Find;
        }

        private void otherCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            resetFindButton();
        }

        /// <summary>
        /// Reads the state of all the checkboxes and sets a variable with the list of tables
        /// to search.
        /// </summary>
        private void SetSearchTables()
        {
            // Facts also brings in Places. Example: Facts and Notes checked gives Facts | Places |
            // Notes, even though the Places box is disabled. With nothing checked the result is
            // None, which both callers reject.
            _tablesToSearch = FindOptions.None;

            if ( checkBoxFacts.Checked )
            {
                _tablesToSearch |= FindOptions.Facts | FindOptions.Places;
            }
            if ( checkBoxMedia.Checked )
            {
                _tablesToSearch |= FindOptions.Media;
            }
            if ( checkBoxNotes.Checked )
            {
                _tablesToSearch |= FindOptions.Notes;
            }
            if ( checkBoxPlaces.Checked )
            {
                _tablesToSearch |= FindOptions.Places;
            }
            if ( checkBoxSources.Checked )
            {
                _tablesToSearch |= FindOptions.Sources;
            }
            if ( checkBoxTasks.Checked )
            {
                _tablesToSearch |= FindOptions.Tasks;
            }
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Escapes the text so every character is literal, then turns the escaped wildcards back
        /// into regex: "Sm?th*" becomes "Sm.th.*". Whole-words wraps the pattern in lookarounds
        /// that need a line edge or non-word character on each side without including it in the
        /// match. Case is ignored unless Match Case is checked.
        /// </summary>
        private Regex createSearchCriteria()
        {
            StringBuilder sb = new StringBuilder(Regex.Escape(comboBoxFind.Text));

            if ( checkBoxWildcards.Checked )
            {
                sb.Replace(@"\*", ".*");
                sb.Replace(@"\?", ".");
            }
            if ( checkBoxWholeWords.Checked )
            {
                sb.Insert(0, @"(?<=^|\W)");
                sb.Append(@"(?=$|\W)");
            }
            Regex criteria = null;
            try
            {
                if ( !checkBoxMatchCase.Checked )
                {
                    criteria = new Regex(sb.ToString(), RegexOptions.IgnoreCase);
                }
                else
                {
                    criteria = new Regex(sb.ToString());
                }
            }
            catch ( Exception )
            {
                // Eat this exception on this try/catch -- user has entered something that
                // can't be used as a regular expression.  Notify user.
                MessageBox.Show(GlobalStrings.ExpressionContainsNonSupportedWildcardCharacters);
            }
            // Null when the pattern failed to build; the message has already been shown and the
            // null is passed on to the helper.
            return criteria;
        }

        private void buttonFind_Click(object sender, EventArgs e)
        {
            // The helper is fetched and the Find handlers attached only once per dialog; later
            // searches reuse them.
            if ( _helper == null )
            {
                _helper = _presenter.FindReplacer;
                _helper.FindCompleted += new EventHandler<FindCompletedEventArgs>(_helper_FindCompleted);
                _helper.MatchFound += new EventHandler<MatchFoundEventArgs>(_helper_MatchFound);
                _helper.ProgressChanged += new ProgressChangedEventHandler(_helper_ProgressChanged);
            }

            // Get the list of tables to search from the state of the checkboxes
            SetSearchTables();

            // if this is not an "Again" search we need to start a whole new ball of wax
            if ( (FindMode)buttonFind.Tag == FindMode.Find )
            {
                // A new search starts with an empty list of seen objects.
                _foundResults.Clear();

                // Must make sure they have something to search on and specified at least one table to search
                if ( !String.IsNullOrEmpty(comboBoxFind.Text) && _tablesToSearch != FindOptions.None )
                {
                    try
                    {
                        // Create search criteria from the search text and options
                        _currentSearchCriteria = createSearchCriteria();
                    }
                    catch
                    {
                        _currentSearchCriteria = null;
                    }

                    // Display appropriate messages on the user and reset the UI
                    toolStripProgressBar1.Style = ProgressBarStyle.Marquee;
                    toolStripProgressBar1.Value = 0;
                    DisableUI();
                    showStatus();

                    // if the helper is already doing a search then cancel it
                    if ( _helper.IsBusy )
                    {
                        _helper.CancelAsync();
                        _helper.Resume();
                        _helper.WaitHandle.WaitOne();
                    }

                    // Begin the search
                    _helper.FindAsync(_currentSearchCriteria, _tablesToSearch);
                    SetWaitCursor();
                }
                else
                {
                    MessageBox.Show(GlobalStrings.NothingToFind, Resources.FindAndReplaceTitle);
                }
            }
            else
            {
                // In Find Next mode, displayResult steps the current object to its next
                // occurrence; false means the object has no more occurrences or nothing is shown.
                if ( displayResult(_currentResult) == false )
                {
                    if ( _findComplete == true )
                    {
                        // They've searched all available records and want to start
                        // from the beginning again
                        if ( MessageBox.Show(Resources.EndOfResultsSearchAgainFromBeginning,
                            Resources.EndOfResults, MessageBoxButtons.YesNo) == DialogResult.Yes )
                        {
                            // Clearing the result and calling resetFindButton puts the Tag back to
                            // Find, so the recursive call starts a full new search.
                            _currentResult = null;
                            resetFindButton();
                            // simply invoke the entire logic for pressing the Find button
                            buttonFind_Click(this, new EventArgs());
                        }
                        else
                        {
                            _currentResult = null;
                            buttonReplace.Enabled = buttonGoTo.Enabled = false;
                        }
                    }
                    else
                    {
                        // This help will continue walk through the persons created thus far
                        // to find the next match.  When found an event will be fired and
                        // the processing will continue in the _helper_match_found method.
                        _helper.Resume();
                        // The helper carries on looking for the next matching object; the result
                        // arrives through _helper_MatchFound.
                        showStatus();
                        buttonFind.Text = Resources.FindNextButtonText;
                    }
                }
            }
        }

        private void _helper_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Progress may arrive after the form has been disposed and is dropped then.
            if ( toolStripProgressBar1?.IsDisposed ?? true ) return;
            // First time through we are still not a percentage because we don't know how
            // many records to iterate.
            toolStripProgressBar1.Style = ProgressBarStyle.Blocks;

            // The first percentage means the search is under way, so the wait cursor set at start
            // is removed.
            RestoreCursor();
            toolStripProgressBar1.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// Wraps a matched object in the FoundResult subclass of the first interface it implements,
        /// in this order, so IPersonName wins over IFact. Every object is added to _foundResults;
        /// if no interface matches, _currentResult keeps its previous value.
        /// </summary>
        private void CreateFoundResult(object result)
        {
            // Add to the list of unique object that contained matching strings
            _foundResults.Add(result);

            if ( result is IPersonName )
            {
                _currentResult = new FoundPersonNameResult((result as IFact), _currentSearchCriteria);
            }
            else if ( result is IFact )
            {
                _currentResult = new FoundFactResult((result as IFact), _currentSearchCriteria);
            }
            else if ( result is ICitation )
            {
                _currentResult = new FoundCitationResult((result as ICitation), _currentSearchCriteria);
            }
            else if ( result is IMasterSource )
            {
                _currentResult = new FoundMasterSourceResult((result as IMasterSource), _currentSearchCriteria);
            }
            else if ( result is INote )
            {
                _currentResult = new FoundNoteResult((result as INote), _currentSearchCriteria);
            }
            else if ( result is ITask )
            {
                _currentResult = new FoundTaskResult((result as ITask), _currentSearchCriteria);
            }
            else if ( result is IMedia )
            {
                _currentResult = new FoundMediaResult((result as IMedia), _currentSearchCriteria);
            }
            else if ( result is IPlace )
            {
                _currentResult = new FoundPlaceResult((result as IPlace), _currentSearchCriteria);
            }
            else if ( result is IRepository )
            {
                _currentResult = new FoundRepositoryResult((result as IRepository), _currentSearchCriteria);
            }
        }

        /// <summary>
        /// Runs on the UI thread. When the object has a displayable occurrence, the form expands,
        /// the search text joins FindMru and the button switches to Find Next; otherwise the helper
        /// is resumed to keep looking and false is returned.
        /// </summary>
        private bool innerMatchFound(object result)
        {
            hideStatus();
            CreateFoundResult(result);
            // Each new result gets its own handler so place edits made while replacing reach the
            // presenter.
            _currentResult.PlaceNameChanging += Result_PlaceNameChanging;
            if ( displayResult(_currentResult) )
            {
                ExpandForm();

                // The text goes to the front of the MRU list only once; repeats are not added
                // again.
                if(_vm.FindMru.Contains(comboBoxFind.Text) == false)
                {
                    // wanted to disable events so that we didn't search yet again
                    disableEvents = true;
                    _vm.FindMru.Insert(0, comboBoxFind.Text);
                    if(comboBoxFind.Items.Count > 0)
                    {
                        comboBoxFind.SelectedIndex = 0;
                    }
                    disableEvents = false;
                }
                // Find button has been pressed and has determined our results.
                buttonFind.Tag = FindMode.FindAgain;
                buttonFind.Text = Resources.FindNextButtonText;
                return true;
            }
            _helper.Resume();
            return false;
        }

        /// <summary>
        /// Only facts that already have a place are passed on; the new text is decoded into a place
        /// name first.
        /// </summary>
        private void Result_PlaceNameChanging(object sender, EventArgs<string> e)
        {
            IPlace oldplace = null;
            var o = _currentResult.GetObject();
            if ( o is IFact )
            {
                oldplace = (o as IFact).Place;
            }
            if(oldplace != null)
            {
                IPlaceName newPlaceName = e.Data.DecodePlaceName();
                _presenter.PlaceNameChanging(o as IFact, newPlaceName);
            }
        }

        /// <summary>
        /// Used during Replace All, where the replacement runs in the match handler and may be off
        /// the UI thread; Invoke waits for the presenter call to finish before the replacement
        /// continues.
        /// </summary>
        private void ReplaceAll_PlaceNameChanging(object sender, EventArgs<string> e)
        {
            IPlaceName newPlaceName = e.Data.DecodePlaceName();
            if ( InvokeRequired )
            {
                Invoke(new Action(() => _presenter.FactPlaceChanged(_currentResult.GetObject() as IFact, newPlaceName, true)));
                return;
            }
            _presenter.FactPlaceChanged(_currentResult.GetObject() as IFact, newPlaceName, true);
        }

        /// <summary>
        /// Invoke is synchronous, so wasAdded holds innerMatchFound's answer; only displayed
        /// matches are counted.
        /// </summary>
        private void _helper_MatchFound(object sender, MatchFoundEventArgs e)
        {
            bool wasAdded;
            if(this.InvokeRequired)
            {
                wasAdded = (bool)this.Invoke(new Func<object, bool>(this.innerMatchFound), e.Match);
            }
            else
            {
                wasAdded = this.innerMatchFound(e.Match);
            }
            if(wasAdded)
            {
                // If we added a result then bump up the total count
                totalMatches++;
            }
        }

        /// <summary>
        /// A cancelled run leaves _findComplete false and shows no message; the match count is
        /// reset in all cases.
        /// </summary>
        private void _helper_FindCompleted(object sender, FindCompletedEventArgs e)
        {
            RestoreCursor();
            hideStatus();

            if ( e.Cancelled == false )
            {
                _findComplete = true;

                if ( totalMatches <= 0 )
                {
                    // This will only be executed if no exception was encountered during search
                    MessageBox.Show(Resources.NoResultsFound, Resources.FindAndReplaceTitle);
                }
            }
            EnableUI();
            totalMatches = 0;
        }

        /// <summary>
        /// Updates the find result with the next occurrence (if any), then shows the HTML
        /// describing where the matching text was found and the HTML with the actual
        /// matching text.
        /// </summary>
        /// <param name="result">Result with information to display</param>
        /// <returns>True if a new match is found, other wise false</returns>
        private bool displayResult(FoundResult result)
        {
            // Shared by the first display of a new object and by Find Next.
            if ( result == null )
            {
                return false;
            }
            // DoFind is told whether the dialog is in Find Next mode; for the first display of a
            // newly found object the Tag is still Find, so it gets false.
            result.DoFind((FindMode)buttonFind.Tag == FindMode.FindAgain);

            if ( result.DoneMatching )
            {
                return false;
            }

            EnableUI();

            // Pane colours follow the system window colour: a background brighter than 0.1 gets
            // pale panes, a dark one gets black panes.
            string bgColor = SystemColors.Window.GetBrightness() > 0.1 ? "#ffffcc" : "#000000";
            string resultPaneColor = SystemColors.Window.GetBrightness() > 0.1 ? "#f0f0f0" : "#000000";
            webBrowserWhereFound.DocumentText = htmlDocumentText(bgColor, result.WhereFound());

            var wf = result.WhatFound();
            webBrowserResultDisplay.DocumentText = htmlDocumentText(resultPaneColor, wf);

            buttonReplace.Enabled = result.CanReplace;

            // Starter edition blocks Go To for repositories, citations, media, places and notes
            // owned by any of the last three; otherwise only repositories are blocked. EnableUI
            // repeats these rules, and the two must match.
            if ( isStarterEdition )
            {
                if ( result.GetObject() is INote )
                {
                    IOwned owned = result.GetObject() as INote as IOwned;
                    // can't go to results that have no master source entry
                    buttonGoTo.Enabled = (owned.Owner is ICitation == false && owned.Owner is IMedia == false && owned.Owner is IPlace == false);
                }
                else
                {
                    // can't go to results that have no master source entry
                    buttonGoTo.Enabled = ((result.GetObject() is IRepository == false) && (result.GetObject() is ICitation == false) && (result.GetObject() is IMedia == false) && (result.GetObject() is IPlace == false));
                }
            }
            else
            {
                // can't go to results that have no master source entry
                buttonGoTo.Enabled = (result.GetObject() is IRepository == false);
            }


            // We found a match
            return true;
        }

        /// <summary>
        /// Wraps a snippet in a complete page whose highlight class shows matched text white on
        /// blue, pinned to the top-left corner. The snippet is inserted as given.
        /// </summary>
        private string htmlDocumentText(string bgColor, string htmlSnippet)
        {
            string defaultFontEtc = "font-family: sans-serif; font-size: 8.25pt; ";
            string css = "<style>.highlight {color: white; background-color: blue; } table{font-family: sans-serif; font-size: 8.25pt; }</style>";
            string htmlDocText = String.Format(
@"<html><head>{0}</head><body bgcolor='{1}' style='{2}'><div style='position: absolute; top:0px; left:0px;'>{3}</div></body></html>",
                                css, bgColor, defaultFontEtc, htmlSnippet);
            return htmlDocText;
        }


        private void comboBoxFind_TextChanged(object sender, EventArgs e)
        {
            // Editing the search text ends the current search and updates button states.
            resetFindButton();
        }

        private void comboBoxFind_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Picking an MRU entry has the same effect as typing.
            resetFindButton();
        }

        /// <summary>
        /// Dispatches on the first interface the result implements, checking ICitation before
        /// IMasterSource. A repository result matches none of these, so it only closes the dialog.
        /// </summary>
        private void buttonGoTo_Click(object sender, EventArgs e)
        {
            object o = _currentResult.GetObject();
            if ( o is ICitation )
            {
                ICitation c = o as ICitation;
                _presenter.GoToResult(c);
            }
            else if ( o is IMasterSource )
            {
                IMasterSource m = o as IMasterSource;
                _presenter.GoToResult(m);
            }
            else if ( o is IFact )
            {
                IFact f = o as IFact;
                _presenter.GoToResult(f);
            }
            else if ( o is ITask )
            {
                ITask t = o as ITask;
                _presenter.GoToResult(t);
            }
            else if ( o is INote )
            {
                INote n = o as INote;
                _presenter.GoToResult(n);
            }
            else if ( o is IMedia )
            {
                IMedia m = o as IMedia;
                _presenter.GoToResult(m);
            }
            else if ( o is IPlace )
            {
                IPlace p = o as IPlace;
                _presenter.GoToResult(p);
            }
            // The dialog always closes after Go To, so the FormClosing handler runs.
            buttonClose_Click(this, new EventArgs());
        }

        private void buttonReplace_Click(object sender, EventArgs e)
        {
            // Disabled at once so a second click cannot replace the same occurrence twice;
            // displayResult enables it again for the next match.
            buttonReplace.Enabled = false;
            // The replacement is made while the command object is alive and ends when it is
            // disposed.
            using ( var cmd = new CommandReplaceText(comboBoxReplaceWith.Text) )
            {
                _currentResult.DoReplace(comboBoxReplaceWith.Text);
            }
            _replaceOccurred = true;
            if(_vm.ReplaceMru.Contains(comboBoxReplaceWith.Text) == false)
            {
                // New replacement texts go to the front of the MRU list.
                _vm.ReplaceMru.Insert(0, comboBoxReplaceWith.Text);
                if(comboBoxReplaceWith.Items.Count > 0)
                {
                    comboBoxReplaceWith.SelectedIndex = 0;
                }
            }
            // We can't have a hit on the replaced text, so we don't need to
            // compare old to new.
            buttonFind_Click(this, new EventArgs());
        }

        /// <summary>
        /// Stops the helper and restores the controls; during Replace All, EnableUI does nothing
        /// and the replace completion handler finishes the cleanup.
        /// </summary>
        private void cancelFindButton_Click(object sender, EventArgs e)
        {
            resetFindHelper();
            hideStatus();
            EnableUI();
        }

        private void showStatus()
        {
            // Every status item is shown, including the cancel button.
            foreach ( ToolStripItem item in statusStrip1.Items )
            {
                item.Visible = true;
            }
        }

        private void hideStatus()
        {
            // During Replace All the status stays visible between passes.
            if ( !_replaceAllRunning )
            {
                foreach ( ToolStripItem item in statusStrip1.Items )
                {
                    item.Visible = false;
                }
            }
        }

        private void FindAndReplaceDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // No search is left running once the dialog closes.
            resetFindHelper();
            if ( _replaceOccurred )
            {
                _presenter.ReplaceOccurred();
            }
        }

        private void resetFindHelper()
        {
            // Skipped while disableEvents is set. Instead of blocking like buttonFind_Click, it
            // polls the wait handle while processing dispatcher frames, so the UI thread keeps
            // working until the helper stops.
            if ( _helper != null && _helper.IsBusy && !disableEvents )
            {
                _helper.CancelAsync();
                _helper.Resume();

                Utils.PushDispatcherFramesWhile(() => !_helper.WaitHandle.WaitOne(0));
            }
        }

        private void buttonReplaceAll_Click(object sender, EventArgs e)
        {
            // Drops the object Find is on, so Replace All handles it from the start, and keeps the
            // earlier ones, which the replace handler skips. Example: after Find has shown A, B
            // and C, C is removed and A and B remain, so _needSecondRun is true and the user is
            // later offered a second run.
            if ( _foundResults.Count > 0 )
            {
                _foundResults.RemoveAt(_foundResults.Count - 1);
                _needSecondRun = (_foundResults.Count > 0);
            }

            // Get the list of tables to search from the state of the checkboxes
            SetSearchTables();

            // Must make sure they have something to search on and specified at least one table to search
            if ( !String.IsNullOrEmpty(comboBoxFind.Text) && _tablesToSearch != FindOptions.None )
            {
                // An empty replacement deletes text, so it needs extra checks.
                if ( String.IsNullOrEmpty(comboBoxReplaceWith.Text) )
                {
                    // Matches only text made entirely of asterisks and question marks; with
                    // wildcards on that would match every value, so it is refused.
                    Regex allWildcards = new Regex(@"^[\*\?]+$");
                    if ( allWildcards.Matches(comboBoxFind.Text).Count > 0 && checkBoxWildcards.Checked )
                    {
                        MessageBox.Show(
                            String.Format(Resources.ReplacingAllTextWithNothingIsAnInvalidOperation,
                                comboBoxFind.Text), Resources.InvalidOperation);
                        return;
                    }
                    else
                    {
                        string message = String.Format(Resources.AreYouSureYouWantToReplaceAllWithNothing,
                            comboBoxFind.Text);
                        if ( DialogResult.No == MessageBox.Show(message,
                            Resources.ReplaceAll, MessageBoxButtons.YesNo) )
                        {
                            return;
                        }
                    }
                }

                // The backup prompt appears only on the first run, and the backup dialog opens
                // only when the prompt returns true.
                if ( FTM.Shared.Settings.Default.ShowBackupWarningDialog && !_replaceAllSecondTimeThru
                    && _presenter.WorkItem.Services.Get<IFTMMessageBoxService>().ShowBackupWarningDialog() )
                {
                    _presenter.LaunchBackupDialog();
                }
                _replaceAllRunning = true;
                _replaceAllCommand?.Dispose();
                _replaceAllCommand = null;

                _replaceAllCommand = new CommandReplaceAllText(comboBoxFind.Text, comboBoxReplaceWith.Text);

                // Replace All handlers are attached here; UpdateAndEnableUI later detaches them
                // and attaches the Find handlers.
                _helper = _presenter.FindReplacer;
                _helper.ProgressChanged += new ProgressChangedEventHandler(_helper_ProgressChanged);
                _helper.FindCompleted += new EventHandler<FindCompletedEventArgs>(_replaceHelper_FindCompleted);
                _helper.MatchFound += new EventHandler<MatchFoundEventArgs>(_replaceHelper_MatchFound);

                // Create search criteria from the search text and options
                _currentSearchCriteria = createSearchCriteria();
                _currentReplaceText = comboBoxReplaceWith.Text;

                // Display appropriate messages on the user and reset the UI
                toolStripProgressBar1.Style = ProgressBarStyle.Marquee;
                DisableUI();
                ExpandForm();
                // Clears both panes; the upper one later shows the running count of replacements.
                this.webBrowserWhereFound.DocumentText = "<html></html>";
                this.webBrowserResultDisplay.DocumentText = "<html></html>";

                // Facts always include Places here, so places are searched alone first and
                // _replaceHelper_FindCompleted starts a second pass without them.
                if ( (_tablesToSearch & FindOptions.Facts) == FindOptions.Facts )
                {
                    placesFirst = true;
                    _helper.FindAsync(_currentSearchCriteria, FindOptions.Places);
                }
                else
                {
                    _helper.FindAsync(_currentSearchCriteria, _tablesToSearch);
                }
                SetWaitCursor();

                // This is used by the replace method to know it should commit + save
                _replaceOccurred = true;

                if ( _vm.ReplaceMru.Contains(comboBoxReplaceWith.Text) == false )
                {
                    _vm.ReplaceMru.Insert(0, comboBoxReplaceWith.Text);
                    if ( comboBoxReplaceWith.Items.Count > 0 )
                    {
                        comboBoxReplaceWith.SelectedIndex = 0;
                    }
                }
            }
            else
            {
                MessageBox.Show(Resources.OptionsWereNotSpecifiedCorrectly, Resources.ReplaceAll);
            }
        }

        /// <summary>
        /// Only visible top-level controls are disabled; the status strip is then enabled again so
        /// its cancel button keeps working.
        /// </summary>
        private void DisableUI()
        {
            // Turn off the UI so that we can't click anything else until search complete
            foreach ( Control ctrl in Controls )
            {
                if ( ctrl.Visible )
                {
                    ctrl.Enabled = false;
                }
            }
            statusStrip1.Enabled = true;
            showStatus();
        }

        private void EnableUI()
        {
            // Does nothing during Replace All, so controls stay disabled between passes.
            if ( _replaceAllRunning == false )
            {
                foreach ( Control ctrl in Controls )
                {
                    ctrl.Enabled = true;
                }

                hideStatus();

                // Replace and Go To are recomputed from _currentResult with the same rules as
                // displayResult; a null result disables both.
                buttonReplace.Enabled = (_currentResult != null) ? _currentResult.CanReplace : false;
                if ( isStarterEdition )
                {
                    if ( _currentResult == null )
                    {
                        buttonGoTo.Enabled = false;
                    }
                    else if ( _currentResult.GetObject() is INote )
                    {
                        var owned = (_currentResult.GetObject() as INote) as IOwned;
                        buttonGoTo.Enabled = (owned.Owner is ICitation == false && owned.Owner is IMedia == false && owned.Owner is IPlace == false);
                    }
                    else
                    {
                        buttonGoTo.Enabled = ((_currentResult.GetObject() is IRepository == false) && (_currentResult.GetObject() is ICitation == false) && (_currentResult.GetObject() is IMedia == false) && (_currentResult.GetObject() is IPlace == false));
                    }
                }
                else
                {
                    buttonGoTo.Enabled = _currentResult != null && !(_currentResult.GetObject() is IRepository);
                }
            }
        }

        private void _replaceHelper_FindCompleted(object sender, FindCompletedEventArgs e)
        {
            // A cancel during the places-only pass must not start the second pass.
            if ( e.Cancelled )
            {
                // clear placesFirst to allow the cancel button to end the 
                // search properly.
                placesFirst = false;
            }
            if ( placesFirst )
            {
                // not reseted in .FindCompleted  this time
                toolStripProgressBar1.Style = ProgressBarStyle.Marquee;
                // we are doing places first on facts search
                placesFirst = false;
                // now search everything except places
                _helper.FindAsync(_currentSearchCriteria, _tablesToSearch ^ FindOptions.Places);
            }
            else
            {
                // Final pass done: the flag is cleared before UpdateAndEnableUI so EnableUI and
                // hideStatus take effect again.
                _replaceAllRunning = false;
                _replaceAllCommand?.Dispose();
                _replaceAllCommand = null;
                if ( InvokeRequired )
                {
                    // This handler may run off the UI thread, so the UI update is queued there
                    // without waiting.
                    this.BeginInvoke(new MethodInvoker(UpdateAndEnableUI));
                }
                else
                {
                    UpdateAndEnableUI();
                }
                _foundResults.Clear();
            }
            RestoreCursor();
        }

        /// <summary>
        /// Closes a Replace All run: records both texts in the MRU lists, shows the total, swaps
        /// the helper back to the Find handlers, and then either restarts from the beginning or
        /// resets the run state.
        /// </summary>
        private void UpdateAndEnableUI()
        {
            if ( _vm.FindMru.Contains(comboBoxFind.Text) == false )
            {
                _vm.FindMru.Insert(0, comboBoxFind.Text);
                if ( comboBoxFind.Items.Count > 0 )
                {
                    comboBoxFind.SelectedIndex = 0;
                }
            }

            if ( _vm.ReplaceMru.Contains(comboBoxReplaceWith.Text) == false )
            {
                _vm.ReplaceMru.Insert(0, comboBoxReplaceWith.Text);
                if ( comboBoxReplaceWith.Items.Count > 0 )
                {
                    comboBoxReplaceWith.SelectedIndex = 0;
                }
            }
            _currentResult = null;
            resetFindButton();
            EnableUI();
            this.webBrowserWhereFound.DocumentText = htmlDocumentText("ffffcc",
                String.Format(Resources.InstancesReplaced, numReplaced));
            _helper.FindCompleted -= new EventHandler<FindCompletedEventArgs>(_replaceHelper_FindCompleted);
            _helper.FindCompleted += new EventHandler<FindCompletedEventArgs>(_helper_FindCompleted);

            _helper.MatchFound -= new EventHandler<MatchFoundEventArgs>(_replaceHelper_MatchFound);
            _helper.MatchFound += new EventHandler<MatchFoundEventArgs>(_helper_MatchFound);
            // The restart prompt appears only when objects were skipped and this is not already
            // the second run.
            if ( _needSecondRun && !_replaceAllSecondTimeThru )
            {
                if ( MessageBox.Show(Resources.EndOfResultsSearchAgainFromBeginning,
                    Resources.EndOfResults, MessageBoxButtons.YesNo) == DialogResult.Yes )
                {
                    _replaceAllSecondTimeThru = true; // don't show dialog next time
                                                      // simply invoke the entire logic for pressing the Replace All button again
                    resetFindButton();
                    // The second run clears the replace counter only when it ends.
                    buttonReplaceAll_Click(this, new EventArgs());
                }
                else
                {
                    _replaceAllSecondTimeThru = false;
                    numReplaced = 0;
                    _needSecondRun = false;
                }
            }
            else
            {
                _replaceAllSecondTimeThru = false;
                numReplaced = 0;
                _needSecondRun = false;
            }
        }

        private void UpdateStatus(object o)
        {
            if ( _replaceAllRunning )
            {
                // Refreshes the pane for each of the first eight counts, then only on multiples of
                // 7: 0 through 7, then 14, 21, 28 and so on.
                if ( numReplaced % 7 == 0 || numReplaced < 8 ) // don't refresh the browser so much
                {
                    this.webBrowserWhereFound.DocumentText = htmlDocumentText("ffffcc",
                        String.Format(Resources.InstancesReplaced, numReplaced));
                }
            }
        }

        private void _replaceHelper_MatchFound(object sender, MatchFoundEventArgs e)
        {
            RestoreCursor();
            // Objects the earlier Find had already passed are skipped.
            if ( !_foundResults.Contains(e.Match) )
            {
                bool useCurrentResult = false;

                // Create a new result for the current object
                CreateFoundResult(e.Match);
                _currentResult.PlaceNameChanging += ReplaceAll_PlaceNameChanging;
                // Replaces occurrences one by one until the object has none left or a cancel is
                // pending; the first DoFind is passed false and later ones true.
                while ( _currentResult.DoneMatching == false && !_helper.CancellationPending )
                {
                    _currentResult.DoFind(useCurrentResult);

                    if ( _currentResult.DoneMatching == false )
                    {
                        // Do the replacement
                        _currentResult.DoReplaceAll(_currentReplaceText);
                        numReplaced++;
                        useCurrentResult = true;
                    }
                }
            }

            if ( this.InvokeRequired )
            {
                // The status update is queued on the UI thread without waiting, so replacement
                // continues.
                this.BeginInvoke(new Action<object>(UpdateStatus), e.Match);
            }
            else
            {
                UpdateStatus(e.Match);
            }

            // The helper is resumed after every match, whether or not the object was processed.
            _helper.Resume();
        }

        private void buttonHelp_Click(object sender, EventArgs e)
        {
            // Always uses the form's own help keyword and navigator, whichever control asked.
            HelpUtility.ShowHelp(helpProvider.HelpNamespace, helpProvider.GetHelpNavigator(this), helpProvider.GetHelpKeyword(this));
        }

        private void SetWaitCursor()
        {
            _isCursorChanged = true;
            Cursor.Current = Cursors.WaitCursor;
        }

        private void RestoreCursor()
        {
            if ( !_isCursorChanged ) return;

            Cursor.Current = Cursors.Default;
            _isCursorChanged = false;
        }

        /// <summary>
        /// Runs only when the form is disposed through IDisposable; it disposes a pending Replace
        /// All command and then the form.
        /// </summary>
        void IDisposable.Dispose()
        {
            _replaceAllCommand?.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Stored in buttonFind.Tag: Find starts a new search, FindAgain steps through the current
        /// result's occurrences.
        /// </summary>
        private enum FindMode
        {
            Find = 0,
            FindAgain = 1,
        }

    }
}
