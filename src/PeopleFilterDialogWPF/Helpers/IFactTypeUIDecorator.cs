using FTM.Data.DB.SQLite;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common.PeopleFilterDialogWPF.Helpers
{
    public interface IFactTypeUIDecorator
	{
		FactTypeInfo FactTypeInfo { get; }
		// We need to have an ID implemented due to using it for setting an Enable Options 
		int ID { get; }
		/// <summary>
		/// Decides which filter editor the fact type uses.
		/// </summary>
		FilterType FilterType { get; }
		int CriteriaID { get; }
		string Label { get; }
		bool HasAnyData { get; }
		bool HasDate { get; }
		bool HasDescription { get; }
		bool HasPlace { get; }
		bool HasCriteria { get; }
		bool HasAlternateFact { get; }
		/// <summary>
		/// Tells the filter editor whether two-value comparisons apply.
		/// </summary>
		bool HasBinaryOperators { get; }
		bool IsCustom { get; }
	}
}
