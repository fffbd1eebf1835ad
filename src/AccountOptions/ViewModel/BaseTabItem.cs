/*
 * Base class for the account option tabs. It keeps the tab header and the owning options view
 * model, and supplies do-nothing defaults for saving, activation and cancellation that each tab
 * can override.
 */
using FTM.Shared.ViewModels;
using System.Threading;
using System.Threading.Tasks;

namespace FTM.UI.Common.AccountOptions.ViewModel
{
    public class BaseTabItem : ViewModelBase
    {
        protected bool _isChanged;

        protected IAccountOptions _accountOptions;

        public BaseTabItem(string header, IAccountOptions accountOptions)
        {
            _accountOptions = accountOptions;
            Header = header;
        }

        public string Header { get; private set; }

        public virtual Task Save(CancellationToken token)
        {
            return Task.CompletedTask;
        }

        public virtual void Activated()
        {
        }

        public virtual void CancelAsyncOperations()
        {
        }
    }
}
