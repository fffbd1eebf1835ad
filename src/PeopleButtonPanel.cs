/*
 * Builds the tool panel of color-coding, add, delete, print and share buttons and turns each
 * button or menu choice into a call on a PeopleButtonPanelPresenter. InitializeComponent creates
 * the inner ButtonPanel, three context menus and a drop-down that hosts a WPF color-coding control
 * through an ElementHost; the constructor then adds tooltips, button images and click handlers.
 * The presenter arrives through the Presenter setter, which links it back to this view and
 * disables the editing buttons when the presenter reports read-only data, so every handler that
 * uses _presenter depends on that setter having run. The color popup subscribes to the hosted
 * control's selection events each time it opens and drops them when it closes, and each color
 * change runs inside a presenter batch context before the Clear All state is refreshed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FTM.Shared;
using FTM.Shared.Models;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;
using FTM.Shared.Services;
using Font = System.Drawing.Font;

namespace FTM.UI.Common
{
	[ToolboxItem(false)]
	[SmartPart]
	public class PeopleButtonPanel : UserControl, IPeopleButtonPanel
	{
		/// <summary>
		/// Created in the constructor with the components container as owner, so it is disposed
		/// together with components in Dispose.
		/// </summary>
		private ToolTip toolTip;
		/// <summary>
		/// Null until the Presenter setter runs; every menu, button and color handler below
		/// dereferences it without a check.
		/// </summary>
		private PeopleButtonPanelPresenter _presenter;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// The element host sits inside the ColorCodingPopup drop-down, which is added neither to
		/// components nor to this control's Controls, so disposing the panel does not reach it;
		/// this handler disposes it explicitly.
		/// </summary>
		private void PeopleButtonPanel_Disposed(object sender, System.EventArgs e)
		{
			colorCodingPopupElementHost.Dispose();
		}

		/// <summary>
		/// Inner panel that owns the five buttons and the image list used for their icons; all menu
		/// positions are given in its coordinates.
		/// </summary>
		public ButtonPanel _PeopleButtonPanel;
		/// <summary>
		/// Holds the five add-person choices and is opened below the Add button by buttonAdd_Click.
		/// </summary>
		private System.Windows.Forms.ContextMenuStrip AddPersonDropDownMenu;
		private System.Windows.Forms.ToolStripMenuItem addFatherToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem addMotherToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem addSpouseToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem addChildToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem addUnrelatedPersonToolStripMenuItem;
		/// <summary>
		/// Attached to the Print button as its ContextMenuStrip in the constructor;
		/// ShowPrintContextMenu reads it back through the button.
		/// </summary>
		private System.Windows.Forms.ContextMenuStrip contextMenuPrint;
		private System.Windows.Forms.ToolStripMenuItem menuItemPrintPedigree;
		private System.Windows.Forms.ToolStripMenuItem menuItemPrintFamilyGroupSheet;
		private System.Windows.Forms.ToolStripMenuItem menuItemPrintIndividualReport;
		private System.Windows.Forms.ToolStripMenuItem printRelationshipReportToolStripMenuItem;
		/// <summary>
		/// Ordered as the upload item and its separator, then the send items, a second separator,
		/// then the export items.
		/// </summary>
		private System.Windows.Forms.ContextMenuStrip contextMenuShare;
		private System.Windows.Forms.ToolStripMenuItem menuItemSharePedigree;
		private System.Windows.Forms.ToolStripMenuItem menuItemShareFamilyGroup;
		private System.Windows.Forms.ToolStripMenuItem menuItemShareIndividualReport;
		private System.Windows.Forms.ToolStripMenuItem shareToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem printPhotoAlbumToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem uploadToFenberacomToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem exportPedigreeChartToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem exportFamilyGroupSheetToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem exportPhotoAlbumToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem exportRelationshipReportToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
		private System.Windows.Forms.ToolStripMenuItem sharePhotoAlbumToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem exportIndividualReportToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem printTimelineReportToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem sendTimelineReportToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem exportTimelineReportToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem menuItemPrintFamilyViewReport;
		private System.Windows.Forms.ToolStripMenuItem menuItemShareFamilyViewReport;
		private System.Windows.Forms.ToolStripMenuItem exportFamilyViewReportToolStripMenuItem;
		/// <summary>
		/// WPF control shown inside ColorCodingPopup; its selection events are wired only while the
		/// popup is open.
		/// </summary>
		private ColorCodingPopup colorCodingPopupControl;
		private System.Windows.Forms.Integration.ElementHost colorCodingPopupElementHost;
		private System.Windows.Forms.ToolStripControlHost colorCodingMenu2ControlHost;
		/// <summary>
		/// WinForms drop-down whose single item is colorCodingMenu2ControlHost, which wraps
		/// colorCodingPopupElementHost, which in turn hosts colorCodingPopupControl.
		/// </summary>
		private System.Windows.Forms.ToolStripDropDown ColorCodingPopup;

		#region Private Events
		private void buttonPrint_Click(object sender, System.EventArgs e)
		{
			ShowPrintContextMenu();
		}

		private void buttonShare_Click(object sender, System.EventArgs e)
		{
			ShowShareContextMenu();
		}

		/// <summary>
		/// The settings value is a flag set, so the bit test lets one notification carry several
		/// changes; only a change that includes DisplayColors repaints the buttons.
		/// </summary>
		void IPeopleButtonPanel.PreferencesChanged(ProgramSettingsInfoChanged.SettingsChanged info)
		{
			// Refresh the Display Colors
			if ((info & ProgramSettingsInfoChanged.SettingsChanged.DisplayColors) != 0)
			{
				this.SetDisplayColors();
			}
		}

		/// <summary>
		/// Opens the print menu at the mouse cursor rather than under the Print button, for callers
		/// that ask through the view interface.
		/// </summary>
		void IPeopleButtonPanel.ShowPrintOptions()
		{
			this.ShowPrintContextMenu(true);
		}

		/// <summary>
		/// Applies the same BackgroundPanel setting to the inner panel and to each of its five
		/// buttons, so they match the outer control whose own BackColor is set in the constructor.
		/// </summary>
		private void SetDisplayColors()
		{
			_PeopleButtonPanel.BackColor = FTM.Shared.Settings.Default.BackgroundPanel;
			_PeopleButtonPanel.buttonColors.BackColor = FTM.Shared.Settings.Default.BackgroundPanel;
			_PeopleButtonPanel.buttonAdd.BackColor = FTM.Shared.Settings.Default.BackgroundPanel;
			_PeopleButtonPanel.buttonDelete.BackColor = FTM.Shared.Settings.Default.BackgroundPanel;
			_PeopleButtonPanel.buttonPrint.BackColor = FTM.Shared.Settings.Default.BackgroundPanel;
			_PeopleButtonPanel.buttonShare.BackColor = FTM.Shared.Settings.Default.BackgroundPanel;
		}
		#endregion

		#region Public Constructors
		/// <summary>
		/// Constructs this menu and sets its initial button display states.
		/// </summary>
		public PeopleButtonPanel()
		{
			// Must run first: it creates _PeopleButtonPanel, the menus and components, which every
			// later line of the constructor uses.
			InitializeComponent();
			BackColor = FTM.Shared.Settings.Default.BackgroundPanel;

			// Have to set the click event handlers in the designer.cs file, too.
			_PeopleButtonPanel.buttonAdd.Click += buttonAdd_Click;
			// Only these three buttons are wired here; Print and Share are wired further down,
			// after their context menus are attached.
			_PeopleButtonPanel.buttonColors.Click += buttonColors_Click;
			_PeopleButtonPanel.buttonDelete.Click += buttonDelete_Click;

			// Instantiate the toolTip object
			toolTip = new ToolTip(components)
			{
				Active = true,
				AutoPopDelay = 5000,
				AutomaticDelay = 1000,
				ReshowDelay = 500,
				ShowAlways = true
			};

			// Set the ToolTip description for each button.
			toolTip.SetToolTip(_PeopleButtonPanel.buttonColors, GlobalStrings.ColorCodingToolTipText);
			// Tooltip text comes from the shared string resources rather than the control's
			// resource file.
			toolTip.SetToolTip(_PeopleButtonPanel.buttonAdd, GlobalStrings.AddPerson);
			toolTip.SetToolTip(_PeopleButtonPanel.buttonDelete, GlobalStrings.DeletePerson);
			toolTip.SetToolTip(_PeopleButtonPanel.buttonPrint, GlobalStrings.Print);
			toolTip.SetToolTip(_PeopleButtonPanel.buttonShare, GlobalStrings.Share);

			#region ImageList
			// add the images to the image list
		    _PeopleButtonPanel.imageListButtonPanel.Images.Add(GlobalResources.person_add);
		    _PeopleButtonPanel.imageListButtonPanel.Images.Add(GlobalResources.person_delete);
		    _PeopleButtonPanel.imageListButtonPanel.Images.Add(GlobalResources.tb_print);
		    _PeopleButtonPanel.imageListButtonPanel.Images.Add(GlobalResources.tb_share);
		    _PeopleButtonPanel.imageListButtonPanel.Images.Add(GlobalResources.lpane_index);
		    _PeopleButtonPanel.imageListButtonPanel.Images.Add(GlobalResources.tb_print_disabled);
		    _PeopleButtonPanel.imageListButtonPanel.Images.Add(GlobalResources.tb_share_disabled);
		    _PeopleButtonPanel.imageListButtonPanel.Images.Add(GlobalResources.person_color);

			// use the images in the image list for the buttons
		    _PeopleButtonPanel.buttonColors.ImageIndex = 7;
		    _PeopleButtonPanel.buttonAdd.ImageIndex = 0;
		    _PeopleButtonPanel.buttonDelete.ImageIndex = 1;
			#endregion

			#region add Context Menus
			// Attaching the menus here is what lets ShowPrintContextMenu and ShowShareContextMenu
			// open them through the buttons' ContextMenuStrip property.
			_PeopleButtonPanel.buttonPrint.ContextMenuStrip = contextMenuPrint;
			_PeopleButtonPanel.buttonShare.ContextMenuStrip = contextMenuShare;

			_PeopleButtonPanel.buttonPrint.Click += buttonPrint_Click;
			_PeopleButtonPanel.buttonShare.Click += buttonShare_Click;
			#endregion

			// The upload item and the separator after it are hidden, so the share menu starts with
			// the send items; contextMenuShare_Opening still sets the upload item's Enabled state
			// each time.
			uploadToFenberacomToolStripMenuItem.Visible = false;
			toolStripMenuItem1.Visible = false;

			// Clean up our elementHost object and held wpf items
			this.Disposed += PeopleButtonPanel_Disposed;
		}

		/// <summary>
		/// The object builder creates a new presenter and passes it to this setter; there is no
		/// getter.
		/// </summary>
		[CreateNew]
		public PeopleButtonPanelPresenter Presenter
		{
			set
			{
				_presenter = value;
				_presenter.View = this;
				// Runs after View is set, so the presenter is already linked to this panel when
				// asked whether the data is read-only.
				PrivatizeControl(_presenter.IsReadOnly());
			}
		}

		/// <summary>
		/// Turns the color, add and delete buttons off when privatize is true and back on when it
		/// is false; Print and Share are left unchanged in both cases.
		/// </summary>
		public void PrivatizeControl(bool privatize)
		{
			if (privatize)
			{
				_PeopleButtonPanel.buttonColors.Enabled = false;
				_PeopleButtonPanel.buttonAdd.Enabled = false;
				_PeopleButtonPanel.buttonDelete.Enabled = false;
				return;
			}

			_PeopleButtonPanel.buttonColors.Enabled = true;
			_PeopleButtonPanel.buttonAdd.Enabled = true;
			_PeopleButtonPanel.buttonDelete.Enabled = true;
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Picks each button's icon once, at load, from its Enabled state: a disabled Print button
		/// gets index 5 and an enabled one index 2, and likewise 6 or 3 for Share.
		/// </summary>
		private void _PeopleButtonPanel_Load(object sender, System.EventArgs e)
		{
			if (!_PeopleButtonPanel.buttonPrint.Enabled)
			{
				_PeopleButtonPanel.buttonPrint.ImageIndex = 5;
			}
			else
			{
				_PeopleButtonPanel.buttonPrint.ImageIndex = 2;
			}

			if (!_PeopleButtonPanel.buttonShare.Enabled)
			{
				_PeopleButtonPanel.buttonShare.ImageIndex = 6;
			}
			else
			{
				_PeopleButtonPanel.buttonShare.ImageIndex = 3;
			}
		}

		/// <summary>
		/// Each add-person item calls ShowAddPersonDialog with its own code; any exception from the
		/// dialog is caught and discarded, so the menu click returns normally.
		/// </summary>
		private void AddFather_Click(object sender, System.EventArgs e)
		{
			try
			{
				_presenter.ShowAddPersonDialog("F");
			}
			catch
			{
			}
		}

		private void AddMother_OnClick(object sender, System.EventArgs e)
		{
			try
			{
				_presenter.ShowAddPersonDialog("M");
			}
			catch
			{
			}
		}

		private void AddSpouse_OnClick(object sender, System.EventArgs e)
		{
			try
			{
				_presenter.ShowAddPersonDialog("E");
			}
			catch
			{
			}
		}

		private void AddChild_OnClick(object sender, System.EventArgs e)
		{
			try
			{
				_presenter.ShowAddPersonDialog("C");
			}
			catch
			{
			}
		}

		private void AddUnrelatedPerson_OnClick(object sender, System.EventArgs e)
		{
			try
			{
				// The unrelated-person item passes an empty code to the same presenter method.
				_presenter.ShowAddPersonDialog("");
			}
			catch
			{
			}
		}

		private void buttonAdd_Click(object sender, System.EventArgs e)
		{
			// Opens the menu with its top-left corner at the Add button's bottom-left, in the
			// inner panel's coordinates.
			AddPersonDropDownMenu.Show(_PeopleButtonPanel, new Point(_PeopleButtonPanel.buttonAdd.Bounds.Left, _PeopleButtonPanel.buttonAdd.Bounds.Bottom), ToolStripDropDownDirection.BelowRight);
		}

		private void buttonColors_Click(object sender, System.EventArgs e)
		{
			ShowColorCodingPopup();
		}

		private void buttonDelete_Click(object sender, System.EventArgs e)
		{
			// Delete the selected Person
			_presenter.DeletePerson();
		}

		private void btnFindPerson_Click(object sender, System.EventArgs e)
		{
			// Display "Find Person" dialog.
			_presenter.FindPersonDialog();
		}

		#region Print Events
		/// <summary>
		/// The print handlers each forward to one presenter print method with no arguments.
		/// </summary>
		private void menuItemPrintPedigree_Click(object sender, System.EventArgs e)
		{
			_presenter.PrintPedigreeChart();
		}

		private void menuItemPrintDescendant_Click(object sender, System.EventArgs e)
		{
			_presenter.PrintDescendantChart();
		}

		private void menuItemPrintFamilyGroupSheet_Click(object sender, System.EventArgs e)
		{
			_presenter.PrintFamilyGroupSheet();
		}

		private void menuItemPrintFamilyViewReport_Click(object sender, System.EventArgs e)
		{
			_presenter.PrintFamilyViewReport();
		}

		private void menuItemPrintIndividualReport_Click(object sender, System.EventArgs e)
		{
			_presenter.PrintIndividualReport();
		}

		private void menuItemPrintOutlineDescendantReport_Click(object sender, EventArgs e)
		{
			_presenter.PrintOutlineDescendantReport();
		}

		private void menuItemPrintOutlineAncestorReport_Click(object sender, EventArgs e)
		{
			_presenter.PrintOutlineAncestorReport();
		}

		private void menuItemPrintPhotoAlbum_Click(object sender, System.EventArgs e)
		{
			_presenter.PrintPhotoAlbum();
		}

		private void printRelationshipReportToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			_presenter.PrintRelationshipReport();
		}
		#endregion

		#region Share Events
		/// <summary>
		/// The send items pass true to the presenter's share methods; the export items below pass
		/// false to the same methods.
		/// </summary>
		private void sendFamilyGroupSheet_Click(object sender, System.EventArgs e)
		{
			_presenter.ShareFamilyGroupSheet(true);
		}

		private void sendFamilyViewReport_Click(object sender, System.EventArgs e)
		{
			_presenter.ShareFamilyViewReport(true);
		}

		private void sendIndividualReport_Click(object sender, System.EventArgs e)
		{
			_presenter.ShareIndividualReport(true);
		}

		private void menuItemShareOutlineDescendantReport_Click(object sender, EventArgs e)
		{
			_presenter.ShareOutlineDescendantReport(true);
		}

		private void menuItemShareOutlineAncestorReport_Click(object sender, EventArgs e)
		{
			_presenter.ShareOutlineAncestorReport(true);
		}

		private void sendPhotoAlbum_Click(object sender, System.EventArgs e)
		{
			_presenter.SharePhotoAlbum(true);
		}

		private void sendRelationshipChart_Click(object sender, System.EventArgs e)
		{
			_presenter.ShareRelationshipReport(true);
		}

		private void exportFamilyGroupSheet_Click(object sender, EventArgs e)
		{
			_presenter.ShareFamilyGroupSheet(false);
		}

		private void exportFamilyViewReport_Click(object sender, EventArgs e)
		{
			_presenter.ShareFamilyViewReport(false);
		}

		private void exportIndividualReport_Click(object sender, EventArgs e)
		{
			_presenter.ShareIndividualReport(false);
		}

		private void exportOutlineDescendantReportToolStripMenuItem_Click(object sender, EventArgs e)
		{
			_presenter.ShareOutlineDescendantReport(false);
		}

		private void exportOutlineAncestorReportToolStripMenuItem_Click(object sender, EventArgs e)
		{
			_presenter.ShareOutlineAncestorReport(false);
		}

		private void exportPhotoAlbum_Click(object sender, EventArgs e)
		{
			_presenter.SharePhotoAlbum(false);
		}

		private void exportRelationshipChart_Click(object sender, EventArgs e)
		{
			_presenter.ShareRelationshipReport(false);
		}
		#endregion

		private void uploadToFenberacomToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Reached only from the upload item, which the constructor hides.
			_presenter.UploadToFenbera();
		}
		#endregion
		private void printTimelineReportToolStripMenuItem_Click(object sender, EventArgs e)
		{
			_presenter.PrintTimelineReport();
		}

		private void sendTimelineReportToolStripMenuItem_Click(object sender, EventArgs e)
		{
			_presenter.ShareTimelineReport(true);
		}

		private void exportTimelineReportToolStripMenuItem_Click(object sender, EventArgs e)
		{
			_presenter.ShareTimelineReport(false);
		}

		/// <summary>
		/// Runs each time the share menu opens, so the upload item reflects the sync state at that
		/// moment: it is enabled only when the sync service reports a null current state.
		/// </summary>
		private void contextMenuShare_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Disable Upload to Fenbera.com if there is an ongoing syncing event
			var state = (this._presenter.WorkItem.RootWorkItem.Services.Get<ISyncService>(true)).GetCurrentState();
			uploadToFenberacomToolStripMenuItem.Enabled = state == null;
		}

		/// <summary>
		/// With showAtMouse false the menu opens below the Print button's left edge, using the
		/// button's Left and Bottom in the inner panel's coordinates; with true it opens at the
		/// screen position of the cursor.
		/// </summary>
		private void ShowPrintContextMenu(bool showAtMouse = false)
		{
			if (showAtMouse)
			{
				_PeopleButtonPanel.buttonPrint.ContextMenuStrip.Show(Cursor.Position);
			}
			else
			{
				_PeopleButtonPanel.buttonPrint.ContextMenuStrip.Show(_PeopleButtonPanel,
					new Point(_PeopleButtonPanel.buttonPrint.Left, _PeopleButtonPanel.buttonPrint.Bottom),
					ToolStripDropDownDirection.BelowRight);
			}
		}

		private void ShowShareContextMenu()
		{
			_PeopleButtonPanel.buttonShare.ContextMenuStrip.Show(_PeopleButtonPanel,
				new Point(_PeopleButtonPanel.buttonShare.Left, _PeopleButtonPanel.buttonShare.Bottom),
				ToolStripDropDownDirection.BelowRight);
		}

		/// <summary>
		/// Fetches the selected person's colors, loads them into the hosted control, wires its
		/// events and shows the drop-down under the Color button.
		/// </summary>
		private void ShowColorCodingPopup()
		{
			// Get the current colors
			var personColorNumber = new List<Color?>();
			// Six lists are created empty and handed to the presenter to fill, so the popup gets
			// valid lists even when the presenter call fails.
			var personColorRgb = new List<Color?>();
			var personColorName = new List<Color?>();
			var branchColorNumber = new List<Color?>();
			var branchColorRgb = new List<Color?>();
			var branchColorName = new List<Color?>();
			try
			{
				// A failure here is discarded and the popup still opens with whatever the lists
				// hold; if nothing was added, all six are empty and the popup shows no colors.
				_presenter.GetSelectedPersonColors(personColorNumber, personColorRgb, personColorName, branchColorNumber, branchColorRgb, branchColorName);
			}
			catch (Exception)
			{
			}

			// Show the popup
			try
			{
				// Intialize the control before showing
				colorCodingPopupControl.InitializeWithColors(personColorNumber, personColorRgb, personColorName, branchColorNumber, branchColorRgb, branchColorName);

				// Wire up the color selected event
				colorCodingPopupControl.PersonMultiColorSelected += ColorCodingPopupControl_PersonMultiColorSelected;
				// These subscriptions are added on every opening, so ColorCodingPopup_Closed must
				// remove them; otherwise each later opening would add another copy and one
				// selection would run its handler several times.
				colorCodingPopupControl.PersonColorSelected += ColorCodingPopupControl_PersonColorSelected;

				colorCodingPopupControl.AncestorsColorSelected += ColorCodingPopupControl_AncestorsColorSelected;
				colorCodingPopupControl.AncestorsQuadColorSelected += ColorCodingPopupControl_AncestorsQuadColorSelected;
				colorCodingPopupControl.DescendantsColorSelected += ColorCodingPopupControl_DesendersColorSelected;
				colorCodingPopupControl.ClearAllColorsSelected += ColorCodingPopupControl_ClearAllColorsSelected;

				// Only enable the "Clear All" button if there are any colors to clear.
				this.UpdateClearAllColorsEnabledState();

				// Show the popup
				this.ColorCodingPopup.Closed += this.ColorCodingPopup_Closed;
				// Closed is wired before Show so the unsubscription runs however the drop-down is
				// dismissed.
				this.ColorCodingPopup.Show(_PeopleButtonPanel, new Point(_PeopleButtonPanel.buttonColors.Bounds.Left, _PeopleButtonPanel.buttonColors.Bounds.Bottom), ToolStripDropDownDirection.BelowRight);
			}
			catch (Exception)
			{
				// Unexpected exception, unwire the events because the popup didn't show
				this.ColorCodingPopup.Closed -= this.ColorCodingPopup_Closed;
				// Mirrors ColorCodingPopup_Closed, because a popup that never opened will never
				// raise Closed to remove these handlers.
				colorCodingPopupControl.PersonMultiColorSelected -= ColorCodingPopupControl_PersonMultiColorSelected;
				colorCodingPopupControl.PersonColorSelected -= ColorCodingPopupControl_PersonColorSelected;

				colorCodingPopupControl.AncestorsColorSelected -= ColorCodingPopupControl_AncestorsColorSelected;
				colorCodingPopupControl.AncestorsQuadColorSelected -= ColorCodingPopupControl_AncestorsQuadColorSelected;
				colorCodingPopupControl.DescendantsColorSelected -= ColorCodingPopupControl_DesendersColorSelected;
				colorCodingPopupControl.ClearAllColorsSelected -= ColorCodingPopupControl_ClearAllColorsSelected;
			}
		}

		/// <summary>
		/// Each color handler below applies its change inside a presenter batch context, refreshes
		/// Clear All, and catches and discards any exception so the popup stays open.
		/// </summary>
		private void ColorCodingPopupControl_PersonMultiColorSelected(IList<Color?> colors)
		{
			try
			{
				// The using block ends before UpdateClearAllColorsEnabledState runs, so the Clear
				// All check queries the presenter after the batch context has been disposed.
				using (_presenter.GetBatchContext())
				{
					_presenter.SetCurrentPersonColor(colors);
				}
				this.UpdateClearAllColorsEnabledState();
			}
			catch (Exception)
			{
			}
		}

		private void ColorCodingPopupControl_PersonColorSelected(Color? color)
		{
			try
			{
				using (_presenter.GetBatchContext())
				{
					_presenter.SetCurrentPersonColor(color);
				}
				this.UpdateClearAllColorsEnabledState();
			}
			catch (Exception)
			{
			}
		}

		private void ColorCodingPopupControl_AncestorsColorSelected(Color? color, bool includeDescendants)
		{
			try
			{
				using (_presenter.GetBatchContext())
				{
					// includeDescendants is passed through unchanged from the popup control to the
					// presenter.
					_presenter.SetAllAncestors1Color(color, includeDescendants);
				}
				this.UpdateClearAllColorsEnabledState();
			}
			catch (Exception)
			{
			}
		}

		private void ColorCodingPopupControl_AncestorsQuadColorSelected(IList<Color?> colors, bool includeDescendants)
		{
			try
			{
				using (_presenter.GetBatchContext())
				{
					_presenter.SetAllAncestors4Color(colors, includeDescendants);
				}
				this.UpdateClearAllColorsEnabledState();
			}
			catch (Exception)
			{
			}
		}

		private void ColorCodingPopupControl_DesendersColorSelected(Color? color)
		{
			try
			{
				using (_presenter.GetBatchContext())
				{
					_presenter.SetAllDescendantsColor(color);
				}
				this.UpdateClearAllColorsEnabledState();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// After clearing, the popup is reloaded with six empty lists so it no longer shows the old
		/// colors, and Clear All is re-evaluated.
		/// </summary>
		private void ColorCodingPopupControl_ClearAllColorsSelected()
		{
			try
			{
				// Clear all colors
				using (_presenter.GetBatchContext())
				{
					_presenter.ClearColors();
				}

				// Update the popup control with the changes
				colorCodingPopupControl.InitializeWithColors(new List<Color?>(), new List<Color?>(), new List<Color?>(), new List<Color?>(), new List<Color?>(), new List<Color?>());
				this.UpdateClearAllColorsEnabledState();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Shared by the popup opening and every color handler, so the button state follows each
		/// change made while the popup is open.
		/// </summary>
		private void UpdateClearAllColorsEnabledState()
		{
			// Only enable the "Clear All" button if there are any colors to clear.
			colorCodingPopupControl.ClearAllColorsEnabled = _presenter.IsAnyColorGroup();
		}

		/// <summary>
		/// Removes the handler itself and all six control subscriptions added in
		/// ShowColorCodingPopup, leaving none attached until the next opening.
		/// </summary>
		private void ColorCodingPopup_Closed(object sender, ToolStripDropDownClosedEventArgs e)
		{
			// Unwire the event
			this.ColorCodingPopup.Closed -= this.ColorCodingPopup_Closed;
			colorCodingPopupControl.PersonMultiColorSelected -= ColorCodingPopupControl_PersonMultiColorSelected;
			colorCodingPopupControl.PersonColorSelected -= ColorCodingPopupControl_PersonColorSelected;
			colorCodingPopupControl.AncestorsColorSelected -= ColorCodingPopupControl_AncestorsColorSelected;
			colorCodingPopupControl.AncestorsQuadColorSelected -= ColorCodingPopupControl_AncestorsQuadColorSelected;
			colorCodingPopupControl.DescendantsColorSelected -= ColorCodingPopupControl_DesendersColorSelected;
			colorCodingPopupControl.ClearAllColorsSelected -= ColorCodingPopupControl_ClearAllColorsSelected;
		}

		#region Component Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The presenter and the components container, which owns the tooltip and the three
			// context menus, are disposed only on an explicit dispose, not from a finalizer.
			if (disposing)
			{
				if (_presenter != null)
				{
					_presenter.Dispose();
				}

				if (components != null)
				{
					components.Dispose();
				}
			}
			// Base disposal runs in both cases and raises Disposed, which reaches
			// PeopleButtonPanel_Disposed for the element host.
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates every menu item first, suspends layout on the menus, the drop-down and this
		/// control, configures them with texts and settings from the resource file, and resumes
		/// layout at the end; the context menus are owned by components, while the color drop-down
		/// and its hosts are not.
		/// </summary>
		private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PeopleButtonPanel));
			AddPersonDropDownMenu = new System.Windows.Forms.ContextMenuStrip(components);
			addFatherToolStripMenuItem = new ToolStripMenuItem();
			addMotherToolStripMenuItem = new ToolStripMenuItem();
			addSpouseToolStripMenuItem = new ToolStripMenuItem();
			addChildToolStripMenuItem = new ToolStripMenuItem();
			addUnrelatedPersonToolStripMenuItem = new ToolStripMenuItem();
			contextMenuPrint = new ContextMenuStrip(components);
			menuItemPrintPedigree = new ToolStripMenuItem();
			menuItemPrintFamilyGroupSheet = new ToolStripMenuItem();
			menuItemPrintFamilyViewReport = new ToolStripMenuItem();
			menuItemPrintIndividualReport = new ToolStripMenuItem();
			printPhotoAlbumToolStripMenuItem = new ToolStripMenuItem();
			printRelationshipReportToolStripMenuItem = new ToolStripMenuItem();
			printTimelineReportToolStripMenuItem = new ToolStripMenuItem();
			contextMenuShare = new ContextMenuStrip(components);
			uploadToFenberacomToolStripMenuItem = new ToolStripMenuItem();
			toolStripMenuItem1 = new ToolStripSeparator();
			menuItemSharePedigree = new ToolStripMenuItem();
			menuItemShareFamilyGroup = new ToolStripMenuItem();
			menuItemShareFamilyViewReport = new ToolStripMenuItem();
			menuItemShareIndividualReport = new ToolStripMenuItem();
			sharePhotoAlbumToolStripMenuItem = new ToolStripMenuItem();
			shareToolStripMenuItem = new ToolStripMenuItem();
			sendTimelineReportToolStripMenuItem = new ToolStripMenuItem();
			toolStripMenuItem2 = new ToolStripSeparator();
			exportPedigreeChartToolStripMenuItem = new ToolStripMenuItem();
			exportFamilyGroupSheetToolStripMenuItem = new ToolStripMenuItem();
			exportFamilyViewReportToolStripMenuItem = new ToolStripMenuItem();
			exportIndividualReportToolStripMenuItem = new ToolStripMenuItem();
			exportPhotoAlbumToolStripMenuItem = new ToolStripMenuItem();
			exportRelationshipReportToolStripMenuItem = new ToolStripMenuItem();
			exportTimelineReportToolStripMenuItem = new ToolStripMenuItem();
			colorCodingPopupElementHost = new System.Windows.Forms.Integration.ElementHost();
			this.ColorCodingPopup = new System.Windows.Forms.ToolStripDropDown();
			_PeopleButtonPanel = new ButtonPanel();
			AddPersonDropDownMenu.SuspendLayout();
			contextMenuPrint.SuspendLayout();
			contextMenuShare.SuspendLayout();
			this.ColorCodingPopup.SuspendLayout();
			this.SuspendLayout();
			// 
			// AddPersonDropDownMenu
			// 
			AddPersonDropDownMenu.Items.AddRange(new ToolStripItem[] {
            addFatherToolStripMenuItem,
            addMotherToolStripMenuItem,
            addSpouseToolStripMenuItem,
            addChildToolStripMenuItem,
            addUnrelatedPersonToolStripMenuItem});
			AddPersonDropDownMenu.Name = "AddPersonDropDownMenu";
			resources.ApplyResources(AddPersonDropDownMenu, "AddPersonDropDownMenu");
			// 
			// addFatherToolStripMenuItem
			// 
			addFatherToolStripMenuItem.Name = "addFatherToolStripMenuItem";
			resources.ApplyResources(addFatherToolStripMenuItem, "addFatherToolStripMenuItem");
			addFatherToolStripMenuItem.Click += new System.EventHandler(AddFather_Click);
			// 
			// addMotherToolStripMenuItem
			// 
			addMotherToolStripMenuItem.Name = "addMotherToolStripMenuItem";
			resources.ApplyResources(addMotherToolStripMenuItem, "addMotherToolStripMenuItem");
			addMotherToolStripMenuItem.Click += new System.EventHandler(AddMother_OnClick);
			// 
			// addSpouseToolStripMenuItem
			// 
			addSpouseToolStripMenuItem.Name = "addSpouseToolStripMenuItem";
			resources.ApplyResources(addSpouseToolStripMenuItem, "addSpouseToolStripMenuItem");
			addSpouseToolStripMenuItem.Click += new System.EventHandler(AddSpouse_OnClick);
			// 
			// addChildToolStripMenuItem
			// 
			addChildToolStripMenuItem.Name = "addChildToolStripMenuItem";
			resources.ApplyResources(addChildToolStripMenuItem, "addChildToolStripMenuItem");
			addChildToolStripMenuItem.Click += new System.EventHandler(AddChild_OnClick);
			// 
			// addUnrelatedPersonToolStripMenuItem
			// 
			addUnrelatedPersonToolStripMenuItem.Name = "addUnrelatedPersonToolStripMenuItem";
			resources.ApplyResources(addUnrelatedPersonToolStripMenuItem, "addUnrelatedPersonToolStripMenuItem");
			addUnrelatedPersonToolStripMenuItem.Click += new System.EventHandler(AddUnrelatedPerson_OnClick);
			// 
			// contextMenuPrint
			// 
			contextMenuPrint.Items.AddRange(new ToolStripItem[] {
            menuItemPrintPedigree,
            menuItemPrintFamilyGroupSheet,
            menuItemPrintFamilyViewReport,
            menuItemPrintIndividualReport,
            printPhotoAlbumToolStripMenuItem,
            printRelationshipReportToolStripMenuItem,
            printTimelineReportToolStripMenuItem});
			contextMenuPrint.Name = "contextMenuStrip1";
			resources.ApplyResources(contextMenuPrint, "contextMenuPrint");
			// 
			// menuItemPrintPedigree
			// 
			menuItemPrintPedigree.Name = "menuItemPrintPedigree";
			resources.ApplyResources(menuItemPrintPedigree, "menuItemPrintPedigree");
			menuItemPrintPedigree.Click += new System.EventHandler(menuItemPrintPedigree_Click);
			// 
			// menuItemPrintFamilyGroupSheet
			// 
			menuItemPrintFamilyGroupSheet.Name = "menuItemPrintFamilyGroupSheet";
			resources.ApplyResources(menuItemPrintFamilyGroupSheet, "menuItemPrintFamilyGroupSheet");
			menuItemPrintFamilyGroupSheet.Click += new System.EventHandler(menuItemPrintFamilyGroupSheet_Click);
			// 
			// menuItemPrintFamilyViewReport
			// 
			menuItemPrintFamilyViewReport.Name = "menuItemPrintFamilyViewReport";
			resources.ApplyResources(menuItemPrintFamilyViewReport, "menuItemPrintFamilyViewReport");
			menuItemPrintFamilyViewReport.Click += new System.EventHandler(menuItemPrintFamilyViewReport_Click);
			// 
			// menuItemPrintIndividualReport
			// 
			menuItemPrintIndividualReport.Name = "menuItemPrintIndividualReport";
			resources.ApplyResources(menuItemPrintIndividualReport, "menuItemPrintIndividualReport");
			menuItemPrintIndividualReport.Click += new System.EventHandler(menuItemPrintIndividualReport_Click);
			// 
			// printPhotoAlbumToolStripMenuItem
			// 
			printPhotoAlbumToolStripMenuItem.Name = "printPhotoAlbumToolStripMenuItem";
			resources.ApplyResources(printPhotoAlbumToolStripMenuItem, "printPhotoAlbumToolStripMenuItem");
			printPhotoAlbumToolStripMenuItem.Click += new EventHandler(menuItemPrintPhotoAlbum_Click);
			// 
			// printRelationshipReportToolStripMenuItem
			// 
			printRelationshipReportToolStripMenuItem.Name = "printRelationshipReportToolStripMenuItem";
			resources.ApplyResources(printRelationshipReportToolStripMenuItem, "printRelationshipReportToolStripMenuItem");
			printRelationshipReportToolStripMenuItem.Click += new System.EventHandler(printRelationshipReportToolStripMenuItem_Click);
			// 
			// printTimelineReportToolStripMenuItem
			// 
			printTimelineReportToolStripMenuItem.Name = "printTimelineReportToolStripMenuItem";
			resources.ApplyResources(printTimelineReportToolStripMenuItem, "printTimelineReportToolStripMenuItem");
			printTimelineReportToolStripMenuItem.Click += new EventHandler(printTimelineReportToolStripMenuItem_Click);
			// 
			// contextMenuShare
			// 
			contextMenuShare.Items.AddRange(new ToolStripItem[] {
            uploadToFenberacomToolStripMenuItem,
            toolStripMenuItem1,
            menuItemSharePedigree,
            menuItemShareFamilyGroup,
            menuItemShareFamilyViewReport,
            menuItemShareIndividualReport,
            sharePhotoAlbumToolStripMenuItem,
            shareToolStripMenuItem,
            sendTimelineReportToolStripMenuItem,
            toolStripMenuItem2,
            exportPedigreeChartToolStripMenuItem,
            exportFamilyGroupSheetToolStripMenuItem,
            exportFamilyViewReportToolStripMenuItem,
            exportIndividualReportToolStripMenuItem,
            exportPhotoAlbumToolStripMenuItem,
            exportRelationshipReportToolStripMenuItem,
            exportTimelineReportToolStripMenuItem});
			contextMenuShare.Name = "contextMenuStrip1";
			resources.ApplyResources(contextMenuShare, "contextMenuShare");
			contextMenuShare.Opening += contextMenuShare_Opening;
			// 
			// uploadToFenberacomToolStripMenuItem
			// 
			uploadToFenberacomToolStripMenuItem.Name = "uploadToFenberacomToolStripMenuItem";
			resources.ApplyResources(uploadToFenberacomToolStripMenuItem, "uploadToFenberacomToolStripMenuItem");
			uploadToFenberacomToolStripMenuItem.Click += new EventHandler(uploadToFenberacomToolStripMenuItem_Click);
			// 
			// toolStripMenuItem1
			// 
			toolStripMenuItem1.Name = "toolStripMenuItem1";
			resources.ApplyResources(toolStripMenuItem1, "toolStripMenuItem1");
			// 
			// menuItemSharePedigree
			// 
			resources.ApplyResources(menuItemSharePedigree, "menuItemSharePedigree");
			menuItemSharePedigree.Name = "menuItemSharePedigree";
			// 
			// menuItemShareFamilyGroup
			// 
			menuItemShareFamilyGroup.Name = "menuItemShareFamilyGroup";
			resources.ApplyResources(menuItemShareFamilyGroup, "menuItemShareFamilyGroup");
			menuItemShareFamilyGroup.Click += new System.EventHandler(sendFamilyGroupSheet_Click);
			// 
			// menuItemShareFamilyViewReport
			// 
			menuItemShareFamilyViewReport.Name = "menuItemShareFamilyViewReport";
			resources.ApplyResources(menuItemShareFamilyViewReport, "menuItemShareFamilyViewReport");
			menuItemShareFamilyViewReport.Click += new System.EventHandler(sendFamilyViewReport_Click);
			// 
			// menuItemShareIndividualReport
			// 
			menuItemShareIndividualReport.Name = "menuItemShareIndividualReport";
			resources.ApplyResources(menuItemShareIndividualReport, "menuItemShareIndividualReport");
			menuItemShareIndividualReport.Click += new System.EventHandler(sendIndividualReport_Click);
			// 
			// sharePhotoAlbumToolStripMenuItem
			// 
			sharePhotoAlbumToolStripMenuItem.Name = "sharePhotoAlbumToolStripMenuItem";
			resources.ApplyResources(sharePhotoAlbumToolStripMenuItem, "sharePhotoAlbumToolStripMenuItem");
			sharePhotoAlbumToolStripMenuItem.Click += new System.EventHandler(sendPhotoAlbum_Click);
			// 
			// shareToolStripMenuItem
			// 
			shareToolStripMenuItem.Name = "shareToolStripMenuItem";
			resources.ApplyResources(shareToolStripMenuItem, "shareToolStripMenuItem");
			shareToolStripMenuItem.Click += new System.EventHandler(sendRelationshipChart_Click);
			// 
			// sendTimelineReportToolStripMenuItem
			// 
			sendTimelineReportToolStripMenuItem.Name = "sendTimelineReportToolStripMenuItem";
			resources.ApplyResources(sendTimelineReportToolStripMenuItem, "sendTimelineReportToolStripMenuItem");
			sendTimelineReportToolStripMenuItem.Click += new EventHandler(sendTimelineReportToolStripMenuItem_Click);
			// 
			// toolStripMenuItem2
			// 
			toolStripMenuItem2.Name = "toolStripMenuItem2";
			resources.ApplyResources(toolStripMenuItem2, "toolStripMenuItem2");
			// 
			// exportPedigreeChartToolStripMenuItem
			// 
			resources.ApplyResources(exportPedigreeChartToolStripMenuItem, "exportPedigreeChartToolStripMenuItem");
			exportPedigreeChartToolStripMenuItem.Name = "exportPedigreeChartToolStripMenuItem";
			// 
			// exportFamilyGroupSheetToolStripMenuItem
			// 
			exportFamilyGroupSheetToolStripMenuItem.Name = "exportFamilyGroupSheetToolStripMenuItem";
			resources.ApplyResources(exportFamilyGroupSheetToolStripMenuItem, "exportFamilyGroupSheetToolStripMenuItem");
			exportFamilyGroupSheetToolStripMenuItem.Click += new System.EventHandler(exportFamilyGroupSheet_Click);
			// 
			// exportFamilyViewReportToolStripMenuItem
			// 
			exportFamilyViewReportToolStripMenuItem.Name = "exportFamilyViewReportToolStripMenuItem";
			resources.ApplyResources(exportFamilyViewReportToolStripMenuItem, "exportFamilyViewReportToolStripMenuItem");
			exportFamilyViewReportToolStripMenuItem.Click += new System.EventHandler(exportFamilyViewReport_Click);
			// 
			// exportIndividualReportToolStripMenuItem
			// 
			exportIndividualReportToolStripMenuItem.Name = "exportIndividualReportToolStripMenuItem";
			resources.ApplyResources(exportIndividualReportToolStripMenuItem, "exportIndividualReportToolStripMenuItem");
			exportIndividualReportToolStripMenuItem.Click += new System.EventHandler(exportIndividualReport_Click);
			// 
			// exportPhotoAlbumToolStripMenuItem
			// 
			exportPhotoAlbumToolStripMenuItem.Name = "exportPhotoAlbumToolStripMenuItem";
			resources.ApplyResources(exportPhotoAlbumToolStripMenuItem, "exportPhotoAlbumToolStripMenuItem");
			exportPhotoAlbumToolStripMenuItem.Click += new System.EventHandler(exportPhotoAlbum_Click);
			// 
			// exportRelationshipReportToolStripMenuItem
			// 
			exportRelationshipReportToolStripMenuItem.Name = "exportRelationshipReportToolStripMenuItem";
			resources.ApplyResources(exportRelationshipReportToolStripMenuItem, "exportRelationshipReportToolStripMenuItem");
			exportRelationshipReportToolStripMenuItem.Click += new System.EventHandler(exportRelationshipChart_Click);
			// 
			// exportTimelineReportToolStripMenuItem
			// 
			exportTimelineReportToolStripMenuItem.Name = "exportTimelineReportToolStripMenuItem";
			resources.ApplyResources(exportTimelineReportToolStripMenuItem, "exportTimelineReportToolStripMenuItem");
			exportTimelineReportToolStripMenuItem.Click += new EventHandler(exportTimelineReportToolStripMenuItem_Click);
			// 
			// colorCodingPopupControl
			// 
			colorCodingPopupControl = new ColorCodingPopup();
			colorCodingPopupElementHost.Name = "colorCodingPopupElementHost";
			colorCodingPopupElementHost.Child = colorCodingPopupControl;
			colorCodingPopupElementHost.Padding = new Padding(0);
			colorCodingPopupElementHost.Margin = new Padding(0);
			colorCodingPopupElementHost.Dock = System.Windows.Forms.DockStyle.Fill;
			colorCodingPopupElementHost.AutoSize = true;
			colorCodingMenu2ControlHost = new ToolStripControlHost(colorCodingPopupElementHost);
			colorCodingMenu2ControlHost.Padding = new Padding(0);
			colorCodingMenu2ControlHost.BackColor = Color.Transparent;
			ColorCodingPopup.Items.Add(colorCodingMenu2ControlHost);
			// 
			// _PeopleButtonPanel
			// 
			_PeopleButtonPanel.BackColor = Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(228)))), ((int)(((byte)(208)))));
			resources.ApplyResources(_PeopleButtonPanel, "_PeopleButtonPanel");
			_PeopleButtonPanel.Name = "_PeopleButtonPanel";
			_PeopleButtonPanel.Load += new System.EventHandler(_PeopleButtonPanel_Load);
			// 
			// PeopleButtonPanel
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.Controls.Add(_PeopleButtonPanel);
			this.Name = "PeopleButtonPanel";
			resources.ApplyResources(this, "$this");
			AddPersonDropDownMenu.ResumeLayout(false);
			contextMenuPrint.ResumeLayout(false);
			contextMenuShare.ResumeLayout(false);
			this.ColorCodingPopup.ResumeLayout(false);
			this.ResumeLayout(false);
        }

		#endregion
	}
}
