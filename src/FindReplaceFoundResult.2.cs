/*
 * Base for find-and-replace results that step through one or more text fields of a found object,
 * running the search regex over each field's text and tracking which match is current. Derived
 * classes supply the field walk: SwitchToNextField decides where to look, ReadCurrentText loads
 * CurrentText for the current field, and ApplyChanges writes CurrentText back. DoFind drives that
 * walk, DoReplace and DoReplaceAll rewrite the current match in CurrentText, and the highlight
 * methods render the current match as HTML.
 */
using System;
using System.Text.RegularExpressions;
using System.Web;

namespace FTM.UI.Common
{
    internal abstract class FindReplaceFoundResult : FoundResult
    {
        private int _matchIndex;
        private MatchCollection _matches;
        private readonly Regex _searchCriteria;

        private const string HighlightFormat = "<span class='highlight'>{0}</span>";

        protected string CurrentText { get; set; } = String.Empty;

        protected abstract void SwitchToNextField();
        protected abstract void ReadCurrentText();
        protected abstract void ApplyChanges();

        protected FindReplaceFoundResult(object result, Regex searchCriteria)
            : base(result)
        {
            _searchCriteria = searchCriteria;
        }

        /// <summary>
        /// Passing next as true advances to the following match, and passing it as false starts
        /// over by clearing _doneMatching. Either way SwitchToNextField then locates the match,
        /// unless matching is already done.
        /// </summary>
        public override void DoFind(bool next)
        {
            if (next)
            {
                _matchIndex++;
            }
            else
            {
                _doneMatching = false;
            }
            if (_doneMatching)
            {
                return;
            }

            SwitchToNextField();
        }

        public override void DoReplace(string replaceText)
        {
            // A single replace writes back at once: ApplyChanges stores CurrentText even when no
            // match is left at _matchIndex.
            IsReplaceAll = false;
            if (_matches == null)
            {
                return;
            }

            if (_matches.Count > _matchIndex)
            {
                CurrentText = ReplaceText(_matches[_matchIndex], CurrentText, replaceText, true);
            }
            ApplyChanges();
        }

        public override void DoReplaceAll(string replaceText)
        {
            IsReplaceAll = true;
            if (_matches == null)
            {
                return;
            }

            if (_matches.Count > _matchIndex)
            {
                CurrentText = ReplaceText(_matches[_matchIndex], CurrentText, replaceText, true);
            }
            // During replace-all the field is written back only once, at its last match. With 3
            // matches, the calls at _matchIndex 0 and 1 return early and the call at 2 applies.
            // Clearing _matches makes the next search re-run the regex on the updated text.
            if (_matchIndex != _matches.Count - 1)
            {
                return;
            }

            _matches = null;
            ApplyChanges();
        }

        /// <summary>
        /// Derived classes call this after moving to a new field. It reloads the text, resets the
        /// match state and searches the new field from its start.
        /// </summary>
        protected void SwitchField()
        {
            ReadCurrentText();
            _matchIndex = 0;
            _replacePosition = 0;
            _matches = null;
            DoFind(next: false);
        }

        protected bool HasMatchesInCurrentField()
        {
            if (_matches == null)
            {
                ReadCurrentText();
                _matches = _searchCriteria.Matches(CurrentText);
                // When "Continuing" in an old search a replacement might have occured closer to the start of the string.
                int i;
                // Skips matches that end at or before _replacePosition. With _replacePosition 10
                // and matches ending at 5 and 15, i stops at 1, so the search resumes at the
                // second match.
                for (i = 0; _matches.Count > 0 && _replacePosition != 0 && _matches.Count > i && _replacePosition >= _matches[i].Index + _matches[i].Length; i++)
                {
                }
                _offset = 0;
                _replacePosition = 0;
                _matchIndex = i;
            }

            return _matchIndex < _matches.Count;
        }

        protected string GetHighlightedChange()
        {
            // The current match's value is HTML-encoded, wrapped in the highlight span and
            // substituted at the match's place in CurrentText. Without a current match the result
            // is empty.
            return _matches != null && _matches.Count > _matchIndex
                ? ReplacePlainText(_matches[_matchIndex], CurrentText, String.Format(HighlightFormat, HttpUtility.HtmlEncode(_matches[_matchIndex].Value)), false)
                : String.Empty;
        }

        protected string GetShortHighlightedChange()
        {
            // The position passed is the match index plus the format's markup length without its
            // three-character placeholder, which is 31 characters.
            return _matches != null && _matches.Count > _matchIndex
                ? FoundResult.ShortenString(GetHighlightedChange(), _matches[_matchIndex].Index + HighlightFormat.Length - 3)
                : string.Empty;
        }

        protected void SetDoneMatching()
        {
            IsReplaceAll = false;
            _doneMatching = true;
        }

        protected bool IsReplaceAll { get; private set; }
    }
}
