/*
 * Builds one people filter and runs it through the presenter. The filter works either on a chosen
 * fact type (vital facts or all facts) or on one of the "other" categories at combo positions
 * 0–15. Three radio buttons pick the mode and reload cbxFactTypes. Choosing a fact type rebuilds
 * the fact-part combo, which rebuilds the criteria combo, which sets the value and OK controls, so
 * each change cascades in that order. Each combo has a parallel list (_factTypeList,
 * _factTypeInfoList, _filterCriteriaList) that code reads at the combo's SelectedIndex. On OK the
 * selections go into fields and the dynamic _json, DoFilter validates and dispatches, and SetJson
 * later replays a saved _json into the controls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;

using FTM.Shared;
using FTM.Data.DB.SQLite;
using FTM.Data.Sort;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;

namespace FTM.People.Collection {
    /// <summary>
    /// Registered as a CompositeUI smart part. The presenter arrives through the Presenter setter,
    /// and DataManager and MasterList only forward to it, so they must be set after it.
    /// </summary>
    [SmartPart, ToolboxItem(false)]
    public class PeopleFilterInOutDialog : Form, IPeopleFilterInOutDialog {
        
        /// <summary>
        /// Fact types behind cbxFactTypes in vital or facts mode, kept in the combo's display
        /// order. It is null while the "other" list is shown, and every handler uses that null to
        /// tell the modes apart.
        /// </summary>
        private List<IFactType> _factTypeList;
        /// <summary>
        /// Parts offered in cbxFactTypeInfo, one entry per combo item in the same order;
        /// int.MaxValue stands for "any data".
        /// </summary>
        private List<FactTypeInfo> _factTypeInfoList;
        /// <summary>
        /// Criteria behind cbxFilterCriteria, one per combo item in the same order, rebuilt each
        /// time the fact part changes.
        /// </summary>
        private List<FilterCriteria> _filterCriteriaList;

        private IFactType _type;          // Type of fact being sought
        private FactTypeInfo _info;       // Which part of the fact we are seeking
        private FilterCriteria _criteria; // Condition we are trying to match
        /// <summary>
        /// Search text as sent to the presenter. DoFilter may rewrite it (a sex digit or a parsed
        /// date's text) before btnOK_Click saves it to _json.
        /// </summary>
        private string _value;
        /// <summary>
        /// Filled from the visible relationship or sex combo in btnOK_Click; for spouse count
        /// DoFilter replaces it with the parsed number.
        /// </summary>
        private int _intValue; // predefined value used for relationships
        /// <summary>
        /// All/any choice from rbtnAll, passed to each presenter call that takes a match mode.
        /// </summary>
        private bool _all;
        /// <summary>
        /// True when the vital radio was checked at OK; together with a date or place part it
        /// routes DoFilter to BuildVitalFilter.
        /// </summary>
        private bool _vital;
        /// <summary>
        /// Include-alternate-facts choice, counted only while its checkbox is visible.
        /// </summary>
        private bool _secondaryFacts;
        // Used when not filtering facts as enumerated in FilterType
        private int _selectedFactType;

        /// <summary>
        /// Dynamic bag set through SetJson. btnOK_Click writes Type, FactType, FactTypeInfo,
        /// Conditions, MatchAll, PredefinedValue, IncludeAlternateFacts and Value into it, so it
        /// must be set before OK is pressed.
        /// </summary>
        private dynamic _json;       // For saving criteria

        /// <summary>
        /// FilterType for each "other" combo position 0–15. SetJson turns a saved type back into a
        /// position with Array.IndexOf, so this order must match the switch in btnOK_Click and the
        /// list loaded by InitializeOtherList.
        /// </summary>
        private static readonly FilterType[] _filterTypes = {
            FilterType.FactType, FilterType.AllDates, FilterType.AllReasons, FilterType.AllPlaces, FilterType.AllDescriptions,
            FilterType.AllNotes, FilterType.AllMedia, FilterType.MediaInfo, FilterType.MediaNote, FilterType.SourceInfo,
            FilterType.SourceNote, FilterType.ManyPersons_SpouseCount, FilterType.ChildRelNature, FilterType.Family_Status,
            FilterType.UnionRelNature, FilterType.StickyNotes };

        /// <summary>
        /// Does the data work; set once through Presenter and disposed with the form.
        /// </summary>
        private PeopleFilterInOutDialogPresenter _presenter;

        private System.ComponentModel.IContainer components;
        private Button btnOK;
        private Button btnHelp;
        private Button btnCancel;
        private ComboBox cbxFactTypes;
        private TextBox txtValue;
        private Label lblFactType;
        private RadioButton rbtnVital;
        private Label lblValue;
        private RadioButton rbtnFacts;
        private RadioButton rbtnOther;
        private ComboBox cbxFilterCriteria;
        private ComboBox cbxFactTypeInfo;
        private ComboBox cbxSex;
        private RadioButton rbtnAll;
        private RadioButton rbtnAny;
        private Panel panelAllAny;
        private Panel panelFacts;
        private ComboBox cbxRelUnionNature;
        private ComboBox cbxRelChildNature;
        private ComboBox cbxRelStatus;
        private Label label1;
        private Label label2;
        private HelpProvider helpProvider;
        private CheckBox cbxSecondaryFacts;

        /// <summary>
        /// 0 means vital, 1 all facts, 2 other. The setter checks the matching radio, which raises
        /// its CheckedChanged handler and reloads cbxFactTypes. For 1 and for any other value it
        /// also writes Type into _json, so _json must already be set.
        /// </summary>
        public int __ListType {
            get { return rbtnFacts.Checked ? 1 : (rbtnOther.Checked ? 2 : rbtnVital.Checked ? 0 : 0); }
            set {
                switch (value) {
                    case 1:
                        { rbtnFacts.Checked = true; _json.Type = (int)FilterType.AllFields; break; }
                    case 2:
                        { rbtnOther.Checked = true; break; }
                    default:
                        { rbtnVital.Checked = true; _json.Type = (int)FilterType.ManyPersons_IsFamily; break; }
                }
            }
        }
        /// <summary>
        /// Index into cbxFactTypes and so into _factTypeList (a combo position in "other" mode);
        /// setting it raises the cascade that rebuilds the part and criteria combos.
        /// </summary>
        public int __FactType {
            get => cbxFactTypes.SelectedIndex;
            set => cbxFactTypes.SelectedIndex = value;
        }
        /// <summary>
        /// Index into cbxFactTypeInfo and the parallel _factTypeInfoList.
        /// </summary>
        public int __FactInfo {
            get => cbxFactTypeInfo.SelectedIndex;
            set => cbxFactTypeInfo.SelectedIndex = value;
        }
        public int __FilterCriteria {
            get => cbxFilterCriteria.SelectedIndex;
            set => cbxFilterCriteria.SelectedIndex = value;
        }
        public string __SearchValue {
            get => txtValue.Text;
            set => txtValue.Text = value;
        }
        /// <summary>
        /// Sets both radio buttons so they never disagree.
        /// </summary>
        public bool __MatchAll {
            get => rbtnAll.Checked;
            set { rbtnAll.Checked = value; rbtnAny.Checked = !value; }
        }
        /// <summary>
        /// Index in the Male, Female, Unknown order filled by the constructor.
        /// </summary>
        public int __Sex {
            get => cbxSex.SelectedIndex;
            set => cbxSex.SelectedIndex = value;
        }
        public int __RelChildNature {
            get => cbxRelChildNature.SelectedIndex;
            set => cbxRelChildNature.SelectedIndex = value;
        }
        public int __RelUnionNature {
            get => cbxRelUnionNature.SelectedIndex;
            set => cbxRelUnionNature.SelectedIndex = value;
        }
        public int __RelStatus {
            get => cbxRelStatus.SelectedIndex;
            set => cbxRelStatus.SelectedIndex = value;
        }
        /// <summary>
        /// Reads false whenever the checkbox is hidden, matching what btnOK_Click saves.
        /// </summary>
        public bool __SecondaryFacts {
            get => cbxSecondaryFacts.Visible ? cbxSecondaryFacts.Checked : false;
            set => cbxSecondaryFacts.Checked = value;
        }

        /// <summary>
        /// Fills the fixed value combos; the fact-type list itself is loaded later by the Presenter
        /// setter.
        /// </summary>
        public PeopleFilterInOutDialog() {
            InitializeComponent();

            // Sex items go in Male, Female, Unknown order. That index is what __Sex and
            // PredefinedValue hold, and DoFilter maps the same three texts to "0", "1" and "2".
            cbxSex.Items.Add(SexFormatInfo.Format(Sex.Male));
            cbxSex.Items.Add(SexFormatInfo.Format(Sex.Female));
            cbxSex.Items.Add(SexFormatInfo.Format(Sex.Unknown));

            // Order matters here
            cbxRelChildNature.Items.Add(RelationshipNature.Natural);
            cbxRelChildNature.Items.Add(RelationshipNature.Adopted);
            cbxRelChildNature.Items.Add(RelationshipNature.Step);
            cbxRelChildNature.Items.Add(RelationshipNature.Foster);
            cbxRelChildNature.Items.Add(RelationshipNature.InFoster);
            cbxRelChildNature.Items.Add(RelationshipNature.Sealed);
            cbxRelChildNature.Items.Add(RelationshipNature.Guardian);
            cbxRelChildNature.Items.Add(RelationshipNature.Unknown);
            cbxRelChildNature.Items.Add(RelationshipNature.Private);

            // Sorted is set before adding, so each item lands in display-text order. Items are
            // enum values, not strings, so btnOK_Click casts SelectedItem back to the enum and
            // SetJson selects by value; the sorting does not change the saved numbers.
            cbxRelUnionNature.Sorted = true;
            cbxRelUnionNature.Items.Add(RelationshipNature.Spouse);
            cbxRelUnionNature.Items.Add(RelationshipNature.CommonLaw);
            cbxRelUnionNature.Items.Add(RelationshipNature.Partner);
            cbxRelUnionNature.Items.Add(RelationshipNature.CivilUnion);
            cbxRelUnionNature.Items.Add(RelationshipNature.Friend);
            cbxRelUnionNature.Items.Add(RelationshipNature.Unknown);
            cbxRelUnionNature.Items.Add(RelationshipNature.Private);

            // Sorted the same way as the union-nature list, and also holds enum values.
            cbxRelStatus.Sorted = true;
            cbxRelStatus.Items.Add(RelationshipStatus.Divorced);
            cbxRelStatus.Items.Add(RelationshipStatus.DivorcedLegal);
            cbxRelStatus.Items.Add(RelationshipStatus.Annulled);
            cbxRelStatus.Items.Add(RelationshipStatus.Separated);
            cbxRelStatus.Items.Add(RelationshipStatus.NeverBegan);
            cbxRelStatus.Items.Add(RelationshipStatus.Unknown);

            // Both lists are refilled in place by the combo handlers, so they are created once
            // here and only cleared later.
            _factTypeInfoList = new List<FactTypeInfo>();
            _filterCriteriaList = new List<FilterCriteria>();

            // Help file used by btnHelp_Click, both for the button and for F1.
            helpProvider.HelpNamespace = Utils.GetHelpFilePath();

            // disable additional controls that are valid only for facts
            cbxSecondaryFacts.Visible = false;
        }

        // Overriden to handle F1 for help
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
            // The base handling runs first; F1 then also opens help and is reported as handled.
            bool wasProcessed = base.ProcessCmdKey(ref msg, keyData);

            if (keyData == Keys.F1) {
                btnHelp_Click(null, null);
                wasProcessed = true;
            }

            return wasProcessed;
        }

        /// <summary>
        /// ObjectBuilder creates a new presenter here. Wiring View back to the form and loading the
        /// vital list matches rbtnVital being checked by default in InitializeComponent.
        /// </summary>
        [CreateNew]
        public PeopleFilterInOutDialogPresenter Presenter {
            set {
                _presenter = value;
                _presenter.View = this;
                InitializeFactTypeList(_presenter.GetFactList(true));
            }
        }
        /// <summary>
        /// Forwards to the presenter, so Presenter must already be set.
        /// </summary>
        public IDataService DataManager {
            set { _presenter.DataService = value; }
        }
        public IFtmPersonSortedList MasterList {
            set { _presenter.MasterList = value; }
        }
        /// <summary>
        /// Person ids produced by the last filter run, held by the presenter.
        /// </summary>
        public List<PersonID> FilterList {
            get {
                return _presenter.FilterList;
            }
        }

        public object Json {
            get => _json;
        }

        /// <summary>
        /// Replays a saved filter into the controls. Each property is restored in its own try, so a
        /// missing or ill-typed entry skips only that step. Order matters: mode and fact type
        /// rebuild the part and criteria combos and clear the value text, so the value and
        /// predefined value come after them.
        /// </summary>
        public void SetJson(object json) {
            _json = json;
            try {
                // Vital and all-facts map to their radios. Any other type selects "other" mode and
                // then its position from _filterTypes. Checking a radio reloads cbxFactTypes
                // before the position is set.
                FilterType filterType = (FilterType)(int)_json.Type;
                if (filterType == FilterType.AllFields) { rbtnFacts.Checked = true; }
                else if (filterType == FilterType.ManyPersons_IsFamily) { rbtnVital.Checked = true; }
                else {
                    rbtnOther.Checked = true;
                    _selectedFactType = Array.IndexOf(_filterTypes, filterType);
                    cbxFactTypes.SelectedIndex = _selectedFactType;
                }
            } catch { }
            try {
                // Finds the saved fact type id in the reloaded list. In "other" mode _factTypeList
                // is null, FirstOrDefault throws and the catch skips this step. An unknown id
                // gives index -1, which the fact-type handler turns into 0.
                int factTypeId = (int)_json.FactType;
                IFactType ft1 = _factTypeList.FirstOrDefault(ft => (int)ft.ID == factTypeId);
                __FactType = _factTypeList.IndexOf(ft1);
            } catch { }
            try {
                // The saved part is ORed into _info as a FactTypeInfo flag, with AnyData as the
                // int.MaxValue sentinel. It is then found in _factTypeInfoList, which the
                // fact-type handler has just rebuilt.
                switch ((FilterFactTypeInfo)(int)_json.FactTypeInfo) {
                    case FilterFactTypeInfo.AnyData: _info |= (FactTypeInfo)int.MaxValue;  break;
                    case FilterFactTypeInfo.Date: _info |= FactTypeInfo.Date; break;
                    case FilterFactTypeInfo.Place: _info |= FactTypeInfo.Place; break;
                    case FilterFactTypeInfo.Description: _info |= FactTypeInfo.Description; break;
                }
                __FactInfo = _factTypeInfoList.IndexOf(_info);
            } catch { }
            try {
                // Looked up in the list the part handler just rebuilt, so only a criterion offered
                // for that part is found.
                _criteria = (FilterCriteria)(int)_json.Conditions;
                __FilterCriteria = _filterCriteriaList.IndexOf(_criteria);
            } catch { }
            try {
                _value = (string)_json.Value;
                __SearchValue = _value;
            } catch { }
            try { __MatchAll = _json.MatchAll; } catch { }
            try {
                // The saved number goes to whichever value combo the restored type made visible,
                // matched by enum value. For the sex fact it is the combo index, and the combo's
                // text is also copied into the value box.
                _intValue = (int)_json.PredefinedValue;
                if (cbxRelChildNature.Visible) { cbxRelChildNature.SelectedItem = (RelationshipNature)(short)_intValue; }
                else if (cbxRelUnionNature.Visible) { cbxRelUnionNature.SelectedItem = (RelationshipNature)(short)_intValue; }
                else if (cbxRelStatus.Visible) { cbxRelStatus.SelectedItem = (RelationshipStatus)(short)_intValue; }
                else if (_factTypeList != null && (int)_factTypeList[__FactType].ID == (int)WellknownFactTypeID.FactType_Sex) { __Sex = _intValue; __SearchValue = cbxSex.Text; }
            } catch { }
            try {
                _secondaryFacts = (bool)_json.IncludeAlternateFacts;
                cbxSecondaryFacts.Checked = _secondaryFacts;
            } catch { }
        }

        /// <summary>
        /// Loads fact types into cbxFactTypes and _factTypeList in the same order, then selects the
        /// first entry. _factTypeList is assigned before that selection because the
        /// SelectedIndexChanged cascade reads it. BeginUpdate only holds back painting, so the
        /// cascade still runs inside the update. An empty list would make selecting index 0 throw.
        /// </summary>
        private void InitializeFactTypeList(List<IFactType> factTypeList) {
            _factTypeList = factTypeList;

            cbxFactTypes.BeginUpdate();
            cbxFactTypes.Items.Clear();
            foreach (IFactType factType in factTypeList) {
                cbxFactTypes.Items.Add(factType.ToString());
            }
            // A sorted combo orders items by display text, so the list is put in the same order
            // to keep a combo index valid as a list index.
            if (cbxFactTypes.Sorted) {
                List<IFactType> pool = new List<IFactType>(factTypeList);
                // Each display string claims the first unused fact type with that text, so
                // duplicate labels still map one-to-one. Example: presenter order [Death, Birth]
                // sorts to combo [Birth, Death], and the list is rebuilt as [Birth, Death].
                _factTypeList = cbxFactTypes.Items.Cast<string>().Select(s => { IFactType ft = pool.First(f => f.ToString() == s); pool.Remove(ft); return ft; }).ToList();
            }
            cbxFactTypes.SelectedIndex = 0;
            cbxFactTypes.EndUpdate();
        }

        /// <summary>
        /// Switches to "other" mode. _factTypeList is nulled before the first item is selected
        /// because the cascade checks it; combo positions 0–15 then stand for the entries of
        /// _filterTypes.
        /// </summary>
        private void InitializeOtherList(List<string> otherList) {
            _factTypeList = null;

            cbxFactTypes.BeginUpdate();
            cbxFactTypes.Items.Clear();
            cbxFactTypes.Items.AddRange(otherList.ToArray());
            cbxFactTypes.SelectedIndex = 0;
            cbxFactTypes.EndUpdate();
        }

        /// <summary>
        /// Runs on both check and uncheck and reloads the vital list each time, since it does not
        /// test Checked.
        /// </summary>
        private void rbtnVital_CheckedChanged(object sender, EventArgs e) {
            InitializeFactTypeList(_presenter.GetFactList(true));
        }

        /// <summary>
        /// Sorted is set before loading so InitializeFactTypeList reorders the list to match. It is
        /// turned off again when this radio is unchecked.
        /// </summary>
        private void rbtnFacts_CheckedChanged(object sender, EventArgs e) {
            cbxFactTypes.Sorted = (rbtnFacts.Checked == true ? true : false);
            InitializeFactTypeList(_presenter.GetFactList(false));

            if (rbtnFacts.Checked)
                cbxSecondaryFacts.Visible = true;
        }

        /// <summary>
        /// Shows the secondary-facts checkbox before loading; the fact-type cascade hides it again
        /// for position 0 and positions above 4.
        /// </summary>
        private void rbtnOther_CheckedChanged(object sender, EventArgs e) {
            if (rbtnOther.Checked)
                cbxSecondaryFacts.Visible = true;
            InitializeOtherList(_presenter.GetOtherList());
        }

        /// <summary>
        /// First resets every value control to a default state: text box shown, special combos and
        /// all/any panel hidden, text cleared. It then opens what the selected entry needs, and
        /// ends by selecting the first part, which rebuilds the criteria combo.
        /// </summary>
        private void cbxFactType_SelectedIndexChanged(object sender, EventArgs e) {
            cbxFactTypeInfo.BeginUpdate();

            cbxFactTypeInfo.Items.Clear();

            txtValue.Visible = true;
            cbxSex.Visible = false;
            cbxRelChildNature.Visible = false;
            cbxRelUnionNature.Visible = false;
            cbxRelStatus.Visible = false;
            panelAllAny.Visible = false;
            cbxSecondaryFacts.Visible = true;
            txtValue.Text = "";

            if (_factTypeList != null) {
                cbxFactTypeInfo.Visible = true;
                // A cleared selection falls back to the first fact type before the list is
                // indexed.
                if (cbxFactTypes.SelectedIndex == -1) { cbxFactTypes.SelectedIndex = 0; }
                IFactType factType = _factTypeList[cbxFactTypes.SelectedIndex];
                _factTypeInfoList.Clear();

                // The primary name has no parts to choose, so only "any data" is offered and the
                // all/any panel is shown.
                if ((int)factType.ID == (int)WellknownFactTypeID.FactType_PrimaryName) {
                    cbxFactTypeInfo.Visible = false;
                    panelAllAny.Visible = true;
                }
                else {
                    // Parts come from the fact type's Info flags in Date, Place, Description
                    // order. A type with Date and Place gives items [Date, Place, Any Data] and
                    // list [Date, Place, int.MaxValue].
                    if ((factType.Info & FactTypeInfo.Date) != 0) {
                        cbxFactTypeInfo.Items.Add(GlobalStrings.PeopleFilter_Info_Date);
                        _factTypeInfoList.Add(FactTypeInfo.Date);
                    }
                    if ((factType.Info & FactTypeInfo.Place) != 0) {
                        cbxFactTypeInfo.Items.Add(GlobalStrings.PeopleFilter_Info_Place);
                        _factTypeInfoList.Add(FactTypeInfo.Place);
                    }
                    if ((factType.Info & FactTypeInfo.Description) != 0) {
                        cbxFactTypeInfo.Items.Add(GlobalStrings.PeopleFilter_Info_Desc);
                        _factTypeInfoList.Add(FactTypeInfo.Description);
                    }
                }

                // Always add "Any Data" as an option for FactTypeInfo
                cbxFactTypeInfo.Items.Add(GlobalStrings.PeopleFilter_Info_AnyData);
                // int.MaxValue sets every flag bit; btnOK_Click and DoFilter test for it to mean
                // any data.
                _factTypeInfoList.Add((FactTypeInfo)int.MaxValue);

                // Sex value should be provided by drop down, rather than being text
                if ((int)factType.ID == (int)WellknownFactTypeID.FactType_Sex) {
                    // The value comes from cbxSex instead. Copying its text into the hidden text
                    // box lets txtValue_TextChanged enable OK and gives DoFilter its _value.
                    cbxFactTypeInfo.Visible = false;
                    txtValue.Visible = false;
                    cbxSecondaryFacts.Visible = false;
                    cbxSex.Visible = true;
                    cbxSex.SelectedIndex = 0;
                    txtValue.Text = cbxSex.Text;
                    panelAllAny.Visible = false;
                }
            }
            else {
                // In "other" mode, positions above 4, and position 0 just below, hide the
                // secondary-facts checkbox. A single blank part item gives cbxFactTypeInfo
                // something to select at the end, which still raises the criteria rebuild.
                if (cbxFactTypes.SelectedIndex > 4) { cbxSecondaryFacts.Visible = false; }
                cbxFactTypeInfo.Visible = false;
                panelAllAny.Visible = false;
                cbxFactTypeInfo.Items.Add("");

                if (cbxFactTypes.SelectedIndex == 0) { cbxSecondaryFacts.Visible = false; }
                else if (12 == cbxFactTypes.SelectedIndex) {
                    txtValue.Visible = false;
                    cbxRelUnionNature.Visible = false;
                    cbxRelChildNature.Visible = true;
                    cbxRelChildNature.SelectedIndex = 0;
                    txtValue.Text = cbxRelChildNature.Text;
                }
                else if (13 == cbxFactTypes.SelectedIndex) {
                    txtValue.Visible = false;
                    cbxRelStatus.Visible = true;
                    cbxRelStatus.SelectedIndex = 0;
                    txtValue.Text = cbxRelStatus.Text;
                }
                else if (14 == cbxFactTypes.SelectedIndex) {
                    txtValue.Visible = false;
                    cbxRelChildNature.Visible = false;
                    cbxRelUnionNature.Visible = true;
                    cbxRelUnionNature.SelectedIndex = 0;
                    txtValue.Text = cbxRelUnionNature.Text;
                }
            }

            cbxFactTypeInfo.SelectedIndex = 0; // Updates controls, etc. (Regardless of whether different)

            cbxFactTypeInfo.EndUpdate();
        }
        
        /// <summary>
        /// Rebuilds the criteria for the chosen fact type and part. Each criterion's text and its
        /// FilterCriteria value are added in the same order, since code reads _filterCriteriaList
        /// at the combo's index. Primary name and sex are tested by fact id before the part text,
        /// so those types keep their own criteria whatever part is shown.
        /// </summary>
        private void cbxFactTypeInfo_SelectedIndexChanged(object sender, EventArgs e) {
            cbxFilterCriteria.BeginUpdate();

            cbxFilterCriteria.Items.Clear();
            _filterCriteriaList.Clear();
            if (_factTypeList != null) {
                if ((int)_factTypeList[cbxFactTypes.SelectedIndex].ID == (int)WellknownFactTypeID.FactType_PrimaryName) {
                    cbxFilterCriteria.Items.Add(GlobalStrings.PeopleFilter_Criteria_Contains); // FilterCriteria.Filter_Contains
                    cbxFilterCriteria.Items.Add(GlobalStrings.PeopleFilter_Criteria_DoesNotContain); // Filter_NotContains
                    cbxFilterCriteria.Items.Add(GlobalStrings.PeopleFilter_Criteria_Blank); // Filter_Blank
                    cbxFilterCriteria.Items.Add(GlobalStrings.PeopleFilter_Criteria_NotBlank); // Filter_NotBlank
                    _filterCriteriaList.Add(FilterCriteria.Filter_Contains);
                    _filterCriteriaList.Add(FilterCriteria.Filter_NotContains);
                    _filterCriteriaList.Add(FilterCriteria.Filter_Blank);
                    _filterCriteriaList.Add(FilterCriteria.Filter_NotBlank);

                    panelAllAny.Visible = true;
                    cbxSecondaryFacts.Visible = true;
                }
                else if ((int)_factTypeList[cbxFactTypes.SelectedIndex].ID == (int)WellknownFactTypeID.FactType_Sex) {
                    cbxFilterCriteria.Items.Add(GlobalStrings.PeopleFilter_Criteria_Equal); // FilterCriteria.Filter_Equal
                    cbxFilterCriteria.Items.Add(GlobalStrings.PeopleFilter_Criteria_NotEqual); // Filter_NotEqual
                    _filterCriteriaList.Add(FilterCriteria.Filter_Equal);
                    _filterCriteriaList.Add(FilterCriteria.Filter_NotEqual);

                    panelAllAny.Visible = false;
                    cbxSecondaryFacts.Visible = false;
                }
                else if (cbxFactTypeInfo.Text == GlobalStrings.PeopleFilter_Info_Date) {
                    cbxFilterCriteria.Items.Add(GlobalStrings.PeopleFilter_Criteria_Equal); // FilterCriteria.Filter_Equal
                    cbxFilterCriteria.Items.Add(GlobalStrings.PeopleFilter_Criteria_NotEqual); // Filter_NotEqual
                    cbxFilterCriteria.Items.Add(GlobalStrings.PeopleFilter_Criteria_Before); // Filter_Before
                    cbxFilterCriteria.Items.Add(GlobalStrings.PeopleFilter_Criteria_After); // Filter_After
                    cbxFilterCriteria.Items.Add(GlobalStrings.PeopleFilter_Criteria_Blank); // Filter_Blank
                    cbxFilterCriteria.Items.Add(GlobalStrings.PeopleFilter_Criteria_NotBlank); // Filter_NotBlank
                    cbxFilterCriteria.Items.Add(GlobalStrings.PeopleFilter_Criteria_Contains); // Filter_Contains
                    cbxFilterCriteria.Items.Add(GlobalStrings.PeopleFilter_Criteria_DoesNotContain); // Filter_NotContains
                    _filterCriteriaList.Add(FilterCriteria.Filter_Equal);
                    _filterCriteriaList.Add(FilterCriteria.Filter_NotEqual);
                    _filterCriteriaList.Add(FilterCriteria.Filter_Before);
                    _filterCriteriaList.Add(FilterCriteria.Filter_After);
                    _filterCriteriaList.Add(FilterCriteria.Filter_Blank);
                    _filterCriteriaList.Add(FilterCriteria.Filter_NotBlank);
                    _filterCriteriaList.Add(FilterCriteria.Filter_Contains);
                    _filterCriteriaList.Add(FilterCriteria.Filter_NotContains);

                    panelAllAny.Visible = false;
                    cbxSecondaryFacts.Visible = true;
                }
                else if (cbxFactTypeInfo.Text == GlobalStrings.PeopleFilter_Info_AnyData) {
                    cbxFilterCriteria.Items.Add(GlobalStrings.PeopleFilter_Criteria_Exists); // Filter_Exists
                    cbxFilterCriteria.Items.Add(GlobalStrings.PeopleFilter_Criteria_DoesNotExists); // Filter_NotExists
                    _filterCriteriaList.Add(FilterCriteria.Filter_Exists);
                    _filterCriteriaList.Add(FilterCriteria.Filter_NotExists);

                    cbxSecondaryFacts.Visible = false;
                }
                else if ((int)_factTypeList[cbxFactTypes.SelectedIndex].ID == (int)WellknownFactTypeID.FactType_BirthOrder ||
                    (int)_factTypeList[cbxFactTypes.SelectedIndex].ID == (int)WellknownFactTypeID.FactType_NumberOfSpouses ||
                    (int)_factTypeList[cbxFactTypes.SelectedIndex].ID == (int)WellknownFactTypeID.FactType_NumberOfChildren) {
                    cbxFilterCriteria.Items.Add(GlobalStrings.PeopleFilter_Criteria_Equal); // FilterCriteria.Filter_Equal
                    cbxFilterCriteria.Items.Add(GlobalStrings.PeopleFilter_Criteria_NotEqual); // Filter_NotEqual
                    cbxFilterCriteria.Items.Add(GlobalStrings.PeopleFilter_Criteria_Contains); // FilterCriteria.Filter_Contains
                    cbxFilterCriteria.Items.Add(GlobalStrings.PeopleFilter_Criteria_DoesNotContain); // Filter_NotContains
                    cbxFilterCriteria.Items.Add(GlobalStrings.PeopleFilter_Criteria_Blank); // Filter_Blank
                    cbxFilterCriteria.Items.Add(GlobalStrings.PeopleFilter_Criteria_NotBlank); // Filter_NotBlank
                    _filterCriteriaList.Add(FilterCriteria.Filter_Equal);
                    _filterCriteriaList.Add(FilterCriteria.Filter_NotEqual);
                    _filterCriteriaList.Add(FilterCriteria.Filter_Contains);
                    _filterCriteriaList.Add(FilterCriteria.Filter_NotContains);
                    _filterCriteriaList.Add(FilterCriteria.Filter_Blank);
                    _filterCriteriaList.Add(FilterCriteria.Filter_NotBlank);

                    panelAllAny.Visible = true;
                    cbxSecondaryFacts.Visible = true;
                }
                else {
                    cbxFilterCriteria.Items.Add(GlobalStrings.PeopleFilter_Criteria_Contains); // FilterCriteria.Filter_Contains
                    cbxFilterCriteria.Items.Add(GlobalStrings.PeopleFilter_Criteria_DoesNotContain); // Filter_NotContains
                    cbxFilterCriteria.Items.Add(GlobalStrings.PeopleFilter_Criteria_Blank); // Filter_Blank
                    cbxFilterCriteria.Items.Add(GlobalStrings.PeopleFilter_Criteria_NotBlank); // Filter_NotBlank
                    _filterCriteriaList.Add(FilterCriteria.Filter_Contains);
                    _filterCriteriaList.Add(FilterCriteria.Filter_NotContains);
                    _filterCriteriaList.Add(FilterCriteria.Filter_Blank);
                    _filterCriteriaList.Add(FilterCriteria.Filter_NotBlank);

                    panelAllAny.Visible = true;
                    cbxSecondaryFacts.Visible = true;
                }
            }
            else { // Non-fact
                // In "other" mode the criteria depend on position. 0 offers exists only, 1 date
                // comparisons, 6 and 15 exists only, and 11 number comparisons. 12–14 offer
                // equality on an enum; the rest offer text matching, with exists added for 5 and
                // 9. Position 15 is caught by the 6/15 test before the "11 <" branch.
                if (cbxFactTypes.SelectedIndex == 0) {
                    cbxFilterCriteria.Items.Add(GlobalStrings.PeopleFilter_Criteria_Exists); // Filter_Exists
                    cbxFilterCriteria.Items.Add(GlobalStrings.PeopleFilter_Criteria_DoesNotExists); // Filter_NotExists

                    _filterCriteriaList.Add(FilterCriteria.Filter_Exists);
                    _filterCriteriaList.Add(FilterCriteria.Filter_NotExists);
                }
                else if (1 == cbxFactTypes.SelectedIndex) {
                    cbxFilterCriteria.Items.Add(GlobalStrings.PeopleFilter_Criteria_Equal); // FilterCriteria.Filter_Equal
                    cbxFilterCriteria.Items.Add(GlobalStrings.PeopleFilter_Criteria_NotEqual); // Filter_NotEqual
                    cbxFilterCriteria.Items.Add(GlobalStrings.PeopleFilter_Criteria_Before); // Filter_Before
                    cbxFilterCriteria.Items.Add(GlobalStrings.PeopleFilter_Criteria_After); // Filter_After
                    cbxFilterCriteria.Items.Add(GlobalStrings.PeopleFilter_Criteria_Blank); // Filter_Blank
                    cbxFilterCriteria.Items.Add(GlobalStrings.PeopleFilter_Criteria_NotBlank); // Filter_NotBlank

                    _filterCriteriaList.Add(FilterCriteria.Filter_Equal);
                    _filterCriteriaList.Add(FilterCriteria.Filter_NotEqual);
                    _filterCriteriaList.Add(FilterCriteria.Filter_Before);
                    _filterCriteriaList.Add(FilterCriteria.Filter_After);
                    _filterCriteriaList.Add(FilterCriteria.Filter_Blank);
                    _filterCriteriaList.Add(FilterCriteria.Filter_NotBlank);

                    panelAllAny.Visible = false;
                }
                else if (cbxFactTypes.SelectedIndex == 6 || cbxFactTypes.SelectedIndex == 15) {
                    cbxFilterCriteria.Items.Add(GlobalStrings.PeopleFilter_Criteria_Exists); // Filter_Exists
                    cbxFilterCriteria.Items.Add(GlobalStrings.PeopleFilter_Criteria_DoesNotExists); // Filter_NotExists

                    _filterCriteriaList.Add(FilterCriteria.Filter_Exists);
                    _filterCriteriaList.Add(FilterCriteria.Filter_NotExists);
                }
                else if (cbxFactTypes.SelectedIndex == 11) {
                    cbxFilterCriteria.Items.Add(GlobalStrings.PeopleFilter_Criteria_Equal); // FilterCriteria.Filter_Equal
                    cbxFilterCriteria.Items.Add(GlobalStrings.PeopleFilter_Criteria_NotEqual); // Filter_NotEqual
                    cbxFilterCriteria.Items.Add(GlobalStrings.PeopleFilter_Criteria_LessThan); // Filter_Less_Than
                    cbxFilterCriteria.Items.Add(GlobalStrings.PeopleFilter_Criteria_GreaterThan); // Filter_Greater_Than
                    _filterCriteriaList.Add(FilterCriteria.Filter_Equal);
                    _filterCriteriaList.Add(FilterCriteria.Filter_NotEqual);
                    _filterCriteriaList.Add(FilterCriteria.Filter_Less_Than);
                    _filterCriteriaList.Add(FilterCriteria.Filter_Greater_Than);
                }
                else if (11 < cbxFactTypes.SelectedIndex) {
                    cbxFilterCriteria.Items.Add(GlobalStrings.PeopleFilter_Criteria_Equal); // FilterCriteria.Filter_Equal
                    cbxFilterCriteria.Items.Add(GlobalStrings.PeopleFilter_Criteria_NotEqual); // Filter_NotEqual

                    _filterCriteriaList.Add(FilterCriteria.Filter_Equal);
                    _filterCriteriaList.Add(FilterCriteria.Filter_NotEqual);

                    panelAllAny.Visible = false;
                }
                else {
                    if (cbxFactTypes.SelectedIndex == 9 || cbxFactTypes.SelectedIndex == 5) {
                        cbxFilterCriteria.Items.Add(GlobalStrings.PeopleFilter_Criteria_Exists); // Filter_Exists
                        cbxFilterCriteria.Items.Add(GlobalStrings.PeopleFilter_Criteria_DoesNotExists); // Filter_NotExists
                        _filterCriteriaList.Add(FilterCriteria.Filter_Exists);
                        _filterCriteriaList.Add(FilterCriteria.Filter_NotExists);
                    }
                    cbxFilterCriteria.Items.Add(GlobalStrings.PeopleFilter_Criteria_Contains); // FilterCriteria.Filter_Contains
                    cbxFilterCriteria.Items.Add(GlobalStrings.PeopleFilter_Criteria_DoesNotContain); // Filter_NotContains
                    _filterCriteriaList.Add(FilterCriteria.Filter_Contains);
                    _filterCriteriaList.Add(FilterCriteria.Filter_NotContains);

                    panelAllAny.Visible = true;
                }
            }
            // Selecting the first criterion raises cbxFilterCriteria_SelectedIndexChanged, which
            // sets the value and OK controls.
            cbxFilterCriteria.SelectedIndex = 0;
            cbxFilterCriteria.EndUpdate();
        }

        /// <summary>
        /// Criteria that need no value (blank, not blank, exists, not exists) clear and disable the
        /// value box and the all/any panel, tested by display text. The end of this method enables
        /// OK for those criteria, which also covers text that was already empty, when no
        /// TextChanged fires.
        /// </summary>
        private void cbxFilterCriteria_SelectedIndexChanged(object sender, EventArgs e) {
            bool value = true;

            if (cbxFilterCriteria.Text.Equals(GlobalStrings.PeopleFilter_Criteria_Blank) ||
                cbxFilterCriteria.Text.Equals(GlobalStrings.PeopleFilter_Criteria_NotBlank) ||
                cbxFilterCriteria.Text.Equals(GlobalStrings.PeopleFilter_Criteria_Exists) ||
                cbxFilterCriteria.Text.Equals(GlobalStrings.PeopleFilter_Criteria_DoesNotExists)) {
                txtValue.Text = "";
                value = false;
            }
            
            txtValue.Enabled = value;
            lblValue.Enabled = value;
            panelAllAny.Enabled = value;

            if (value) {
                // At fact-type positions 61 and 66, equal and not equal also disable the all/any
                // panel.
                if (cbxFactTypes.SelectedIndex == 61 || cbxFactTypes.SelectedIndex == 66) {
                    if (cbxFilterCriteria.Text.Equals(GlobalStrings.PeopleFilter_Criteria_Equal) ||
                        cbxFilterCriteria.Text.Equals(GlobalStrings.PeopleFilter_Criteria_NotEqual)) {
                        panelAllAny.Enabled = false;
                    }
                }
            }

            if (cbxFilterCriteria.SelectedIndex == -1) { cbxFilterCriteria.SelectedIndex = 0; } // default
            if (_filterCriteriaList[cbxFilterCriteria.SelectedIndex] == FilterCriteria.Filter_NotBlank ||
                _filterCriteriaList[cbxFilterCriteria.SelectedIndex] == FilterCriteria.Filter_Blank ||
                _filterCriteriaList[cbxFilterCriteria.SelectedIndex] == FilterCriteria.Filter_NotExists ||
                _filterCriteriaList[cbxFilterCriteria.SelectedIndex] == FilterCriteria.Filter_Exists) {
                btnOK.Enabled = true;
            }
        }

        /// <summary>
        /// Each value combo mirrors its text into the hidden text box, which stays the one source
        /// for OK enabling and for _value.
        /// </summary>
        private void cbxSex_SelectedIndexChanged(object sender, EventArgs e) {
            txtValue.Text = cbxSex.Text;
        }

        private void cbxRelUnionNature_SelectedIndexChanged(object sender, EventArgs e) {
            txtValue.Text = cbxRelUnionNature.Text;
        }

        private void cbxRelChildNature_SelectedIndexChanged(object sender, EventArgs e) {
            txtValue.Text = cbxRelChildNature.Text;
        }

        private void cbxRelStatus_SelectedIndexChanged(object sender, EventArgs e) {
            txtValue.Text = cbxRelStatus.Text;
        }

        /// <summary>
        /// The button's DialogResult is OK, so the form closes after this handler unless DoFilter's
        /// validation sets DialogResult back to None. Selections are copied into fields and _json,
        /// the filter runs, and Value is saved last.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e) {
            // Parse input
            if (cbxFactTypeInfo.SelectedIndex > -1
                && cbxFactTypes.SelectedIndex > -1
                && cbxFilterCriteria.SelectedIndex > -1) {

                // "Any data" must be tested first: int.MaxValue also contains the Date, Place and
                // Description bits, so a Date test first would match it. FactTypeInfo is saved
                // only while the part combo is shown.
                _info = _factTypeInfoList[cbxFactTypeInfo.SelectedIndex];
                if (cbxFactTypeInfo.Visible) {
                    if (((int)_info & int.MaxValue) == int.MaxValue) { _json.FactTypeInfo = (int)FilterFactTypeInfo.AnyData; }
                    else if (((int)_info & (int)FactTypeInfo.Date) == (int)FactTypeInfo.Date) { _json.FactTypeInfo = (int)FilterFactTypeInfo.Date; }
                    else if (((int)_info & (int)FactTypeInfo.Place) == (int)FactTypeInfo.Place) { _json.FactTypeInfo = (int)FilterFactTypeInfo.Place; }
                    else if (((int)_info & (int)FactTypeInfo.Description) == (int)FactTypeInfo.Description) { _json.FactTypeInfo = (int)FilterFactTypeInfo.Description; }
                }

                // The criterion comes from the parallel list at the combo's index, not from the
                // combo text.
                _criteria = _filterCriteriaList[cbxFilterCriteria.SelectedIndex];
                _json.Conditions = (int)_criteria;

                // Matched by label against the selected text; it is null in "other" mode.
                _type = _factTypeList?.FirstOrDefault(ft => ft.Label == cbxFactTypes.SelectedItem as string);
                // A disabled text box means a no-value criterion, so an empty value is sent.
                _value = txtValue.Enabled ? txtValue.Text : "";
                _all = rbtnAll.Checked;
                // rbtnAll reports disabled while panelAllAny is disabled, so MatchAll is saved
                // only when the choice applied.
                if (rbtnAll.Enabled) { _json.MatchAll = _all; }

                // Positions follow _filterTypes; a position outside 0–15 throws.
                if (_factTypeList == null) {   // Must be an 'Other...'
                    _selectedFactType = cbxFactTypes.SelectedIndex;
                    switch (_selectedFactType) {
                        case 0: { _json.Type = FilterType.FactType; break; }
                        case 1: { _json.Type = FilterType.AllDates; break; }
                        case 2: { _json.Type = FilterType.AllReasons; break; }
                        case 3: { _json.Type = FilterType.AllPlaces; break;  }
                        case 4: { _json.Type = FilterType.AllDescriptions; break; }
                        case 5: { _json.Type = FilterType.AllNotes; break; }
                        case 6: { _json.Type = FilterType.AllMedia; break; }
                        case 7: { _json.Type = FilterType.MediaInfo; break;  }
                        case 8: { _json.Type = FilterType.MediaNote; break; }
                        case 9: { _json.Type = FilterType.SourceInfo; break; }
                        case 10: { _json.Type = FilterType.SourceNote; break; }
                        case 11: { _json.Type = FilterType.ManyPersons_SpouseCount; break; }
                        case 12: { _json.Type = FilterType.ChildRelNature; break; }
                        case 13: { _json.Type = FilterType.Family_Status; break; }
                        case 14: { _json.Type = FilterType.UnionRelNature; break; }
                        case 15: { _json.Type = FilterType.StickyNotes; break; }
                        default: throw new Exception();
                    }
                }
                else {
                    // In fact mode _selectedFactType holds the fact type id, not a combo position.
                    _selectedFactType = (int)(_type?.ID ?? 0);
                    _json.FactType = (int)_type.ID;
                    // Vital and all-facts modes are told apart only by the radio.
                    _json.Type = rbtnFacts.Checked ? (int)FilterType.AllFields : (int)FilterType.ManyPersons_IsFamily;
                }

                _vital = rbtnVital.Checked;
            }

            // Taken from whichever value combo is shown: enum items are cast back to their number,
            // and sex uses the combo index. With none shown the field stays 0 and PredefinedValue
            // in _json is left unchanged.
            _intValue = 0;
            if (cbxRelChildNature.Visible) {
                _intValue = (int)(RelationshipNature)cbxRelChildNature.SelectedItem;
                _json.PredefinedValue = _intValue;
            }
            else if (cbxRelUnionNature.Visible) {
                _intValue = (int)(RelationshipNature)cbxRelUnionNature.SelectedItem;
                _json.PredefinedValue = _intValue;
            }
            else if (cbxRelStatus.Visible) {
                _intValue = (int)(RelationshipStatus)cbxRelStatus.SelectedItem;
                _json.PredefinedValue = _intValue;
            }
            else if (cbxSex.Visible) {
                _intValue = __Sex;
                _json.PredefinedValue = _intValue;
            }

            // Saved as false whenever the checkbox is hidden.
            _secondaryFacts = cbxSecondaryFacts.Visible ? cbxSecondaryFacts.Checked : false;
            _json.IncludeAlternateFacts = _secondaryFacts;

            // Wait cursor while the presenter filters.
            Cursor.Current = Cursors.WaitCursor; // extra time for filtering results
            DoFilter();
            Cursor.Current = Cursors.WaitCursor;

            // Saved after DoFilter so _json holds any rewritten value, such as the sex digit or a
            // parsed date's text.
            _json.Value = _value;
        }

        /// <summary>
        /// Turns the stored selections into one presenter call. Place and Date pick their parts,
        /// int.MaxValue picks Both, and anything else, such as Description, stays Filter_Value. A
        /// validation failure returns without filtering. Other exceptions are written to the People
        /// trace source and not rethrown.
        /// </summary>
        private void DoFilter() {
            try {
                // Parse Date: When neither date nor place info is included with list of fact types, won't have place info.
                IDate type = null;
                FilterPart part = FilterPart.Filter_Value;
                if (FactTypeInfo.Place == _info) {
                    part = FilterPart.Filter_Place;
                }
                if (FactTypeInfo.Date == _info) {
                    part = FilterPart.Filter_Date;
                }
                if ((int)_info == int.MaxValue) {
                    part = FilterPart.Both;
                }

                // The sex filter is sent as the position of the text in cbxSex: Male "0", Female
                // "1", anything else "2".
                if (_type != null && (int)_type.ID == (int)WellknownFactTypeID.FactType_Sex) {
                    if (_value.Equals(SexFormatInfo.Format(Sex.Male))) {
                        _value = "0";
                    }
                    else if (_value.Equals(SexFormatInfo.Format(Sex.Female))) {
                        _value = "1";
                    }
                    else {
                        _value = "2";
                    }
                }
                
                if (_factTypeList != null) {
                    // Contains and not-contains match the date as text, so only the other criteria
                    // need a parsed date; the parsed date's text then replaces the typed value.
                    if (FactTypeInfo.Date == _info && !string.IsNullOrEmpty(_value) && txtValue.Enabled &&
                        _criteria != FilterCriteria.Filter_Contains && _criteria != FilterCriteria.Filter_NotContains) {
                        type = ValidateSearchDate(_value);
                        if (type == null) { return; }
                        _value = type.ToString();
                    }
                    // Vital mode with a date or place part goes through BuildVitalFilter; vital
                    // with the value part, and all-facts mode, use RunFactFilter.
                    if (_vital && part != FilterPart.Filter_Value) { // BMD
                        _presenter.BuildVitalFilter(_type, part, _info, _criteria, _value, type, _all, _secondaryFacts);
                    }
                    else {
                        _presenter.RunFactFilter(_type, part, _info, _criteria, _value, type, _all, _secondaryFacts);
                    }
                }
                else { // Other...
                    // In "other" mode the presenter call is chosen by combo position, matching
                    // _filterTypes; position 0 filters on both parts.
                    if (_selectedFactType == 0) {
                        _presenter.RunFactFilter(_type, FilterPart.Both, _info, _criteria, _value, type, _all, _secondaryFacts);
                    }
                    // Blank and not blank disable the text box, so no date is parsed for them.
                    if (_selectedFactType == 1) {
                        if (txtValue.Enabled) {
                            type = ValidateSearchDate(_value);
                            if (type == null) { return; }
                            _value = type.ToString();
                        }
                        _presenter.RunFactFilter(_type, FilterPart.Filter_Date, _info, _criteria, _value, type, _all, _secondaryFacts);
                    }
                    else if (_selectedFactType == 2) {
                        // Position 2 runs the value part and the place part together as one
                        // two-entry filter.
                        System.Collections.Generic.List<PersonFilterParameters> factList 
                            = new List<PersonFilterParameters>(2) {
                            _presenter.BuildFactFilterParams(_type, FilterPart.Filter_Value, _info, _criteria, _value, type, _all, _secondaryFacts),
                            _presenter.BuildFactFilterParams(_type, FilterPart.Filter_Place, _info, _criteria, _value, type, _all, _secondaryFacts)
                        };

                        _presenter.RunFactFilter(factList);
                    }
                    else if (_selectedFactType == 3) { // place
                        _presenter.RunFactFilter(_type, FilterPart.Filter_Place, _info, _criteria, _value, type, _all, _secondaryFacts);
                    }
                    else if (_selectedFactType == 4) { // value
                        _presenter.RunFactFilter(_type, FilterPart.Filter_Value, _info, _criteria, _value, type, _all, _secondaryFacts);
                    }
                    else if (_selectedFactType == 5) { //notes
                        _presenter.BuildAllNoteFilter(_criteria, _value, _all);
                    }
                    else if (_selectedFactType == 6) { //Media (Photo)
                        _presenter.BuildAllMediaFilter(_criteria, _value, _all, FilterPart.Filter_MediaPhoto);
                    }
                    else if (_selectedFactType == 7) { //Media (Audio)
                        _presenter.BuildAllMediaFilter(_criteria, _value, _all, FilterPart.Filter_MediaAudio);
                    }
                    else if (_selectedFactType == 8) { //Media (Document)
                        _presenter.BuildAllMediaFilter(_criteria, _value, _all, FilterPart.Filter_MediaDocument);
                    }
                    else if (_selectedFactType == 9) { // Sources
                        _presenter.BuildAllSourceFilter(_criteria, _value, _all, true);
                    }
                    else if (_selectedFactType == 10) { // Sources
                        _presenter.BuildAllSourceFilter(_criteria, _value, _all, false);
                    }
                    else if (_selectedFactType == 11) { // family
                        // Spouse count needs a number; when parsing fails, -1 comes back and no
                        // filter is built.
                        _intValue = ValidateNumber(_value);
                        if (_intValue != -1) {
                            _presenter.BuildAllRelationshipFilter(_criteria, _intValue, FilterPart.Filter_RelationshipCount);
                        }
                    }
                    else if (_selectedFactType == 12) { // family
                        // Positions 12–14 use the enum number stored in _intValue by btnOK_Click.
                        _presenter.BuildAllRelationshipFilter(_criteria, _intValue, FilterPart.Filter_RelationshipChildNature);
                    }
                    else if (_selectedFactType == 13) { // family
                        _presenter.BuildAllRelationshipFilter(_criteria, _intValue, FilterPart.Filter_RelationshipStatus);
                    }
                    else if (_selectedFactType == 14) { // family
                        _presenter.BuildAllRelationshipFilter(_criteria, _intValue, FilterPart.Filter_RelationshipUnionNature);
                    }
                    else if (_selectedFactType == 15) {
                        _presenter.BuildAllStickyNoteFilter(_criteria, _value, _all);
                    }
                }

            }
            catch (Exception x) {
                new TraceSource("People").TraceInformation("Error applying filter: {0}", x.Message);
            }
        }

        /// <summary>
        /// Returns the parsed integer, or -1 after telling the user and keeping the dialog open;
        /// "3" gives 3, "three" gives -1.
        /// </summary>
        private int ValidateNumber(string value) {
            int result = -1;
            try {
                result = Int32.Parse(value);
            }
            catch (Exception) { // User entered non-numeric input
                string message = string.Format(GlobalStrings.PeopleFilter_InvalidNumber, value);
                string title = GlobalStrings.PeopleFilter_InvalidNumberTitle;
                MessageBox.Show(message, title, MessageBoxButtons.OK);
                result = -1; // Invalid
                txtValue.Focus();
                this.DialogResult = DialogResult.None; // Don't close form
            }
            return result;
        }

        /// <summary>
        /// Parses a search date with DateAuthority. A range (double date) asks the user: Yes keeps
        /// the range's end and writes it back to the text box, No returns null. An unparsed or
        /// thrown case shows the invalid-date message, focuses the text box, keeps the dialog open
        /// and returns null.
        /// </summary>
        private IDate ValidateSearchDate(string value) {
            IDate type = null;

            try {
                DateAuthority authority = new DateAuthority();
                authority.ParseFailure += new EventHandler<DateParseEventArgs>(authority_ParseFailure);
                type = authority.ParseDate(value);

                if (type != null && type is IRange<IDate>) {
                    // Handle double-dates and prompt for which one to use
                    IRange<IDate> rangeDate = (IRange<IDate>)type;
                    // The message shows the range's end, which is the date used on Yes.
                    string message = string.Format(GlobalStrings.PeopleFilter_DoubleDate, rangeDate.End);
                    string title = GlobalStrings.PeopleFilter_InvalidDate_Title;
                    if (DialogResult.No == MessageBox.Show(message, title, MessageBoxButtons.YesNo)) {
                        type = null;
                        txtValue.Focus();
                        this.DialogResult = DialogResult.None; // Don't close form
                    }
                    else {
                        type = rangeDate.End as IDate;
                        txtValue.Text = type.ToString();
                    }
                }
                else if (type == null) { // Tell the user the date could not be parsed
                    string message = string.Format(GlobalStrings.PeopleFilter_InvalidDate, value);
                    string title = GlobalStrings.PeopleFilter_InvalidDate_Title;
                    MessageBox.Show(message, title, MessageBoxButtons.OK);
                    txtValue.Focus();
                    this.DialogResult = DialogResult.None; // Don't close form
                }
            }
            catch (DateParseException) {
                string message = string.Format(GlobalStrings.PeopleFilter_InvalidDate, value);
                string title = GlobalStrings.PeopleFilter_InvalidDate_Title;
                MessageBox.Show(message, title, MessageBoxButtons.OK);
                type = null;
                txtValue.Focus();
                this.DialogResult = DialogResult.None; // Don't close form
            }

            return type;
        }

        private void authority_ParseFailure(object sender, DateParseEventArgs e) {
            // Just overriding default behavior
        }
        
        /// <summary>
        /// OK needs some text, except for criteria that take no value. With criterion Blank and
        /// empty text OK stays enabled; with Contains and empty text it is disabled.
        /// </summary>
        private void txtValue_TextChanged(object sender, EventArgs e) {
            btnOK.Enabled = txtValue.Text.Length == 0 ? false : true;

            if (!btnOK.Enabled) {
                if (cbxFilterCriteria.SelectedIndex == -1) { cbxFilterCriteria.SelectedIndex = 0; } // default
                if (_filterCriteriaList[cbxFilterCriteria.SelectedIndex] == FilterCriteria.Filter_NotBlank ||
                    _filterCriteriaList[cbxFilterCriteria.SelectedIndex] == FilterCriteria.Filter_Blank ||
                    _filterCriteriaList[cbxFilterCriteria.SelectedIndex] == FilterCriteria.Filter_NotExists ||
                    _filterCriteriaList[cbxFilterCriteria.SelectedIndex] == FilterCriteria.Filter_Exists) {
                    btnOK.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Uses the help file set in the constructor and the form's own keyword and navigator.
        /// </summary>
        private void btnHelp_Click(object sender, EventArgs e) {
            Shared.HelpUtility.ShowHelp(helpProvider.HelpNamespace, helpProvider.GetHelpNavigator(this),
                                        helpProvider.GetHelpKeyword(this));
        }

        /// <summary>
        /// The presenter is disposed with the form, along with the designer's components.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (_presenter != null) { _presenter.Dispose(); }
                if (components != null) { components.Dispose(); }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: btnOK returns OK and is the accept button, btnCancel is the cancel
        /// button, and rbtnVital and rbtnAll start checked. rbtnVital is checked before its
        /// CheckedChanged handler is attached, so no list load runs here while no presenter exists
        /// yet. The three resource items placed in cbxFactTypeInfo are cleared on the first
        /// fact-type selection.
        /// </summary>
        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PeopleFilterInOutDialog));
            this.btnOK = new Button();
            this.btnHelp = new Button();
            this.btnCancel = new Button();
            this.cbxFactTypes = new ComboBox();
            this.txtValue = new TextBox();
            this.lblFactType = new Label();
            this.rbtnVital = new RadioButton();
            this.lblValue = new Label();
            this.rbtnFacts = new RadioButton();
            this.rbtnOther = new RadioButton();
            this.cbxFilterCriteria = new ComboBox();
            this.cbxFactTypeInfo = new ComboBox();
            this.cbxSex = new ComboBox();
            this.rbtnAll = new RadioButton();
            this.rbtnAny = new RadioButton();
            this.panelAllAny = new Panel();
            this.panelFacts = new Panel();
            this.cbxRelUnionNature = new ComboBox();
            this.cbxRelChildNature = new ComboBox();
            this.cbxRelStatus = new ComboBox();
            this.label1 = new Label();
            this.label2 = new Label();
            this.helpProvider = new HelpProvider();
            this.cbxSecondaryFacts = new CheckBox();
            this.panelAllAny.SuspendLayout();
            this.panelFacts.SuspendLayout();
            this.SuspendLayout();

            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.DialogResult = DialogResult.OK;
            this.helpProvider.SetHelpKeyword(this.btnOK, resources.GetString("btnOK.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.btnOK, (HelpNavigator)resources.GetObject("btnOK.HelpNavigator"));
            this.helpProvider.SetHelpString(this.btnOK, resources.GetString("btnOK.HelpString"));
            this.btnOK.Name = "btnOK";
            this.helpProvider.SetShowHelp(this.btnOK, (bool)resources.GetObject("btnOK.ShowHelp"));
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);

            resources.ApplyResources(this.btnHelp, "btnHelp");
            this.helpProvider.SetHelpKeyword(this.btnHelp, resources.GetString("btnHelp.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.btnHelp, (HelpNavigator)resources.GetObject("btnHelp.HelpNavigator"));
            this.helpProvider.SetHelpString(this.btnHelp, resources.GetString("btnHelp.HelpString"));
            this.btnHelp.Name = "btnHelp";
            this.helpProvider.SetShowHelp(this.btnHelp, (bool)resources.GetObject("btnHelp.ShowHelp"));
            this.btnHelp.UseVisualStyleBackColor = true;
            this.btnHelp.Click += new EventHandler(this.btnHelp_Click);

            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.helpProvider.SetHelpKeyword(this.btnCancel, resources.GetString("btnCancel.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.btnCancel, (HelpNavigator)resources.GetObject("btnCancel.HelpNavigator"));
            this.helpProvider.SetHelpString(this.btnCancel, resources.GetString("btnCancel.HelpString"));
            this.btnCancel.Name = "btnCancel";
            this.helpProvider.SetShowHelp(this.btnCancel, (bool)resources.GetObject("btnCancel.ShowHelp"));
            this.btnCancel.UseVisualStyleBackColor = true;

            resources.ApplyResources(this.cbxFactTypes, "cbxFactTypes");
            this.cbxFactTypes.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbxFactTypes.FormattingEnabled = true;
            this.helpProvider.SetHelpKeyword(this.cbxFactTypes, resources.GetString("cbxFactTypes.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.cbxFactTypes, (HelpNavigator)resources.GetObject("cbxFactTypes.HelpNavigator"));
            this.helpProvider.SetHelpString(this.cbxFactTypes, resources.GetString("cbxFactTypes.HelpString"));
            this.cbxFactTypes.Name = "cbxFactTypes";
            this.helpProvider.SetShowHelp(this.cbxFactTypes, (bool)resources.GetObject("cbxFactTypes.ShowHelp"));
            this.cbxFactTypes.SelectedIndexChanged += new EventHandler(this.cbxFactType_SelectedIndexChanged);

            resources.ApplyResources(this.txtValue, "txtValue");
            this.helpProvider.SetHelpKeyword(this.txtValue, resources.GetString("txtValue.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.txtValue, (HelpNavigator)resources.GetObject("txtValue.HelpNavigator"));
            this.helpProvider.SetHelpString(this.txtValue, resources.GetString("txtValue.HelpString"));
            this.txtValue.Name = "txtValue";
            this.helpProvider.SetShowHelp(this.txtValue, (bool)resources.GetObject("txtValue.ShowHelp"));
            this.txtValue.TextChanged += new EventHandler(this.txtValue_TextChanged);

            resources.ApplyResources(this.lblFactType, "lblFactType");
            this.helpProvider.SetHelpKeyword(this.lblFactType, resources.GetString("lblFactType.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.lblFactType, (HelpNavigator)resources.GetObject("lblFactType.HelpNavigator"));
            this.helpProvider.SetHelpString(this.lblFactType, resources.GetString("lblFactType.HelpString"));
            this.lblFactType.Name = "lblFactType";
            this.helpProvider.SetShowHelp(this.lblFactType, (bool)resources.GetObject("lblFactType.ShowHelp"));

            resources.ApplyResources(this.rbtnVital, "rbtnVital");
            this.rbtnVital.Checked = true;
            this.helpProvider.SetHelpKeyword(this.rbtnVital, resources.GetString("rbtnVital.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.rbtnVital, (HelpNavigator)resources.GetObject("rbtnVital.HelpNavigator"));
            this.helpProvider.SetHelpString(this.rbtnVital, resources.GetString("rbtnVital.HelpString"));
            this.rbtnVital.Name = "rbtnVital";
            this.helpProvider.SetShowHelp(this.rbtnVital, (bool)resources.GetObject("rbtnVital.ShowHelp"));
            this.rbtnVital.TabStop = true;
            this.rbtnVital.UseVisualStyleBackColor = true;
            this.rbtnVital.CheckedChanged += new EventHandler(this.rbtnVital_CheckedChanged);

            resources.ApplyResources(this.lblValue, "lblValue");
            this.helpProvider.SetHelpKeyword(this.lblValue, resources.GetString("lblValue.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.lblValue, (HelpNavigator)resources.GetObject("lblValue.HelpNavigator"));
            this.helpProvider.SetHelpString(this.lblValue, resources.GetString("lblValue.HelpString"));
            this.lblValue.Name = "lblValue";
            this.helpProvider.SetShowHelp(this.lblValue, (bool)resources.GetObject("lblValue.ShowHelp"));

            resources.ApplyResources(this.rbtnFacts, "rbtnFacts");
            this.helpProvider.SetHelpKeyword(this.rbtnFacts, resources.GetString("rbtnFacts.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.rbtnFacts, (HelpNavigator)resources.GetObject("rbtnFacts.HelpNavigator"));
            this.helpProvider.SetHelpString(this.rbtnFacts, resources.GetString("rbtnFacts.HelpString"));
            this.rbtnFacts.Name = "rbtnFacts";
            this.helpProvider.SetShowHelp(this.rbtnFacts, (bool)resources.GetObject("rbtnFacts.ShowHelp"));
            this.rbtnFacts.UseVisualStyleBackColor = true;
            this.rbtnFacts.CheckedChanged += new EventHandler(this.rbtnFacts_CheckedChanged);

            resources.ApplyResources(this.rbtnOther, "rbtnOther");
            this.helpProvider.SetHelpKeyword(this.rbtnOther, resources.GetString("rbtnOther.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.rbtnOther, (HelpNavigator)resources.GetObject("rbtnOther.HelpNavigator"));
            this.helpProvider.SetHelpString(this.rbtnOther, resources.GetString("rbtnOther.HelpString"));
            this.rbtnOther.Name = "rbtnOther";
            this.helpProvider.SetShowHelp(this.rbtnOther, (bool)resources.GetObject("rbtnOther.ShowHelp"));
            this.rbtnOther.UseVisualStyleBackColor = true;
            this.rbtnOther.CheckedChanged += new EventHandler(this.rbtnOther_CheckedChanged);

            resources.ApplyResources(this.cbxFilterCriteria, "cbxFilterCriteria");
            this.cbxFilterCriteria.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbxFilterCriteria.FormattingEnabled = true;
            this.helpProvider.SetHelpKeyword(this.cbxFilterCriteria, resources.GetString("cbxFilterCriteria.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.cbxFilterCriteria, (HelpNavigator)resources.GetObject("cbxFilterCriteria.HelpNavigator"));
            this.helpProvider.SetHelpString(this.cbxFilterCriteria, resources.GetString("cbxFilterCriteria.HelpString"));
            this.cbxFilterCriteria.Name = "cbxFilterCriteria";
            this.helpProvider.SetShowHelp(this.cbxFilterCriteria, (bool)resources.GetObject("cbxFilterCriteria.ShowHelp"));
            this.cbxFilterCriteria.SelectedIndexChanged += new EventHandler(this.cbxFilterCriteria_SelectedIndexChanged);

            resources.ApplyResources(this.cbxFactTypeInfo, "cbxFactTypeInfo");
            this.cbxFactTypeInfo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbxFactTypeInfo.FormattingEnabled = true;
            this.helpProvider.SetHelpKeyword(this.cbxFactTypeInfo, resources.GetString("cbxFactTypeInfo.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.cbxFactTypeInfo, (HelpNavigator)resources.GetObject("cbxFactTypeInfo.HelpNavigator"));
            this.helpProvider.SetHelpString(this.cbxFactTypeInfo, resources.GetString("cbxFactTypeInfo.HelpString"));
            this.cbxFactTypeInfo.Items.AddRange(new object[] {
                resources.GetString("cbxFactTypeInfo.Items"),
                resources.GetString("cbxFactTypeInfo.Items1"),
                resources.GetString("cbxFactTypeInfo.Items2")});
            this.cbxFactTypeInfo.Name = "cbxFactTypeInfo";
            this.helpProvider.SetShowHelp(this.cbxFactTypeInfo, (bool)resources.GetObject("cbxFactTypeInfo.ShowHelp"));
            this.cbxFactTypeInfo.SelectedIndexChanged += new EventHandler(this.cbxFactTypeInfo_SelectedIndexChanged);

            resources.ApplyResources(this.cbxSex, "cbxSex");
            this.cbxSex.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbxSex.FormattingEnabled = true;
            this.helpProvider.SetHelpKeyword(this.cbxSex, resources.GetString("cbxSex.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.cbxSex, (HelpNavigator)resources.GetObject("cbxSex.HelpNavigator"));
            this.helpProvider.SetHelpString(this.cbxSex, resources.GetString("cbxSex.HelpString"));
            this.cbxSex.Name = "cbxSex";
            this.helpProvider.SetShowHelp(this.cbxSex, (bool)resources.GetObject("cbxSex.ShowHelp"));
            this.cbxSex.SelectedIndexChanged += new EventHandler(this.cbxSex_SelectedIndexChanged);

            resources.ApplyResources(this.rbtnAll, "rbtnAll");
            this.rbtnAll.Checked = true;
            this.helpProvider.SetHelpKeyword(this.rbtnAll, resources.GetString("rbtnAll.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.rbtnAll, (HelpNavigator)resources.GetObject("rbtnAll.HelpNavigator"));
            this.helpProvider.SetHelpString(this.rbtnAll, resources.GetString("rbtnAll.HelpString"));
            this.rbtnAll.Name = "rbtnAll";
            this.helpProvider.SetShowHelp(this.rbtnAll, (bool)resources.GetObject("rbtnAll.ShowHelp"));
            this.rbtnAll.TabStop = true;
            this.rbtnAll.UseVisualStyleBackColor = true;

            resources.ApplyResources(this.rbtnAny, "rbtnAny");
            this.helpProvider.SetHelpKeyword(this.rbtnAny, resources.GetString("rbtnAny.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.rbtnAny, (HelpNavigator)resources.GetObject("rbtnAny.HelpNavigator"));
            this.helpProvider.SetHelpString(this.rbtnAny, resources.GetString("rbtnAny.HelpString"));
            this.rbtnAny.Name = "rbtnAny";
            this.helpProvider.SetShowHelp(this.rbtnAny, (bool)resources.GetObject("rbtnAny.ShowHelp"));
            this.rbtnAny.UseVisualStyleBackColor = true;

            resources.ApplyResources(this.panelAllAny, "panelAllAny");
            this.panelAllAny.Controls.Add(this.rbtnAll);
            this.panelAllAny.Controls.Add(this.rbtnAny);
            this.helpProvider.SetHelpKeyword(this.panelAllAny, resources.GetString("panelAllAny.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.panelAllAny, (HelpNavigator)resources.GetObject("panelAllAny.HelpNavigator"));
            this.helpProvider.SetHelpString(this.panelAllAny, resources.GetString("panelAllAny.HelpString"));
            this.panelAllAny.Name = "panelAllAny";
            this.helpProvider.SetShowHelp(this.panelAllAny, (bool)resources.GetObject("panelAllAny.ShowHelp"));

            resources.ApplyResources(this.panelFacts, "panelFacts");
            this.panelFacts.Controls.Add(this.rbtnVital);
            this.panelFacts.Controls.Add(this.rbtnFacts);
            this.panelFacts.Controls.Add(this.rbtnOther);
            this.helpProvider.SetHelpKeyword(this.panelFacts, resources.GetString("panelFacts.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.panelFacts, (HelpNavigator)resources.GetObject("panelFacts.HelpNavigator"));
            this.helpProvider.SetHelpString(this.panelFacts, resources.GetString("panelFacts.HelpString"));
            this.panelFacts.Name = "panelFacts";
            this.helpProvider.SetShowHelp(this.panelFacts, (bool)resources.GetObject("panelFacts.ShowHelp"));

            resources.ApplyResources(this.cbxRelUnionNature, "cbxRelUnionNature");
            this.cbxRelUnionNature.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbxRelUnionNature.FormattingEnabled = true;
            this.helpProvider.SetHelpKeyword(this.cbxRelUnionNature, resources.GetString("cbxRelUnionNature.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.cbxRelUnionNature, (HelpNavigator)resources.GetObject("cbxRelUnionNature.HelpNavigator"));
            this.helpProvider.SetHelpString(this.cbxRelUnionNature, resources.GetString("cbxRelUnionNature.HelpString"));
            this.cbxRelUnionNature.Name = "cbxRelUnionNature";
            this.helpProvider.SetShowHelp(this.cbxRelUnionNature, (bool)resources.GetObject("cbxRelUnionNature.ShowHelp"));
            this.cbxRelUnionNature.SelectedIndexChanged += new EventHandler(this.cbxRelUnionNature_SelectedIndexChanged);

            resources.ApplyResources(this.cbxRelChildNature, "cbxRelChildNature");
            this.cbxRelChildNature.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbxRelChildNature.FormattingEnabled = true;
            this.helpProvider.SetHelpKeyword(this.cbxRelChildNature, resources.GetString("cbxRelChildNature.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.cbxRelChildNature, (HelpNavigator)resources.GetObject("cbxRelChildNature.HelpNavigator"));
            this.helpProvider.SetHelpString(this.cbxRelChildNature, resources.GetString("cbxRelChildNature.HelpString"));
            this.cbxRelChildNature.Name = "cbxRelChildNature";
            this.helpProvider.SetShowHelp(this.cbxRelChildNature, (bool)resources.GetObject("cbxRelChildNature.ShowHelp"));
            this.cbxRelChildNature.SelectedIndexChanged += new EventHandler(this.cbxRelChildNature_SelectedIndexChanged);

            resources.ApplyResources(this.cbxRelStatus, "cbxRelStatus");
            this.cbxRelStatus.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbxRelStatus.FormattingEnabled = true;
            this.helpProvider.SetHelpKeyword(this.cbxRelStatus, resources.GetString("cbxRelStatus.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.cbxRelStatus, (HelpNavigator)resources.GetObject("cbxRelStatus.HelpNavigator"));
            this.helpProvider.SetHelpString(this.cbxRelStatus, resources.GetString("cbxRelStatus.HelpString"));
            this.cbxRelStatus.Name = "cbxRelStatus";
            this.helpProvider.SetShowHelp(this.cbxRelStatus, (bool)resources.GetObject("cbxRelStatus.ShowHelp"));
            this.cbxRelStatus.SelectedIndexChanged += new EventHandler(this.cbxRelStatus_SelectedIndexChanged);

            resources.ApplyResources(this.label1, "label1");
            this.label1.BorderStyle = BorderStyle.Fixed3D;
            this.helpProvider.SetHelpKeyword(this.label1, resources.GetString("label1.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.label1, (HelpNavigator)resources.GetObject("label1.HelpNavigator"));
            this.helpProvider.SetHelpString(this.label1, resources.GetString("label1.HelpString"));
            this.label1.Name = "label1";
            this.helpProvider.SetShowHelp(this.label1, (bool)resources.GetObject("label1.ShowHelp"));

            resources.ApplyResources(this.label2, "label2");
            this.label2.BorderStyle = BorderStyle.Fixed3D;
            this.helpProvider.SetHelpKeyword(this.label2, resources.GetString("label2.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.label2, (HelpNavigator)resources.GetObject("label2.HelpNavigator"));
            this.helpProvider.SetHelpString(this.label2, resources.GetString("label2.HelpString"));
            this.label2.Name = "label2";
            this.helpProvider.SetShowHelp(this.label2, (bool)resources.GetObject("label2.ShowHelp"));

            resources.ApplyResources(this.helpProvider, "helpProvider");

            resources.ApplyResources(this.cbxSecondaryFacts, "cbxSecondaryFacts");
            this.helpProvider.SetHelpKeyword(this.cbxSecondaryFacts, resources.GetString("cbxSecondaryFacts.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this.cbxSecondaryFacts, (HelpNavigator)resources.GetObject("cbxSecondaryFacts.HelpNavigator"));
            this.helpProvider.SetHelpString(this.cbxSecondaryFacts, resources.GetString("cbxSecondaryFacts.HelpString"));
            this.cbxSecondaryFacts.Name = "cbxSecondaryFacts";
            this.helpProvider.SetShowHelp(this.cbxSecondaryFacts, (bool)resources.GetObject("cbxSecondaryFacts.ShowHelp"));
            this.cbxSecondaryFacts.UseVisualStyleBackColor = true;

            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.cbxSecondaryFacts);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.panelFacts);
            this.Controls.Add(this.panelAllAny);
            this.Controls.Add(this.cbxFilterCriteria);
            this.Controls.Add(this.lblValue);
            this.Controls.Add(this.lblFactType);
            this.Controls.Add(this.cbxFactTypeInfo);
            this.Controls.Add(this.txtValue);
            this.Controls.Add(this.cbxFactTypes);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.cbxRelStatus);
            this.Controls.Add(this.cbxRelUnionNature);
            this.Controls.Add(this.cbxRelChildNature);
            this.Controls.Add(this.cbxSex);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.helpProvider.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this, (HelpNavigator)resources.GetObject("$this.HelpNavigator"));
            this.helpProvider.SetHelpString(this, resources.GetString("$this.HelpString"));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PeopleFilterInOutDialog";
            this.helpProvider.SetShowHelp(this, (bool)resources.GetObject("$this.ShowHelp"));
            this.ShowInTaskbar = false;
            this.panelAllAny.ResumeLayout(false);
            this.panelAllAny.PerformLayout();
            this.panelFacts.ResumeLayout(false);
            this.panelFacts.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
