/*
 * Disposable open-file dialog abstraction with file name, start directory, filter, title and
 * restore-directory settings.
 */
using System;

namespace FTM.UI.Common
{
    public interface IOpenFileDialog : IDisposable
    {
        string FileName { get; set; }

        string InitialDirectory { get; set; }

        string Filter { get; set; }

        string Title { get; set; }

        bool RestoreDirectory { get; set; }

        bool ShowDialog();
    }
}
