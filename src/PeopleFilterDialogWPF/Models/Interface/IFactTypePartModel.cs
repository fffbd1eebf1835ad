/*
 * One selectable part of a fact type: its own ID and name, a separate criteria ID, its
 * FilterFactTypeInfo, and two capability flags.
 */
using FTM.Data.DB.SQLite;

namespace FTM.UI.Common.PeopleFilterDialogWPF.Models.Interface
{
    public interface IFactTypePartModel
    {
        int CriteriaID { get; }
        FilterFactTypeInfo FilterPart { get; }
        bool HasAlternateFact { get; }
        bool HasBinaryOperators { get; }
        int ID { get; }
        string Name { get; }
    }
}
