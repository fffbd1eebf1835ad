/*
 * Base view model for the vault views. It keeps the shared ITreeVaultService and offers
 * overridable hooks: LoginChanged, CancelOperations and Activated do nothing, and CanClose returns
 * true unless a subclass overrides it.
 */
using FTM.Shared.Controls.WPFValidation;
using FTM.Shared.ViewModels;

namespace FTM.UI.Common.ViewModel
{
    public class BaseTreeVaultVM : ViewModelBase
    {
        protected ITreeVaultService TreeVaultService;

        public BaseTreeVaultVM(ITreeVaultService treeVaultService)
        {
            TreeVaultService = treeVaultService;
        }

        public virtual void LoginChanged(string email)
        {
        }

        public virtual void CancelOperations()
        {
        }

        public virtual void Activated()
        {
        }

        public virtual bool CanClose
        {
            get { return true; }
        }
    }
}
