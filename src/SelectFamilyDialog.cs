/*
 * Shows a modal dialog that lists candidate families as clickable SelectFamilyPanel items and
 * records which one the user picks. The caller sets SelectedPerson, AttachPerson, Attaching and
 * AttachingRole before showing it. On Load the dialog picks attach or detach mode and fills
 * flowLayoutPanelRelationships through the builder method for that mode or role. Each panel
 * carries an existing IRelationship, or null for a proposed new family. A click on any part of a
 * panel goes to panel_Click, which highlights that panel, enables OK and stores
 * SelectedRelationship and NewRelationship for the caller to read after the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using MyFamily.Shared;
using System.Collections;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common
{
    /// <summary>
    /// Setting ToolboxItem to false keeps the form out of the designer toolbox.
    /// </summary>
    [System.ComponentModel.ToolboxItem(false)]
    public class SelectFamilyDialog : Form
    {
        /// <summary>
        /// This is the person whose families are listed. It must be set before Load, because both
        /// modes dereference it.
        /// </summary>
        private IPerson _selectedPerson = null;        
        /// <summary>
        /// This is the person being attached. Only the attach path uses it, but every Attach*
        /// method and the attach-mode prompt dereference it.
        /// </summary>
        private IPerson _attachPerson = null;        
        private IRelationship _selectedRelationship = null;
        private IDataService _dbManager;        
        /// <summary>
        /// It defaults to true, so Load takes the attach path unless the caller sets Attaching to
        /// false first.
        /// </summary>
        private bool _attaching = true;
        /// <summary>
        /// LoadAttachingRelationshipPanel matches this against "F", "M", "E" and "C" with
        /// case-sensitive Equals. Any other value, including the default empty string, leaves the
        /// family list empty.
        /// </summary>
        private string _attachingRole = "";
        /// <summary>
        /// This stays true until a panel is clicked. panel_Click sets it to false only when the
        /// clicked panel holds an existing relationship.
        /// </summary>
        private bool _newRelationship = true;

        private System.ComponentModel.IContainer components = null;
        private Button btnHelp;
        private Button buttonCancel;
        private Button buttonOK;
        private Label labelSelectPerson;
        private FlowLayoutPanel flowLayoutPanelRelationships;
        private HelpProvider helpProvider;

        public IPerson SelectedPerson
        {
            get { return _selectedPerson; }
            set { _selectedPerson = value; }
        }
        public IPerson AttachPerson
        {
            get { return _attachPerson; }
            set { _attachPerson = value; }
        }
        public bool Attaching
        {
            get { return _attaching; }
            set { _attaching = value; }
        }
        public bool NewRelationship
        {
            get { return _newRelationship; }
            set { _newRelationship = value; }
        }
        public string AttachingRole
        {
            get { return _attachingRole; }
            set { _attachingRole = value; }
        }
        /// <summary>
        /// The caller reads this after the dialog closes. A null value with NewRelationship true
        /// comes both from choosing the new-family panel and from making no click at all.
        /// </summary>
        public IRelationship SelectedRelationship
        {
            get { return _selectedRelationship; }
            set { _selectedRelationship = value; }
        }

        /// <summary>
        /// Controls are created first so that helpProvider exists before its HelpNamespace is set.
        /// The family list is not built here but in Load, after the caller has had a chance to set
        /// the properties.
        /// </summary>
        public SelectFamilyDialog(IDataService dbManager)
        {
            InitializeComponent();

            _dbManager = dbManager;

            helpProvider.HelpNamespace = FTM.Shared.Utils.GetHelpFilePath();            
        }

        /// <summary>
        /// Base processing runs first. F1 then always opens help and returns true, which marks the
        /// key as handled whatever the base result was.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            bool retVal = base.ProcessCmdKey(ref msg, keyData);

            if (keyData == Keys.F1)
            {
                btnHelp_Click(null, null);
                retVal = true;
            }
           return retVal;
        }  

        /// <summary>
        /// The prompt and window title are formatted differently per mode. In attach mode the role
        /// code is shown through KinshipFormatInfo.Default.Format, and in detach mode the selected
        /// person is shown.
        /// </summary>
        private void SelectFamilyDialog_Load(object sender, EventArgs e)
        {
            if (_attaching)
            {
                labelSelectPerson.Text = String.Format(FTM.Shared.GlobalStrings.SelectFamilyForAttach, _attachPerson, KinshipFormatInfo.Default.Format(null, _attachingRole, null));

                LoadAttachingRelationshipPanel();
                this.Text = String.Format(FTM.Shared.GlobalStrings.Attach, KinshipFormatInfo.Default.Format(null, _attachingRole, null));
            }
            else
            {
                labelSelectPerson.Text = String.Format(FTM.Shared.GlobalStrings.SelectFamilyForDetach, _selectedPerson);

                LoadDetachingRelationshipPanel();
                this.Text = String.Format(FTM.Shared.GlobalStrings.Detach, _selectedPerson);
            }
        }

        private void LoadAttachingRelationshipPanel()
        {
            // A role of "F" or "M" goes to AttachParent, "E" to AttachSpouse and "C" to
            // AttachChild. The checks run in that order and each branch returns, so at most one
            // builder runs.
            if ((AttachingRole.Equals("F")) || (AttachingRole.Equals("M")))
            {
                AttachParent();
                return;
            }
            
            if (AttachingRole.Equals("E")) // selected person is my spouse and i am his spouse
            {
                AttachSpouse();
                return;
            }
            
            if (AttachingRole.Equals("C"))
            {
                AttachChild();
            }
        }


        /// <summary>
        /// Builds three groups in order. First come the selected person's parent families whose
        /// slot for the role is empty, then every family of the attach person, and last one
        /// new-family panel. Keys in aIDCombinations stop a family found in both of the first two
        /// groups from being shown twice.
        /// </summary>
        private void AttachParent()
        {
            // Holds "primaryID:secondaryID" keys for the panels already added in this call.
            List<string> aIDCombinations = new List<string>();
            IList<IRelationship> relationships = _selectedPerson.GetParents(); 

            if (relationships != null && relationships.Count > 0)
            {
                foreach (IRelationship family in relationships)
                {
                    if (family.Primary == null || family.Secondary == null)
                    {
                        // A family is offered only when the slot being filled is empty. "F" needs
                        // Primary to be null and "M" needs Secondary to be null. Families with
                        // both parents, or whose only gap is the other slot, are skipped.
                        if ((AttachingRole.Equals("F") && family.Primary == null) || (AttachingRole.Equals("M") && family.Secondary == null))
                        {
                            // when the selected person is single child (only one parent in the family)

                            SelectFamilyPanel panel = new SelectFamilyPanel();
                            AssignClickEvents(panel);

                            panel.Relationship = family;

                            // Filling the empty slot with the attach person makes the label and
                            // the key describe the family as it would look after attaching. For
                            // example, with role "F", Primary null, Secondary ID 7 and attach
                            // person ID 12, the key is "12:7".
                            IPerson dadPrimary = family.Primary ?? _attachPerson;
                            IPerson momSecondary = family.Secondary ?? _attachPerson;

                            if (AttachingRole.Equals("F"))
                            {
                                panel.labelFather.Text = String.Format(FTM.Shared.GlobalStrings.FatherLabel, dadPrimary.Name.ToString());
                                // For "F" the mother label shows the existing Secondary or the
                                // no-mother text. It does not use momSecondary, which may also
                                // have been filled with the attach person.
                                panel.labelMother.Text = String.Format(FTM.Shared.GlobalStrings.MotherLabel, (family.Secondary == null) ? FTM.Shared.GlobalStrings.NoMotherLabel : family.Secondary.Name.ToString());
                            }
                            else if (AttachingRole.Equals("M"))
                            {
                                panel.labelMother.Text = String.Format(FTM.Shared.GlobalStrings.MotherLabel, momSecondary.Name.ToString());
                                panel.labelFather.Text = String.Format(FTM.Shared.GlobalStrings.FatherLabel, (family.Primary == null) ? FTM.Shared.GlobalStrings.NoFatherLabel : family.Primary.Name.ToString());
                            }

                            // The names are joined with ", ". The first child uses
                            // Name.ToString(), and later names rely on string concatenation
                            // calling ToString.
                            IList<IChild> childrenList = family.GetChildren(true); // getting all childern of that single parent
                            if (childrenList != null && childrenList.Count > 0)
                            {
                                string childern = "";
                                bool firstChild = true; // is it the first child
                                foreach (IChild child in childrenList)
                                {
                                    if (firstChild)
                                    {
                                        childern = child.Person.Name.ToString();
                                        firstChild = false;
                                    }
                                    else
                                    {
                                        childern += ", " + child.Person.Name;
                                    }
                                }
                                panel.labelChildren.Text = String.Format(FTM.Shared.GlobalStrings.ChildrenLabel, childern);
                            }
                            else
                            {
                                panel.labelChildren.Text = String.Format(FTM.Shared.GlobalStrings.ChildrenLabel, FTM.Shared.GlobalStrings.NoChildrenLabel);
                            }

                            panel.labelFamilyStatus.Text = FTM.Shared.GlobalStrings.ExistingFamilyLabel;

                            // Only the first panel for each key is added. A panel built for a
                            // repeated key is dropped even though its click handlers were already
                            // attached.
                            string aIDCombination = string.Format("{0}:{1}", dadPrimary.ID.ToString(), momSecondary.ID.ToString());

                            if (!aIDCombinations.Contains(aIDCombination))
                            {
                                aIDCombinations.Add(aIDCombination);
                                flowLayoutPanelRelationships.Controls.Add(panel);
                            }
                        }
                    }
                }
            }



            // The attach person's own families are listed without checking for free slots. A
            // missing partner becomes "0" in the key, so a family like "12:0" never matches a
            // first-group key such as "12:7", whose slots always hold real IDs.
            IList<IRelationship> relationship = _attachPerson.GetRelationships(false);
            if (relationship != null && relationship.Count > 0)
            {
                foreach (IRelationship family in relationship)
                {
                    SelectFamilyPanel panelfam = new SelectFamilyPanel();
                    AssignClickEvents(panelfam);
                    
                    panelfam.Relationship = family;

                    // The "0" placeholder exists only for the duplicate key. The labels below use
                    // the no-father or no-mother text instead.
                    string primaryPersonId = (family.Primary == null) ? "0" : family.Primary.ID.ToString();
                    if (family.Primary != null)
                    {
                        panelfam.labelFather.Text = String.Format(FTM.Shared.GlobalStrings.FatherLabel, family.Primary.Name.ToString());
                    }
                    else
                    {
                        panelfam.labelFather.Text = String.Format(FTM.Shared.GlobalStrings.FatherLabel, FTM.Shared.GlobalStrings.NoFatherLabel);
                    }

                    string secondaryPersonId = (family.Secondary == null) ? "0" : family.Secondary.ID.ToString();
                    if (family.Secondary != null)
                    {
                        panelfam.labelMother.Text = String.Format(FTM.Shared.GlobalStrings.MotherLabel, family.Secondary.Name.ToString());
                    }
                    else
                    {
                        panelfam.labelMother.Text = String.Format(FTM.Shared.GlobalStrings.MotherLabel, FTM.Shared.GlobalStrings.NoMotherLabel);
                    }

                    IList<IChild> children = family.GetChildren(true);
                    if (children != null && children.Count > 0)
                    {
                        string childern = "";
                        bool firstChild = true;
                        foreach (IChild child in children)
                        {
                            if (firstChild)
                            {
                                childern = child.Person.Name.ToString();
                                firstChild = false;
                            }
                            else
                            {
                                childern += ", " + child.Person.Name;
                            }
                        }
                        panelfam.labelChildren.Text = String.Format(FTM.Shared.GlobalStrings.ChildrenLabel, childern);
                    }
                    else
                    {
                        panelfam.labelChildren.Text = String.Format(FTM.Shared.GlobalStrings.ChildrenLabel, FTM.Shared.GlobalStrings.NoChildrenLabel);
                    }

                    panelfam.labelFamilyStatus.Text = FTM.Shared.GlobalStrings.ExistingFamilyLabel;

                    // The same key format as the first group, so a family already added there with
                    // the same two IDs is not repeated.
                    if (!aIDCombinations.Contains(string.Format("{0}:{1}", primaryPersonId, secondaryPersonId)))
                    {
                        aIDCombinations.Add(string.Format("{0}:{1}", primaryPersonId, secondaryPersonId));
                        flowLayoutPanelRelationships.Controls.Add(panelfam);                        
                    }
                }
            }


            // The new-family panel is always added last. The attach person is placed as mother
            // when Sex is Female and as father otherwise, including Unknown. The selected person
            // is shown as the only child.
            SelectFamilyPanel panel1 = new SelectFamilyPanel(); // add panel with new family
            AssignClickEvents(panel1);

            if (_attachPerson.Sex == Sex.Female)
            {
                panel1.labelMother.Text = String.Format(FTM.Shared.GlobalStrings.MotherLabel,  _attachPerson.Name.ToString());
                panel1.labelFather.Text = String.Format(FTM.Shared.GlobalStrings.FatherLabel, FTM.Shared.GlobalStrings.NoFatherLabel);
                panel1.labelChildren.Text = String.Format(FTM.Shared.GlobalStrings.ChildrenLabel, _selectedPerson.Name.ToString());

            }
            else
            {
                panel1.labelMother.Text = String.Format(FTM.Shared.GlobalStrings.MotherLabel, FTM.Shared.GlobalStrings.NoMotherLabel);
                panel1.labelFather.Text = String.Format(FTM.Shared.GlobalStrings.FatherLabel, _attachPerson.Name.ToString());
                panel1.labelChildren.Text = String.Format(FTM.Shared.GlobalStrings.ChildrenLabel, _selectedPerson.Name.ToString());
            }

            // panel_Click decides between new and existing by Relationship being null, so setting
            // Relationship to null is what marks this panel as new.
            panel1.NewRelationship = true;
            panel1.Relationship = null;
            panel1.labelFamilyStatus.Text = FTM.Shared.GlobalStrings.NewFamilyLabel;
            flowLayoutPanelRelationships.Controls.Add(panel1);
        }

        /// <summary>
        /// Lists every family in which the selected person is a partner, with no filtering or
        /// duplicate check, as existing families. The attach person is appended to each children
        /// list to preview the result. A final new-family panel has the selected person as the only
        /// parent.
        /// </summary>
        private void AttachChild()
        {
            IList<IRelationship> family = _selectedPerson.GetRelationships(false);
            if (family != null && family.Count > 0)
            {
                foreach (IRelationship family1 in family)
                {
                    SelectFamilyPanel panel1 = new SelectFamilyPanel();
                    AssignClickEvents(panel1);
                    
                    panel1.Relationship = family1;
                    if (family1.Primary != null)
                    {
                        panel1.labelFather.Text = String.Format(FTM.Shared.GlobalStrings.FatherLabel, family1.Primary.Name.ToString());
                    }
                    else
                    {
                        panel1.labelFather.Text = String.Format(FTM.Shared.GlobalStrings.FatherLabel, FTM.Shared.GlobalStrings.NoFatherLabel);
                    }

                    if (family1.Secondary != null)
                    {
                        panel1.labelMother.Text = String.Format(FTM.Shared.GlobalStrings.MotherLabel, family1.Secondary.Name.ToString());
                    }
                    else
                    {
                        panel1.labelMother.Text = String.Format(FTM.Shared.GlobalStrings.MotherLabel, FTM.Shared.GlobalStrings.NoMotherLabel);
                    }

                    IList<IChild> children = family1.GetChildren(true);
                    if (children != null && children.Count > 0)
                    {
                        string childern = "";
                        bool firstChild = true;
                        foreach (IChild child in children)
                        {
                            if (firstChild)
                            {
                                childern = child.Person.Name.ToString();
                                firstChild = false;
                            }
                            else
                            {
                                childern += ", " + child.Person.Name;
                            }
                        }
                        // The attach person's name is appended to preview the family after
                        // attaching. For example, children "Ann, Bob" plus attach person "Cy" give
                        // "Ann, Bob, Cy". With no children the attach name is shown alone.
                        childern = childern + ", " + _attachPerson.Name;
                        panel1.labelChildren.Text = String.Format(FTM.Shared.GlobalStrings.ChildrenLabel, childern);
                    }
                    else
                    {
                        panel1.labelChildren.Text = String.Format(FTM.Shared.GlobalStrings.ChildrenLabel, _attachPerson.Name.ToString());
                    }

                    panel1.labelFamilyStatus.Text = FTM.Shared.GlobalStrings.ExistingFamilyLabel;
                    flowLayoutPanelRelationships.Controls.Add(panel1);
                }
            }


            SelectFamilyPanel panel = new SelectFamilyPanel();
                AssignClickEvents(panel);
                


            // A female selected person becomes the mother. Any other Sex value, including Unknown,
            // makes the selected person the father.
            if (_selectedPerson.Sex == Sex.Female)
            {
                panel.labelMother.Text = String.Format(FTM.Shared.GlobalStrings.MotherLabel, _selectedPerson.Name.ToString());
                panel.labelFather.Text = String.Format(FTM.Shared.GlobalStrings.FatherLabel, FTM.Shared.GlobalStrings.NoFatherLabel);
                panel.labelChildren.Text = String.Format(FTM.Shared.GlobalStrings.ChildrenLabel, _attachPerson.Name.ToString());
            }
            else
            {
                panel.labelMother.Text = String.Format(FTM.Shared.GlobalStrings.MotherLabel, FTM.Shared.GlobalStrings.NoMotherLabel);
                panel.labelFather.Text = String.Format(FTM.Shared.GlobalStrings.FatherLabel, _selectedPerson.Name.ToString());
                panel.labelChildren.Text = String.Format(FTM.Shared.GlobalStrings.ChildrenLabel, _attachPerson.Name.ToString());
            }


            panel.NewRelationship = true;
            panel.Relationship = null;
            panel.labelFamilyStatus.Text = FTM.Shared.GlobalStrings.NewFamilyLabel;
            flowLayoutPanelRelationships.Controls.Add(panel);
        }

        /// <summary>
        /// Gathers couples from both people's families where one partner slot is empty, filling the
        /// gap with the other person so each entry reads as the couple after attaching. Families
        /// that already have both partners are not offered. Entries from the selected person's
        /// families are added first without any check. Those from the attach person's side are
        /// skipped when an entry with the same two people and the same set of children already
        /// exists.
        /// </summary>
        private void AttachSpouse()
        {
            IList<IRelationship> selectedPersonFamily = _selectedPerson.GetRelationships(false);
            // Each entry keeps the two people in the order they will be displayed, plus the
            // relationship whose children are listed.
            List<(IPerson primary, IPerson secondary, IRelationship relationship)> uniqueNameCombinations = new List<(IPerson, IPerson, IRelationship)>();

            if (selectedPersonFamily != null && selectedPersonFamily.Count > 0)
            {
                foreach (IRelationship family in selectedPersonFamily)
                {
                    IPerson person1 = family.Primary;
                    IPerson person2 = family.Secondary;

                    // Only a family with exactly one missing partner, or none at all, can receive
                    // the attach person in the empty slot. When both slots are empty, Primary is
                    // the one filled.
                    if (person1 == null || person2 == null)
                    {
                        if (person1 == null)
                        {
                            person1 = _attachPerson;
                        }
                        else
                        {
                            person2 = _attachPerson;
                        }
                        uniqueNameCombinations.Add((person1, person2, family));
                    }
                }
            }

            IList<IRelationship> attachedPersonFamily = _attachPerson.GetRelationships(false);

            if (attachedPersonFamily != null && attachedPersonFamily.Count > 0)
            {
                foreach (IRelationship family in attachedPersonFamily)
                {
                    IPerson primaryPerson = family.Primary;
                    IPerson secondaryPerson = family.Secondary;

                    if (primaryPerson == null || secondaryPerson == null)
                    {
                        if (primaryPerson == null)
                        {
                            primaryPerson = _selectedPerson;
                        }
                        else
                        {
                            secondaryPerson = _selectedPerson;
                        }

                        // Both person checks use == on interface types, which compares references,
                        // and the slot order must match. The children must also form the same set
                        // according to IsEqualChildrenOfFamily.
                        Predicate<(IPerson primary, IPerson secondary, IRelationship relationship)> existFamilyFn = (x) => x.primary == primaryPerson && x.secondary == secondaryPerson && IsEqualChildrenOfFamily(x.relationship, family);

                        // The check also sees entries added earlier in this same loop, so two
                        // attach-side families describing the same couple and children collapse
                        // into one.
                        if (!uniqueNameCombinations.Any(x => existFamilyFn(x)))
                        {
                            uniqueNameCombinations.Add((primaryPerson, secondaryPerson, family));
                        }
                    }
                }
            }

            // The panels appear in collection order, so selected-person families come before
            // attach-person families.
            foreach (var family in uniqueNameCombinations)
            {
                IPerson primaryPerson = family.primary;
                IPerson secondaryPerson = family.secondary;
                IRelationship relationship = family.relationship; 
                AddExistingFamilyItem(primaryPerson, secondaryPerson, relationship);
            }


            string primaryString;
            string secondaryString;
            // The selected person's name becomes primaryString when the attach person's Sex is
            // Unknown, or when the selected person is female and the attach person is not.
            // Otherwise the attach person's name becomes primaryString. For example, a female
            // selected person and a male attach person give primaryString as the selected person's
            // name.
            if(_attachPerson.Sex == Sex.Unknown || (_selectedPerson.Sex == Sex.Female && _attachPerson.Sex != Sex.Female ))
            {
                primaryString = _selectedPerson.Name.ToString();
                secondaryString = _attachPerson.Name.ToString();
            }
            else
            {
                primaryString = _attachPerson.Name.ToString();
                secondaryString = _selectedPerson.Name.ToString();
            }

            // new panel with new family
            AddItem(FTM.Shared.GlobalStrings.NewFamilyLabel, secondaryString, primaryString, FTM.Shared.GlobalStrings.NoChildrenLabel, null);
        }


        /// <summary>
        /// Checks that two families have the same set of child IDs. The counts must be equal, and
        /// neither ID list may have an element missing from the other under PersonID's default
        /// equality. For example, [1,2] and [2,1] match. [1,1] and [1,2] have equal counts but
        /// fail, because 2 is not in the first list. Two empty lists match.
        /// </summary>
        static bool IsEqualChildrenOfFamily( IRelationship firstFamily, IRelationship secondFamily)
        {
            // matching relationship members
            bool isEqual = false;
            // GetChildren is called with false here but with true in the panel builders, so the
            // children compared here can differ from the children displayed.
            IList<IChild> firstFamilyChildren = firstFamily.GetChildren(false);
            IList<IChild> secondFamilyChildren = secondFamily.GetChildren(false);

            if (firstFamilyChildren.Count == secondFamilyChildren.Count)
            {
                List<PersonID> firstFamilyChildrenIds = firstFamilyChildren.Select(x => x.Person.ID).ToList();
                List<PersonID> SecondFamilyChildrenIds = secondFamilyChildren.Select(x => x.Person.ID).ToList();
                isEqual = firstFamilyChildrenIds.Except(SecondFamilyChildrenIds).Any() == false 
                    && SecondFamilyChildrenIds.Except(firstFamilyChildrenIds).Any() == false;
            }

            return isEqual;
        }

        /// <summary>
        /// Both persons must be non-null. AttachSpouse guarantees this by filling any empty slot
        /// before calling. The children text is either the names joined with ", " or the
        /// no-children label.
        /// </summary>
        private void AddExistingFamilyItem( IPerson primaryPerson,  IPerson secondaryPerson,  IRelationship family)
        {
                string primaryString = primaryPerson.Name.ToString();
                string secondaryString = secondaryPerson.Name.ToString();
                
                IList<IChild> children = family.GetChildren(true);

                string childrenString = children == null || children.Count == 0 ? FTM.Shared.GlobalStrings.NoChildrenLabel : String.Join(", ", children.Select(x => x.Person.Name.ToString()));

                // The primary person goes to the father label and the secondary person to the
                // mother label.
                AddItem(FTM.Shared.GlobalStrings.ExistingFamilyLabel, primaryString, secondaryString, childrenString, family);
        }


        // add panel for existing or new relationship
        private void AddItem(string title, string father, string mother, string children, IRelationship family)
        {
            SelectFamilyPanel panel = new SelectFamilyPanel();
            AssignClickEvents(panel);
            panel.Relationship = family;
            panel.labelFather.Text = String.Format(FTM.Shared.GlobalStrings.FatherLabel, father);
            panel.labelMother.Text = String.Format(FTM.Shared.GlobalStrings.MotherLabel, mother);
            panel.labelChildren.Text = String.Format(FTM.Shared.GlobalStrings.ChildrenLabel, children);
            panel.labelFamilyStatus.Text = title;
            flowLayoutPanelRelationships.Controls.Add(panel);
        }

        /// <summary>
        /// Lists the selected person's parent families first, then the families where that person
        /// is a partner. Every panel is labelled as existing, with no duplicate check and no
        /// new-family panel. Any click in detach mode therefore leaves a non-null
        /// SelectedRelationship.
        /// </summary>
        private void LoadDetachingRelationshipPanel()
        {
            IList<IRelationship> relationships1 = _selectedPerson.GetParents();
            IList<IRelationship> relationships2 = _selectedPerson.GetRelationships(false);

            if (relationships1 != null && relationships1.Count > 0)
            {
                foreach (IRelationship relationship in relationships1)
                {
                    SelectFamilyPanel panel = new SelectFamilyPanel();
                    AssignClickEvents(panel);                    

                    panel.Relationship = relationship;
                    if (relationship.Primary != null)
                    {
                        panel.labelFather.Text = String.Format(FTM.Shared.GlobalStrings.FatherLabel, relationship.Primary.Name.ToString());
                    }
                    else
                    {
                        panel.labelFather.Text = String.Format(FTM.Shared.GlobalStrings.FatherLabel, FTM.Shared.GlobalStrings.NoFatherLabel);
                    }

                    if (relationship.Secondary != null)
                    {
                        panel.labelMother.Text = String.Format(FTM.Shared.GlobalStrings.MotherLabel, relationship.Secondary.Name.ToString());
                    }
                    else
                    {
                        panel.labelMother.Text = String.Format(FTM.Shared.GlobalStrings.MotherLabel, FTM.Shared.GlobalStrings.NoMotherLabel);
                    }

                    IList<IChild> children = relationship.GetChildren(true);
                    if (children != null && children.Count > 0)
                    {
                        string childern = "";
                        bool firstChild = true;
                        foreach (IChild child in children)
                        {
                            if (firstChild)
                            {
                                childern = child.Person.Name.ToString();
                                firstChild = false;
                            }
                            else
                            {
                                childern += ", " + child.Person.Name;
                            }
                        }
                        panel.labelChildren.Text = String.Format(FTM.Shared.GlobalStrings.ChildrenLabel, childern);
                    }
                    else
                    {
                        panel.labelChildren.Text = String.Format(FTM.Shared.GlobalStrings.ChildrenLabel, FTM.Shared.GlobalStrings.NoChildrenLabel);
                    }

                    panel.labelFamilyStatus.Text = FTM.Shared.GlobalStrings.ExistingFamilyLabel;
                    flowLayoutPanelRelationships.Controls.Add(panel);
                }
            }

            if (relationships2 != null && relationships2.Count > 0)
            {
                foreach (IRelationship relationship in relationships2)
                {
                    SelectFamilyPanel panel = new SelectFamilyPanel();
                    AssignClickEvents(panel);
                    
                    panel.Relationship = relationship;
                    if (relationship.Primary != null)
                    {
                        panel.labelFather.Text = String.Format(FTM.Shared.GlobalStrings.FatherLabel, relationship.Primary.Name.ToString());
                    }
                    else
                    {
                        panel.labelFather.Text = String.Format(FTM.Shared.GlobalStrings.FatherLabel, FTM.Shared.GlobalStrings.NoFatherLabel);
                    }

                    if (relationship.Secondary != null)
                    {
                        panel.labelMother.Text = String.Format(FTM.Shared.GlobalStrings.MotherLabel, relationship.Secondary.Name.ToString());
                    }
                    else
                    {
                        panel.labelMother.Text = String.Format(FTM.Shared.GlobalStrings.MotherLabel, FTM.Shared.GlobalStrings.NoMotherLabel);
                    }

                    IList<IChild> children = relationship.GetChildren(true);
                    if (children != null && children.Count > 0)
                    {
                        string childern = "";
                        bool firstChild = true;
                        foreach (IChild child in children)
                        {
                            if (firstChild)
                            {
                                childern = child.Person.Name.ToString();
                                firstChild = false;
                            }
                            else
                            {
                                childern += ", " + child.Person.Name;
                            }
                        }
                        panel.labelChildren.Text = String.Format(FTM.Shared.GlobalStrings.ChildrenLabel, childern);
                    }
                    else
                    {
                        panel.labelChildren.Text = String.Format(FTM.Shared.GlobalStrings.ChildrenLabel, FTM.Shared.GlobalStrings.NoChildrenLabel);
                    }

                    panel.labelFamilyStatus.Text = FTM.Shared.GlobalStrings.ExistingFamilyLabel;
                    flowLayoutPanelRelationships.Controls.Add(panel);
                }
            }
        }        

        /// <summary>
        /// Handles clicks on a panel or on one of its child controls, highlights the chosen panel
        /// and clears every other panel. The click's relationship, or null for the new-family
        /// panel, is copied into the dialog's result fields.
        /// </summary>
        void panel_Click(object sender, EventArgs e)
        {
            SelectFamilyPanel panel = sender as SelectFamilyPanel;
            if (panel == null)
            {
                // A child label or checkbox reports itself as sender, so its direct Parent is
                // taken as the panel. If no SelectFamilyPanel is found, the click is ignored.
                panel = (sender as Control).Parent as SelectFamilyPanel;
            }

            if (panel != null)
            {
                // The foreach casts every control in the flow panel to SelectFamilyPanel, so only
                // such panels may be added to it.
                foreach (SelectFamilyPanel panel1 in flowLayoutPanelRelationships.Controls)
                {
                    if (panel1 == panel)
                    {
                        buttonOK.Enabled = true;
                        panel1.SelectPanel();
                        // Selecting an existing family records it and clears NewRelationship.
                        // Selecting the new-family panel resets both fields, so a later click
                        // replaces an earlier choice.
                        if (panel.Relationship != null)
                        {
                            _selectedRelationship = panel.Relationship;
                            _newRelationship = false;
                        }
                        else
                        {
                            _selectedRelationship = null;
                            _newRelationship = true;
                        }
                    }
                    else
                    {
                        panel1.DeselectPanel();
                    }
                }
            }
        }

        /// <summary>
        /// Wires the panel and each of its child controls to panel_Click so a click anywhere on the
        /// item selects it. Every builder calls this before adding a panel to the list.
        /// </summary>
        private void AssignClickEvents(SelectFamilyPanel panel)
        {
            panel.Click += new EventHandler(panel_Click);
            panel.labelChildren.Click += new EventHandler(panel_Click);
            panel.labelFather.Click += new EventHandler(panel_Click);
            panel.labelLineBottom.Click += new EventHandler(panel_Click);
            panel.labelLineLeft.Click += new EventHandler(panel_Click);
            panel.labelLineRight.Click += new EventHandler(panel_Click);
            panel.labelLineTop.Click += new EventHandler(panel_Click);
            panel.labelMother.Click += new EventHandler(panel_Click);
            panel.labelLine.Click += new EventHandler(panel_Click);
            panel.checkBoxFamily.Click += new EventHandler(panel_Click);
            panel.labelLine2.Click += new EventHandler(panel_Click);
            panel.labelFamilyStatus.Click += new EventHandler(panel_Click);
        }

        /// <summary>
        /// The dialog closes with OK through the button's DialogResult. The selection is already
        /// stored by panel_Click.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {           
        }

        /// <summary>
        /// Uses the namespace set in the constructor and the navigator and keyword stored for the
        /// form in InitializeComponent. ProcessCmdKey calls it with null arguments, so it must not
        /// use sender or e.
        /// </summary>
        private void btnHelp_Click(object sender, EventArgs e)
        {
            FTM.Shared.HelpUtility.ShowHelp(helpProvider.HelpNamespace, helpProvider.GetHelpNavigator(this), helpProvider.GetHelpKeyword(this));
        }

        /// <summary>
        /// Disposes the component container only when called from Dispose and not from the
        /// finalizer, then lets the base Form release the controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls, applies their layout and text from the form's resources, and makes
        /// OK and Cancel the accept and cancel buttons with matching DialogResult values. It also
        /// reads the help keyword, navigator and show-help flag from resources and wires Load. It
        /// must run before any control field is used.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectFamilyDialog));
            this.btnHelp = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.labelSelectPerson = new System.Windows.Forms.Label();
            this.flowLayoutPanelRelationships = new System.Windows.Forms.FlowLayoutPanel();
            this.helpProvider = new System.Windows.Forms.HelpProvider();
            this.SuspendLayout();
            // 
            // btnHelp
            // 
            resources.ApplyResources(this.btnHelp, "btnHelp");
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.UseVisualStyleBackColor = true;
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // labelSelectPerson
            // 
            this.labelSelectPerson.AutoEllipsis = true;
            resources.ApplyResources(this.labelSelectPerson, "labelSelectPerson");
            this.labelSelectPerson.Name = "labelSelectPerson";
            // 
            // flowLayoutPanelRelationships
            // 
            resources.ApplyResources(this.flowLayoutPanelRelationships, "flowLayoutPanelRelationships");
            this.flowLayoutPanelRelationships.BackColor = System.Drawing.SystemColors.Control;
            this.flowLayoutPanelRelationships.Name = "flowLayoutPanelRelationships";
            this.flowLayoutPanelRelationships.TabStop = true;
            // 
            // SelectFamilyDialog
            // 
            this.AcceptButton = this.buttonOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.flowLayoutPanelRelationships);
            this.Controls.Add(this.labelSelectPerson);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.helpProvider.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectFamilyDialog";
            this.helpProvider.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.SelectFamilyDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
