/*
 * Merges several facts of one type on a person or other fact container into a single result fact.
 * SelectFacts must run first: it creates a new FactMergeManager and adds each chosen fact.
 * PerfomMerge then builds the result from the given date, place and text, merges, and publishes a
 * global refresh followed by the merged fact.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FTM.Shared;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.Utility;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;

namespace
  FTM.UI.Common {
  public class MergeDuplicateFactsPresenter : Microsoft.Practices.SmartClient.Library.Presenter<IMergeDuplicateFacts> {

    private FactMergeManager _factMergeManager;

    public IFactContainer FactContainer { get; set; }
    public IFactType FactType { get; set; }

    public IList<ObjectHolder<IFact>> Facts {
      get {
        // Returns null when FindAll's result is not a List<IFact>; otherwise the facts are sorted
        // chronologically in place and wrapped.
        List<IFact> facts = FactContainer.Facts.FindAll(FactType.ID) as List<IFact>;
        if (facts == null) {
          return null;
        }

        facts.Sort(new ChronologicalFactComparer());
        return (from f in facts select new ObjectHolder<IFact>(f)).ToList();
      }
    }

    [EventPublication("PersonFactSelected", Microsoft.Practices.CompositeUI.EventBroker.PublicationScope.Global)]
    public event EventHandler<global::FTM.Shared.EventArgs<IFact>> FactSelected;

    [EventPublication("GlobalRefresh", PublicationScope.Global)]
    public event EventHandler<EventArgs> GlobalRefresh;

    public void SelectFacts(IEnumerable<IFact> selectedFacts) {
      _factMergeManager = new FactMergeManager();
      foreach (var fact in selectedFacts) {
        _factMergeManager.AddMergeFact(fact);
      }
    }

    internal void PerfomMerge(IDate date, IPlace place, string text, bool? privatize) {
      FactData facteData = new FactData(new FactTypeData(FactType), new Text(text), date, place);                                            
        _factMergeManager.ResultFact = facteData;
 
      // A null privatize is treated as false.
      _factMergeManager.MergeFacts(privatize.HasValue? (bool)privatize : false);
     
      // The refresh is raised before the merged fact is announced as selected.
      GlobalRefresh.Invoke(this, new EventArgs());
      FactSelected.Invoke(this, new global::FTM.Shared.EventArgs<IFact>(_factMergeManager.MergedFact));
    }
  }  
}
