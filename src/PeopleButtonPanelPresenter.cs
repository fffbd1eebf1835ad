/*
 * Backs a people button panel view by turning its add, delete, find, print, share and color
 * actions into work item commands, event broker topics or calls on the data service's dynamic
 * filter manager. Most actions first check that the work item is Active. They then read the
 * current selection from the root work item's shared State under SelectedPerson,
 * SelectedPersonInfo or SelectedRelationship at the moment of the call. The presenter also
 * subscribes to PersonSelected, PersonSubSelected and ProgramSettingsChanged, which update its own
 * person and relationship fields or push read-only and preference changes to the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.SmartClient.Library;
using FTM.Shared.Controls;
using FTM.Shared;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;
using FTM.Data;
using System.Drawing;
using MyFamily.Shared.Data;

namespace FTM.UI.Common
{
    /// <summary>
    /// Presenter for an IPeopleButtonPanel view. Subscribers receive its published events through
    /// the attribute topic strings, not the C# event names.
    /// </summary>
    public class PeopleButtonPanelPresenter : Presenter<IPeopleButtonPanel>
    {
        /// <summary>
        /// Injected data service. It supplies people, relationships, the home person, the read-only
        /// flag and the dynamic filter manager.
        /// </summary>
        private readonly IDataService _dataManager;
        /// <summary>
        /// Set by OnPersonSelected and OnPersonSubSelected from a fresh lookup by ID. The print and
        /// share methods read the root State instead of this field.
        /// </summary>
        private IPerson _selectedPerson;
        /// <summary>
        /// Cleared on every PersonSelected and set only when a PersonSubSelected carries a union.
        /// </summary>
        private IRelationship _relationship;
        /// <summary>
        /// Cached once in the constructor from the data service, so all color calls go to that same
        /// instance.
        /// </summary>
        private readonly IDynamicFilterManager _dynamicFilterManager;

        #region event definitions
        [EventPublication("PersonSelected")]
        public event EventHandler<EventArgs<Tuple<IPerson, bool>>> PersonSelected;

        [EventPublication("Publish_PedigreeChart")]
        public event EventHandler<EventArgs<IPerson>> Publish_PedigreeChart;

        [EventPublication("Publish_DescendantChart")]
        public event EventHandler<EventArgs<IPerson>> Publish_DescendantChart;

        [EventPublication("Publish_FamilyGroupSheet")]
        public event EventHandler<EventArgs<FamilyInfo>> Publish_FamilyGroupSheet;

        [EventPublication("Publish_FamilyViewReport")]
        public event EventHandler<EventArgs<Tuple<IPerson, IRelationship>>> Publish_FamilyViewReport;

        /// <summary>
        /// The topic string here ends in ReportReport, so subscribers must use that exact string
        /// rather than the event name.
        /// </summary>
        [EventPublication("Publish_IndividualReportReport")]
        public event EventHandler<EventArgs<IPerson>> Publish_IndividualReport;

        [EventPublication("Publish_OutlineDescendantReport")]
        public event EventHandler<EventArgs<IPerson>> Publish_OutlineDescendantReport;

        [EventPublication("Publish_OutlineAncestorReport")]
        public event EventHandler<EventArgs<IPerson>> Publish_OutlineAncestorReport;

        [EventPublication("Publish_PhotoAlbumReport")]
        public event EventHandler<EventArgs<IPerson>> Publish_PhotoAlbumReport;

        [EventPublication("Publish_RelationshipReport")]
        public event EventHandler<EventArgs<IKinship>> Publish_RelationshipReport;

        [EventPublication("Publish_Share_PedigreeChart")]
        public event EventHandler<EventArgs<IPerson>> Publish_Share_PedigreeChart;

        [EventPublication("Publish_Share_FamilyGroupSheet")]
        public event EventHandler<EventArgs<Tuple<FamilyInfo, bool>>> Publish_Share_FamilyGroupSheet;

        [EventPublication("Publish_Share_FamilyViewReport")]
        public event EventHandler<EventArgs<Tuple<IPerson, IRelationship, bool>>> Publish_Share_FamilyViewReport;

        [EventPublication("Publish_Share_IndividualReport")]
        public event EventHandler<EventArgs<Tuple<IPerson, bool>>> Publish_Share_IndividualReport;

        [EventPublication("Publish_Share_OutlineDescendantReport")]
        public event EventHandler<EventArgs<Tuple<IPerson, bool>>> Publish_Share_OutlineDescendantReport;

        [EventPublication("Publish_Share_OutlineAncestorReport")]
        public event EventHandler<EventArgs<Tuple<IPerson, bool>>> Publish_Share_OutlineAncestorReport;

        [EventPublication("Publish_Share_PhotoAlbumReport")]
        public event EventHandler<EventArgs<Tuple<IPerson, bool>>> Publish_Share_PhotoAlbumReport;

        [EventPublication("Publish_Share_RelationshipReport")]
        public event EventHandler<EventArgs<Tuple<IPerson, IPerson, bool>>> Publish_Share_RelationshipReport;

        [EventPublication("Publish_TimelineReport")]
        public event EventHandler<EventArgs<IPerson>> Publish_TimelineReport;

        /// <summary>
        /// The topic string has no underscore between Share and Timeline, unlike the event name
        /// Publish_Share_TimelineReport.
        /// </summary>
        [EventPublication("Publish_ShareTimelineReport")]
        public event EventHandler<EventArgs<Tuple<IPerson, bool>>> Publish_Share_TimelineReport;

        /// <summary>
        /// Initialized with an empty delegate, so this event field never starts out null.
        /// </summary>
        [EventPublication("GlobalRefresh")]
        public event EventHandler<EventArgs> GlobalRefresh =  delegate { };

        #endregion  

        /// <summary>
        /// The data service arrives through CompositeUI service injection, and its DynamicFilter is
        /// taken from it here.
        /// </summary>
        public PeopleButtonPanelPresenter([ServiceDependency] IDataService dataManager)
        {
            _dataManager = dataManager;
            _dynamicFilterManager = _dataManager.DynamicFilter;
        }

        /// <summary>
        /// Runs once the view is attached to the presenter.
        /// </summary>
        protected override void OnViewSet()
        {
            base.OnViewSet();

            // Despite the variable name, this holds the whole IPerson object stored in the root
            // State.
            var selectedPersonId = (IPerson)WorkItem.RootWorkItem.State["SelectedPerson"];
            if (selectedPersonId != null)
            {
                // Replays the stored selection through the normal handler, reloading the person by
                // ID. The false flag fills the second tuple item that PersonSelected carries.
                OnPersonSelected(this, new EventArgs<Tuple<IPerson, bool>>(Tuple.Create(_dataManager.People.Get(selectedPersonId.ID), false)));
            }

        }

        [EventSubscription("PersonSelected", ThreadOption.UserInterface)]
        public void OnPersonSelected(object sender, EventArgs<Tuple<IPerson, bool>> e)
        {
            // A missing event argument or a null person leaves the current fields untouched.
            if (e == null || e.Data?.Item1 == null)
                return;
                    
                    // The person is re-fetched from the data service by ID rather than keeping the
                    // instance passed in the event.
                    _selectedPerson = _dataManager.People.Get(e.Data.Item1.ID);
                    // A new top-level selection always drops any relationship picked by an earlier
                    // sub-selection.
                    _relationship = null;

        }

        [EventSubscription("PersonSubSelected", ThreadOption.UserInterface)]
        public void OnPersonSubSelected(object sender, EventArgs<FamilyInfo> e)
        {
            // FocusPerson.ID is cast to int before the lookup, so FocusPerson must not be null
            // here.
            var personId = (int)e.Data.FocusPerson.ID;
            _selectedPerson = _dataManager.People.Get(personId);
            if (e.Data.Union != null)
            {
                var relationId = (int)e.Data.Union.ID;
                // The union ID goes through int and back to RelationshipID before the relationship
                // is fetched.
                var relation = _dataManager.Relationships.Get((RelationshipID)relationId);
                _relationship = relation;
            }
            else
                _relationship = null;

        }
        
        /// <summary>
        /// Runs the DeletePerson command on this work item, not on the root, and does nothing while
        /// the work item is not Active.
        /// </summary>
        internal void DeletePerson()
        {
            if (WorkItem.Status == WorkItemStatus.Active)
                WorkItem.Commands["DeletePerson"].Execute();
        }

        /// <summary>
        /// Role is a one-letter code. E adds a spouse, F a father, M a mother and C a child. Any
        /// other non-null string adds an unrelated person, while a null role throws at Equals.
        /// </summary>
        internal void ShowAddPersonDialog(string role)
        {
            if (WorkItem.Status == WorkItemStatus.Active)
            {
                if (role.Equals("E"))
                    WorkItem.RootWorkItem.Commands["AddSpouse"].Execute();
                else if (role.Equals("F"))
                    WorkItem.RootWorkItem.Commands["AddFather"].Execute();
                else if (role.Equals("M"))
                    WorkItem.RootWorkItem.Commands["AddMother"].Execute();
                else if (role.Equals("C"))
                    WorkItem.RootWorkItem.Commands["AddChild"].Execute();
                else
                    WorkItem.RootWorkItem.Commands["AddUnrelatedPerson"].Execute();
            }
        }
        
        internal void PrintPedigreeChart()
        {
            if (WorkItem.Status == WorkItemStatus.Active)
            {
                // The person is read from the shared root State when the method is called, so it
                // reflects whatever another module stored last.
                IPerson selectedPerson = (IPerson)this.WorkItem.RootWorkItem.State["SelectedPerson"];
                Publish_PedigreeChart.Raise(this, new EventArgs<IPerson>(selectedPerson));
            }
        }

        internal void PrintDescendantChart()
        {
            if (WorkItem.Status == WorkItemStatus.Active)
            {
                IPerson selectedPerson = (IPerson)this.WorkItem.RootWorkItem.State["SelectedPerson"];
                Publish_DescendantChart.Raise(this, new EventArgs<IPerson>(selectedPerson));
            }
        }

        internal void PrintFamilyGroupSheet()
        {
            if (WorkItem.Status == WorkItemStatus.Active)
            {
                // Reads the FamilyInfo stored under SelectedPersonInfo, which may differ from the
                // SelectedPerson entry.
                FamilyInfo selectedPerson = (FamilyInfo)this.WorkItem.RootWorkItem.State["SelectedPersonInfo"];
                Publish_FamilyGroupSheet.Raise(this, new EventArgs<FamilyInfo>(selectedPerson));
            }

        }

        internal void PrintFamilyViewReport()
        {
            if (WorkItem.Status == WorkItemStatus.Active)
            {
                var selectedPerson = (IPerson)this.WorkItem.RootWorkItem.State["SelectedPerson"];
                // The relationship comes from its own State key and is published alongside the
                // person, either of which may be null.
                var selectedRelationships = (IRelationship)this.WorkItem.RootWorkItem.State["SelectedRelationship"];
                Publish_FamilyViewReport.Raise(this, new EventArgs<Tuple<IPerson, IRelationship>>(Tuple.Create(selectedPerson, selectedRelationships)));
            }

        }

        internal void PrintIndividualReport()
        {
            if (WorkItem.Status == WorkItemStatus.Active)
            {
                IPerson selectedPerson = (IPerson)this.WorkItem.RootWorkItem.State["SelectedPerson"];
                Publish_IndividualReport.Raise(this, new EventArgs<IPerson>(selectedPerson));
            }
        }

        internal void PrintOutlineDescendantReport()
        {
            if (WorkItem.Status == WorkItemStatus.Active)
            {
                IPerson selectedPerson = (IPerson)this.WorkItem.RootWorkItem.State["SelectedPerson"];
                Publish_OutlineDescendantReport.Raise(this, new EventArgs<IPerson>(selectedPerson));
            }
        }

        internal void PrintOutlineAncestorReport()
        {
            if (WorkItem.Status == WorkItemStatus.Active)
            {
                IPerson selectedPerson = (IPerson)this.WorkItem.RootWorkItem.State["SelectedPerson"];
                Publish_OutlineAncestorReport.Raise(this, new EventArgs<IPerson>(selectedPerson));
            }
        }

        internal void PrintPhotoAlbum()
        {
            if (WorkItem.Status == WorkItemStatus.Active)
            {
                IPerson selectedPerson = (IPerson)this.WorkItem.RootWorkItem.State["SelectedPerson"];
                Publish_PhotoAlbumReport.Raise(this, new EventArgs<IPerson>(selectedPerson));
            }
        }

        internal void PrintRelationshipReport()
        {
            if (WorkItem.Status == WorkItemStatus.Active)
            {
                // The kinship is always measured from the home person to the focus person.
                PersonID homePersonId = _dataManager.HomePerson;
                var focusPerson = (IPerson)this.WorkItem.RootWorkItem.State["SelectedPerson"];

                // The kinship is calculated only when there is at least one subscriber.
                if (Publish_RelationshipReport != null)
                {
                    // This needs the injected data service to be the concrete
                    // FTM.Data.DataManager, and a selected person in State so that focusPerson.ID
                    // can be read.
                    var kinship = (_dataManager as FTM.Data.DataManager).Kinship.CalculateKinship(homePersonId, focusPerson.ID);
                    Publish_RelationshipReport.Invoke(this, new EventArgs<IKinship>(kinship));
                }
            }
        }

        internal void SharePedigreeChart()
        {
            if (WorkItem.Status == WorkItemStatus.Active)
            {
                IPerson selectedPerson = (IPerson)this.WorkItem.RootWorkItem.State["SelectedPerson"];
                Publish_Share_PedigreeChart.Raise(this, new EventArgs<IPerson>(selectedPerson));
            }
        }

        /// <summary>
        /// Returns true when the person is the home person, or when the kinship from the home
        /// person to this person counts as an ancestor relation under Kinship.IsAncestor.
        /// </summary>
        internal bool IsPathToHomePerson(IPerson person)
        {
            try
            {
                var homePersonId = _dataManager.HomePerson;
                // The direct match is only trusted when the home person ID is valid. Otherwise the
                // kinship calculation decides.
                if (homePersonId.IsValid && homePersonId.Equals(person.ID))
                    return true;
                var kinship = (_dataManager as FTM.Data.DataManager).Kinship.CalculateKinship(homePersonId, person.ID);
                return (_dataManager as FTM.Data.DataManager).Kinship.IsAncestor(kinship);                
            }
            catch
            {
                // Any exception counts as no path. This covers a null person, a data service of
                // another type or a failing kinship calculation.
                return false;
            }
        }

        /// <summary>
        /// Picks which child of a union to show. Given children A, B and C where only B passes
        /// IsPathToHomePerson, the result is B. If none pass, it is A. With no children or no
        /// union, it is null.
        /// </summary>
        private IPerson GetDefaultChild(IRelationship parents)
        {
            if (parents == null) 
                return null;
            // The boolean passed to GetChildren is kept as it stands here.
            IList<IChild> children = parents.GetChildren(true);
            IPerson result = children.Count > 0 ? children[0].Person : null;

            // The first child on a path to the home person wins, and the loop stops there.
            foreach (IChild child in children)
            {
                if (IsPathToHomePerson(child.Person))
                {
                    result = child.Person;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Publishes the family group sheet plus the send flag. When no FamilyInfo is stored but a
        /// person is, it builds one from that person.
        /// </summary>
        internal void ShareFamilyGroupSheet(bool send)
        {
            if (WorkItem.Status == WorkItemStatus.Active)
            {
                var selectedPerson = (FamilyInfo)this.WorkItem.RootWorkItem.State["SelectedPersonInfo"];
                {
                    var selectedPerson2 = this.WorkItem.RootWorkItem.State["SelectedPerson"] as IPerson;
                    {
                        // A stored FamilyInfo is used as it is. If both State entries are null,
                        // null is published.
                        if (selectedPerson == null && selectedPerson2 != null)
                        {
                            selectedPerson = new FamilyInfo {FocusPerson = selectedPerson2};
                            // The union must be filled before the child, because GetDefaultChild
                            // works from selectedPerson.Union.
                            if (selectedPerson.Union == null)
                                selectedPerson.Union = selectedPerson.FocusPerson.GetPreferredRelationship();
                            if (selectedPerson.Child == null)
                                selectedPerson.Child = GetDefaultChild(selectedPerson.Union);
                            // The preferred parents are filled last and do not depend on the union
                            // or child chosen above.
                            if (selectedPerson.Parents == null)
                                selectedPerson.Parents = selectedPerson.FocusPerson.GetPreferredParents();
                        }
                    }
                }
                Publish_Share_FamilyGroupSheet.Raise(this, new EventArgs<Tuple<FamilyInfo, bool>>(Tuple.Create(selectedPerson, send)));
            }
        }

        internal void ShareFamilyViewReport(bool send)
        {
            if (WorkItem.Status == WorkItemStatus.Active)
            {
                var selectedPerson = (IPerson)this.WorkItem.RootWorkItem.State["SelectedPerson"];
                var selectedRelationship = (IRelationship)this.WorkItem.RootWorkItem.State["SelectedRelationship"];
                Publish_Share_FamilyViewReport.Raise(this, new EventArgs<Tuple<IPerson, IRelationship, bool>>(Tuple.Create(selectedPerson, selectedRelationship, send)));
            }
        }

        internal void ShareIndividualReport(bool send)
        {
            if (WorkItem.Status == WorkItemStatus.Active)
            {
                IPerson selectedPerson = (IPerson)this.WorkItem.RootWorkItem.State["SelectedPerson"];
                Publish_Share_IndividualReport.Raise(this, new EventArgs<Tuple<IPerson, bool>>(Tuple.Create(selectedPerson, send)));
            }
        }

        internal void ShareOutlineDescendantReport(bool send)
        {
            if (WorkItem.Status == WorkItemStatus.Active)
            {
                IPerson selectedPerson = (IPerson) this.WorkItem.RootWorkItem.State["SelectedPerson"];
                Publish_Share_OutlineDescendantReport.Raise(this,new EventArgs<Tuple<IPerson, bool>>(Tuple.Create(selectedPerson, send)));
            }
        }

        internal void ShareOutlineAncestorReport(bool send)
        {
            if (WorkItem.Status == WorkItemStatus.Active)
            {
                var selectedPerson = (IPerson) this.WorkItem.RootWorkItem.State["SelectedPerson"];
                Publish_Share_OutlineAncestorReport.Raise(this,new EventArgs<Tuple<IPerson, bool>>(Tuple.Create(selectedPerson, send)));
            }
        }

        internal void SharePhotoAlbum(bool send)
        {
            if (WorkItem.Status == WorkItemStatus.Active)
            {
                IPerson selectedPerson = (IPerson)this.WorkItem.RootWorkItem.State["SelectedPerson"];
                Publish_Share_PhotoAlbumReport.Raise(this,new EventArgs<Tuple<IPerson, bool>>(Tuple.Create(selectedPerson, send)));
            }

        }

        /// <summary>
        /// Publishes the home person and the selected person plus the send flag, each reloaded from
        /// the data service.
        /// </summary>
        internal void ShareRelationshipReport(bool send)
        {
            if (WorkItem.Status == WorkItemStatus.Active)
            {
                IPerson homePerson = _dataManager.People.Get(_dataManager.HomePerson);
                IPerson selectedPerson = (IPerson)this.WorkItem.RootWorkItem.State["SelectedPerson"];

                // No people are looked up or substituted when no one subscribes.
                if (Publish_Share_RelationshipReport != null)
                {
                    if (selectedPerson != null)
                    {
                        // Reloads the person by ID, so the report gets the data service's instance
                        // rather than the State object.
                        selectedPerson = _dataManager.People.Get(selectedPerson.ID);
                    }

                    // With no home person, the selected person stands in. If the selection is
                    // missing, the home person stands in. When both are null, a tuple of two nulls
                    // is published.
                    if (homePerson == null)
                    {
                        homePerson = selectedPerson;
                    }

                    if (selectedPerson == null)
                    {
                        selectedPerson = homePerson;
                    }

                    Publish_Share_RelationshipReport.Invoke(this, new EventArgs<Tuple<IPerson, IPerson, bool>>(Tuple.Create(homePerson, selectedPerson, send)));
                }
            }
        }

        /// <summary>
        /// Runs the IndexOfIndividuals command on this work item only while it is Active.
        /// </summary>
        internal void FindPersonDialog()
        {
            if (WorkItem.Status == WorkItemStatus.Active && WorkItem.Status == WorkItemStatus.Active)
                WorkItem.Commands["IndexOfIndividuals"].Execute();
        }

        /// <summary>
        /// The settings arrive as a flags value and are checked bit by bit.
        /// </summary>
        [EventSubscription("ProgramSettingsChanged", ThreadOption.UserInterface)]
        public void OnProgramSettingsChanged(object sender, EventArgs<ProgramSettingsInfoChanged.SettingsChanged> e)
        {
            // If the SYSTEMREADONLY bit is set, only the view's privatization is refreshed from
            // the data service's read-only flag. Any other bits set in the same notification are
            // not forwarded to PreferencesChanged.
            if ((e.Data & ProgramSettingsInfoChanged.SettingsChanged.SYSTEMREADONLY)
                == ProgramSettingsInfoChanged.SettingsChanged.SYSTEMREADONLY)
            {
                View.PrivatizeControl(IsReadOnly());
            }
            else
            {
                View.PreferencesChanged(e.Data);
            }
        }


        /// <summary>
        /// Runs the command named UploadToFenbera on this work item while it is Active.
        /// </summary>
        internal void UploadToFenbera()
        {
            if (WorkItem.Status == WorkItemStatus.Active)
                WorkItem.Commands["UploadToFenbera"].Execute();

        }

        internal bool IsReadOnly()
        {
            return _dataManager.IsReadOnly;
        }

        /// <summary>
        /// Unlike the other print methods, there is no Active status check here, so the event is
        /// raised whatever the work item's status.
        /// </summary>
        public void PrintTimelineReport()
        {
            var selectedPerson = (IPerson)this.WorkItem.RootWorkItem.State["SelectedPerson"];
            Publish_TimelineReport.Raise(this, new EventArgs<IPerson>(selectedPerson));
        }

        /// <summary>
        /// Also has no status check. It publishes the stored person with the send flag.
        /// </summary>
        public void ShareTimelineReport(bool send)
        {
            var selectedPerson = (IPerson)this.WorkItem.RootWorkItem.State["SelectedPerson"];
            Publish_Share_TimelineReport.Raise(this, new EventArgs<Tuple<IPerson, bool>>(Tuple.Create(selectedPerson, send)));
        }

        /// <summary>
        /// Handles the ShowPrintOptions command by asking the view to show its options, but only
        /// while Active.
        /// </summary>
        [CommandHandler("ShowPrintOptions")]
        public void ShowPrintOptions(object sender, EventArgs e)
        {
            if (WorkItem.Status == WorkItemStatus.Active)
                View.ShowPrintOptions();
        }

        public void ClearColors()
        {
            _dynamicFilterManager.ResetPersonsColor();
        }

        /// <summary>
        /// Read on each use from the root State, so every color method below works on the selection
        /// current at the call. It is null when nothing is stored.
        /// </summary>
        private IPerson SelectedPerson
        {
            get { return (IPerson)this.WorkItem.RootWorkItem.State["SelectedPerson"]; }
        }

        /// <summary>
        /// Fills the caller's lists with the filter colors for the selected person. It only
        /// appends, so the caller must pass empty lists to avoid mixing results. A category with no
        /// color leaves its list unchanged.
        /// </summary>
        public void GetSelectedPersonColors(IList<Color?> personColors, IList<Color?> ancestorsColor, IList<Color?> ancestorsQuadColor,
            IList<Color?> desendersColor, IList<Color?> ancestorsDescendantsColor, IList<Color?> ancestorsDescendantsQuadColor)
        {
            // The person ID is narrowed to int and then widened to long for the filter manager
            // calls.
            long selectedId = (int)SelectedPerson.ID;

            var colors = _dynamicFilterManager.GetColorsForCurrentPerson(selectedId);
            if (colors != null)
                personColors.AddRange(colors);

            var ancestorsColor1 = _dynamicFilterManager.GetColorForAncestors(selectedId);
            if (ancestorsColor1 != null)
                ancestorsColor.Add(ancestorsColor1.Value);

            // The false argument here and the true argument for the ancestors and descendants set
            // are passed as they stand. Each QuadColor found is expanded into its colors as
            // nullable Color values.
            var ancestorsQuadColor1 = _dynamicFilterManager.GetFourColorsForPerson(selectedId, false);
            if (ancestorsQuadColor1 != null)
                ancestorsQuadColor.AddRange(ancestorsQuadColor1.Value.ToEnumerable().Cast<Color?>());

            var desendersColor1 = _dynamicFilterManager.GetColorForDescenders(selectedId);
            if (desendersColor1 != null)
                desendersColor.Add(desendersColor1.Value);

            var ancestorsDescendantsColor1 = _dynamicFilterManager.GetColorForAncestorsDescendants(selectedId);
            if (ancestorsDescendantsColor1 != null)
                ancestorsDescendantsColor.Add(ancestorsDescendantsColor1.Value);

            var ancestorsDescendantsQuadColor1 = _dynamicFilterManager.GetFourColorsForAncestorsDescendants(selectedId, true);
            if (ancestorsDescendantsQuadColor1 != null)
                ancestorsDescendantsQuadColor.AddRange(ancestorsDescendantsQuadColor1.Value.ToEnumerable().Cast<Color?>());
        }

        public bool IsAnyColorGroup()
        {
            return _dynamicFilterManager.IsAnyColorGroup();
        }

        /// <summary>
        /// A null color passes a null list to clear the person's colors. Otherwise the color is
        /// wrapped in a one-element list.
        /// </summary>
        public void SetCurrentPersonColor(Color? color)
        {
            var selectedId = SelectedPerson;
            _dynamicFilterManager.SetColorsForPerson((int)selectedId.ID, color == null ? null : new List<Color?>() { color.Value });
        }

        /// <summary>
        /// The list is handed to the filter manager as it is, including any null entries or a null
        /// list.
        /// </summary>
        public void SetCurrentPersonColor(IList<Color?> colors)
        {
            var selectedId = SelectedPerson;
            _dynamicFilterManager.SetColorsForPerson((int)selectedId.ID, colors);
        }

        /// <summary>
        /// Passes the selected IPerson itself, not its ID, to ColorAllDescendants.
        /// </summary>
        public void SetAllDescendantsColor(Color? color)
        {
            var selectedId = SelectedPerson;
            _dynamicFilterManager.ColorAllDescendants(selectedId, color);
        }

        public void SetAllAncestors1Color(Color? color, bool includeDescendants)
        {
            var selectedId = SelectedPerson;
            _dynamicFilterManager.ColorAllAncestors(selectedId, color, includeDescendants);
        }

        /// <summary>
        /// A QuadColor is built only from exactly four non-null colors. A null list, a list with
        /// any null entry or a count other than four, for example three colors, sends null to the
        /// filter manager.
        /// </summary>
        public void SetAllAncestors4Color(IList<Color?> colors, bool includeDescendants)
        {
            var selectedId = SelectedPerson;
            QuadColor? fourColors = (colors == null || colors.Any(color => color == null) || colors.Count != 4)
                ? null as QuadColor?
                : new QuadColor(colors.Cast<Color>().ToList());
            _dynamicFilterManager.SetAllAncestorsFourColors(selectedId, fourColors, includeDescendants);
        }

        /// <summary>
        /// Returns a BackgroundWorkerContext over this work item with the Default suspend type. The
        /// caller disposes it to end the batch, for example with a using block.
        /// </summary>
        public IDisposable GetBatchContext()
        {
            return new BackgroundWorkerContext(WorkItem, BackgroundWorkerContext.SuspendType.Default);
        }
    }
}
