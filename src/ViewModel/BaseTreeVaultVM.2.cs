using FTM.Shared.ViewModels;

namespace FTM.UI.Common.ViewModel
{
    /// <summary>
    /// Base Tree Vault VM
    /// </summary>
    public class BaseTreeVaultVM : ViewModelBase
    {
        /// <summary>
        /// Tree Vault Service
        /// </summary>
        protected ITreeVaultService TreeVaultService;

        /// <summary>
        /// Base Tree Vault VM Constructor
        /// </summary>
        /// <param name="treeVaultService"></param>
        public BaseTreeVaultVM(ITreeVaultService treeVaultService)
        {
            // Kept in a protected field, so subclasses can replace the service.
            TreeVaultService = treeVaultService;
        }

        /// <summary>
        /// If login changed
        /// </summary>
        /// <param name="email"></param>
        public virtual void LoginChanged(string email)
        {

        }

        /// <summary>
        /// Cancel current operations
        /// </summary>
        public virtual void CancelOperations()
        {
        }

        /// <summary>
        /// Tree Vault dialog activated
        /// </summary>
        public virtual void Activated()
        {
        }

        /// <summary>
        /// Can close dialog?
        /// </summary>
        public virtual bool CanClose => true;
    }
}
