/*
 * Wraps a WinForms folder picker behind IFolderBrowserDialog. SelectedPath passes straight
 * through, and the dialog result becomes a bool that is true only for OK. Whether Dispose also
 * disposes the wrapped dialog depends on which constructor built the instance.
 */
using FTM.Shared.Helpers;
using System;

namespace FTM.UI.Common.StandartWindows
{
    public class WinFormFolderBrowserDialog : IFolderBrowserDialog, IDisposable
    {
        /// <summary>
        /// True when this wrapper owns the dialog. The parameterless constructor sets it; for an
        /// injected dialog, the caller's flag sets it.
        /// </summary>
        private bool _mustBeDisposed;
        private System.Windows.Forms.FolderBrowserDialog _folderBrowserDialog;
        private bool _disposedValue;

        public WinFormFolderBrowserDialog()
        {
            _folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            _mustBeDisposed = true;
        }

        public WinFormFolderBrowserDialog(System.Windows.Forms.FolderBrowserDialog folderBrowserDialog, bool mustBeDisposed = false)
        {
            _folderBrowserDialog = folderBrowserDialog;
            _mustBeDisposed = mustBeDisposed;
        }

        public string SelectedPath
        {
            get => _folderBrowserDialog.SelectedPath;
            set => _folderBrowserDialog.SelectedPath = value;
        }

        public bool ShowDialog()
        {
            var dialogResult = _folderBrowserDialog.ShowDialog();
            return  dialogResult == System.Windows.Forms.DialogResult.OK;
        }

        #region IDisposable Support
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    if(_mustBeDisposed)
                        _folderBrowserDialog?.Dispose();
                    // The reference is cleared whether or not the dialog was disposed, so any
                    // later SelectedPath or ShowDialog call throws a NullReferenceException.
                    _folderBrowserDialog = null;
                }

                _disposedValue = true;
            }
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
        }
        #endregion


    }
}
