/*
 * Lays out a hover hint for a person as stacked rows inside an inner info panel: a header line, an
 * optional historical-records line and a results line. The control works out the info panel's
 * height itself. Callers set content through DisplayHeaderText or DisplayHeaderTextError, and both
 * feed AdjustControls. AdjustControls fills the first-line labels, measures any leftover words and
 * moves them to a second-line label while growing the panels. Each resize replays the last text
 * stored by DisplayHeaderText, and the three link clicks are forwarded as parameterless events.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using FTM.Shared;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using System.Windows.Forms;

namespace FTM.UI.Common
{
	public partial class FamilySearchHoverPanel : UserControl
	{
		private bool _shifted;
		private IPerson _person;
		private bool _connected;
		private bool _connectionError;
		/// <summary>
		/// Null means no historical-record count was supplied. It decides both the line's
		/// visibility and whether SetInitialHeightForPanels reserves room for it.
		/// </summary>
		private int? _historicalRecordCount;
		private string _originalDisplayHeaderText;

		/// <summary>
		/// Designer heights are captured once so each layout starts from them, not from heights
		/// already grown by an earlier overflow.
		/// </summary>
		private int _initialHeaderPanelHeight;
		private int _initialResultsPanelHeight;
		private int _initialHistoricalRecorndPanelHeight;

		/// <summary>
		/// Info panel height after the latest layout, including any second-line growth.
		/// </summary>
		private int _supposedInfoPanelHeight;

		/// <summary>
		/// Each event starts with an empty handler, so the click handlers can invoke it with no
		/// null check even when nobody has subscribed.
		/// </summary>
		public event Action FamilySearchHoverHandle = () => { };
		public event Action FamilySearchHistoricalRecordHandle = () => { };
		public event Action FamilySearchMatchPersonHandle = () => { };

		/// <summary>
		/// Created on first use by GetTextSize from this control's window handle, then reused for
		/// every later measurement.
		/// </summary>
		private Graphics _graphics;

		public FamilySearchHoverPanel()
		{
			InitializeComponent();

			BackColor = Settings.Default.TreePersonHoverHints;
			_infoPanel.BackColor = Settings.Default.TreePersonHoverHints;
			_Panel3DAutoSearchHoverPanel.BackColor = Settings.Default.TreePersonHoverHints;
			labelRecordsImage.Image = GlobalResources.fenbera_treeMatch;

			labelHRecordsImage.Image = GlobalResources.Source_record;

			BorderStyle = BorderStyle.FixedSingle;
			SizeChanged += FamilySearchHoverPanel_SizeChanged;

			// These must be read before SetInitialHeightForPanels, which writes them back into the
			// panels.
			_initialHeaderPanelHeight = panel1.Height;
			_initialResultsPanelHeight = panel2.Height;
			_initialHistoricalRecorndPanelHeight = historicalRecordsPanel.Height;

			SetInitialHeightForPanels();
		}

		public void DisplayHeaderText(string hintText, int? historicalRecordsCount)
		{
			_connectionError = false;
			_historicalRecordCount = historicalRecordsCount;
			_originalDisplayHeaderText = hintText;
			if (!string.IsNullOrWhiteSpace(hintText))
			{
				AdjustPanelLayout(new List<string> {hintText}, new[] {labelGrowTree1}, new[] {labelGrowTree3});
			}

			// A null count compares false here, so the line shows only for a count of one or more.
			historicalRecordsPanel.Visible = _historicalRecordCount > 0;
			AdjustHistoricalRecordControls();
		}

		private void AdjustHistoricalRecordControls()
		{
			// Covers both null and zero, leaving any earlier label text in place.
			if (_historicalRecordCount.GetValueOrDefault() == 0) return;
			historicalRecordCountLabel.Text = string.Empty;
			historicalRecondslinkLabel.Text = string.Empty;
			historicalFoundLabel.Text = string.Empty;
			shiftOnResizeLabel.Text = string.Empty;

			// Uses the singular format for exactly 1 and the plural format otherwise, for example
			// 7.
			var text = string.Format(_historicalRecordCount == 1
				? GlobalStrings.HistoricalRecordFound
				: GlobalStrings.HistoricalRecordFoundMultiple, _historicalRecordCount);
			// Calls AdjustControls directly, not AdjustPanelLayout, so the header layout just done
			// is not reset.
			AdjustControls(new List<string>{text}, new[] {historicalRecondslinkLabel}, new[] {shiftOnResizeLabel});


		}

		public void DisplayHeaderTextError(string text, int? historicalRecordsCount)
		{
			_connectionError = true;
			_historicalRecordCount = historicalRecordsCount;
			// Unlike DisplayHeaderText, a count of zero still shows the line here, and only null
			// hides it.
			historicalRecordsPanel.Visible = _historicalRecordCount != null;

			if (!string.IsNullOrWhiteSpace(text))
			{
				labelGrowTree1.Hide();
				labelGrowTree2.Hide();
				// Splitting on spaces gives one item per word, which lets AdjustControls wrap the
				// message across labelGrowTree and labelGrowTree3.
				AdjustPanelLayout(text.Split(' '), new[] { labelGrowTree }, new[] { labelGrowTree3 });
			}
		}

		public IPerson Person
		{
			get { return _person; }
			set { _person = value; }
		}

		public bool Connected
		{
			get { return _connected; }
			set { _connected = value; }
		}

		public bool Shifted
		{
			get { return _shifted; }
			set
			{
				if (_shifted != value)
				{
					_shifted = value;
				}
			}
		}

		public int SupposedInfoPanelHeight
		{
			get { return _supposedInfoPanelHeight; }
		}

		private void labelGrowTree1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			FamilySearchHoverHandle();
		}

		private void FamilySearchHoverPanel_SizeChanged(object sender, EventArgs e)
		{
			// Nothing is laid out until DisplayHeaderText has stored a non-null text.
			if (_originalDisplayHeaderText == null) return;
			AdjustPanelLayout(new List<string> {_originalDisplayHeaderText}, new[] {labelGrowTree1}, new[] {labelGrowTree3});
			if (historicalRecordsPanel.Visible || _historicalRecordCount != null)
				AdjustHistoricalRecordControls();
			labelSourceRecords.Invalidate();
		}

		private void SetInitialHeightForPanels()
		{
			panel1.Height = _initialHeaderPanelHeight;
			panel2.Height = _initialResultsPanelHeight;
			historicalRecordsPanel.Height = _initialHistoricalRecorndPanelHeight;

			// With the designer heights of 20 and 54 this gives 76. When a count is set, the
			// 20-pixel historical panel is added for 96.
			_infoPanel.Height = _historicalRecordCount == null
				? _initialHeaderPanelHeight + _initialResultsPanelHeight + 2
				: historicalRecordsPanel.Height + _initialHeaderPanelHeight + _initialResultsPanelHeight +
				  2;

			_supposedInfoPanelHeight = _infoPanel.Height;
		}

		private SizeF GetTextSize(string str, Font font)
		{
			if (string.IsNullOrWhiteSpace(str)) return new SizeF(0, 0);

			if (_graphics == null)
				_graphics = Graphics.FromHwnd(Handle);

			return font == null ? _graphics.MeasureString(str, Font) : _graphics.MeasureString(str, font);
		}

		private void AdjustPanelLayout(IList<string> headerText, Label[] firstLineLabels, Label[] secondLineLabels = null)
		{
			// Heights are reset first because AdjustControls only ever adds height. Without the
			// reset, every resize would stack another second-line height.
			SetInitialHeightForPanels();
			AdjustControls(headerText, firstLineLabels, secondLineLabels);
		}

		private void AdjustControls(IList<string> headerText, Label[] firstLineLabels,
			Label[] secondLineLabels = null)
		{
			// Each first-line label gets the item with the same index, so headerText needs at
			// least as many items as there are labels.
			if (headerText == null || headerText.Count == 0) return;

			const int offset = 1;

			// Suffix for whichever line ends the wrapped text. An error message gets none.
			var shiftlastlinewithfirst = _connectionError ? "" : ":";

			// Remaining horizontal room in pixels, reduced by the width of each first-line label.
			var width = Width - panel1.Padding.Right - 3; //3 for panel padding and border width
			var i = 0;
			for (; i < firstLineLabels.Length; i++)
			{
				var cur = firstLineLabels[i];
				cur.Text = headerText[i];
				if (firstLineLabels.Length > i + 1)
				{
					// Places the next label right after this one, overlapping it by offset pixels.
					firstLineLabels[i + 1].Location = new Point(cur.Location.X + cur.Width - offset, cur.Location.Y);
				}
				width -= cur.Width;
			}
			i--;
			// Gives back the last label's width, so width becomes the room that label has once the
			// others are placed.
			width += firstLineLabels[i].Width;
			var restString = string.Empty;
			// Runs only when there are more items than labels. A one-item list, as
			// DisplayHeaderText passes, stays whole in its label with no suffix.
			if (headerText.Count - 1 > i)
			{
				string existingText = string.Empty;
				var buffer = new StringBuilder();
				var restBuffer = new StringBuilder();
				// A word that does not fit stays in buffer, so every later word is measured with
				// it and also goes to the rest. For example, with 200 pixels of room and 'Could
				// not connect' measuring 230, 'connect' moves to the second line.
				for (var j = i; j < headerText.Count; j++)
				{
					buffer.Append(headerText[j]);
					int tw = (int) GetTextSize(buffer.ToString(), firstLineLabels[i].Font).Width;
					if (width > tw)
					{
						existingText = buffer.ToString();
						if (j < headerText.Count - 1)
						{
							buffer.Append(" ");
						}
					}
					else
					{
						restBuffer.Append(headerText[j]);
						if (j < headerText.Count - 1)
						{
							restBuffer.Append(" ");
						}
					}
				}

				restString = restBuffer.ToString();
				if (string.IsNullOrWhiteSpace(restString))
				{
					existingText += shiftlastlinewithfirst; //last character shifted on newlabel creation
				}
				else
				{
					restString += shiftlastlinewithfirst;
				}

				firstLineLabels[i].Text = existingText;
			}
			if (!string.IsNullOrWhiteSpace(restString) && secondLineLabels != null && secondLineLabels.Length != 0)
			{
				var sdLabel = secondLineLabels[0];

				// For labelGrowTree3 as designed this is 19 pixels, added to both its parent panel
				// and the info panel.
				var shiftHeight = sdLabel.Height + sdLabel.Margin.Top;
				sdLabel.Parent.Height += shiftHeight;
				_infoPanel.Height += shiftHeight;
				_supposedInfoPanelHeight = _infoPanel.Height;

				sdLabel.Text = restString;
			}
		}

		private void historicalRecondslinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			FamilySearchHistoricalRecordHandle();
		}

		private void labelMatchToLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			FamilySearchMatchPersonHandle();
		}
	}
}
