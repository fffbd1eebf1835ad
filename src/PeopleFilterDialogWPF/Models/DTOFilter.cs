/*
 * Holds a filter's integer identifier and name, both set by the constructor and still writable
 * afterwards through public setters.
 */
using FTM.UI.Common.PeopleFilterDialogWPF.Models.Interface;
using FTM.Data.DB.SQLite;

namespace FTM.UI.Common.PeopleFilterDialogWPF.Models
{
    public class DTOFilter : IDTOFilter
    {
        public DTOFilter(int id, string name)
        {
            ID = id;
            Name = name;
        }

        /// <summary>
        /// Primary key 
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; set; }
    }
}
