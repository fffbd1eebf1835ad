/*
 * Read-only filter operation: an ID and name, enabled options, its FilterCriteria, and an untyped
 * list of predefined values.
 */
using FTM.UI.Common.PeopleFilterDialogWPF.Enums;
using MyFamily.Shared;
using System.Collections.Generic;

namespace FTM.UI.Common.PeopleFilterDialogWPF.Models.Interface
{
    public interface IFilterCriteria
    {
        int OperationId { get; }
        string Name { get; }
        EnableOptions Options { get; }
        FilterCriteria Criteria { get; }
        IReadOnlyList<object> PredefList { get; }
    }
}
