/*
 * Event data carrying one text description of a loading state, set once when the object is
 * constructed.
 */
using System;

namespace FTM.UI.Common.PeopleFilterDialogWPF.FiltersEventArgs
{
    public class DescriptionLoadingArgs : EventArgs
    {

        public string StateDiscription { get; private set; }

        public DescriptionLoadingArgs(string description)
        {
            StateDiscription = description;
        }
    }
}
