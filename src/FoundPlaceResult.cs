/*
 * Represents one place matched by find/replace, searching its place name and then its display
 * name. ReadCurrentText and ApplyChanges move text between CurrentText and the current field, and
 * SwitchToNextField decides when to advance.
 */
namespace FTM.UI.Common
{
    using System.Text.RegularExpressions;
    using FTM.Shared;
    using MyFamily.Shared;
    using MyFamily.Shared.Interfaces;

    internal class FoundPlaceResult : FindReplaceFoundResult
    {
        private enum FieldSwitch
        {
            PlaceName = 0,
            DisplayName = 1,
            Done = 2
        }

        private readonly IPlace _result;

        private FieldSwitch _fieldSwitch;

        public FoundPlaceResult(IPlace result, Regex searchCriteria) : base(result, searchCriteria)
        {
            _result = result;
        }

        protected override void SwitchToNextField()
        {
            // Outside replace-all, arriving here on the display name goes straight to Done without
            // checking for further matches. Only replace-all keeps searching the display name
            // match by match.
            if (_fieldSwitch == FieldSwitch.DisplayName && !IsReplaceAll)
            {
                _fieldSwitch = FieldSwitch.Done;
                SwitchField();
                return;
            }

            if (_fieldSwitch == FieldSwitch.Done)
            {
                SetDoneMatching();
                return;
            }

            if (HasMatchesInCurrentField())
            {
                return;
            }

            switch (_fieldSwitch)
            {
                case FieldSwitch.PlaceName:
                    _fieldSwitch = FieldSwitch.DisplayName;
                    SwitchField();
                    break;
                case FieldSwitch.DisplayName:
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
        /// Writes only when the text differs and reports whether it wrote, so an unchanged field
        /// returns false.
        /// </summary>
        protected override bool ApplyChanges()
        {
            switch (_fieldSwitch)
            {
                case FieldSwitch.PlaceName:
                    // The name is compared through its string form, and the new text is parsed
                    // back with DecodePlaceName rather than assigned as a plain string.
                    if (_result.Name.ToString() != CurrentText)
                    {
                            _result.Name = CurrentText.DecodePlaceName();
                        return true;
                    }
                    return false;

                case FieldSwitch.DisplayName:
                    if (_result.DisplayName != CurrentText)
                    {
                        _result.DisplayName = CurrentText;
                        return true;
                    }

                    return false;
                case FieldSwitch.Done:
                default:
                    return false;
            }
        }

        protected override void ReadCurrentText()
        {
            switch (_fieldSwitch)
            {
                case FieldSwitch.PlaceName:
                    CurrentText = _result.Name.ToString();
                    break;
                case FieldSwitch.DisplayName:
                    CurrentText = _result.DisplayName;
                    break;
                case FieldSwitch.Done:
                default:
                    CurrentText = null;
                    return;
            }
        }

        /// <summary>
        /// Unlike the other results, this always adds the bold place label, even when the
        /// highlighted change is empty.
        /// </summary>
        public override string WhatFound()
        {
            return "<b>" + GlobalStrings.Place + ":</b><br>" + GetHighlightedChange();
        }

        /// <summary>
        /// The message names the place by its name, whichever field matched.
        /// </summary>
        public override string WhereFound()
        {
            return string.Format(GlobalStrings.FindReplacePlaceWhereFound, _result.Name.ToString());
        }
    }
}
