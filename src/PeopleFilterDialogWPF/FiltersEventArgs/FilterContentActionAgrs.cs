/*
 * Event data carrying one FilterContentCommand to handlers, fixed at construction because the
 * setter is private.
 */
using FTM.UI.Common.PeopleFilterDialogWPF.Enums;
using System;

namespace FTM.UI.Common.PeopleFilterDialogWPF.FiltersEventArgs
{
    public class FilterContentActionAgrs: EventArgs
    {
        public FilterContentCommand Command { get; private set; }

        public FilterContentActionAgrs(FilterContentCommand command)
        {
            Command = command;
        }
    }
}
