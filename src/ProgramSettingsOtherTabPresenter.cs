/*
 * Empty presenter for IProgramSettingsOtherTab; all behaviour comes from the base Presenter class.
 */
using Microsoft.Practices.SmartClient.Library;

namespace FTM.UI.Common
{
    public class ProgramSettingsOtherTabPresenter : Presenter<IProgramSettingsOtherTab>
    {
    }
}
