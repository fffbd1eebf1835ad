/*
 * Wraps a WinForms open-file dialog behind IOpenFileDialog. The five properties read and write the
 * wrapped dialog directly: values set before ShowDialog configure it, and FileName read afterwards
 * holds the user's choice. ShowDialog returns true only for an OK result. Dispose releases the
 * dialog only when this wrapper owns it.
 */
using FTM.Shared.Helpers;
using System;

namespace FTM.UI.Common.StandartWindows
{
    public class WinFormOpenFileDialog : IOpenFileDialog, IDisposable
    {
        /// <summary>
        /// Owner flag: the parameterless constructor sets it to true, and the injecting constructor
        /// takes it from the caller.
        /// </summary>
        private bool _mustBeDisposed;
        private System.Windows.Forms.OpenFileDialog _openFileDialog;
        private bool _disposedValue;

        public WinFormOpenFileDialog()
        {
            _openFileDialog = new System.Windows.Forms.OpenFileDialog();
            _mustBeDisposed = true;
        }

        /// <summary>
        /// Wraps a dialog supplied by the caller. By default the caller keeps ownership; passing
        /// true hands disposal to this wrapper.
        /// </summary>
        public WinFormOpenFileDialog(System.Windows.Forms.OpenFileDialog openFileDialog, bool mustBeDisposed = false)
        {
            _openFileDialog = openFileDialog;
            _mustBeDisposed = mustBeDisposed;
        }


        public string FileName
        {
            get => _openFileDialog.FileName;
            set => _openFileDialog.FileName = value;
        }
        public string InitialDirectory
        {
            get => _openFileDialog.InitialDirectory;
            set => _openFileDialog.InitialDirectory = value;
        }
        public string Filter
        {
            get => _openFileDialog.Filter;
            set => _openFileDialog.Filter = value;
        }
        public string Title
        {
            get => _openFileDialog.Title;
            set => _openFileDialog.Title = value;
        }

        public bool RestoreDirectory
        {
            get => _openFileDialog.RestoreDirectory;
            set => _openFileDialog.RestoreDirectory = value;
        }

        public bool ShowDialog()
        {
            var dialogResult = _openFileDialog.ShowDialog();
            return dialogResult == System.Windows.Forms.DialogResult.OK;
        }

        #region IDisposable Support
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    if(_mustBeDisposed)
                        _openFileDialog?.Dispose();
                    // The reference is dropped even when the dialog is not owned. This wrapper is
                    // unusable after Dispose, while an injected dialog stays usable by its owner.
                    _openFileDialog = null;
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
