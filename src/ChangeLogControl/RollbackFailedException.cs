/*
 * Parameterless exception marking a failed rollback, carrying no message or data.
 */
using System;

namespace FTM.UI.Common.ChangeLogControl
{
    internal class RollbackFailedException : Exception
    {
        public RollbackFailedException()
        { }
    }
}
