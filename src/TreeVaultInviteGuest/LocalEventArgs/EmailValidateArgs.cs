/*
 * Event data holding validation error messages; HasErrors is true only when the list is non-null
 * and has at least one entry.
 */
using System;
using System.Collections.Generic;

namespace FTM.UI.Common.TreeVaultInviteGuest.LocalEventArgs
{
    public class EmailValidateArgs : EventArgs
    {
        public IReadOnlyList<string> Errors { get; private set; }
        public bool HasErrors => Errors?.Count > 0;

        public EmailValidateArgs() : this(new List<string>()) { }
        public EmailValidateArgs(List<string> errors)
        {
            Errors = errors;
        }
    }
}
