using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Windows.Input;
using FTM.Shared;
using FTM.Shared.ViewModels;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.PersonNameEditing
{
    /// <summary>
    /// The name dialog's model: the typed name, what is wrong with it, and the parts it parses into.
    /// OK takes the name as edited (titles and quoted nicknames become facts, Fixes); Ignore keeps
    /// the name as typed; Cancel leaves it. Close is called with the result.
    /// </summary>
    public class PersonNameInputViewModel : ViewModelBase
    {
        private static readonly string[] Titles = { "mr", "mrs", "dr", "rev", "sir" };
        private readonly Action<DialogResult> _close;

        public PersonNameInputViewModel(string improbableDescription, Action<DialogResult> close)
        {
            _close = close;
            Description = improbableDescription;
            OkCommand = new RelayCommand(() => Close(DialogResult.OK), () => AllowEmptyName || !string.IsNullOrWhiteSpace(NameText));
            IgnoreCommand = new RelayCommand(() => Close(DialogResult.Ignore));
            CancelCommand = new RelayCommand(() => Close(DialogResult.Cancel));
        }

        public bool AllowEmptyName { get; set; }
        public DialogResult Result { get; private set; } = DialogResult.Cancel;
        public IPersonName PersonName { get; private set; }
        public NameParseError ParseError { get; private set; }
        public Dictionary<FactTypeID, string> Fixes { get; private set; }
        public ICommand OkCommand { get; }
        public ICommand IgnoreCommand { get; }
        public ICommand CancelCommand { get; }

        public string Description
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public string NameText
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public string GivenName => PersonName?.GivenName;
        public string FamilyName => PersonName?.FamilyName;

        /// <summary>Parses the text: PersonName and, for a name with faults, ParseError and its Description.</summary>
        public void ParseName(string text)
        {
            NameText = text;
            ParseError = null;
            NameAuthority authority = new NameAuthority();
            authority.ParseFailure += (s, e) => ParseError = e.Error;
            PersonName = authority.ParseName(text);
            if (ParseError != null && string.IsNullOrEmpty(Description))
                Description = ParseError.Reason.ToString();
            RaisePropertyChanged(nameof(GivenName));
            RaisePropertyChanged(nameof(FamilyName));
        }

        private void Close(DialogResult result)
        {
            if (result == DialogResult.OK)
            {
                string name = NameText ?? string.Empty;
                ParseName(name);
                if (ParseError != null)
                {
                    Fixes = GenerateNameFixes(ref name, ParseError, true, true);
                    if (Fixes.Count > 0)
                        ParseName(name);
                }
            }
            Result = result;
            _close?.Invoke(result);
        }

        /// <summary>
        /// Takes the titles (with fixTitles) and the quoted nicknames (with fixQuotes) out of the name,
        /// and gives their text by the fact type each becomes.
        /// </summary>
        public static Dictionary<FactTypeID, string> GenerateNameFixes(ref string name, NameParseError error, bool fixTitles, bool fixQuotes)
        {
            Dictionary<FactTypeID, string> fixes = new Dictionary<FactTypeID, string>();
            if (fixQuotes && (error.Reason & NameParseErrorType.TextInQuotes) == NameParseErrorType.TextInQuotes)
            {
                string quoted = string.Join(" ", Regex.Matches(name, "\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value.Trim()));
                if (quoted.Length > 0)
                    fixes[FactTypeID.Nickname] = quoted;
                name = Regex.Replace(name, "\"[^\"]*\"", " ");
            }
            if (fixTitles && (error.Reason & NameParseErrorType.TitleInName) == NameParseErrorType.TitleInName)
            {
                string[] words = name.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                string[] titles = words.Where(w => Titles.Contains(w.TrimEnd('.').ToLowerInvariant())).ToArray();
                if (titles.Length > 0)
                    fixes[FactTypeID.Title] = string.Join(" ", titles);
                name = string.Join(" ", words.Where(w => !titles.Contains(w)));
            }
            name = Regex.Replace(name, @"\s+", " ").Trim();
            return fixes;
        }
    }
}
