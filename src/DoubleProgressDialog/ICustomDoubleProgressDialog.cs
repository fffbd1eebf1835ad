/*
 * Dialog contract that shows two-level progress while awaiting a task and can close once it
 * finishes; it also exposes that task, its progress source, the owner window and the title.
 */
using System.Threading.Tasks;
using System.Windows;
using FTM.Shared.Interfaces;

namespace FTM.UI.Common.DoubleProgressDialog
{
    public interface ICustomDoubleProgressDialog : ICustomDoubleProgressDialogVM
    {
        Task Task { get; }
        ICustomDoubleProgress Progress { get; }
        Window Owner { get; set; }
        string Title { get; set; }
        Task ShowDialogAndWaitTask(Task task, bool closeAfterTask = false);
        Task<T> ShowDialogAndWaitTask<T>(Task<T> task, bool closeAfterTask = false);
        void Close();
    }
}
