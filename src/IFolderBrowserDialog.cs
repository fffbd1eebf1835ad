/*
 * Disposable folder picker abstraction with a selected path and a boolean ShowDialog result.
 */
using System;

namespace FTM.UI.Common
{
    public interface IFolderBrowserDialog : IDisposable
    {
        string SelectedPath { get; set; }

        bool ShowDialog();
    }
}
