/*
 * Represents one task matched by find/replace, with the task's text as its only searchable field.
 * SwitchToNextField stays on the text while it has more matches, then moves to Done, and the next
 * call marks matching as done.
 */
namespace FTM.UI.Common
{
    using FTM.Shared;
    using MyFamily.Shared.Interfaces;
    using System.Text.RegularExpressions;

    internal class FoundTaskResult : FindReplaceFoundResult
    {
        private enum FieldSwitch
        {
            Text = 0,
            Done = 1
        }

        private readonly ITask _result;

        private FieldSwitch _fieldSwitch;

        public FoundTaskResult(ITask result, Regex searchCriteria) : base(result, searchCriteria)
        {
            _result = result;
        }

        protected override void SwitchToNextField()
        {
            if (_fieldSwitch == FieldSwitch.Done)
            {
                SetDoneMatching();
                return;
            }

            if (HasMatchesInCurrentField())
                return;

            switch (_fieldSwitch)
            {
                case FieldSwitch.Text:
                    _fieldSwitch = FieldSwitch.Done;
                    SwitchField();
                    break;
                case FieldSwitch.Done:
                default:
                    SetDoneMatching();
                    break;
            }
        }

        /// <summary>
        /// Writes CurrentText into the task text without comparing, so it returns true whenever the
        /// text field is current. Done and any other value return false.
        /// </summary>
        protected override bool ApplyChanges()
        {
            switch (_fieldSwitch)
            {
                case FieldSwitch.Text:
                    _result.Text = CurrentText;
                    return true;
                default:
                    return false;
            }
        }

        protected override void ReadCurrentText()
        {
            switch (_fieldSwitch)
            {
                case FieldSwitch.Text:
                    CurrentText = _result.Text;
                    break;
                case FieldSwitch.Done:
                default:
                    CurrentText = null;
                    return;
            }
        }

        /// <summary>
        /// Uses the shortened highlighted change and returns empty when there is none, so the bold
        /// task label never appears on its own.
        /// </summary>
        public override string WhatFound()
        {
            string highlightedChange = GetShortHighlightedChange();
            if (!string.IsNullOrEmpty(highlightedChange)) return "<b>" + GlobalStrings.Task + ":</b><br>" + highlightedChange;

            return string.Empty;
        }

        /// <summary>
        /// Names the task by its full text, the same field that was searched.
        /// </summary>
        public override string WhereFound()
        {
            return string.Format(GlobalStrings.FindReplaceTaskWhereFound, _result.Text);
        }
    }
}
