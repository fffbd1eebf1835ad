/*
 * Bit flags for the rollback dialog outcome: Backup and RollbackChanges can combine, and zero
 * means canceled.
 */
using System;

namespace FTM.UI.Common.ChangeLogControl
{
    [Flags]
    public enum RollbackChangesDialogResult
    {
        Canceled = 0,
        Backup = 1,
        RollbackChanges = 2,
    }
}
