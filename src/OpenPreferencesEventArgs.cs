/*
 * Event data for a preferences request, carrying a single ShowTreeVaultTab flag.
 */
using System;

namespace FTM.UI.Common
{
	public class OpenPreferencesEventArgs : EventArgs
	{
        public bool ShowTreeVaultTab { get; set; }
    }
}
