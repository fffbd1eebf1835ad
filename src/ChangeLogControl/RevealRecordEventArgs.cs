/*
 * Carries an optional item id and a command owner as event data.
 */
using System;
using FTM.Shared.Commands;

namespace FTM.UI.Common.ChangeLogControl
{
    public class RevealRecordEventArgs : EventArgs
    {
        public int? ItemId { get; set; }
        public CommandOwner Owner { get; set; }
    }
}
