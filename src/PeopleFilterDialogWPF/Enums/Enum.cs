using System;

namespace FTM.UI.Common.PeopleFilterDialogWPF.Enums
{
    /// <summary>
    /// General use groups for filter editing
    /// </summary>
    public enum FilterGroups
    {
        /// <summary/>
        Vital,
        /// <summary/>
        All,
        /// <summary/>
        Other,
    }

    /// <summary>
    /// Loading lists after first initialisation
    /// </summary>
    public enum LoadingLists
    {
        /// <summary/>
        None,
        /// <summary/>
        AllPerson,
        /// <summary/>
        FilteredPerson
    }

    /// <summary>
    /// Item context menu commands
    /// </summary>
    public enum FilterContentCommand
    {
        /// <summary/>
        Remove,
        /// <summary/>
        Edit
    }

    /// <summary>
    /// Enable options
    /// </summary>
    [Flags]
    public enum EnableOptions
    {
        /// <summary/>
        None = 0x0,
        /// <summary/>
        Text = 1 << 0,
        /// <summary/>
        Combobox = 1 << 1,
        /// <summary/>
        Empty = 1 << 2,
        /// <summary/>
        Binary = 1 << 3,
        /// <summary/>
        TextItem = 1 << 4,
        /// <summary/>
        ValueItem = 1 << 5,
        /// <summary/>
        DateItem = 1 << 6,
        /// <summary/>
        NumberItem = 1 << 7
    }
}
