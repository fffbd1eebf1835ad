/*
 * Represents one citation matched by a find/replace search, walking its text fields in a fixed
 * order: citation text, location, abbreviation, then footnote. SwitchToNextField stays on a field
 * while it still has matches and otherwise advances. ReadCurrentText loads the current field into
 * CurrentText, and ApplyChanges writes CurrentText back to that same field. For citations carrying
 * the JustFacts bits, the footnote is skipped in both searching and replacing.
 */
namespace FTM.UI.Common
{
    using System.Text.RegularExpressions;
    using FTM.Shared;
    using MyFamily.Shared;
    using MyFamily.Shared.Data;
    using MyFamily.Shared.Interfaces;

    internal class FoundCitationResult : FindReplaceFoundResult
    {
        private readonly ICitation _result;

        /// <summary>
        /// SwitchToNextField advances through these values in ascending order, and Done ends
        /// matching for this citation.
        /// </summary>
        private enum FieldSwitch
        {
            CitationText = 0,
            Location = 1,
            Abbreviation = 2,
            Footnote = 3,
            Done = 4
        }

        private FieldSwitch _fieldSwitch;

        public FoundCitationResult(ICitation result, Regex searchCriteria) : base(result, searchCriteria)
        {
            _result = result;
        }

        /// <summary>
        /// Footnote and Done are handled before any match check: a JustFacts citation jumps
        /// straight from footnote to Done, and Done finishes matching. For example, with no further
        /// match in the citation text, the state moves to Location and SwitchField is called for
        /// the new field.
        /// </summary>
        protected override void SwitchToNextField()
        {
            switch (_fieldSwitch)
            {
                case FieldSwitch.Footnote:
                    // All JustFacts bits must be set for the footnote to be skipped; a partial
                    // overlap still searches the footnote.
                    if ((_result.Info & MyFamily.Shared.Source.CitationInfoBits.JustFacts) == MyFamily.Shared.Source.CitationInfoBits.JustFacts)
                    {
                        _fieldSwitch = FieldSwitch.Done;
                        SwitchField();
                        return;
                    }

                    break;
                case FieldSwitch.Done:
                    SetDoneMatching();
                    return;
            }

            if (HasMatchesInCurrentField()) return;

            switch (_fieldSwitch)
            {
                case FieldSwitch.CitationText:
                    _fieldSwitch = FieldSwitch.Location;
                    SwitchField();
                    break;
                case FieldSwitch.Location:
                    _fieldSwitch = FieldSwitch.Abbreviation;
                    SwitchField();
                    break;
                case FieldSwitch.Abbreviation:
                    _fieldSwitch = FieldSwitch.Footnote;
                    SwitchField();
                    break;
                case FieldSwitch.Footnote:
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
        /// Returns true to report that a current field was written; Done has no field and returns
        /// false.
        /// </summary>
        protected override bool ApplyChanges()
        {
            switch (_fieldSwitch)
            {
                case FieldSwitch.CitationText:
                    _result.CitationText = CurrentText;
                    return true;
                case FieldSwitch.Location:
                    _result.Location = CurrentText;
                    return true;
                case FieldSwitch.Abbreviation:
                    _result.Abbreviation = CurrentText;
                    return true;
                case FieldSwitch.Footnote:
                    // For a JustFacts citation the footnote is left untouched, yet true is still
                    // returned.
                    if ((_result.Info & MyFamily.Shared.Source.CitationInfoBits.JustFacts) != MyFamily.Shared.Source.CitationInfoBits.JustFacts)
                    {
                        _result.Footnote = CurrentText;
                    }
                    return true;
                case FieldSwitch.Done:
                default:
                    return false;
            }
        }

        protected override void ReadCurrentText()
        {
            switch (_fieldSwitch)
            {
                case FieldSwitch.CitationText:
                    CurrentText = _result.CitationText;
                    break;
                case FieldSwitch.Location:
                    CurrentText = _result.Location;
                    break;
                case FieldSwitch.Abbreviation:
                    CurrentText = _result.Abbreviation;
                    break;
                case FieldSwitch.Footnote:
                    CurrentText = _result.Footnote;
                    break;
                case FieldSwitch.Done:
                default:
                    CurrentText = null;
                    return;
            }
        }

        /// <summary>
        /// Converts the highlighted RTF change to plain text for the message. When there is no
        /// highlighted change, it returns an empty string rather than a formatted message.
        /// </summary>
        public override string WhatFound()
        {
            string highlightedChange = GetHighlightedChange();
            return !string.IsNullOrEmpty(highlightedChange) ? 
                string.Format(GlobalStrings.FindReplaceCitationWhatFound, RtfUtils.RtfToText(highlightedChange, false))
                : string.Empty;
        }

        public override string WhereFound()
        {
            return string.Format(GlobalStrings.FindReplaceCitationWhereFound, GetFieldFoundIn(), RtfUtils.RtfToText(this._result.ToString(), false));
        }

        /// <summary>
        /// The location and abbreviation fields are shown to the user as citation detail and
        /// reference note.
        /// </summary>
        private string GetFieldFoundIn()
        {
            switch (_fieldSwitch)
            {
                case FieldSwitch.CitationText:
                    return GlobalStrings.CitationText;
                case FieldSwitch.Location:
                    return GlobalStrings.CitationDetail;
                case FieldSwitch.Abbreviation:
                    return GlobalStrings.ReferenceNote;
                case FieldSwitch.Footnote:
                    return GlobalStrings.Footnote;
                case FieldSwitch.Done:
                default:
                    return string.Empty;
            }
        }
    }
}
