/*
 * Event data that carries a list of integers as Persons, storing the caller's list reference
 * unchanged.
 */
using System;
using System.Collections.Generic;

namespace FTM.UI.Common.PeopleFilterDialogWPF.FiltersEventArgs
{
    public class PersonsListArgs: EventArgs
    {
        public IList<int> Persons { get; private set; }

        public PersonsListArgs(IList<int> models)
        {
            Persons = models;
        }
    }
}
