/*
 * Lets the user pick a standard place name for a given place. The caller sets PlaceName (and
 * optionally AllowIgnore), then calls SetupPlaceOptions. That fills the place and detail text
 * boxes and runs SearchForPlaces, which fills a sorted list of candidates from the PlaceAuthority
 * built in the constructor. Search, Enter in the place box and the up/down buttons rerun the
 * search; the up/down buttons first move comma-separated parts between the two boxes. Accept,
 * double-click or Enter in the list resolve the chosen text through the authority into _placeName
 * and close with OK. Ignore only raises the Ignore flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using FTM.Shared;
using FTM.Shared.Controls;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common;

[ToolboxItem(false)]
public class PlaceNameInputDialog : Form
{
    /// <summary>
    /// Must be set before SetupPlaceOptions, which dereferences it. It is replaced by the
    /// authority's match when the user accepts.
    /// </summary>
    private IPlaceName _placeName;

    private DialogResult _result = DialogResult.Cancel;

    /// <summary>
    /// Set by the Ignore button or the property. It is never cleared here, so a reused dialog keeps
    /// it.
    /// </summary>
    private bool _ignore;

    /// <summary>
    /// Read only inside SetupPlaceOptions, so setting it after that call does not change the Ignore
    /// button.
    /// </summary>
    private bool _allowIgnore = true;

    /// <summary>
    /// Every lookup is skipped while Initialized is false. The list then stays empty and Accept
    /// stays disabled.
    /// </summary>
    private PlaceAuthority _pauth;

    /// <summary>
    /// Trimmed from both ends of typed text and of every candidate, so "Paris," and "Paris" count
    /// as one list item.
    /// </summary>
    private char[] charsToTrim = new char[4] { ',', ' ', '.', '/' };

    private IContainer components;

    private Button btnIgnore;

    private Button btnCancel;

    private PictureBox statusIcon;

    private MultiLineLabel statusText;

    private Button btnHelp;

    private ListBox listBoxPlaceNames;

    private Button buttonSearch;

    private TextBoxEx textBoxPlaceName;

    private Label labelPlaceName;

    private Button buttonAccept;

    private HelpProvider helpProvider;

    private Label label1;

    private Label labelMore1;

    private Label labelPlaceNameDetail;

    private TextBoxEx textBoxPlaceNameDetail;

    private Button buttonUp;

    private Button buttonDown;

    private ToolTip toolTip1;

    public bool Ignore
    {
        get
        {
            return _ignore;
        }
        set
        {
            _ignore = value;
        }
    }

    public bool AllowIgnore
    {
        get
        {
            return _allowIgnore;
        }
        set
        {
            _allowIgnore = value;
        }
    }

    public DialogResult Result => _result;

    public IPlaceName PlaceName
    {
        get
        {
            return _placeName;
        }
        set
        {
            _placeName = value;
        }
    }

    /// <summary>
    /// A code below -1 matches what buttonAccept_Click stores for a place with detail text, since
    /// it negates the code (42 becomes -42). Such a place gets its detail back from Geo4 and is
    /// shown in the "CM" form; others use "FN".
    /// </summary>
    public void SetupPlaceOptions()
    {
        if (_placeName.Code < -1)
        {
            textBoxPlaceNameDetail.Text = _placeName.Geo4 ?? string.Empty;
            textBoxPlaceName.Text = _placeName.ToString("CM");
        }
        else
        {
            textBoxPlaceName.Text = _placeName.ToString("FN");
        }
        SearchForPlaces();
        if (AllowIgnore)
        {
            btnIgnore.Enabled = true;
        }
        else
        {
            btnIgnore.Enabled = false;
        }
    }

    /// <summary>
    /// Runs three stages: children of the authority's best match, then prefixes of the typed text,
    /// then preselection of that best match. Clears the list and disables Accept first, so each
    /// search starts fresh.
    /// </summary>
    private void SearchForPlaces()
    {
        listBoxPlaceNames.Items.Clear();
        buttonAccept.Enabled = false;
        if (_pauth.Initialized)
        {
            IPlaceName pn = _pauth.FindMatch(textBoxPlaceName.Text).Name;
            int cnt = 0;
            int? pid = null;
            string selectFN = pn.ToString("FN");
            if (pn.Geo2 != null || pn.Geo1 != null || pn.Country != null)
            {
                // Code is nullable, so pid can stay null even here; a null pid skips the child
                // search.
                pid = pn.Code;
            }
            if (pid.HasValue)
            {
                string strPlace = textBoxPlaceName.Text.Trim(charsToTrim);
                List<string> looppl = new List<string>();
                // The prefix ends two letters before the first comma, or else before the first
                // space, or else at the end of the text. For "Springfield, Illinois" the comma is
                // at 11, giving "Springfie*".
                int idx = strPlace.IndexOf(",");
                if (idx == -1 || idx == 0)
                {
                    idx = strPlace.IndexOf(" ");
                }
                if (idx == -1 || idx == 0)
                {
                    idx = strPlace.Length;
                }
                string strExactMatch;
                if (idx > 2)
                {
                    strExactMatch = strPlace.Substring(0, idx - 2) + "*";
                }
                else
                {
                    strExactMatch = strPlace + "*";
                }
                // Each pass drops one letter ("Springfie*" then "Springfi*"). It ends after "Sp*"
                // or once 15 names are gathered; the count is checked before each call, so one
                // call can overshoot.
                for (; looppl.Count < 15 && strExactMatch.Length > 2; strExactMatch = strExactMatch.Substring(0, strExactMatch.Length - 2) + "*")
                {
                    looppl.AddRange(from pl in _pauth.FindPlacesWithinParent(strExactMatch, pid.Value)
                                    select pl.Name.ToString("FN"));
                }
                // Under five children found: rebuild the first prefix and retry under the parent
                // of pid. A parent id of 0 means there is none.
                if (looppl.Count < 5)
                {
                    if (idx > 2)
                    {
                        strExactMatch = strPlace.Substring(0, idx - 2) + "*";
                    }
                    else
                    {
                        strExactMatch = strPlace + "*";
                    }
                    int idParent = _pauth.GetParentId(pid.Value);
                    if (idParent != 0)
                    {
                        for (; looppl.Count < 15 && strExactMatch.Length > 2; strExactMatch = strExactMatch.Substring(0, strExactMatch.Length - 2) + "*")
                        {
                            looppl.AddRange(from pl in _pauth.FindPlacesWithinParent(strExactMatch, idParent)
                                            select pl.Name.ToString("FN"));
                        }
                    }
                }
                // cnt counts duplicates too. If it already reaches 10 here, the prefix stage below
                // does not run.
                foreach (string item in looppl)
                {
                    cnt++;
                    if (!listBoxPlaceNames.Items.Contains(item.Trim(charsToTrim)))
                    {
                        listBoxPlaceNames.Items.Add(item.Trim(charsToTrim));
                    }
                }
            }
            // Uses only the text before the first comma, with dots removed. "St. Louis, Missouri"
            // becomes "St Louis", which is tried as "St Louis", "St Loui" and so on down to two
            // characters. There are at most 12 tries, stopping once cnt reaches 10.
            string strToMatch = textBoxPlaceName.Text.Trim(charsToTrim);
            int idex = strToMatch.IndexOf(",");
            if (idex == -1)
            {
                idex = strToMatch.Length;
            }
            string strStartFromLeft = strToMatch.Substring(0, idex);
            strStartFromLeft = strStartFromLeft.Replace(".", "");
            int places = strStartFromLeft.Length;
            for (int j = 0; j < 12; j++)
            {
                if (cnt >= 10 || places <= 1)
                {
                    break;
                }
                string strSub = strStartFromLeft.Substring(0, places--).Trim();
                if (strSub.Length <= 1)
                {
                    continue;
                }
                List<PlaceName> placeNames = _pauth.FindPlaces(strSub);
                if (placeNames != null && placeNames.Count > 0)
                {
                    foreach (PlaceName p in placeNames)
                    {
                        string plc = p.ToString();
                        cnt++;
                        // The list is Sorted, so insertion order is lost. Positions are looked up
                        // later with FindStringExact.
                        if (!listBoxPlaceNames.Items.Contains(plc.Trim(charsToTrim)) && !string.IsNullOrEmpty(plc))
                        {
                            listBoxPlaceNames.Items.Add(plc.Trim(charsToTrim));
                        }
                    }
                }
            }
            // Preselects the authority's own match. If it is absent but has a code, it is added
            // and searched for again, because sorting moves it. Selecting raises
            // SelectedIndexChanged, which enables Accept.
            if (!string.IsNullOrEmpty(selectFN))
            {
                bool foundPlace = false;
                int ind = -1;
                ind = listBoxPlaceNames.FindStringExact(selectFN);
                if (ind != -1)
                {
                    foundPlace = true;
                    listBoxPlaceNames.SelectedIndex = ind;
                }
                if (!foundPlace && pn.Code.HasValue)
                {
                    listBoxPlaceNames.Items.Add(selectFN);
                }
                ind = listBoxPlaceNames.FindStringExact(selectFN);
                if (ind != -1)
                {
                    listBoxPlaceNames.SelectedIndex = ind;
                }
            }
        }
        // Callers set the wait cursor before searching; it is restored here even when the
        // authority is not initialized.
        Cursor = Cursors.Default;
    }

    public PlaceNameInputDialog()
    {
        InitializeComponent();
        statusIcon.BackgroundImage = GlobalResources.place_unknown_lrg;
        buttonDown.Image = GlobalResources.ArrowMoveDn;
        buttonUp.Image = GlobalResources.ArrowMoveUp;
        helpProvider.HelpNamespace = Utils.GetHelpFilePath();
        _pauth = new PlaceAuthority();
    }

    /// <summary>
    /// F1 opens help and is reported handled whatever the base class returned.
    /// </summary>
    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
        bool ret = base.ProcessCmdKey(ref msg, keyData);
        if (keyData == Keys.F1)
        {
            btnHelp_Click(null, null);
            ret = true;
        }
        return ret;
    }

    /// <summary>
    /// Accept is enabled only by a selection; SearchForPlaces disables it again on each run.
    /// </summary>
    private void listBoxPlaceNames_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (listBoxPlaceNames.SelectedItems.Count != 0)
        {
            buttonAccept.Enabled = true;
        }
    }

    private void buttonSearch_Click(object sender, EventArgs e)
    {
        if (textBoxPlaceName.Text.Length > 0)
        {
            Cursor = Cursors.WaitCursor;
            buttonAccept.Enabled = false;
            SearchForPlaces();
        }
    }

    /// <summary>
    /// Accept is only enabled with a selection, so SelectedItems[0] exists. With detail text, a
    /// copy gets Geo4 set, Code negated (42 becomes -42, null stays null) and coordinates cleared.
    /// The form closes with OK even when the authority is not initialized, leaving _placeName as it
    /// was.
    /// </summary>
    private void buttonAccept_Click(object sender, EventArgs e)
    {
        if (_pauth.Initialized)
        {
            _placeName = _pauth.FindMatch(listBoxPlaceNames.SelectedItems[0].ToString()).Name;
            string str = textBoxPlaceNameDetail.Text.Trim(charsToTrim);
            if (!string.IsNullOrEmpty(str))
            {
                _placeName = new PlaceName(_placeName)
                {
                    Geo4 = str,
                    Code = ((!_placeName.Code.HasValue) ? default(int?) : new int?(-_placeName.Code.Value)),
                    Latitude = default(float?),
                    Longitude = default(float?)
                };
            }
        }
        base.DialogResult = DialogResult.OK;
        Close();
    }

    private void btnHelp_Click(object sender, EventArgs e)
    {
        HelpUtility.ShowHelp(helpProvider.HelpNamespace, helpProvider.GetHelpNavigator(this), helpProvider.GetHelpKeyword(this));
    }

    /// <summary>
    /// Shared by both text boxes: Down needs detail text to move, while Search and Up need place
    /// text.
    /// </summary>
    private void textBoxPlaceName_TextChanged(object sender, EventArgs e)
    {
        buttonSearch.Enabled = textBoxPlaceName.Text.Length > 0;
        buttonDown.Enabled = textBoxPlaceNameDetail.Text.Length > 0;
        buttonUp.Enabled = textBoxPlaceName.Text.Length > 0;
    }

    /// <summary>
    /// Enter is marked handled so it runs the search instead of any default form handling; with an
    /// empty box it does nothing.
    /// </summary>
    private void textBoxPlaceName_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.KeyCode == Keys.Return)
        {
            e.Handled = true;
            if (textBoxPlaceName.Text.Length > 0)
            {
                Cursor = Cursors.WaitCursor;
                buttonAccept.Enabled = false;
                SearchForPlaces();
            }
        }
    }

    /// <summary>
    /// Works only with place text present and falls back to the typed text when nothing is
    /// selected. Unlike Accept, it ignores the detail box.
    /// </summary>
    private void listBoxPlaceNames_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.KeyCode == Keys.Return && textBoxPlaceName.Text.Length > 0)
        {
            e.Handled = true;
            if (_pauth.Initialized)
            {

                if (listBoxPlaceNames.SelectedItems.Count > 0)
                {
                    _placeName = _pauth.FindMatch(listBoxPlaceNames.SelectedItems[0].ToString()).Name;
                }
                else
                {
                    _placeName = _pauth.FindMatch(textBoxPlaceName.Text.ToString()).Name;
                }
            }
            
            base.DialogResult = DialogResult.OK;
            Close();
        }
    }

    /// <summary>
    /// Routes through Accept so the detail-text handling is shared.
    /// </summary>
    private void listBoxPlaceNames_MouseDoubleClick(object sender, MouseEventArgs e)
    {
        if (listBoxPlaceNames.SelectedItems.Count != 0)
        {
            buttonAccept.PerformClick();
        }
    }

    /// <summary>
    /// The button's DialogResult of OK closes a modal form. Callers must read Ignore to tell this
    /// apart from an acceptance.
    /// </summary>
    private void btnIgnore_Click(object sender, EventArgs e)
    {
        _ignore = true;
    }

    /// <summary>
    /// Moves the last comma part of the detail to the front of the place. For detail "Room 4, St
    /// Mary's" and place "Boston, USA", the detail becomes "Room 4" and the place "St Mary's,
    /// Boston, USA". Empty parts are dropped and the rest trimmed.
    /// </summary>
    private void buttonDown_Click(object sender, EventArgs e)
    {
        if (0 < textBoxPlaceNameDetail.Text.Length)
        {
            string newCurVal = string.Empty;
            string newPlaceVal = string.Empty;
            string[] strArrayDetails = textBoxPlaceNameDetail.Text.Split(new char[1] { ',' });
            string[] strArrayPlace = textBoxPlaceName.Text.Split(new char[1] { ',' });
            if (strArrayDetails.Length != 0)
            {
                for (int i = 0; i < strArrayDetails.Length - 1; i++)
                {
                    if (!string.IsNullOrEmpty(strArrayDetails[i]))
                    {
                        if (!string.IsNullOrEmpty(newCurVal))
                        {
                            newCurVal += ", ";
                        }
                        newCurVal += strArrayDetails[i].Trim();
                    }
                }
                newPlaceVal += strArrayDetails[strArrayDetails.Length - 1].Trim();
                for (int j = 0; j < strArrayPlace.Length; j++)
                {
                    if (!string.IsNullOrEmpty(strArrayPlace[j]))
                    {
                        if (!string.IsNullOrEmpty(newPlaceVal))
                        {
                            newPlaceVal += ", ";
                        }
                        newPlaceVal += strArrayPlace[j].Trim();
                    }
                }
                textBoxPlaceNameDetail.Text = newCurVal;
                textBoxPlaceName.Text = newPlaceVal;
                if (string.IsNullOrEmpty(newPlaceVal))
                {
                    listBoxPlaceNames.Items.Clear();
                }
                SearchForPlaces();
            }
        }
    }

    /// <summary>
    /// The inverse of buttonDown_Click: moves the first place part to the end of the detail. Place
    /// "St Mary's, Boston, USA" with detail "Room 4" gives detail "Room 4, St Mary's" and place
    /// "Boston, USA".
    /// </summary>
    private void buttonUp_Click(object sender, EventArgs e)
    {
        if (0 < textBoxPlaceName.Text.Length)
        {
            string newCurVal = string.Empty;
            string newPlaceVal = string.Empty;
            string[] strArrayDetails = textBoxPlaceNameDetail.Text.Split(new char[1] { ',' });
            string[] strArrayPlace = textBoxPlaceName.Text.Split(new char[1] { ',' });
            if (strArrayPlace.Length != 0)
            {
                for (int i = 1; i < strArrayPlace.Length; i++)
                {
                    if (!string.IsNullOrEmpty(strArrayPlace[i]))
                    {
                        if (!string.IsNullOrEmpty(newPlaceVal))
                        {
                            newPlaceVal += ", ";
                        }
                        newPlaceVal += strArrayPlace[i].Trim();
                    }
                }
                for (int j = 0; j < strArrayDetails.Length; j++)
                {
                    if (!string.IsNullOrEmpty(strArrayDetails[j]))
                    {
                        if (!string.IsNullOrEmpty(newCurVal))
                        {
                            newCurVal += ", ";
                        }
                        newCurVal += strArrayDetails[j].Trim();
                    }
                }
                if (!string.IsNullOrEmpty(newCurVal))
                {
                    newCurVal += ", ";
                }
                newCurVal += strArrayPlace[0].Trim();
                textBoxPlaceNameDetail.Text = newCurVal;
                textBoxPlaceName.Text = newPlaceVal;
                if (string.IsNullOrEmpty(newPlaceVal))
                {
                    listBoxPlaceNames.Items.Clear();
                }
                SearchForPlaces();
            }
        }
    }

    /// <summary>
    /// Disposes the designer container, which owns the tooltip, before the base form.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the layout from resources. The list is Sorted, and Accept and Ignore carry
    /// DialogResult OK, while Cancel is the form's CancelButton. Both text boxes turn pasted
    /// newlines into spaces and share one TextChanged handler.
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlaceNameInputDialog));
        btnIgnore = new System.Windows.Forms.Button();
        btnCancel = new System.Windows.Forms.Button();
        buttonSearch = new System.Windows.Forms.Button();
        textBoxPlaceName = new FTM.Shared.Controls.TextBoxEx();
        labelPlaceName = new System.Windows.Forms.Label();
        statusIcon = new System.Windows.Forms.PictureBox();
        btnHelp = new System.Windows.Forms.Button();
        listBoxPlaceNames = new System.Windows.Forms.ListBox();
        buttonAccept = new System.Windows.Forms.Button();
        helpProvider = new System.Windows.Forms.HelpProvider();
        label1 = new System.Windows.Forms.Label();
        buttonUp = new System.Windows.Forms.Button();
        buttonDown = new System.Windows.Forms.Button();
        labelMore1 = new System.Windows.Forms.Label();
        labelPlaceNameDetail = new System.Windows.Forms.Label();
        textBoxPlaceNameDetail = new FTM.Shared.Controls.TextBoxEx();
        toolTip1 = new System.Windows.Forms.ToolTip(components);
        statusText = new MultiLineLabel();
        ((System.ComponentModel.ISupportInitialize)statusIcon).BeginInit();
        SuspendLayout();
        resources.ApplyResources(btnIgnore, "btnIgnore");
        btnIgnore.DialogResult = System.Windows.Forms.DialogResult.OK;
        helpProvider.SetHelpKeyword(btnIgnore, resources.GetString("btnIgnore.HelpKeyword"));
        helpProvider.SetHelpNavigator(btnIgnore, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("btnIgnore.HelpNavigator"))));
        helpProvider.SetHelpString(btnIgnore, resources.GetString("btnIgnore.HelpString"));
        btnIgnore.Name = "btnIgnore";
        helpProvider.SetShowHelp(btnIgnore, ((bool)(resources.GetObject("btnIgnore.ShowHelp"))));
        toolTip1.SetToolTip(btnIgnore, resources.GetString("btnIgnore.ToolTip"));
        btnIgnore.UseVisualStyleBackColor = true;
        btnIgnore.Click += new System.EventHandler(btnIgnore_Click);
        resources.ApplyResources(btnCancel, "btnCancel");
        btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        helpProvider.SetHelpKeyword(btnCancel, resources.GetString("btnCancel.HelpKeyword"));
        helpProvider.SetHelpNavigator(btnCancel, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("btnCancel.HelpNavigator"))));
        helpProvider.SetHelpString(btnCancel, resources.GetString("btnCancel.HelpString"));
        btnCancel.Name = "btnCancel";
        helpProvider.SetShowHelp(btnCancel, ((bool)(resources.GetObject("btnCancel.ShowHelp"))));
        toolTip1.SetToolTip(btnCancel, resources.GetString("btnCancel.ToolTip"));
        btnCancel.UseVisualStyleBackColor = true;
        resources.ApplyResources(buttonSearch, "buttonSearch");
        helpProvider.SetHelpKeyword(buttonSearch, resources.GetString("buttonSearch.HelpKeyword"));
        helpProvider.SetHelpNavigator(buttonSearch, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("buttonSearch.HelpNavigator"))));
        helpProvider.SetHelpString(buttonSearch, resources.GetString("buttonSearch.HelpString"));
        buttonSearch.Name = "buttonSearch";
        helpProvider.SetShowHelp(buttonSearch, ((bool)(resources.GetObject("buttonSearch.ShowHelp"))));
        toolTip1.SetToolTip(buttonSearch, resources.GetString("buttonSearch.ToolTip"));
        buttonSearch.UseVisualStyleBackColor = true;
        buttonSearch.Click += new System.EventHandler(buttonSearch_Click);
        resources.ApplyResources(textBoxPlaceName, "textBoxPlaceName");
        helpProvider.SetHelpKeyword(textBoxPlaceName, resources.GetString("textBoxPlaceName.HelpKeyword"));
        helpProvider.SetHelpNavigator(textBoxPlaceName, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("textBoxPlaceName.HelpNavigator"))));
        helpProvider.SetHelpString(textBoxPlaceName, resources.GetString("textBoxPlaceName.HelpString"));
        textBoxPlaceName.Name = "textBoxPlaceName";
        textBoxPlaceName.ReplaceNewLineWithSpaceOnPaste = true;
        helpProvider.SetShowHelp(textBoxPlaceName, ((bool)(resources.GetObject("textBoxPlaceName.ShowHelp"))));
        toolTip1.SetToolTip(textBoxPlaceName, resources.GetString("textBoxPlaceName.ToolTip"));
        textBoxPlaceName.TextChanged += new System.EventHandler(textBoxPlaceName_TextChanged);
        textBoxPlaceName.KeyDown += new System.Windows.Forms.KeyEventHandler(textBoxPlaceName_KeyDown);
        resources.ApplyResources(labelPlaceName, "labelPlaceName");
        helpProvider.SetHelpKeyword(labelPlaceName, resources.GetString("labelPlaceName.HelpKeyword"));
        helpProvider.SetHelpNavigator(labelPlaceName, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("labelPlaceName.HelpNavigator"))));
        helpProvider.SetHelpString(labelPlaceName, resources.GetString("labelPlaceName.HelpString"));
        labelPlaceName.Name = "labelPlaceName";
        helpProvider.SetShowHelp(labelPlaceName, ((bool)(resources.GetObject("labelPlaceName.ShowHelp"))));
        toolTip1.SetToolTip(labelPlaceName, resources.GetString("labelPlaceName.ToolTip"));
        resources.ApplyResources(statusIcon, "statusIcon");
        helpProvider.SetHelpKeyword(statusIcon, resources.GetString("statusIcon.HelpKeyword"));
        helpProvider.SetHelpNavigator(statusIcon, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("statusIcon.HelpNavigator"))));
        helpProvider.SetHelpString(statusIcon, resources.GetString("statusIcon.HelpString"));
        statusIcon.Name = "statusIcon";
        helpProvider.SetShowHelp(statusIcon, ((bool)(resources.GetObject("statusIcon.ShowHelp"))));
        statusIcon.TabStop = false;
        toolTip1.SetToolTip(statusIcon, resources.GetString("statusIcon.ToolTip"));
        resources.ApplyResources(btnHelp, "btnHelp");
        helpProvider.SetHelpKeyword(btnHelp, resources.GetString("btnHelp.HelpKeyword"));
        helpProvider.SetHelpNavigator(btnHelp, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("btnHelp.HelpNavigator"))));
        helpProvider.SetHelpString(btnHelp, resources.GetString("btnHelp.HelpString"));
        btnHelp.Name = "btnHelp";
        helpProvider.SetShowHelp(btnHelp, ((bool)(resources.GetObject("btnHelp.ShowHelp"))));
        toolTip1.SetToolTip(btnHelp, resources.GetString("btnHelp.ToolTip"));
        btnHelp.UseVisualStyleBackColor = true;
        btnHelp.Click += new System.EventHandler(btnHelp_Click);
        resources.ApplyResources(listBoxPlaceNames, "listBoxPlaceNames");
        listBoxPlaceNames.FormattingEnabled = true;
        helpProvider.SetHelpKeyword(listBoxPlaceNames, resources.GetString("listBoxPlaceNames.HelpKeyword"));
        helpProvider.SetHelpNavigator(listBoxPlaceNames, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("listBoxPlaceNames.HelpNavigator"))));
        helpProvider.SetHelpString(listBoxPlaceNames, resources.GetString("listBoxPlaceNames.HelpString"));
        listBoxPlaceNames.Name = "listBoxPlaceNames";
        helpProvider.SetShowHelp(listBoxPlaceNames, ((bool)(resources.GetObject("listBoxPlaceNames.ShowHelp"))));
        listBoxPlaceNames.Sorted = true;
        toolTip1.SetToolTip(listBoxPlaceNames, resources.GetString("listBoxPlaceNames.ToolTip"));
        listBoxPlaceNames.SelectedIndexChanged += new System.EventHandler(listBoxPlaceNames_SelectedIndexChanged);
        listBoxPlaceNames.KeyDown += new System.Windows.Forms.KeyEventHandler(listBoxPlaceNames_KeyDown);
        listBoxPlaceNames.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(listBoxPlaceNames_MouseDoubleClick);
        resources.ApplyResources(buttonAccept, "buttonAccept");
        buttonAccept.DialogResult = System.Windows.Forms.DialogResult.OK;
        helpProvider.SetHelpKeyword(buttonAccept, resources.GetString("buttonAccept.HelpKeyword"));
        helpProvider.SetHelpNavigator(buttonAccept, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("buttonAccept.HelpNavigator"))));
        helpProvider.SetHelpString(buttonAccept, resources.GetString("buttonAccept.HelpString"));
        buttonAccept.Name = "buttonAccept";
        helpProvider.SetShowHelp(buttonAccept, ((bool)(resources.GetObject("buttonAccept.ShowHelp"))));
        toolTip1.SetToolTip(buttonAccept, resources.GetString("buttonAccept.ToolTip"));
        buttonAccept.UseVisualStyleBackColor = true;
        buttonAccept.Click += new System.EventHandler(buttonAccept_Click);
        resources.ApplyResources(helpProvider, "helpProvider");
        resources.ApplyResources(label1, "label1");
        helpProvider.SetHelpKeyword(label1, resources.GetString("label1.HelpKeyword"));
        helpProvider.SetHelpNavigator(label1, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("label1.HelpNavigator"))));
        helpProvider.SetHelpString(label1, resources.GetString("label1.HelpString"));
        label1.Name = "label1";
        helpProvider.SetShowHelp(label1, ((bool)(resources.GetObject("label1.ShowHelp"))));
        toolTip1.SetToolTip(label1, resources.GetString("label1.ToolTip"));
        resources.ApplyResources(buttonUp, "buttonUp");
        helpProvider.SetHelpKeyword(buttonUp, resources.GetString("buttonUp.HelpKeyword"));
        helpProvider.SetHelpNavigator(buttonUp, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("buttonUp.HelpNavigator"))));
        helpProvider.SetHelpString(buttonUp, resources.GetString("buttonUp.HelpString"));
        buttonUp.Name = "buttonUp";
        helpProvider.SetShowHelp(buttonUp, ((bool)(resources.GetObject("buttonUp.ShowHelp"))));
        toolTip1.SetToolTip(buttonUp, resources.GetString("buttonUp.ToolTip"));
        buttonUp.UseVisualStyleBackColor = true;
        buttonUp.Click += new System.EventHandler(buttonUp_Click);
        resources.ApplyResources(buttonDown, "buttonDown");
        helpProvider.SetHelpKeyword(buttonDown, resources.GetString("buttonDown.HelpKeyword"));
        helpProvider.SetHelpNavigator(buttonDown, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("buttonDown.HelpNavigator"))));
        helpProvider.SetHelpString(buttonDown, resources.GetString("buttonDown.HelpString"));
        buttonDown.Name = "buttonDown";
        helpProvider.SetShowHelp(buttonDown, ((bool)(resources.GetObject("buttonDown.ShowHelp"))));
        toolTip1.SetToolTip(buttonDown, resources.GetString("buttonDown.ToolTip"));
        buttonDown.UseVisualStyleBackColor = true;
        buttonDown.Click += new System.EventHandler(buttonDown_Click);
        resources.ApplyResources(labelMore1, "labelMore1");
        helpProvider.SetHelpKeyword(labelMore1, resources.GetString("labelMore1.HelpKeyword"));
        helpProvider.SetHelpNavigator(labelMore1, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("labelMore1.HelpNavigator"))));
        helpProvider.SetHelpString(labelMore1, resources.GetString("labelMore1.HelpString"));
        labelMore1.Name = "labelMore1";
        helpProvider.SetShowHelp(labelMore1, ((bool)(resources.GetObject("labelMore1.ShowHelp"))));
        toolTip1.SetToolTip(labelMore1, resources.GetString("labelMore1.ToolTip"));
        resources.ApplyResources(labelPlaceNameDetail, "labelPlaceNameDetail");
        helpProvider.SetHelpKeyword(labelPlaceNameDetail, resources.GetString("labelPlaceNameDetail.HelpKeyword"));
        helpProvider.SetHelpNavigator(labelPlaceNameDetail, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("labelPlaceNameDetail.HelpNavigator"))));
        helpProvider.SetHelpString(labelPlaceNameDetail, resources.GetString("labelPlaceNameDetail.HelpString"));
        labelPlaceNameDetail.Name = "labelPlaceNameDetail";
        helpProvider.SetShowHelp(labelPlaceNameDetail, ((bool)(resources.GetObject("labelPlaceNameDetail.ShowHelp"))));
        toolTip1.SetToolTip(labelPlaceNameDetail, resources.GetString("labelPlaceNameDetail.ToolTip"));
        resources.ApplyResources(textBoxPlaceNameDetail, "textBoxPlaceNameDetail");
        helpProvider.SetHelpKeyword(textBoxPlaceNameDetail, resources.GetString("textBoxPlaceNameDetail.HelpKeyword"));
        helpProvider.SetHelpNavigator(textBoxPlaceNameDetail, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("textBoxPlaceNameDetail.HelpNavigator"))));
        helpProvider.SetHelpString(textBoxPlaceNameDetail, resources.GetString("textBoxPlaceNameDetail.HelpString"));
        textBoxPlaceNameDetail.Name = "textBoxPlaceNameDetail";
        textBoxPlaceNameDetail.ReplaceNewLineWithSpaceOnPaste = true;
        helpProvider.SetShowHelp(textBoxPlaceNameDetail, ((bool)(resources.GetObject("textBoxPlaceNameDetail.ShowHelp"))));
        toolTip1.SetToolTip(textBoxPlaceNameDetail, resources.GetString("textBoxPlaceNameDetail.ToolTip"));
        textBoxPlaceNameDetail.TextChanged += new System.EventHandler(textBoxPlaceName_TextChanged);
        resources.ApplyResources(statusText, "statusText");
        helpProvider.SetHelpKeyword(statusText, resources.GetString("statusText.HelpKeyword"));
        helpProvider.SetHelpNavigator(statusText, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("statusText.HelpNavigator"))));
        helpProvider.SetHelpString(statusText, resources.GetString("statusText.HelpString"));
        statusText.Name = "statusText";
        helpProvider.SetShowHelp(statusText, ((bool)(resources.GetObject("statusText.ShowHelp"))));
        statusText.TabStop = false;
        toolTip1.SetToolTip(statusText, resources.GetString("statusText.ToolTip"));
        resources.ApplyResources(this, "$this");
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        CancelButton = btnCancel;
        Controls.Add(buttonAccept);
        Controls.Add(btnCancel);
        Controls.Add(btnIgnore);
        Controls.Add(btnHelp);
        Controls.Add(buttonUp);
        Controls.Add(listBoxPlaceNames);
        Controls.Add(label1);
        Controls.Add(buttonDown);
        Controls.Add(buttonSearch);
        Controls.Add(textBoxPlaceName);
        Controls.Add(statusIcon);
        Controls.Add(statusText);
        Controls.Add(labelPlaceName);
        Controls.Add(labelMore1);
        Controls.Add(labelPlaceNameDetail);
        Controls.Add(textBoxPlaceNameDetail);
        FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        helpProvider.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
        helpProvider.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
        helpProvider.SetHelpString(this, resources.GetString("$this.HelpString"));
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "PlaceNameInputDialog";
        helpProvider.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
        ShowIcon = false;
        ShowInTaskbar = false;
        toolTip1.SetToolTip(this, resources.GetString("$this.ToolTip"));
        ((System.ComponentModel.ISupportInitialize)statusIcon).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }
}
