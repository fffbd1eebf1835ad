/*
 * Base for find-and-replace results that walk one object's text fields in turn, searching each
 * with a regex. Subclasses supply the field order, how a field is read into CurrentText and how
 * edited text is written back. This class keeps the matches for the current field and an index
 * into them. DoFind moves to the next match or asks the subclass to advance, and the subclass
 * calls back into HasMatchesInCurrentField, SwitchField and SetDoneMatching.
 */
using System;
using System.Text.RegularExpressions;
using System.Web;
using FTM.Shared;

namespace FTM.UI.Common
{
    internal abstract class FindReplaceFoundResult : FoundResult
    {
        /// <summary>
        /// The {0} placeholder receives the HTML-encoded match text.
        /// </summary>
        private const string HighlightFormat = "<span class='highlight'>{0}</span>";


        private int _matchIndex;

        private MatchCollection _matches;



        private readonly Regex _searchCriteria;

        protected abstract void SwitchToNextField();

        protected abstract void ReadCurrentText();

        protected abstract bool ApplyChanges();

        protected string CurrentText { get; set; } = string.Empty;

        protected FindReplaceFoundResult(object result, Regex searchCriteria)
            : base(result)
        {
            _searchCriteria = searchCriteria;
        }

        /// <summary>
        /// With next true, the index moves on by one match before the subclass checks whether the
        /// field still has one. With next false, the done flag is cleared so the search can
        /// restart.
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

        public override bool DoReplace(string replaceText)
        {
            IsReplaceAll = false;

            if (_matches == null)
            {
                return false;
            }

            // When the index is past the last match, the text is left unchanged but is still
            // written back through ApplyChanges.
            if (_matches.Count > _matchIndex)
            {
                CurrentText = ReplaceText(_matches[_matchIndex], CurrentText, replaceText, true);
            }

            return ApplyChanges();
        }

        public override bool DoReplaceAll(string replaceText)
        {
            IsReplaceAll = true;

            if (_matches == null)
            {
                return false;
            }

            if (_matches.Count > _matchIndex)
            {
                CurrentText = ReplaceText(_matches[_matchIndex], CurrentText, replaceText, true);
            }

            // Replace-all edits CurrentText once per match but writes back only at the last match.
            // With three matches, indexes 0 and 1 return false after editing in memory, and index
            // 2 applies all the edits.
            if (_matchIndex != _matches.Count - 1)
            {
                return false;
            }

            if (!ApplyChanges())
            {
                return false;
            }

            // Clearing the matches makes the next HasMatchesInCurrentField re-read the field and
            // search it again.
            _matches = null;
            return true;
        }

        protected void SwitchField()
        {
            ReadCurrentText();

            _matchIndex = 0;
            _replacePosition = 0;
            _matches = null;

            // DoFind(false) clears the done flag and calls the subclass's SwitchToNextField again,
            // this time on the new field.
            DoFind(false);
        }

        protected bool HasMatchesInCurrentField()
        {
            if (_matches == null)
            {
                ReadCurrentText();

                _matches = _searchCriteria.Matches(CurrentText);

                var i = 0;
                // When _replacePosition is non-zero, matches ending at or before it are skipped.
                // With _replacePosition 10 and matches at 2 (length 3) and 12 (length 2), i stops
                // at 1.
                while (_matches.Count > 0 && _replacePosition != 0 && _matches.Count > i && _replacePosition >= _matches[i].Index + _matches[i].Length)
                {
                    i++;
                }

                _offset = 0;

                _replacePosition = 0;
                _matchIndex = i;
            }

            // Matches are computed once per field and reused until SwitchField or a completed
            // replace-all clears them.
            return _matchIndex < _matches.Count;
        }

        protected string GetHighlightedChange()
        {
            if (_matches != null && _matches.Count > _matchIndex)
            {
                return ReplacePlainText(_matches[_matchIndex], CurrentText, string.Format(HighlightFormat, HttpUtility.HtmlEncode(_matches[_matchIndex].Value)), false);
            }

            return string.Empty;
        }

        protected string GetShortHighlightedChange()
        {
            if (_matches != null && _matches.Count > _matchIndex)
            {
                // The format's length minus the three characters of its {0} placeholder is the
                // length of the markup added around the match. That amount is added to the match's
                // start position.
                return ShortenString(GetHighlightedChange(), _matches[_matchIndex].Index + HighlightFormat.Length - 3);
            }

            return string.Empty;
        }

        protected void SetDoneMatching()
        {
            IsReplaceAll = false;
            _doneMatching = true;
        }

        protected bool IsReplaceAll { get; private set; }
    }
}
