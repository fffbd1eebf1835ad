/*
 * Runs the OAuth sign-in dialog as a login provider. SetContext builds the dialog and its view
 * model, and GetResult then shows it modally and returns the received result. Calls must alternate
 * SetContext, GetResult, because SetContext refuses to run while an earlier dialog is still
 * pending.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using WebServiceProxies.API3.Authorization;

namespace FTM.UI.Common.OAuthDialog
{
    public class OAuthDialogProcessor : IOpenIDLoginDialog
    {
        private OAuthDialog _dialog;
        private OAuthViewModel _model;
        public IntPtr Handle { get; set; }

        public void ClearCacheOnStart() { }

        public string GetResult(bool isVisible = true)
        {
            string result = null;
            try
            {
                // Runs ShowDialog on the dialog's own dispatcher thread. A result is returned only
                // when the dialog closes with true; an exception inside gives null.
                _dialog.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        if (_dialog.ShowDialog() == true)
                        {
                            result = _model?.Result;
                        }
                    }
                    catch
                    {
                        result = null;
                    }
                });
            }
            finally
            {
                // Clearing both fields lets SetContext run again, even if showing the dialog
                // failed.
                _dialog = null;
                _model = null;
            }
            return result;
        }

        public void SetContext(string context, string redirectBaseURL, Func<int, Uri> getResponseURI, bool isFamilySearch)
        {
            if (_dialog != null || _model != null)
                throw new ArgumentException("GetResult is not call for previous dialog");

            _dialog = new OAuthDialog();
            // Makes the window whose handle is in Handle the owner of the WPF dialog, so the
            // dialog stays in front of it.
            new WindowInteropHelper(_dialog).Owner = Handle;
            // The three port numbers go to the view model, which passes them to the redirect
            // listener.
            _model = new OAuthViewModel(getResponseURI, new[] { 4501, 5501, 6501 }, true);
            _dialog.DataContext = _model;
        }

        public void SetContext(string context, string redirectBaseURL, string responseURI, bool isFamilySearch, bool refreshOnFirstStart)
        {
            // Calling this overload always throws; only the Func-based one is usable.
            throw new NotImplementedException("user another function");
        }
    }
}
