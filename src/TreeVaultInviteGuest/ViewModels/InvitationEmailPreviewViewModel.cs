/*
 * Backs a preview dialog that shows the sharing invitation template with the tree name and
 * creator. LoadEmailTemplate downloads the template as base64 RTF and loads it into a
 * FlowDocument. When the tree info has no owner, the same method also asks the SSO profile service
 * for the current user and builds or fills in the tree info from that profile. IsBusy is true for
 * the whole load, and failures are swallowed, so a failed load leaves MailTemplate unset and the
 * names shown as "...". Apply and Cancel close the dialog with true or false.
 */
#region

using FTM.Shared;
using FTM.Shared.Controls;
using FTM.Shared.ViewModels;
using FTM.UI.Common.Services;
using Microsoft.Practices.CompositeUI;
using MyFamily.Shared.Interfaces;
using Sync.SMK;
using Sync.SMK.FTMCloud.Api;
using Sync.SMK.FTMCloud.Client;
using Sync.SMK.FTMCloud.Model;
using Sync.SMK.SSO.Model;
using Sync.SMK.SSO.Services;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Input;
using UserProfile = Sync.SMK.SSO.Model.SsoUserProfile;

#endregion

namespace FTM.UI.Common.TreeVaultInviteGuest.ViewModels
{
    public class InvitationEmailPreviewViewModel : ViewModelBase, IDialogViewModel
    {
        #region Private properties

        private readonly WorkItem _workItem;
        private readonly ITreeVaultSharingService _treeVaultSharingService;
        private readonly ISSOUserProfile _SSOUserProfile;
        private string _ownerName;

        #endregion Private properties

        #region Constructor

        public InvitationEmailPreviewViewModel(WorkItem workItem)
        {
            _workItem = workItem;
            // A direct cast: a service that is not an ITreeVaultSharingService throws
            // InvalidCastException here, while a missing service leaves the field and TreeInfo
            // null.
            _treeVaultSharingService = (ITreeVaultSharingService)workItem.Services.Get<ITreeVaultSharingBaseService>();
            // Null when no cloud sync service is registered, and then no owner profile is fetched.
            _SSOUserProfile = _workItem.Services.Get<ICloudSyncService>()?.SSOGetUserProfileService();
            TreeInfo = _treeVaultSharingService?.TreeInfo;
        }
        #endregion Constructor

        #region Properties
        /// <summary>
        /// Shows "..." until a non-blank tree name is known.
        /// </summary>
        public string TreeName => string.IsNullOrWhiteSpace(TreeInfo?.Name) ? "..." : TreeInfo?.Name;
        /// <summary>
        /// Prefers the tree's owner and falls back to the name loaded from the SSO profile. For
        /// example, with TreeInfo null and _ownerName "Ann Lee", this returns "Ann Lee"; blank
        /// values give "...".
        /// </summary>
        public string CreatorName => string.IsNullOrWhiteSpace(TreeInfo?.Owner ?? _ownerName) ? "..." : TreeInfo?.Owner ?? _ownerName;
        public TreeInfoViewModel TreeInfo { get; set; }
        public string Subject
        {
            get { return Get<string>() ?? string.Empty; }
            set { Set(value); }
        }

        public string PersonalMessage
        {
            get { return Get<string>() ?? string.Empty; }
            set { Set(value); }
        }

        public FlowDocument MailTemplate
        {
            get { return Get<FlowDocument>(); }
            private set { Set(value); }
        }

        public bool IsBusy
        {
            get { return Get<bool>(); }
            private set { Set(value); }
        }
        #endregion Properties

        #region HelpCommand
        public ICommand HelpCommand => Get<ICommand>() ?? CreateCommand(HelpExecute);

        private void HelpExecute()
        {
        }
        #endregion HelpCommand

        #region CancelCommand
        public ICommand CancelCommand => Get<ICommand>() ?? CreateCommand(CancelExecute);

        private void CancelExecute()
        {
            CloseRequest?.Invoke(this, false);
        }

        #endregion CancelCommand

        #region ApplyCommand
        public ICommand ApplyCommand => Get<ICommand>() ?? CreateCommand(ApplyExecute);

        private void ApplyExecute()
        {
            CloseRequest?.Invoke(this, true);
        }

        #endregion ApplyCommand

        #region Methods

        /// <summary>
        /// Async void, so callers cannot await it; they must watch IsBusy and MailTemplate instead.
        /// The profile request is started before the template download so the two overlap.
        /// </summary>
        public async void LoadEmailTemplate()
        {
            IsBusy = true;
            try
            {
                Task<UserProfile> usrProfileTask = null;

                if (TreeInfo?.Owner == null)
                {
                    usrProfileTask = _SSOUserProfile?.GetUserProfileAsync(new CancellationToken());
                }

                //load email template
                byte[] mailTemplate = null;
                try
                {
                    var r = await new DocumentSharingApi((HttpConfiguration)null).GetSharingMailTemplateAsync(new CancellationToken());
                    // A template that fails to download or decode leaves mailTemplate null, so
                    // MailTemplate keeps its previous value.
                    mailTemplate = Convert.FromBase64String(r.Template);
                }
                catch
                {
                }

                if (usrProfileTask != null)
                {
                    try
                    {
                        UserProfile ownerProfile = await usrProfileTask;
                        // Built as "First Last", so FirstName "Ann" and LastName "Lee" give "Ann
                        // Lee".
                        _ownerName = $"{ownerProfile.FirstName} {ownerProfile.LastName}";
                        // Existing tree info is kept. New tree info takes its name from the open
                        // data file without its extension, for example "Smith Family" from a file
                        // named "Smith Family.ftm".
                        this.TreeInfo = this.TreeInfo ?? new TreeInfoViewModel()
                        {
                            Owner = _ownerName,
                            OwnerEmail = ownerProfile.Email,
                            Name = Path.GetFileNameWithoutExtension(_workItem.Services.Get<MyFamily.Shared.Interfaces.IDataService>().FileName)
                        };
                        if (string.IsNullOrEmpty(this.TreeInfo.OwnerEmail))
                        {
                            this.TreeInfo.OwnerEmail = ownerProfile.Email;
                        }
                    }
                    catch
                    {
                    }
                }

                if (mailTemplate != null)
                {
                    var document = new FlowDocument();
                    var documentReference = new TextRange(document.ContentStart, document.ContentEnd);
                    // Wraps the decoded bytes read-only, and the TextRange parses them as RTF into
                    // the new document.
                    using (var ms = new MemoryStream(mailTemplate, false))
                    {
                        documentReference.Load(ms, DataFormats.Rtf);
                    }
                    this.MailTemplate = document;
                }
            }
            catch
            {
                // do nothing
            }
            // Reached after any failure too, because the catch above swallows every exception.
            IsBusy = false;
        }

        #endregion Methods

        #region IDialogViewModel Members
        void IDialogViewModel.OnDialogShown()
        {
        }

        void IDialogViewModel.OnDialogClosed()
        {
        }

        public IntPtr OwnerHandle { get; set; }

        public IntPtr Handle { get; set; }

        public event EventHandler<bool?> CloseRequest;
        #endregion IDialogViewModel Members

        #region IInvokeInUIThread
        public event EventHandler<Action> InvokeInUIThreadRequest;
        #endregion IInvokeInUIThread
    }
}
