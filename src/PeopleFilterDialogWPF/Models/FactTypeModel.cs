using FTM.UI.Common.PeopleFilterDialogWPF.Helpers;
using FTM.UI.Common.PeopleFilterDialogWPF.Models.Interface;
using FTM.Data.DB.SQLite;

namespace FTM.UI.Common.PeopleFilterDialogWPF.Models
{
    /// <summary>
    /// Holds a fact choice with its id and label copied from the wrapped decorator when built.
    /// </summary>
    public class FactTypeModel : IFactTypeModel
    {

        public FactTypeModel(IFactTypeUIDecorator factType)
        {
            ID = factType.ID;
            Label = factType.Label;
            Fact = factType;
        }

        /// <summary>
        /// Gets UI model of fact
        /// </summary>
        public IFactTypeUIDecorator Fact { get; private set; }

        /// <summary>
        /// Localized fact name
        /// </summary>
        public string Label { get; private set; }
        /// <summary>
        /// Gets FactTypeId
        /// </summary>
        public int ID { get; private set; }
    }
}
