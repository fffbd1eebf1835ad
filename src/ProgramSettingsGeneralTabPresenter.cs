/*
 * Declares the presenter type for the general settings tab, bound to IProgramSettingsGeneralTab;
 * it adds no members of its own.
 */
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.SmartClient.Library;

namespace FTM.UI.Common
{
    public class ProgramSettingsGeneralTabPresenter : Presenter<IProgramSettingsGeneralTab>
    {
    }
}
