/*
 * Lists the presenter's facts, all of them checked at first, and fills the date, place and
 * description boxes and the private box from whichever facts are checked. Each check or uncheck
 * fills the boxes again once the check has landed. Merge hands the presenter the checked facts
 * first, then the values picked in the boxes. The presenter comes in through the Presenter
 * property and must be there before the form loads, because Load reads its fact type and facts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using FTM.Shared;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common
{
  /// <summary>
  /// Lists the facts of one type of a person or relationship in date order; the checked facts
  /// are merged into one with the date, place and description picked from theirs.
  /// </summary>
  [ToolboxItem(false)]
  [SmartPart]
  public class MergeDuplicateFacts : Form, IMergeDuplicateFacts
  {
    /// <summary>
    /// The entry shown for facts that have no value; Chosen turns it back into null.
    /// </summary>
    private const string None = "";
    private MergeDuplicateFactsPresenter _presenter;
    private readonly CheckedListBox lstFacts = new CheckedListBox { Name = "lstFacts", Dock = DockStyle.Fill, CheckOnClick = true };
    private readonly ComboBox cmbDate = new ComboBox { Name = "cmbDate", DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill };
    private readonly ComboBox cmbPlace = new ComboBox { Name = "cmbPlace", DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill };
    private readonly ComboBox cmbText = new ComboBox { Name = "cmbText", DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill };
    private readonly CheckBox chkPrivate = new CheckBox { Name = "chkPrivate", Text = "Private", Dock = DockStyle.Fill };
    private readonly Button btnMerge = new Button { Name = "btnMerge", Text = GlobalStrings.Merge, DialogResult = DialogResult.OK };
    private readonly Button btnCancel = new Button { Name = "btnCancel", Text = GlobalStrings.Cancel, DialogResult = DialogResult.Cancel };

    public MergeDuplicateFacts()
    {
      Text = "Merge duplicate facts";
      Width = 480;
      Height = 360;
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.CenterParent;
      TableLayoutPanel values = new TableLayoutPanel { Dock = DockStyle.Bottom, ColumnCount = 2, RowCount = 5, AutoSize = true };
      values.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
      values.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
      values.Controls.Add(new Label { Text = "Date", AutoSize = true }, 0, 0);
      values.Controls.Add(cmbDate, 1, 0);
      values.Controls.Add(new Label { Text = "Place", AutoSize = true }, 0, 1);
      values.Controls.Add(cmbPlace, 1, 1);
      values.Controls.Add(new Label { Text = "Description", AutoSize = true }, 0, 2);
      values.Controls.Add(cmbText, 1, 2);
      values.Controls.Add(chkPrivate, 1, 3);
      FlowLayoutPanel buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill, AutoSize = true };
      buttons.Controls.Add(btnCancel);
      buttons.Controls.Add(btnMerge);
      values.Controls.Add(buttons, 1, 4);
      Controls.Add(lstFacts);
      Controls.Add(values);
      AcceptButton = btnMerge;
      CancelButton = btnCancel;
      // ItemCheck comes before the check changes, so the values are gathered once it has.
      lstFacts.ItemCheck += (s, e) => BeginInvoke(new Action(FillValues));
      btnMerge.Click += btnMerge_Click;
      Load += MergeDuplicateFacts_Load;
    }

    /// <summary>
    /// The setter gives the presenter this view, so the presenter can reach the form it belongs to.
    /// </summary>
    [CreateNew]
    public MergeDuplicateFactsPresenter Presenter
    {
      get { return _presenter; }
      set
      {
        _presenter = value;
        _presenter.View = this;
      }
    }

    private IEnumerable<IFact> CheckedFacts
    {
      // The checked items are the ObjectHolder wrappers that Load added, in list order, so the
      // first checked fact is the one whose values each box selects.
      get { return lstFacts.CheckedItems.Cast<ObjectHolder<IFact>>().Select(h => h.Object); }
    }

    private void MergeDuplicateFacts_Load(object sender, EventArgs e)
    {
      Text = string.Format("{0}: {1}", Text, _presenter.FactType);
      // A null fact list leaves the list empty; every fact starts checked, so the first FillValues
      // sees all of them.
      foreach (ObjectHolder<IFact> fact in _presenter.Facts ?? new List<ObjectHolder<IFact>>())
        lstFacts.Items.Add(fact, true);
      FillValues();
    }

    /// <summary>Each box offers the values of the checked facts, the first fact's value chosen.</summary>
    private void FillValues()
    {
      // Merge needs at least two checked facts; private is ticked when any checked fact is
      // private, for example one private fact of three.
      List<IFact> facts = CheckedFacts.ToList();
      Fill(cmbDate, facts.Select(f => (object)f.Date));
      Fill(cmbPlace, facts.Select(f => (object)f.Place));
      Fill(cmbText, facts.Select(f => (object)f.Text));
      chkPrivate.Checked = facts.Any(f => f.IsPrivate);
      btnMerge.Enabled = facts.Count > 1;
    }

    private static void Fill(ComboBox box, IEnumerable<object> values)
    {
      // Empty strings count as no value, like null. Values with the same text keep only the first,
      // and a no-value entry goes last. For example, dates "1850", "" and "1850" give the items
      // "1850" and None, with "1850" selected.
      List<object> items = values.Select(v => v is string s && s.Length == 0 ? null : v).ToList();
      box.Items.Clear();
      foreach (object value in items.Where(v => v != null).GroupBy(v => v.ToString()).Select(g => g.First()))
        box.Items.Add(value);
      if (items.Contains(null))
        box.Items.Add(None);
      // The first checked fact's value is selected by its text, or None when it has none; with no
      // checked facts the box stays empty and unselected.
      if (items.Count > 0)
        box.SelectedItem = items[0] == null ? None : box.Items.Cast<object>().First(i => i.ToString() == items[0].ToString());
    }

    private static object Chosen(ComboBox box)
    {
      // Fill never adds an empty string except None, so the empty string here always means no
      // value was picked.
      return Equals(box.SelectedItem, None) ? null : box.SelectedItem;
    }

    private void btnMerge_Click(object sender, EventArgs e)
    {
      // The checked facts are set before the merge so that only those are merged; a chosen value
      // of another type reaches the presenter as null through the casts.
      _presenter.SelectFacts(CheckedFacts.ToList());
      _presenter.PerfomMerge(Chosen(cmbDate) as IDate, Chosen(cmbPlace) as IPlace, Chosen(cmbText) as string, chkPrivate.Checked);
    }
  }
}
