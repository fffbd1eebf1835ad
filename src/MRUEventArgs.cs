/*
 * Carries an MRU operation and the item it applies to.
 */
using System;
using FTM.Shared;

namespace FTM.UI.Common
{
    public class MRUEventArgs : EventArgs
    {
        public MRUOperations Operation { get; set; }
        public MRUItem Item { get; set; }
    }
}
