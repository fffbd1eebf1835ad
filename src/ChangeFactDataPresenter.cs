using System.Collections.Generic;
using System.Linq;
using FTM.Data;
using Microsoft.Practices.SmartClient.Library;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common
{
    /// <summary>
    /// Reads the facts of a type for the bulk change view and applies its changes to the tree.
    /// </summary>
    public class ChangeFactDataPresenter : Presenter<IChangeFactData>
    {
        public IDataService DataService
        {
            get { return WorkItem?.Services.Get<IDataService>(); }
        }

        public IFactType GetFactType(FactTypeID id)
        {
            return DataService.FactTypes.Get(id);
        }

        /// <summary>Every fact of the type in the tree, people's and relationships'.</summary>
        public IList<IFact> GetFacts(FactTypeID id)
        {
            return DataService.Facts.FindAll(id);
        }

        /// <summary>The types a fact of this type can become: relationship types for a relationship fact, person types otherwise.</summary>
        public IList<IFactType> GetFactTypes(IFactType factType)
        {
            bool union = (factType.Info & FactTypeInfo.Union) == FactTypeInfo.Union;
            return DataService.FactTypes.FindAll(FactTypeInfo.Date | FactTypeInfo.Place | FactTypeInfo.Description | FactTypeInfo.Union | FactTypeInfo.Custom)
                .Where(t => ((t.Info & FactTypeInfo.Union) == FactTypeInfo.Union) == union).ToList();
        }

        /// <summary>Changes the facts and gives the number changed; the view hears the progress.</summary>
        public int ChangeFacts(List<IFact> facts, IFactType newType, ChangeFactMoveDataAction moveAction, ChangeFactPrivateAction privateAction)
        {
            return ((DataManager)DataService).ChangeFacts(facts, newType, moveAction, privateAction, View.UpdatedRecordsProcessed);
        }
    }
}
