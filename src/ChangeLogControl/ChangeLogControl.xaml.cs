/*
 * Defines event data that names an item by an optional id, along with the command owner tied to
 * it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using FTM.Data;
using FTM.Shared;
using FTM.Shared.Commands;
using FTM.Shared.Documents;
using FTM.Shared.Library;
using FTM.Shared.Logging;
using FTM.Shared.SystemObjects;
using FTM.UI.Common.Bubbles;
using FTM.UI.Common.ChangeLogControl;
using FTM.UI.Common.ChangeLogControl.Document;
using FTM.UI.Messages;
using Microsoft.Practices.CompositeUI;

namespace FTM.UI.Common.ChangeLogControl
{
    public class RevealRecordEventArgs : System.EventArgs
    {
        /// <summary>
        /// Nullable, so an event can be raised without an item id.
        /// </summary>
        public int? ItemId { get; set; }
        public CommandOwner Owner { get; set; }
    }
}
