/*
 * Shows a compact family navigator: the focus person sits in the center, one child to the left,
 * the current spouse beneath, and two parents to the right, joined by drawn connector lines, with
 * a find button that also offers a recently-used list. The presenter passes a FamilyInfo to
 * Update, which stores each relative in its node's Tag. SetNodeText then writes compressed names
 * and tooltips, and CreateContextMenus rebuilds the dropdown lists of siblings, children, other
 * spouses and other parents. Clicks on nodes and on menu items share handlers that read the Tag: a
 * person is selected through the presenter, and an empty Tag asks the presenter to add a relative
 * unless the data is read-only. Only the children menu awaits the presenter, so only that menu is
 * tied to a cancellation token, which each new Update replaces.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FTM.Data;
using FTM.Shared;
using FTM.Shared.Controls;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common
{
    /// <summary>
    /// Hidden from the designer toolbox and marked as a smart part so the composite UI framework
    /// can host it and inject its presenter.
    /// </summary>
    [ToolboxItem(false), SmartPart]
    public class PeopleMiniNavView : UserControl, IPeopleMiniNavView
    {
        #region private Variables

        /// <summary>
        /// Width of the find button plus 6 pixels, recomputed on every resize; each of the three
        /// node columns gives up a third of it.
        /// </summary>
        private int _findButtonWidth;
        /// <summary>
        /// Left node for the child in FamilyInfo.Child, or an "add child" prompt when there is
        /// none.
        /// </summary>
        private MiniNavSplitButton _childNode;
        /// <summary>
        /// Center node for the focus person; its click reselects that person rather than navigating
        /// away.
        /// </summary>
        private MiniNavSplitButton _selectedPersonNode;
        /// <summary>
        /// Node for the partner in the current union, placed below and to the right of the child
        /// node.
        /// </summary>
        private MiniNavSplitButton _spouseNode;
        /// <summary>
        /// Upper right node for the primary person of the parents relationship.
        /// </summary>
        private MiniNavSplitButton _parent1Node;
        /// <summary>
        /// Lower right node for the secondary person of the parents relationship.
        /// </summary>
        private MiniNavSplitButton _parent2Node;
        /// <summary>
        /// Registered with the components container, so it is disposed together with the designer
        /// components.
        /// </summary>
        private readonly ToolTip _toolTip;
        /// <summary>
        /// Token source for the most recent context menu build; a new Update cancels it before
        /// creating a replacement, so a slower earlier children menu build stops instead of adding
        /// stale items.
        /// </summary>
        private CancellationTokenSource _createContextMenusCts;
        /// <summary>
        /// Set only through the injected Presenter property; most handlers call it without a null
        /// check, so the view needs the presenter before any user input or Update.
        /// </summary>
        private PeopleMiniNavViewPresenter _presenter;

        #endregion private Variables


        #region Constructor, Deconstructor

        /// <summary>
        /// InitializeComponent has to run first because the tooltip needs the components container
        /// and buttonFind, and AddNodes attaches the context menu strips that it creates.
        /// </summary>
        public PeopleMiniNavView()
        {
            InitializeComponent();

            _toolTip = new ToolTip(components)
            {
                Active = true,
                AutoPopDelay = 5000,
                AutomaticDelay = 1000,
                ReshowDelay = 500,
                ShowAlways = true
            };
            _toolTip.SetToolTip(buttonFind, GlobalStrings.PeopleMiniNavIndexToolTip);
            buttonFind.Image = GlobalResources.lpane_index;

            // The nodes are added after InitializeComponent has wired the Resize handler, which is
            // why that handler checks each node for null.
            AddNodes();
        }

        #endregion Constructor, Deconstructor


        #region Changed Preferences

        /// <summary>
        /// info is a flags value; each set flag is tested on its own, so a change carrying both
        /// DisplayColors and PeopleListMiniNav recolors the nodes and then reloads the family.
        /// </summary>
        async void IPeopleMiniNavView.PreferencesChanged(ProgramSettingsInfoChanged.SettingsChanged info)
        {
            if (0 != (ProgramSettingsInfoChanged.SettingsChanged.DisplayColors & info))
            {
                SetDisplayColors();
            }

            // The family is fetched again and passed through the normal Update path, so names,
            // tooltips and menus are rebuilt with the new mini-nav settings.
            if (0 != (ProgramSettingsInfoChanged.SettingsChanged.PeopleListMiniNav & info))
            {
                var family = await _presenter.GetFamilyAsync();
                ((IPeopleMiniNavView)this).Update(family);
            }
        }


        /// <summary>
        /// Applies the panel background to the control and the light control color to all five
        /// nodes; buttonFind keeps its own hover colors.
        /// </summary>
        private void SetDisplayColors()
        {
            BackColor = Settings.Default.BackgroundPanel;
            
            _childNode.BackColor = Settings.Default.ControlLightColor;
            _selectedPersonNode.BackColor = Settings.Default.ControlLightColor;
            _spouseNode.BackColor = Settings.Default.ControlLightColor;
            _parent1Node.BackColor = Settings.Default.ControlLightColor;
            _parent2Node.BackColor = Settings.Default.ControlLightColor;
        }

        #endregion Changed Preferences


        #region Setup

        /// <summary>
        /// The CreateNew attribute has the object builder create a new presenter for this view; the
        /// setter links the presenter back to the view so it can call Update.
        /// </summary>
        [CreateNew]
        public PeopleMiniNavViewPresenter Presenter
        {
            set
            {
                _presenter = value;
                _presenter.View = this;
            }
        }

        /// <summary>
        /// Creates the five nodes and gives each the same click handler its context menu items use,
        /// so clicking a filled node selects that person and clicking an empty node starts adding
        /// one. Position and size are left to the resize handler.
        /// </summary>
        private void AddNodes()
        {
            // left node
            _childNode = new MiniNavSplitButton();
            // The node's Tag starts as null, so until Update runs a click goes down the add branch
            // of the shared handler.
            _childNode.Click += addChildMenu_Click;
            _childNode.ContextMenuStrip = contextMenuStripChildren;
            // center node
            _selectedPersonNode = new MiniNavSplitButton
            {
                ShowSplitLine = false,
                Selected = true
            };
            _selectedPersonNode.Click += selectedPersonNode_Click;
            _selectedPersonNode.ContextMenuStrip = contextMenuStripSelectedPerson;
            // right node 0
            _spouseNode = new MiniNavSplitButton
            {
                ShowSplit = true,
                ShowSplitLine = true
            };
            _spouseNode.Click += addSpouseMenu_Click;
            _spouseNode.ContextMenuStrip = contextMenuStripSpouses;
            // right node 1
            _parent1Node = new MiniNavSplitButton();
            _parent1Node.Click += addFatherMenu_Click;
            _parent1Node.ContextMenuStrip = contextMenuStripFathers;
            // right node 2
            _parent2Node = new MiniNavSplitButton();
            _parent2Node.Click += addMotherMenu_Click;
            _parent2Node.ContextMenuStrip = contextMenuStripMothers;
            // add nodes
            Controls.Add(_childNode);
            Controls.Add(_selectedPersonNode);
            Controls.Add(_spouseNode);
            Controls.Add(_parent1Node);
            Controls.Add(_parent2Node);
        }

        #endregion Setup

        
        #region Eventhandler

        /// <summary>
        /// Starts the presenter's edit without awaiting it; the click returns at once.
        /// </summary>
        private void editPerson_Click(object sender, EventArgs e)
        {
            _presenter.EditPersonAsync();
        }

        private void selectedPersonNode_Click(object sender, EventArgs e)
        {
            _presenter.SelectedPersonReselectedAsync();
        }

        /// <summary>
        /// The sender is either a parent node or a menu item from the mothers menu, and both carry
        /// the person in Tag. A person selects that mother; a null Tag (empty node or the Add item)
        /// adds a mother unless the data source is read-only.
        /// </summary>
        private void addMotherMenu_Click(object sender, EventArgs e)
        {
            IPerson person = null;
            if (sender is MiniNavSplitButton)
            {
                person = (sender as MiniNavSplitButton)?.Tag as IPerson;
            }
            else if (sender is ToolStripMenuItem)
            {
                person = (sender as ToolStripMenuItem)?.Tag as IPerson;
            }
            if (person != null)
            {
                _presenter.SelectMotherAsync(person);
            }
            else
            {
                if (!_presenter.IsReadOnly())
                    _presenter.AddMotherAsync();
            }
        }

        /// <summary>
        /// Same pattern as the mother handler for the upper parent node and the fathers menu: a
        /// tagged person is selected, otherwise a father is added when writing is allowed.
        /// </summary>
        private void addFatherMenu_Click(object sender, EventArgs e)
        {
            IPerson person = null;
            if (sender is MiniNavSplitButton)
            {
                person = (sender as MiniNavSplitButton)?.Tag as IPerson;
            }
            else if (sender is ToolStripMenuItem)
            {
                person = (sender as ToolStripMenuItem)?.Tag as IPerson;
            }
            if (person != null)
            {
                _presenter.SelectFatherAsync(person);
            }
            else
            {
                if (!_presenter.IsReadOnly())
                    _presenter.AddFatherAsync();
            }
        }

        /// <summary>
        /// Handles the spouse node and the spouses menu; a tagged partner becomes the selected
        /// spouse, otherwise a new spouse is added when not read-only.
        /// </summary>
        private void addSpouseMenu_Click(object sender, EventArgs e)
        {
            IPerson person = null;
            if (sender is MiniNavSplitButton)
            {
                person = (sender as MiniNavSplitButton)?.Tag as IPerson;
            }
            else if (sender is ToolStripMenuItem)
            {
                person = (sender as ToolStripMenuItem)?.Tag as IPerson;
            }
            if (person != null)
            {
                _presenter.SelectSpouseAsync(person);
            }
            else
            {
                if (!_presenter.IsReadOnly())
                    _presenter.AddSpouseAsync();
            }
        }

        /// <summary>
        /// Handles the child node, the children menu and the sibling items in the selected person
        /// menu; a tagged person is selected as child, otherwise a child is added when writing is
        /// allowed.
        /// </summary>
        private void addChildMenu_Click(object sender, EventArgs e)
        {
            IPerson person = null;
            if (sender is MiniNavSplitButton)
            {
                person = (sender as MiniNavSplitButton)?.Tag as IPerson;
            }
            else if (sender is ToolStripMenuItem)
            {
                person = (sender as ToolStripMenuItem)?.Tag as IPerson;
            }
            if (person != null)
            {
                _presenter.SelectChildAsync(person);
            }
            else
            {
                if (!_presenter.IsReadOnly())
                    _presenter.AddChildAsync();
            }
        }

        #endregion Eventhandler


        #region Resizing

        /// <summary>
        /// Lays out the nodes from the control width. For example, with Width 400 and a 24 pixel
        /// find button, _findButtonWidth is 30 and a regular node is (383/3) - 10 - 9 = 108 pixels
        /// wide, while the spouse node is 21 pixels narrower at 87.
        /// </summary>
        private void PeopleDetailsMiniNav_OnResize(object sender, EventArgs e)
        {
            _findButtonWidth = buttonFind.Width + 6;
            if (_childNode != null)
            {
                // The offsets add this control's own Location to the node positions, so the nodes
                // move with any change to Location.
                _childNode.Location = new Point(Location.X + 2 + 25, Location.Y + 10);
                _childNode.Size = new Size((Width - 17)/3 - _findButtonWidth/3 - 9, 19);
            }
            if (_selectedPersonNode != null)
            {
                // The center and spouse nodes are placed from the child node's right edge, so the
                // child node must be positioned first.
                _selectedPersonNode.Location = new Point(_childNode.Right + 5, Location.Y + 10);
                _selectedPersonNode.Size = new Size((Width - 17)/3 - _findButtonWidth/3 - 9, 19);
            }
            if (_spouseNode != null)
            {
                _spouseNode.Location = new Point(_childNode.Right + 15, Location.Y + 29);
                _spouseNode.Size = new Size((Width - 17)/3 - 21 - _findButtonWidth/3 - 9, 18);
            }
            if (_parent1Node != null)
            {
                // Both parent nodes share one column to the right of the center node, stacked at
                // heights 2 and 24, which DrawLines joins with a bracket.
                _parent1Node.Location = new Point(_selectedPersonNode.Right + 7, Location.Y + 2);
                _parent1Node.Size = new Size((Width - 17)/3 - _findButtonWidth/3 - 9, 19);
            }
            if (_parent2Node != null)
            {
                _parent2Node.Location = new Point(_selectedPersonNode.Right + 7, Location.Y + 24);
                _parent2Node.Size = new Size((Width - 17)/3 - _findButtonWidth/3 - 9, 19);
            }

            // put text into node
            if (_childNode != null)
            {
                // Names are compressed to the new node widths, so the text has to be rebuilt
                // whenever the size changes.
                SetNodeText();
            }
            // The connector lines depend on node bounds and are drawn only in Paint, so a repaint
            // is forced.
            Invalidate(); // redraw the lines
        }

        #endregion Resizing


        #region Drawing

        private void PeopleDetailsMiniNav_OnPaint(object sender, PaintEventArgs e)
        {
            DrawLines(e.Graphics);
        }

        /// <summary>
        /// Draws a straight line from the child node's right edge to the center node's left edge,
        /// then a bracket: a 5 pixel stub right of the center node, a vertical bar through the
        /// mid-heights of both parent nodes, and a horizontal line into each parent node. The point
        /// variables are reused, so after the first line "child" holds the center node's edge.
        /// </summary>
        private void DrawLines(Graphics g)
        {
            Pen pen = new Pen(Settings.Default.WindowTextColor, 1f);
            Point child = new Point();
            Point main = new Point();
            Point parent = new Point();
            child.X = _childNode.Right - 2;
            child.Y = _childNode.Top + _childNode.Height/2;
            main.X = _selectedPersonNode.Left + 2;
            main.Y = _selectedPersonNode.Top + _selectedPersonNode.Height/2;
            g.DrawLine(pen, child.X, child.Y, main.X, main.Y);
            child.X = _selectedPersonNode.Right - 2;
            child.Y = _selectedPersonNode.Top + _selectedPersonNode.Height/2;
            main.X = _parent1Node.Left + 2;
            main.Y = _parent1Node.Top + _parent1Node.Height/2;
            parent.X = _parent2Node.Left + 2;
            parent.Y = _parent2Node.Top + _parent2Node.Height/2;
            g.DrawLine(pen, child.X, child.Y, child.X + 5, child.Y);
            g.DrawLine(pen, child.X + 5, child.Y, child.X + 5, main.Y);
            g.DrawLine(pen, child.X + 5, child.Y, child.X + 5, parent.Y);
            g.DrawLine(pen, child.X + 5, main.Y, main.X, main.Y);
            g.DrawLine(pen, child.X + 5, parent.Y, parent.X, parent.Y);
        }

        #endregion Drawing


        #region Node Info

        /// <summary>
        /// A null family leaves every node and menu as it was. Tags are set first because
        /// SetNodeText and the context menu builders read them.
        /// </summary>
        void IPeopleMiniNavView.Update(FamilyInfo family)
        {
            if (family == null)
            {
                return; //no update
            }

            // get list of partners, and list of children
            // just put list into it. add click handler of people details
            _selectedPersonNode.Tag = family.FocusPerson;
            if (family.Union != null)
            {
                // The spouse is whichever member of the union is not the focus person, so the node
                // shows the partner whether the focus person is primary or secondary.
                _spouseNode.Tag = family.FocusPerson.Equals(family.Union.Primary)
                                       ? family.Union.Secondary
                                       : family.Union.Primary;
            }
            else
            {
                _spouseNode.Tag = null;
            }
            _childNode.Tag = family.Child;
            if (family.Parents != null)
            {
                _parent1Node.Tag = family.Parents.Primary;
                _parent2Node.Tag = family.Parents.Secondary;
            }
            else
            {
                // Clearing both parent tags makes SetNodeText show the add father and add mother
                // prompts.
                _parent1Node.Tag = _parent2Node.Tag = null;
            }

            // put name info into node (use compressed name that fits within a specific width)
            SetNodeText();

            // build context menus
            CreateContextMenus(family);
        }

        /// <summary>
        /// A tagged node shows its person's name compressed to fit 15 pixels less than the node
        /// width, with the bio string as tooltip; an empty node shows the matching add caption in
        /// both places. The center node has no empty branch, so it keeps its last text when its Tag
        /// is null.
        /// </summary>
        private void SetNodeText()
        {
            if (_selectedPersonNode.Tag != null)
            {
                var nameFormatInfo = new CompressedPersonNameFormatInfo(_selectedPersonNode.Font, _selectedPersonNode.Width - 15);
                _selectedPersonNode.Text = nameFormatInfo.Format(null, _selectedPersonNode.Tag, null);
                _toolTip.SetToolTip(_selectedPersonNode, Utils.BuildBioString(_selectedPersonNode.Tag as IPerson));
            }
            if (_childNode.Tag != null)
            {
                var nameFormatInfo = new CompressedPersonNameFormatInfo(_childNode.Font, _childNode.Width - 15);
                _childNode.Text = nameFormatInfo.Format(null, _childNode.Tag, null);
                _toolTip.SetToolTip(_childNode, Utils.BuildBioString(_childNode.Tag as IPerson));
            }
            else
            {
                _childNode.Text = GlobalStrings.AddChild;
                _toolTip.SetToolTip(_childNode, GlobalStrings.AddChild);
            }
            if (_spouseNode.Tag != null)
            {
                var nameFormatInfo = new CompressedPersonNameFormatInfo(_spouseNode.Font, _spouseNode.Width - 15);
                _spouseNode.Text = nameFormatInfo.Format(null, _spouseNode.Tag, null);
                _toolTip.SetToolTip(_spouseNode, Utils.BuildBioString(_spouseNode.Tag as IPerson));
            }
            else
            {
                _spouseNode.Text = GlobalStrings.AddSpouse;
                _toolTip.SetToolTip(_spouseNode, GlobalStrings.AddSpouse);
            }
            if (_parent1Node.Tag != null)
            {
                var nameFormatInfo = new CompressedPersonNameFormatInfo(_parent1Node.Font, _parent1Node.Width - 15);
                _parent1Node.Text = nameFormatInfo.Format(null, _parent1Node.Tag, null);
                _toolTip.SetToolTip(_parent1Node, Utils.BuildBioString(_parent1Node.Tag as IPerson));
            }
            else
            {
                _parent1Node.Text = GlobalStrings.AddFather;
                _toolTip.SetToolTip(_parent1Node, GlobalStrings.AddFather);
            }
            if (_parent2Node.Tag != null)
            {
                var nameFormatInfo = new CompressedPersonNameFormatInfo(_parent2Node.Font, _parent2Node.Width - 15);
                _parent2Node.Text = nameFormatInfo.Format(null, _parent2Node.Tag, null);
                _toolTip.SetToolTip(_parent2Node, Utils.BuildBioString(_parent2Node.Tag as IPerson));
            }
            else
            {
                _parent2Node.Text = GlobalStrings.AddMother;
                _toolTip.SetToolTip(_parent2Node, GlobalStrings.AddMother);
            }
        }
        #endregion Node Info

        #region Context Menu

        /// <summary>
        /// Builds the bold, non-clickable header that opens each group of children; its text is
        /// formatted from the relationship and the number of children after duplicates are removed.
        /// </summary>
        private static ToolStripMenuItem ChildOfHeaderItem(IRelationship relationship, int childCount)
        {
            var menuItem = new ToolStripMenuItem
            {
                BackColor = Settings.Default.ControlColor
            };
            menuItem.Font = new Font(menuItem.Font.FontFamily, menuItem.Font.Size, FontStyle.Bold);
            menuItem.Image = GlobalResources.family_sm;
            menuItem.Text = string.Format(GlobalStrings.ChildrenOfWithChildCount, relationship, childCount);
            menuItem.ImageScaling = ToolStripItemImageScaling.None;

            return menuItem;
        }

        /// <summary>
        /// Appends the trailing add or edit action, preceded by a separator only when the menu
        /// already has items, so a menu with no people shows just the action. The tag is null,
        /// which lets the Opening handler re-enable or disable it each time the menu opens.
        /// </summary>
        private static void AddEditMenuItem(ContextMenuStrip menuStrip, string text, object tag, EventHandler clickEventHandler, bool isEnabled = true)
        {
            // Add a separator before the edit item if there are other menu items already present.
            if (0 < menuStrip.Items.Count)
            {
                menuStrip.Items.Add(new ToolStripSeparator());
            }

            var item = new ToolStripMenuItem { Text = text, Tag = tag };
            item.Click += clickEventHandler;
            item.Enabled = isEnabled;
            menuStrip.Items.Add(item);
        }
        // build children, partner, siblings, and parent list in context menu
        private void CreateContextMenus(FamilyInfo family)
        {
            // With no focus person no menu is rebuilt, and the previous menus and token source
            // stay as they are.
            if (family.FocusPerson == null)
            {
                return;
            }

            // Cancel the prior cancellation token source for create context menus
            _createContextMenusCts?.Cancel();

            // Create a new token source for this call to create context menus
            _createContextMenusCts = new CancellationTokenSource();
            // Only the children builder receives this token, because it alone awaits the presenter
            // between items.
            var ct = _createContextMenusCts.Token;

            // cache the parents and children relationships
            var partnerMarriages = family.FocusPerson.GetParents();
            // The parents' relationships feed the sibling list and the parent menus; the focus
            // person's own relationships, sorted, feed the children and spouses menus. The cast
            // requires the focus person to be an FtmPerson.
            var childMarriages = ((FtmPerson)family.FocusPerson).GetSortedRelationships();

            try
            {
                CreateSelectedPersonMenu(partnerMarriages, family);
                // Called without await, so it runs synchronously up to its first await and the
                // remaining builders run while it waits.
                CreateChildrensMenuAsync(childMarriages, ct);
                CreateSpousesMenu(childMarriages, family);
                CreateParentsMenus(partnerMarriages, family);
            }
            catch (OperationCanceledException) { }
        }

        /// <summary>
        /// A ToolStrip item treats a single ampersand as a mnemonic marker, so doubling it shows
        /// the character; for example "A &amp; B" becomes "A &amp;&amp; B".
        /// </summary>
        private string FixAmpersands(string input)
        {
            return input.Replace("&", "&&");
        }

        /// <summary>
        /// Builds the sibling list: for every parent relationship, its children without duplicate
        /// person IDs, sorted by birth date under a header. The focus person's own entry is checked
        /// and reselects instead of navigating. The edit item is added even when there are no
        /// parents.
        /// </summary>
        private void CreateSelectedPersonMenu(IList<IRelationship> parents, FamilyInfo family)
        {
            contextMenuStripSelectedPerson.Items.Clear();
            if (parents != null)
            {
                var menuItems = new List<ToolStripItem>();
                foreach (var relationship in parents)
                {
                    if (relationship == null)
                        continue;
                    var children = relationship.GetChildren(true);
                    var childList = new List<IChild>();
                    var childIds = new HashSet<PersonID>();
                    foreach (var child in children)
                    {
                        // The same person can come back more than once from GetChildren, so the ID
                        // set keeps only the first instance in each relationship.
                        if (child == null || child.Person == null || childIds.Contains(child.Person.ID))
                            continue;
                        childIds.Add(child.Person.ID);
                        childList.Add(child);
                    }
                    if (childList.Count > 0)
                    {
                        var comparer = new ChildDateComparer(FactTypeID.Birth);
                        childList.Sort(comparer);
                        menuItems.Add(ChildOfHeaderItem(relationship, childList.Count));

                        var selectedPersonId = family?.FocusPerson?.ID;
                        foreach (var child in childList)
                        {
                            var childItem = new ToolStripMenuItem
                            {
                                Text = FixAmpersands(Utils.BuildBioString(child.Person)),
                                Tag = child.Person
                            };
                            childItem.Click += addChildMenu_Click;
                            menuItems.Add(childItem);

                            // mark the currently selected person in the list
                            if (selectedPersonId.HasValue && child.Person.ID == selectedPersonId.Value)
                            {
                                // The focus person's entry swaps the child handler for the
                                // reselect handler, so choosing it acts like clicking the center
                                // node.
                                childItem.Click -= addChildMenu_Click;
                                childItem.Click += selectedPersonNode_Click;
                                childItem.Image = GlobalResources.Checkmark;
                                childItem.ImageScaling = ToolStripItemImageScaling.None;
                            }
                        }
                    }
                }
                // Items are gathered in a list and added in one call after all groups are built.
                contextMenuStripSelectedPerson.Items.AddRange(menuItems.ToArray());
            }

            AddEditMenuItem(contextMenuStripSelectedPerson, GlobalStrings.EditPerson, null, editPerson_Click, !_presenter.IsReadOnly());
        }

        /// <summary>
        /// Lists the children of every relationship of the focus person, grouped under headers and
        /// sorted by birth date. The menu is cleared at once but filled only at the end, so a build
        /// that is canceled or fails leaves it empty while the newer build fills it. The catch
        /// swallows cancellation and any other exception.
        /// </summary>
        private async void CreateChildrensMenuAsync(IList<IRelationship> marriages, CancellationToken ct)
        {
            try
            {
                contextMenuStripChildren.Items.Clear();
                if (marriages != null)
                {
                    List<ToolStripMenuItem> menuItems = new List<ToolStripMenuItem>();
                    foreach (var relationship in marriages)
                    {
                        if (relationship != null)
                        {
                            var children = relationship.GetChildren(true);
                            var childList = new List<IChild>();
                            var childIds = new HashSet<PersonID>();
                            foreach (var child in children)
                            {
                                if ((child?.Person != null) && !childIds.Contains(child.Person.ID))
                                {
                                    childIds.Add(child.Person.ID);
                                    childList.Add(child);
                                }
                            }
                            if (childList.Count > 0)
                            {
                                var comparer = new ChildDateComparer(FactTypeID.Birth);
                                childList.Sort(comparer);
                                menuItems.Add(ChildOfHeaderItem(relationship, childList.Count));
                                foreach (var child in childList)
                                {
                                    var item = new ToolStripMenuItem
                                    {
                                        Text = Utils.BuildBioString(child.Person),
                                        Tag = child.Person
                                    };
                                    item.Click += addChildMenu_Click;
                                    item.ImageScaling = ToolStripItemImageScaling.None;  // don't stretch button images
                                    // A child with children of their own gets the home icon if the
                                    // presenter finds a path to the home person and a solid icon
                                    // otherwise; a child without children gets the home icon only
                                    // if they are the home person, else a hollow icon.
                                    if (IsPersonHasChildren(child))
                                    {
                                        // This await lets a newer Update run and cancel the token,
                                        // which the check after each item then reports.
                                        item.Image = await _presenter.IsPathToHomePersonAsync(child.Person) ?
                                            GlobalResources.child_nav_home : GlobalResources.child_nav_solid;
                                    }
                                    else
                                    {
                                        item.Image = _presenter.CheckIfHomePerson(child.Person) ?
                                            GlobalResources.child_nav_home : GlobalResources.child_nav_hollow;
                                    }

                                    menuItems.Add(item);

                                    // if we got canceled and we are here, just exit
                                    ct.ThrowIfCancellationRequested();
                                }
                            }
                        }
                    }

                    // the menu is complete. pass the articles to the context menu items and exit the function
                    ct.ThrowIfCancellationRequested();
                    // Checked again just before publishing, so a build canceled during its last
                    // await never adds its items over the newer menu.
                    contextMenuStripChildren.Items.AddRange(menuItems.Cast<ToolStripItem>().ToArray());
                }

                // if we got canceled and we are here, just exit
                ct.ThrowIfCancellationRequested();
                AddEditMenuItem(contextMenuStripChildren, GlobalStrings.AddChild, null, addChildMenu_Click, !_presenter.IsReadOnly());
            }
            catch
            {
                // empty creation
            }
        }

        /// <summary>
        /// True when the person has at least one non-null relationship with at least one child; a
        /// null relationship list or a null person gives false.
        /// </summary>
        private static bool IsPersonHasChildren(IChild child)
        {
            var person = child.Person;
            if (person != null)
            {
                var marriages = person.GetRelationships(false);
                return marriages?.Where(x => x != null).SelectMany(x => x.GetChildren(true)).Any() == true;
            }
            return false;
        }

        /// <summary>
        /// Lists the focus person's partners other than the one shown in the spouse node, and stars
        /// the partner who matches the preferred spouse. With fewer than two relationships there is
        /// nobody else to list, so only the add item appears; for example, with three relationships
        /// and union partner B, the menu lists the other two partners.
        /// </summary>
        private void CreateSpousesMenu(IList<IRelationship> marriages, FamilyInfo family)
        {
            contextMenuStripSpouses.Items.Clear();
            if (marriages != null && marriages.Count > 1)
            {
                List<ToolStripMenuItem> menuItems = new List<ToolStripMenuItem>();

                // Person to preferred partner
                var preferredPartners = new Dictionary<IPerson, IPerson>();
                foreach (var relationship in marriages)
                {
                    if (relationship != null)
                    {
                        // check for null reference check
                        if ((family.FocusPerson?.Equals(relationship.Primary) == true))
                        {
                            // Focus person == Primary
                            if (relationship.Secondary != null &&
                                ((family.Union == null) || !relationship.Secondary.Equals(family.Union.Secondary)))
                            {
                                var item = new ToolStripMenuItem
                                {
                                    Text = Utils.BuildBioString(relationship.Secondary),
                                    Tag = relationship.Secondary
                                };
                                item.Click += addSpouseMenu_Click;
                                menuItems.Add(item);
                                // Determine if this item is the preferred partner and update the context menu icon if it is.

                                // check if primary person has been looked up for preferred spouse
                                IPerson secondary;
                                // In this branch Primary is the focus person for every
                                // relationship, so the dictionary lets its Spouse be read once and
                                // reused for later relationships.
                                if (relationship.Primary != null
                                    && preferredPartners.ContainsKey(relationship.Primary))
                                {
                                    secondary = preferredPartners[relationship.Primary];
                                }
                                else
                                {
                                    secondary = relationship.Primary?.Spouse;
                                    if (secondary != null)
                                    {
                                        preferredPartners[relationship.Primary] = secondary;
                                    }
                                }

                                // check for null reference exception
                                if (secondary != null)
                                {
                                    var id = secondary.ID;
                                    var idSecondary = relationship.Secondary?.ID;

                                    // Comparing IDs marks only the partner whose ID equals the
                                    // primary person's preferred spouse.
                                    if (id == idSecondary)
                                    {
                                        item.Image = GlobalResources.preferred;
                                        item.ImageScaling = ToolStripItemImageScaling.None;
                                    }
                                }
                            }
                        }
                        else if (relationship.Primary != null)
                        {
                            // Focus person == Secondary
                            if (family.Union == null || !relationship.Primary.Equals(family.Union.Primary))
                            {
                                var item = new ToolStripMenuItem
                                {
                                    Text = Utils.BuildBioString(relationship.Primary),
                                    Tag = relationship.Primary
                                };
                                item.Click += addSpouseMenu_Click;
                                menuItems.Add(item);
                                // Determine if this item is the preferred partner and update the context menu icon if it is.
                                if (relationship.Secondary?.Spouse != null && relationship.Secondary.Spouse.ID == relationship.Primary.ID)
                                {
                                    item.Image = GlobalResources.preferred;
                                    item.ImageScaling = ToolStripItemImageScaling.None;
                                }
                            }
                        }
                    }
                }
                contextMenuStripSpouses.Items.AddRange(menuItems.Cast<ToolStripItem>().ToArray());
            }

            AddEditMenuItem(contextMenuStripSpouses, GlobalStrings.AddSpouse, null, addSpouseMenu_Click, !_presenter.IsReadOnly());
        }

        /// <summary>
        /// With two or more parent relationships, the fathers menu lists each Primary and the
        /// mothers menu each Secondary, leaving out the pair shown in the parent nodes. With one or
        /// none, only the add items are shown.
        /// </summary>
        private void CreateParentsMenus(IList<IRelationship> parents, FamilyInfo family)
        {
            contextMenuStripFathers.Items.Clear();
            contextMenuStripMothers.Items.Clear();
            if (parents != null && parents.Count > 1)
            {
                List<ToolStripMenuItem> menuItems = new List<ToolStripMenuItem>();
                List<ToolStripMenuItem> motherMenuItems = new List<ToolStripMenuItem>();
                foreach (var relationship in parents)
                {
                    if (relationship != null)
                    {
                        if (relationship.Primary != null)
                        {
                            if (family?.Parents == null || (family.Parents.Primary != relationship.Primary))
                            {
                                var item = new ToolStripMenuItem
                                {
                                    Text = Utils.BuildBioString(relationship.Primary),
                                    Tag = relationship.Primary
                                };
                                item.Click += addFatherMenu_Click;
                                menuItems.Add(item);
                            }
                        }
                        if (relationship.Secondary != null)
                        {
                            if (family?.Parents == null || family.Parents.Secondary != relationship.Secondary)
                            {
                                var item = new ToolStripMenuItem
                                {
                                    Text = Utils.BuildBioString(relationship.Secondary),
                                    Tag = relationship.Secondary
                                };
                                item.Click += addMotherMenu_Click;
                                motherMenuItems.Add(item);
                            }
                        }
                    }
                }
                contextMenuStripFathers.Items.AddRange(menuItems.Cast<ToolStripItem>().ToArray());
                contextMenuStripMothers.Items.AddRange(motherMenuItems.Cast<ToolStripItem>().ToArray());
            }

            AddEditMenuItem(contextMenuStripFathers, GlobalStrings.AddFather, null, addFatherMenu_Click, !_presenter.IsReadOnly());
            AddEditMenuItem(contextMenuStripMothers, GlobalStrings.AddMother, null, addMotherMenu_Click, !_presenter.IsReadOnly());
        }

        /// <summary>
        /// Starts the find dialog without awaiting it, then sets the tooltip text again.
        /// </summary>
        private void btnFindPerson_Click(object sender, EventArgs e)
        {
            _presenter.FindPersonDialogAsync();
            _toolTip.SetToolTip(buttonFind, GlobalStrings.PeopleMiniNavIndexToolTip);
        }

        private void buttonFind_MouseEnter(object sender, EventArgs e)
        {
            buttonFind.BackColor = Settings.Default.ButtonOrangeLightDark;
        }

        private void buttonFind_MouseLeave(object sender, EventArgs e)
        {
            buttonFind.BackColor = SystemColors.Control;
        }

        /// <summary>
        /// Shared by the five relationship menus. Every menu item with a null Tag, meaning the add
        /// and edit actions and the child group headers, follows the presenter's read-only state
        /// when the menu opens; person items stay enabled.
        /// </summary>
        private void contextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // Disable any context menu item that does not have a Tag value (edit, add, etc.) when the
            // current data source is read-only, and enable it when the data source is writable.
            foreach (object item in ((ContextMenuStrip)sender).Items)
            {
                ToolStripMenuItem menuItem = item as ToolStripMenuItem;
                if (menuItem != null && menuItem.Tag == null)
                {
                    menuItem.Enabled = !_presenter.IsReadOnly();
                }
            }
        }
        /// <summary>
        /// Rebuilt on every opening from the presenter's recently-used list, which also clears the
        /// designer placeholder item. Each entry shows the person's text followed by the lifespan
        /// in parentheses when that format returns something.
        /// </summary>
        private void contextMenuStripMru_Opening(object sender, CancelEventArgs e)
        {
            contextMenuStripMru.Items.Clear();
            var menuItems = new List<ToolStripMenuItem>();
            foreach (var person in _presenter.PersonMru)
            {
                var text = person.ToString();
                var secondaryText = person.ToString("ls"); // lifespan
                if (!string.IsNullOrEmpty(secondaryText))
                {
                    text += string.Format(" ({0})", secondaryText);
                }
                var tsmi = new ToolStripMenuItem { Text = text, Tag = person };
                tsmi.Click += tsmiMru_Click;
                menuItems.Add(tsmi);
            }
            contextMenuStripMru.Items.AddRange(menuItems.ToArray());
        }

        /// <summary>
        /// Passes the item's Tag on to the presenter; a Tag that is not an IPerson is passed as
        /// null.
        /// </summary>
        public void tsmiMru_Click(object sender, EventArgs e)
        {
            var item = sender as ToolStripMenuItem;
            if (item == null)
            {
                return;
            }
            var person = item.Tag as IPerson;
            _presenter.MiniNavPersonSelectedAsync(person);
        }
        #endregion Context Menu

        /// <summary>
        /// Disposing the components container also disposes the tooltip and the context menu strips
        /// created with it, and the presenter is disposed with the view.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_presenter != null) { _presenter.Dispose(); }
                if (components != null) { components.Dispose(); }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Owns the tooltip and the context menu strips created with it, and is disposed in
        /// Dispose.
        /// </summary>
        private IContainer components;
        private ContextMenuStrip contextMenuStripChildren;
        private ContextMenuStrip contextMenuStripSpouses;
        private ContextMenuStrip contextMenuStripFathers;
        private ContextMenuStrip contextMenuStripMothers;
        private ContextMenuStrip contextMenuStripSelectedPerson;
        public SplitButtonEx buttonFind;
        private ContextMenuStrip contextMenuStripMru;
        /// <summary>
        /// Placeholder in the recently-used menu that the Opening handler clears before adding
        /// people.
        /// </summary>
        private ToolStripMenuItem mruListGoesHereToolStripMenuItem;

        /// <summary>
        /// Creates the menus and the find button, applies localized resources, and wires the
        /// Opening, Paint and Resize handlers; the nodes are added later by AddNodes.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PeopleMiniNavView));
            this.contextMenuStripChildren = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.contextMenuStripSpouses = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.contextMenuStripFathers = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.contextMenuStripMothers = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.contextMenuStripSelectedPerson = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.contextMenuStripMru = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.buttonFind = new FTM.Shared.Controls.SplitButtonEx();
            this.mruListGoesHereToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStripMru.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStripChildren
            // 
            this.contextMenuStripChildren.Name = "contextMenuStripChildren";
            resources.ApplyResources(this.contextMenuStripChildren, "contextMenuStripChildren");
            this.contextMenuStripChildren.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
            // 
            // contextMenuStripSpouses
            // 
            this.contextMenuStripSpouses.Name = "contextMenuStripChildren";
            resources.ApplyResources(this.contextMenuStripSpouses, "contextMenuStripSpouses");
            this.contextMenuStripSpouses.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
            // 
            // contextMenuStripFathers
            // 
            this.contextMenuStripFathers.Name = "contextMenuStripChildren";
            resources.ApplyResources(this.contextMenuStripFathers, "contextMenuStripFathers");
            this.contextMenuStripFathers.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
            // 
            // contextMenuStripMothers
            // 
            this.contextMenuStripMothers.Name = "contextMenuStripChildren";
            resources.ApplyResources(this.contextMenuStripMothers, "contextMenuStripMothers");
            this.contextMenuStripMothers.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
            // 
            // contextMenuStripSelectedPerson
            // 
            this.contextMenuStripSelectedPerson.Name = "contextMenuStripChildren";
            resources.ApplyResources(this.contextMenuStripSelectedPerson, "contextMenuStripSelectedPerson");
            this.contextMenuStripSelectedPerson.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
            // 
            // contextMenuStripMru
            // 
            this.contextMenuStripMru.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mruListGoesHereToolStripMenuItem});
            this.contextMenuStripMru.Name = "contextMenuStripMru";
            resources.ApplyResources(this.contextMenuStripMru, "contextMenuStripMru");
            this.contextMenuStripMru.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripMru_Opening);
            // 
            // buttonFind
            // 
            resources.ApplyResources(this.buttonFind, "buttonFind");
            this.buttonFind.ContextMenuStrip = this.contextMenuStripMru;
            this.buttonFind.Cursor = System.Windows.Forms.Cursors.Hand;
            this.buttonFind.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(96)))), ((int)(((byte)(116)))), ((int)(((byte)(160)))));
            this.buttonFind.FlatAppearance.BorderSize = 0;
            this.buttonFind.ForeColor = System.Drawing.Color.White;
            this.buttonFind.Name = "buttonFind";
            this.buttonFind.UseVisualStyleBackColor = true;
            this.buttonFind.Click += new System.EventHandler(this.btnFindPerson_Click);
            this.buttonFind.MouseEnter += new System.EventHandler(this.buttonFind_MouseEnter);
            this.buttonFind.MouseLeave += new System.EventHandler(this.buttonFind_MouseLeave);
            // 
            // mruListGoesHereToolStripMenuItem
            // 
            this.mruListGoesHereToolStripMenuItem.Name = "mruListGoesHereToolStripMenuItem";
            resources.ApplyResources(this.mruListGoesHereToolStripMenuItem, "mruListGoesHereToolStripMenuItem");
            // 
            // PeopleMiniNavView
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.buttonFind);
            this.Name = "PeopleMiniNavView";
            resources.ApplyResources(this, "$this");
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.PeopleDetailsMiniNav_OnPaint);
            this.Resize += new System.EventHandler(this.PeopleDetailsMiniNav_OnResize);
            this.contextMenuStripMru.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

    }
}
