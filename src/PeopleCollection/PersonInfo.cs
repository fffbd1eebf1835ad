/*
 * Plain data holder pairing a person with its name format and two flags.
 */
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common.PeopleCollection
{
    public class PersonInfo
    {
        public IPerson Person;
        public string NameFormat;
        public bool IsHomePerson;
        public bool IsBookmarked;
    }
}
