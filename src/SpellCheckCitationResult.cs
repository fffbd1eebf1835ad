/*
 * Represents a find/replace hit on one citation and steps through its text fields in a fixed
 * order: citation text, location, abbreviation, then footnote. fieldSwitch holds the current
 * field; DoFind advances it and sets _fieldFoundIn to the label WhereFound shows, while WhatFound
 * and DoReplace read or write the current field. When the sequence ends _doneMatching is set.
 */
using FTM.Data.Commands.CommandCreators;
using FTM.Data.Commands.Sources;
using FTM.Shared;
using MyFamily.Shared.Data;
using System.Text.RegularExpressions;

namespace FTM.UI.Common {
    class SpellCheckCitationResult : FoundResult {
        /// <summary>
        /// None marks the end; a new result starts at CitationText, the enum's default, since the
        /// constructor never assigns the field.
        /// </summary>
        private enum FieldSwitch { CitationText, Location, Abbreviation, Footnote, None };
        private MyFamily.Shared.Interfaces.ICitation _result;
        private FieldSwitch fieldSwitch;
        /// <summary>
        /// Label of the current field, starting at the citation text label.
        /// </summary>
        private string _fieldFoundIn = GlobalStrings.CitationText;


        public SpellCheckCitationResult(MyFamily.Shared.Interfaces.ICitation result) : base(result) {
            _result = result;

        }

        /// <summary>
        /// Each call moves one field on: from a new result, three calls pass Location and
        /// Abbreviation to reach Footnote, and a fourth sets _doneMatching.
        /// </summary>
        public override void DoFind(bool next) {
            if (!_doneMatching) {
                switch (fieldSwitch) {
                    case FieldSwitch.CitationText:
                        _fieldFoundIn = GlobalStrings.CitationDetail;
                        fieldSwitch = FieldSwitch.Location;
                        break;

                    case FieldSwitch.Location:
                        _fieldFoundIn = GlobalStrings.ReferenceNote;
                        fieldSwitch = FieldSwitch.Abbreviation;
                        break;

                    case FieldSwitch.Abbreviation:
                        // The footnote is only visited when the citation has neither flag bit;
                        // otherwise the sequence ends after the abbreviation.
                        if (((_result.Info & MyFamily.Shared.Source.CitationInfoBits.HasSharpenedRecord) != MyFamily.Shared.Source.CitationInfoBits.HasSharpenedRecord) &&
                            ((_result.Info & MyFamily.Shared.Source.CitationInfoBits.HasEvidenceExplainedRecord) != MyFamily.Shared.Source.CitationInfoBits.HasEvidenceExplainedRecord)
                            ) {
                            _fieldFoundIn = GlobalStrings.Footnote;
                            fieldSwitch = FieldSwitch.Footnote;
                        } else {
                            _doneMatching = true;
                            fieldSwitch = FieldSwitch.None;
                        }
                        break;

                    case FieldSwitch.Footnote:
                        _doneMatching = true;
                        fieldSwitch = FieldSwitch.None;
                        break;

                    default:
                        _doneMatching = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Writes the replacement into the current field and records it with a citation edit
        /// command keyed by the citation ID; with no current field nothing is written and false is
        /// returned. The command is disposed in finally even if the update throws.
        /// </summary>
        public override bool DoReplace(string replaceText) {
            ISourceCommandPostUpdate sourceEdit = null;
            bool rc = false;
            try {
                switch (fieldSwitch) {
                    case FieldSwitch.Abbreviation:
                        sourceEdit = SourceCommandCreator.Create<CommandEditCitation>();
                        // Only the abbreviation is converted with prependRTF true; citation text
                        // and location use false.
                        _result.Abbreviation = RtfUtils.RtfToText(replaceText, prependRTF: true);
                        rc = true;
                        break;

                    case FieldSwitch.CitationText:
                        sourceEdit = SourceCommandCreator.Create<CommandEditCitation>();
                        _result.CitationText = RtfUtils.RtfToText(replaceText, prependRTF: false);
                        rc = true;
                        break;

                    case FieldSwitch.Location:
                        sourceEdit = SourceCommandCreator.Create<CommandEditCitation>();
                        _result.Location = RtfUtils.RtfToText(replaceText, prependRTF: false);
                        rc = true;
                        break;

                    case FieldSwitch.Footnote:
                        sourceEdit = SourceCommandCreator.Create<CommandEditCitation>();
                        // The footnote keeps the replacement as given; WhatFound converts it to
                        // plain text when reading.
                        _result.Footnote = replaceText;
                        rc = true;
                        break;
                }
                if (sourceEdit != null) {
                    sourceEdit.UpdateCommand((int)_result.ID, _result.ToString());
                }
            } finally {
                if (sourceEdit != null) {
                    sourceEdit.Dispose();
                }
            }
            return rc;
        }

        /// <summary>
        /// Returns the current field's text, or an empty string once the sequence has ended.
        /// </summary>
        public override string WhatFound() {
            string text = "";
            switch (fieldSwitch) {
                case FieldSwitch.CitationText:
                    text = _result.CitationText;
                    break;

                case FieldSwitch.Location:
                    text = _result.Location;
                    break;

                case FieldSwitch.Abbreviation:
                    text = _result.Abbreviation;
                    break;

                case FieldSwitch.Footnote:
                    text = RtfUtils.RtfToText(_result.Footnote);
                    break;
            }
            return text;
        }

        public override string WhereFound() {
            string retval = string.Format(GlobalStrings.FindReplaceCitationWhereFound, _fieldFoundIn, RtfUtils.RtfToText(_result.ToString()));
            // Removes everything between angle brackets, newlines included, taking the shortest
            // match: <b>Note</b> becomes Note.
            return Regex.Replace(retval, @"<(.|\n)*?>", string.Empty); //strip html tags
        }
    }
}
