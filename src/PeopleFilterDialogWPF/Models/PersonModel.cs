/*
 * Exposes an IPerson as display strings and an integer ID for the filter dialog's person lists.
 */
using FTM.UI.Common.PeopleFilterDialogWPF.Models.Interface;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common.PeopleFilterDialogWPF.Models
{
    public class PersonModel : IPersonModel
    {
        IPerson person;

        public PersonModel(IPerson person)
        {
            this.person = person;
        }

        public string Name
        {
            // A null person or name yields null, while Birth falls back to an empty string;
            // PersonId reads person directly, so it needs a non-null person.
            get { return person?.Name?.ToString("G"); }
        }

        public string Birth
        {
            get
            {
                if (person?.Birth != null)
                {
                    return person.Birth.ToString("d");
                }

                return string.Empty;
            }
        }

        public int PersonId
        {
            get
            {
                return (int)person.ID;
            }
        }
    }
}
