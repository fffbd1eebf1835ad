/*
 * View model for a dialog that reports a date entry that could not be accepted. It carries the raw
 * text, the directions and the fact name for display, and it offers four commands. OK closes with
 * a true result and Cancel closes with false. Ignore also closes with false but sets Ignore first,
 * so a caller must read Ignore to tell it from Cancel. Help opens a help topic and leaves the
 * dialog open.
 */
using MyFamily.Shared.Interfaces;
using FTM.Shared;
using FTM.Shared.ViewModels;

namespace FTM.UI.Common
{
    public class DateEntryErrorDialogViewModel : DialogViewModelBase
    {
        /// <summary>
        /// The main form's window handle is passed to the base class as the dialog's owner.
        /// </summary>
        public DateEntryErrorDialogViewModel(IDate date, string dateRawText, string directions, string factName) : base(FTMApplicationContext.Instance.MainForm.Handle)
        {
            FactName = factName;
            Directions = directions;
            DateRawText = dateRawText;
            AllowIgnore = true;
        }

        public string DateRawText
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public string Directions
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public string FactName
        {
            get { return Get<string>(); }
            private set { Set(value); }
        }

        public bool AllowIgnore
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public bool Ignore
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        #region Commands

        public RelayCommand OkCommand
        {
            get
            {
                // The command is read from the base class store, and CreateCommand is called only
                // when none is stored there.
                return Get<RelayCommand>() ?? CreateCommand(OkExecute);
            }
        }

        private void OkExecute()
        {
            Close(true);
        }

        public RelayCommand CancelCommand
        {
            get
            {
                return Get<RelayCommand>() ?? CreateCommand(CancelExecute);
            }
        }

        private void CancelExecute()
        {
            Close(false);
        }

        public RelayCommand IgnoreCommand
        {
            get
            {
                // Ignore can run only while AllowIgnore is true. The constructor sets it true, so
                // the command stays enabled unless a caller clears it.
                return Get<RelayCommand>() ?? CreateCommand(IgnoreExecute, () => AllowIgnore);
            }
        }

        private void IgnoreExecute()
        {
            Ignore = true;
            Close(false);
        }

        public RelayCommand HelpCommand
        {
            get
            {
                return Get<RelayCommand>() ?? CreateCommand(HelpExecute);
            }
        }

        private void HelpExecute()
        {
          HelpUtility.ShowHelpTopic(@"z_CS_Help\date_errors.htm");
        }

        #endregion
    }
}
