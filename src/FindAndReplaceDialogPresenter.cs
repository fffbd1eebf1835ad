using System;
using FTM;
using FTM.Data;
using FTM.Data.Commands.CommandCreators;
using FTM.Data.Commands.Fact;
using FTM.Shared;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.SmartClient.Library;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common
{
    /// <summary>
    /// Gives the find and replace dialog the open tree's records, stores the places its
    /// replacements give facts, and takes the user to a found record.
    /// </summary>
    public class FindAndReplaceDialogPresenter : Presenter<IFindAndReplaceDialog>
    {
        private IDataService _dataService;

        [ServiceDependency]
        public IDataService DataService
        {
            set { _dataService = value; }
        }

        [EventPublication("GlobalRefresh", PublicationScope.Global)]
        public event EventHandler<EventArgs> GlobalRefresh;

        public bool IsFileReadOnly
        {
            get { return _dataService.IsReadOnly; }
        }

        /// <summary>
        /// A new helper each time: a Replace All joins handlers of its own to the one it gets.
        /// </summary>
        public FindReplaceHelper FindReplacer
        {
            get { return new FindReplaceHelper((DataManager)_dataService); }
        }

        public void LaunchBackupDialog()
        {
            WorkItem.RootWorkItem.Commands[Constants.CommandNames.BackupFtmDatabase].Execute();
        }

        /// <summary>A replacement in the place of a fact (Replace).</summary>
        public void PlaceNameChanging(IFact fact, IPlaceName newPlaceName)
        {
            FactPlaceChanged(fact, newPlaceName, false);
        }

        /// <summary>Puts the fact at the place of the new name; Replace All runs inside its own command.</summary>
        public void FactPlaceChanged(IFact fact, IPlaceName newPlaceName, bool replaceAll)
        {
            if (fact == null || newPlaceName == null)
                return;
            using (CommandEditFact command = FactCommandCreator.Create<CommandEditFact>(fact))
            {
                command.Update(new FactData { Place = newPlaceName.ToString() }, FactMember.Place);
            }
        }

        /// <summary>The views show what the replacements changed.</summary>
        public void ReplaceOccurred()
        {
            GlobalRefresh?.Invoke(this, EventArgs.Empty);
        }

        public void GoToResult(IFact fact)
        {
            GoToOwner(fact.Owner);
        }

        public void GoToResult(ITask task)
        {
            GoToOwner(task.Owner);
        }

        public void GoToResult(INote note)
        {
            GoToOwner((note as IOwned)?.Owner);
        }

        public void GoToResult(ICitation citation)
        {
            GoTo("SelectedCitation", citation, "Sources_View");
        }

        public void GoToResult(IMasterSource source)
        {
            GoTo("SelectedSource", source, "Sources_View");
        }

        public void GoToResult(IMedia media)
        {
            GoTo("SelectedMedia", media, "Media_View");
        }

        public void GoToResult(IPlace place)
        {
            GoTo("SelectedPlace", place, "Places_View");
        }

        /// <summary>A person's record, or the person of the fact or couple the record belongs to.</summary>
        private void GoToOwner(object owner)
        {
            switch (owner)
            {
                case IFact fact:
                    GoToOwner(fact.Owner);
                    break;
                case IRelationship relationship:
                    GoToOwner(relationship.Primary ?? relationship.Secondary);
                    break;
                case IPlace place:
                    GoToResult(place);
                    break;
                case IPerson person:
                    GoTo(StateNames.SelectedPerson, person, "People_ViewPerson");
                    break;
            }
        }

        private void GoTo(string state, object record, string view)
        {
            WorkItem.RootWorkItem.State[state] = record;
            WorkItem.RootWorkItem.Commands[view].Execute();
        }
    }
}
