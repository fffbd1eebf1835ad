using System.IO;

namespace FTM.UI.Common
{
    /// <summary>The file statistics view as its presenter fills it.</summary>
    public interface IFileStatisticsDialog
    {
        void LoadFileStatistics();
        void FinalizeStatistics();
        void DisplayFtmFilename(string ftmFilename);
        void DisplayFileInfo(FileInfo fi);
    }
}
