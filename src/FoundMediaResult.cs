/*
 * Represents one media item matched by find/replace, searching its caption and then its
 * description. SwitchToNextField stays on a field while it still has matches and otherwise moves
 * on, and Done ends matching. ReadCurrentText and ApplyChanges read and write whichever field is
 * current.
 */
namespace FTM.UI.Common
{
    using System.Text.RegularExpressions;
    using FTM.Shared;
    using MyFamily.Shared.Interfaces;

    internal class FoundMediaResult : FindReplaceFoundResult
    {
        private enum FieldSwitch
        {
            Caption = 0,
            Description = 1,
            Done = 2
        }

        private readonly IMedia _result;

        private FieldSwitch _fieldSwitch;

        public FoundMediaResult(IMedia result, Regex searchCriteria) : base(result, searchCriteria)
        {
            _result = result;
        }

        /// <summary>
        /// Done is checked first, so a finished item only marks matching as done and does not look
        /// for matches again.
        /// </summary>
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
                case FieldSwitch.Caption:
                    _fieldSwitch = FieldSwitch.Description;
                    SwitchField();
                    break;
                case FieldSwitch.Description:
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
        /// Writes CurrentText into the current field without comparing, so true is returned
        /// whenever a field is current, even if its text is unchanged.
        /// </summary>
        protected override bool ApplyChanges()
        {
            switch (_fieldSwitch)
            {
                case FieldSwitch.Caption:
                    _result.Caption = CurrentText;
                    return true;
                case FieldSwitch.Description:
                    _result.Description = CurrentText;
                    return true;
                case FieldSwitch.Done:
                default:
                    return false;
            }
        }

        /// <summary>
        /// Done has no field, so CurrentText is cleared to null.
        /// </summary>
        protected override void ReadCurrentText()
        {
            switch (_fieldSwitch)
            {
                case FieldSwitch.Caption:
                    CurrentText = _result.Caption;
                    break;
                case FieldSwitch.Description:
                    CurrentText = _result.Description;
                    break;
                case FieldSwitch.Done:
                default:
                    CurrentText = null;
                    return;
            }
        }

        /// <summary>
        /// Uses the shortened highlighted change and returns empty when there is none, so the bold
        /// media label never appears on its own.
        /// </summary>
        public override string WhatFound()
        {
            string highlightedChange = GetShortHighlightedChange();
            if (!string.IsNullOrEmpty(highlightedChange)) return "<b>" + GlobalStrings.MediaLabel + ":</b><br>" + highlightedChange;

            return string.Empty;
        }

        /// <summary>
        /// The location message names the item by its caption, even when the match was in the
        /// description.
        /// </summary>
        public override string WhereFound()
        {
            return string.Format(GlobalStrings.FindReplaceMediaWhereFound, GetFieldFoundIn(), this._result.Caption);
        }

        private string GetFieldFoundIn()
        {
            switch (_fieldSwitch)
            {
                case FieldSwitch.Caption:
                    return GlobalStrings.CaptionInSentence;
                case FieldSwitch.Description:
                    return GlobalStrings.DescriptionInSentence;
                case FieldSwitch.Done:
                default:
                    return string.Empty;
            }
        }
    }
}
