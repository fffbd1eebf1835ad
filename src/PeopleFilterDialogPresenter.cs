/*
 * Shows the in/out filter dialog for a person list and builds ancestor and descendant lists for a
 * starting person by walking family relationships. GetAncestors and GetDescendants copy their
 * options into fields, create fresh visited-ID lists, run a recursive walk, then null the lists
 * again. The recursive AddAncestors and AddDescendants share those fields, so they work only
 * inside a public call that has set them up. The ancestor walk also calls AddDescendants for each
 * parent couple's children, so both walks feed one result collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using FTM.Data;
using FTM.Data.DF;
using FTM.Data.NextDB;
using FTM.Data.NextDB.Managers;
using FTM.Data.Sort;
using FTM.People.Collection;
using FTM.Shared;
using FTM.Shared.Controls;
using MyFamily.Shared;
using MyFamily.Shared.Data;
using MyFamily.Shared.Interfaces;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.SmartClient.Library;
using Newtonsoft.Json;

namespace FTM.UI.Common
{
    public class PeopleFilterDialogPresenter : Presenter<IPeopleFilterDialog>
    {
        [ServiceDependency]
        public IDataService DataService { get; set; }

        public IPerson SelectedPerson
        {
            get { return (IPerson) WorkItem.RootWorkItem.State["SelectedPerson"]; }
        }

        private FTM.Data.NextDB.Managers.IDbDynamicFilterItemManager DynamicFilterItemManager
        {
            get { return ((DataManager)DataService).NextDB.DbDynamicFilterItemManager; }
        }

        /// <summary>
        /// Returns true only when the dialog closes with OK, in which case filterList holds the
        /// dialog's FilterList; on any other result it stays null. The dialog is added to the work
        /// item's items before it is shown and is removed from them only on OK.
        /// </summary>
        public bool FilterInOut(bool bFilterIn, IFtmPersonSortedList personList, dynamic json, out IList<PersonID> filterList)
        {
            bool retFlag = false;
            filterList = null;
            using (PeopleFilterInOutDialog dlg = WorkItem.Items.AddNew<PeopleFilterInOutDialog>())
            {
                dlg.MasterList = personList;
                dlg.DataManager = DataService;
                dlg.SetJson(json);

                if (DialogResult.OK == dlg.ShowDialog())
                {
                    WorkItem.Items.Remove(dlg);
                    filterList = dlg.FilterList;
                    retFlag = true;
                }
            }

            return retFlag;
        }

        /// <summary>
        /// Walk options and visited state for the ancestor walk; GetAncestors overwrites them on
        /// each call, and GetDescendants overwrites _includeAllSpouses with true.
        /// </summary>
        private int _ancestorMaxGen = 999;
        private bool _includeAllParents = true;
        private bool _includeAllSpouses = true;
        private List<int> _ancestorsProcessed;

        /// <summary>
        /// maxGen caps how many parent levels are followed and decendantGen caps how deep the
        /// children of each parent couple are walked; with decendantGen 0 no such children are
        /// added. The result is empty when DataService is null.
        /// </summary>
        public List<IPerson> GetAncestors(IPerson person,
            int maxGen, bool includeAllParents,
            bool includeAllSpouses, int decendantGen)
        {
            _ancestorMaxGen = maxGen;
            _includeAllParents = includeAllParents;
            _includeAllSpouses = includeAllSpouses;
            _decendantMaxGen = decendantGen;
            _ancestorsProcessed = new List<int>();
            // The ancestor walk calls AddDescendants, so the descendant visited list must exist
            // here too; separate lists let a person seen by one walk still be walked by the other.
            _descendantsProcessed = new List<int>();

            List<IPerson> ancestors = new List<IPerson>();

            if (DataService != null)
            {
                ancestors.AddRange(GetAncestors(person));
            }

            _ancestorsProcessed = null;
            _descendantsProcessed = null;
            return ancestors;
        }

        private Collection<IPerson> GetAncestors(IPerson person)
        {
            Collection<IPerson> ancestors = new Collection<IPerson>();
            // The starting person is at generation 0 and is not added itself, but its partners and
            // parents are.
            AddAncestors(ancestors, person, 0, false);
            return ancestors;
        }

        private void AddAncestors(Collection<IPerson> ancestors,
            IPerson person, int currentGen, bool includeSelf)
        {
            if (person != null)
            {
                // The visited-ID check stops loops and repeated branches when the same person is
                // reached by several paths, such as cousin marriages.
                if (!_ancestorsProcessed.Contains((int)person.ID) &&
                    currentGen <= _ancestorMaxGen)
                {
                    _ancestorsProcessed.Add((int)person.ID);
                    if (includeSelf && !ancestors.Contains(person))
                    {
                        ancestors.Add(person);
                    }

                    // With _includeAllSpouses off only the preferred relationship is used; a null
                    // preferred relationship is skipped by the null check in the loop.
                    List<IRelationship> rels = null;
                    if (_includeAllSpouses)
                    {
                        rels = new List<IRelationship>(person.GetRelationships(false));
                    }
                    else
                    {
                        rels = new List<IRelationship>();
                        rels.Add(person.GetPreferredRelationship());
                    }

                    if (rels != null && rels.Count > 0)
                    {
                        foreach (IRelationship rel in rels)
                        {
                            if (rel != null)
                            {
                                // Each relationship holds the person on one side, so only the
                                // other side is added as a partner; partners are added but not
                                // walked further up.
                                if (rel.Primary != null && !rel.Primary.Equals(person) &&
                                    !ancestors.Contains(rel.Primary))
                                {
                                    ancestors.Add(rel.Primary);
                                }
                                if (rel.Secondary != null && !rel.Secondary.Equals(person) &&
                                    !ancestors.Contains(rel.Secondary))
                                {
                                    ancestors.Add(rel.Secondary);
                                }
                            }
                        }
                    }

                    // Parents are fetched only below the cap, so for maxGen 2 the walk adds
                    // parents at generation 1 and grandparents at generation 2, but does not look
                    // up great-grandparents; maxGen 0 yields only the partners.
                    if (currentGen < _ancestorMaxGen)
                    {
                        List<IRelationship> parents = null;
                        if (_includeAllParents)
                        {
                            parents = new List<IRelationship>(person.GetParents());
                        }
                        else
                        {
                            parents = new List<IRelationship>();
                            parents.Add(person.GetPreferredParents());
                        }

                        if (parents != null && parents.Count > 0)
                        {
                            foreach (IRelationship parent in parents)
                            {
                                if (parent != null)
                                {
                                    // Children of each parent are walked at generation 1, so
                                    // decendantGen 1 adds siblings and half-siblings with their
                                    // partners, and decendantGen 2 adds their children too.
                                    // Because the descendant visited list is shared, a child
                                    // reached through both parents is walked once.
                                    if (_decendantMaxGen > 0)
                                    {
                                        IList<IChild> childrenOfParent1 = new List<IChild>();
                                        if (parent.Primary != null)
                                        {
                                            childrenOfParent1 = parent.Primary.GetChildren();
                                        }
                                        foreach (IChild child in childrenOfParent1)
                                        {
                                            if (child != null)
                                            {
                                                AddDescendants(ancestors, child.Person, 1, true);
                                            }
                                        }

                                        IList<IChild> childrenOfParent2 = new List<IChild>();
                                        if (parent.Secondary != null)
                                        {
                                            childrenOfParent2 = parent.Secondary.GetChildren();
                                        }
                                        foreach (IChild child in childrenOfParent2)
                                        {
                                            if (child != null)
                                            {
                                                AddDescendants(ancestors, child.Person, 1, true);
                                            }
                                        }
                                    }

                                    // Parents go in with includeSelf true, so they are added and
                                    // then their own partners and parents are walked one
                                    // generation higher.
                                    AddAncestors(ancestors, parent.Primary, currentGen + 1, true);
                                    AddAncestors(ancestors, parent.Secondary, currentGen + 1, true);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Generation cap for AddDescendants, set by both public walks.
        /// </summary>
        private int _decendantMaxGen = 1;
        private List<int> _descendantsProcessed;

        /// <summary>
        /// Every relationship is always used for descendants, since _includeAllSpouses is forced to
        /// true and stays true after the call.
        /// </summary>
        public List<IPerson> GetDescendants(IPerson person, int maxGen)
        {
            _includeAllSpouses = true;
            _decendantMaxGen = maxGen;
            _descendantsProcessed = new List<int>();

            List<IPerson> descendants = new List<IPerson>();

            if (DataService != null)
            {
                descendants.AddRange(GetDescendants(person));
            }

            _descendantsProcessed = null;
            return descendants;
        }

        private Collection<IPerson> GetDescendants(IPerson person)
        {
            Collection<IPerson> descendants = new Collection<IPerson>();
            // The starting person is generation 0 and is not added itself; its partners and
            // children are.
            AddDescendants(descendants, person, 0, false);
            return descendants;
        }

        private void AddDescendants(Collection<IPerson> descendants,
            IPerson person, int currentGen, bool includeSelf)
        {
            if (person != null)
            {
                // Generation example for maxGen 1: the root at 0 adds its partners and walks its
                // children at 1, who are added with their partners; grandchildren at 2 fail this
                // check and are skipped.
                if (!_descendantsProcessed.Contains((int)person.ID) &&
                    currentGen <= _decendantMaxGen)
                {
                    _descendantsProcessed.Add((int)person.ID);
                    if (includeSelf && !descendants.Contains(person))
                    {
                        descendants.Add(person);
                    }

                    List<IRelationship> rels = null;
                    if (_includeAllSpouses)
                    {
                        rels = new List<IRelationship>(person.GetRelationships(false));
                    }
                    else
                    {
                        rels = new List<IRelationship>();
                        rels.Add(person.GetPreferredRelationship());
                    }

                    if (rels != null && rels.Count > 0)
                    {
                        foreach (IRelationship rel in rels)
                        {
                            if (rel != null)
                            {
                                if (rel.Primary != null && !rel.Primary.Equals(person) &&
                                    !descendants.Contains(rel.Primary))
                                {
                                    descendants.Add(rel.Primary);
                                }
                                if (rel.Secondary != null && !rel.Secondary.Equals(person) &&
                                    !descendants.Contains(rel.Secondary))
                                {
                                    descendants.Add(rel.Secondary);
                                }
                                // Children are taken per relationship, so children of different
                                // partners are all reached, each one generation deeper than the
                                // person.
                                foreach (IChild child in rel.GetChildren(true))
                                {
                                    if (child != null)
                                    {
                                        AddDescendants(descendants, child.Person, currentGen + 1, true);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
