/*
 * Searches and edits the text of a single note, which is stored as RTF. ReadCurrentText keeps the
 * raw RTF in RtfText and puts the plain text from a rich text box into CurrentText. ReplaceText
 * edits the RTF in place so formatting survives, and refreshes RtfText. ApplyChanges stores
 * RtfText back on the note, so the RTF copy, not CurrentText, is what gets saved. The constructor
 * works out once, from the note's owner, the note kind and owner text that WhatFound and
 * WhereFound use.
 */
using System;
using System.Text.RegularExpressions;
using MyFamily.Shared.Data;
using FTM.Shared;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common
{
    internal class FoundNoteResult : FindReplaceFoundResult
    {
        /// <summary>
        /// There is only one searchable field, so the states run from Description to Done.
        /// </summary>
        private enum FieldSwitch
        {
            Description,
            Done
        }

        private readonly INote _result;
        private FieldSwitch _fieldSwitch;
        /// <summary>
        /// Both stay null when the owner matches none of the constructor's cases.
        /// </summary>
        private readonly string _noteType;
        private readonly string _noteOwnerString;

        /// <summary>
        /// Holds the note's RTF as last read or edited, and ApplyChanges saves this rather than
        /// CurrentText.
        /// </summary>
        private string RtfText { get; set; }

        public FoundNoteResult(INote result, Regex searchCriteria) : base(result, searchCriteria)
        {
            _result = result;

            switch (((_result as IOwned)?.Owner))
            {
                case IPerson person:
                    _noteType = GlobalStrings.PersonInSentence;
                    // A research note on a person gets the research label instead of the person
                    // label.
                    if (_result.Type == NoteType.Research)
                        _noteType = GlobalStrings.Research;
                    _noteOwnerString = GetPersonNoteOwnerString(person);
                    break;
                case IFact fact:
                    _noteType = string.Format(GlobalStrings.X_fact, fact.Type.Label);
                    // For a note on a fact, the owner text comes from the fact's own owner, either
                    // a person or a relationship; any other owner leaves it null.
                    switch (((fact as IOwned)?.Owner))
                    {
                        case IPerson personOfFact:
                            _noteOwnerString = GetPersonNoteOwnerString(personOfFact);
                            break;
                        case IRelationship relationshipOfFact:
                            _noteOwnerString = GetRelationshipNoteOwnerString(relationshipOfFact);
                            break;
                    }

                    break;
                case IRelationship relationship:
                    _noteType = GlobalStrings.RelationshipInSentence;
                    _noteOwnerString = GetRelationshipNoteOwnerString(relationship);
                    break;
                case ICitation citation:
                    _noteType = GlobalStrings.SourceCitationInSentence;
                    _noteOwnerString = citation.ToString();
                    break;
                case IMasterSource masterSource:
                    _noteType = GlobalStrings.SourceTitleTitleInSentence;
                    _noteOwnerString = masterSource.ToString();
                    break;
                case IMedia media:
                    _noteType = GlobalStrings.MediaLabelInSentence;
                    _noteOwnerString = media.ToString();
                    break;
            }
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

            // try the next field
            switch (_fieldSwitch)
            {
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
        /// Saves RtfText, so edits made through ReplaceText keep the note's formatting.
        /// </summary>
        protected override bool ApplyChanges()
        {
            switch (_fieldSwitch)
            {
                case FieldSwitch.Description:
                    _result.Text = RtfText;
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
                case FieldSwitch.Description:
                    // Parsing the RTF through the rich text box turns it into plain text for
                    // CurrentText.
                    RtfText = _result.Text;
                    using (var richTextBox = new BackgroundWorkerRichTextBox())
                    {
                        try
                        {
                            richTextBox.Rtf = RtfText;
                        }
                        catch (ArgumentException)
                        {
                            // Sometimes the Note text is corrupted
                            CurrentText = RtfText;
                            // If the RTF cannot be parsed, the raw text is used as it is. The
                            // break leaves the switch, and the using block still disposes the box.
                            break;
                        }

                        CurrentText = richTextBox.Text;
                    }
                    break;
                case FieldSwitch.Done:
                default:
                    CurrentText = null;
                    break;
            }
        }

        /// <summary>
        /// Runs the highlighted change through RtfToText and shows it after the note kind in proper
        /// case; with no change the result is empty.
        /// </summary>
        public override string WhatFound()
        {
            var change = GetShortHighlightedChange();
            return !string.IsNullOrEmpty(change)
                ? string.Format(GlobalStrings.FindReplaceNoteWhatFound, MyFamily.Shared.StringExtensions.ToProper(_noteType), RtfUtils.RtfToText(change, false))
                : string.Empty;
        }

        public override string WhereFound()
        {
            return string.Format(GlobalStrings.FoundInTheNoteFor, _noteType, _noteOwnerString);
        }

        private static string GetRelationshipNoteOwnerString(IRelationship r)
        {
            var primaryName = r.Primary?.Name.ToString() ?? GlobalStrings.Unknown.ToLower();
            var secondaryName = r.Secondary?.Name.ToString() ?? GlobalStrings.Unknown.ToLower();

            return string.Format(GlobalStrings.TheRelationshipOf, primaryName, secondaryName);
        }

        private static string GetPersonNoteOwnerString(IPerson p)
        {
            return $"{p.Name} ({p.ToString("ls")})";
        }

        /// <summary>
        /// Replaces one match inside the rich text box so the surrounding RTF formatting is kept,
        /// then stores the new RTF in RtfText and returns the new plain text. _offset maps indexes
        /// in the original text onto the text already edited. For example, replacing a 3-character
        /// match at index 10 with 5 characters adds 2, so a later match at index 20 is edited at
        /// 22.
        /// </summary>
        protected override string ReplaceText(Match match, string originalText, string replaceText, bool updateOffset = false)
        {
            using var richTextBox = new BackgroundWorkerRichTextBox();
            try
            {
                richTextBox.Rtf = RtfText;
            }
            catch (ArgumentException)
            {
                // Sometimes the Note text is corrupted
                try
                {
                    // If the RTF cannot be parsed, originalText is loaded as plain text instead.
                    // If even that fails, the base replacement on the plain string is used and
                    // RtfText is left as it was.
                    richTextBox.Text = originalText;
                }
                catch
                {
                    return base.ReplaceText(match, originalText, replaceText, updateOffset);
                }
            }

            richTextBox.SelectionStart = match.Index + _offset;
            richTextBox.SelectionLength = match.Length;
            richTextBox.SelectedText = replaceText;
            // _replacePosition is set just past the inserted text, in edited-text coordinates.
            _replacePosition = match.Index + _offset + replaceText.Length;
            // The length difference is carried into later calls only when updateOffset is true.
            if (updateOffset)
                _offset += replaceText.Length - match.Length;

            // Reading Rtf after the plain-text fallback turns the edited text into RTF, so RtfText
            // is refreshed from the box in either case.
            RtfText = richTextBox.Rtf;
            return richTextBox.Text;
        }
    }
}
