namespace FTM.UI.Common
{    
    /// <summary>
    /// EventArgs has opportunity select PreferencesTabType 
    /// using ShowTreeVaultTab property
    /// </summary>
    public class OpenPreferencesEventArgs: System.EventArgs
    {        
        /// <summary>
        /// When true, the preferences open on the cloud tab instead of the default tab.
        /// </summary>
        public bool ShowTreeVaultTab { get; set; }
    }
}
