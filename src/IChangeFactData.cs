using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common
{
    /// <summary>The bulk fact change view as its callers and presenter use it.</summary>
    public interface IChangeFactData
    {
        int RecordsChanged { get; }
        IFactType FactType { get; }
        IFactType NewFactType { get; }
        void LoadFact(IFact f, IPerson person);
        void LoadFacts(FactTypeID id);
        void LoadFacts(IFactType ft);
        void UpdatedRecordsProcessed(int current, int total);
    }
}
