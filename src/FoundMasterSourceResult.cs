/*
 * Steps find-and-replace through the text fields of a master source in a fixed order: title,
 * author, publisher name, publisher location, call number and comments. _fieldSwitch holds the
 * current field and starts at Title. SwitchToNextField moves it on only once the current field has
 * no more matches, calling SwitchField after each move. ReadCurrentText copies the current
 * property into CurrentText, and ApplyChanges writes the edited CurrentText back. WhatFound and
 * WhereFound describe the hit for display.
 */
using System;
using System.Text.RegularExpressions;
using FTM.Shared;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common
{
    internal class FoundMasterSourceResult : FindReplaceFoundResult
    {
        /// <summary>
        /// Member order is the search order, and Done marks that every field has been tried.
        /// </summary>
        private enum FieldSwitch
        {
            Title,
            Author,
            Publisher,
            PubLocation,
            CallNum,
            Comments,
            Done
        }

        private readonly IMasterSource _result;
        private FieldSwitch _fieldSwitch;

        public FoundMasterSourceResult(IMasterSource result, Regex searchCriteria) : base(result, searchCriteria)
        {
            _result = result;
        }

        /// <summary>
        /// Unlike the fact result, no field is skipped here for being null; every field is checked
        /// with HasMatchesInCurrentField before moving on.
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

            // try the next field
            switch (_fieldSwitch)
            {
                // Each case advances exactly one field and calls SwitchField so the new field is
                // set up; Comments leads to Done.
                case FieldSwitch.Title:
                    _fieldSwitch = FieldSwitch.Author;
                    SwitchField();
                    break;
                case FieldSwitch.Author:
                    _fieldSwitch = FieldSwitch.Publisher;
                    SwitchField();
                    break;
                case FieldSwitch.Publisher:
                    _fieldSwitch = FieldSwitch.PubLocation;
                    SwitchField();
                    break;
                case FieldSwitch.PubLocation:
                    _fieldSwitch = FieldSwitch.CallNum;
                    SwitchField();
                    break;
                case FieldSwitch.CallNum:
                    _fieldSwitch = FieldSwitch.Comments;
                    SwitchField();
                    break;
                case FieldSwitch.Comments:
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
        /// Assigns CurrentText to the property for the current state and returns true. In Done
        /// nothing is written, and false tells the caller no change was made.
        /// </summary>
        protected override bool ApplyChanges()
        {
            switch (_fieldSwitch)
            {
                case FieldSwitch.Title:
                    _result.Title = CurrentText;
                    return true;
                case FieldSwitch.Author:
                    _result.Author = CurrentText;
                    return true;
                case FieldSwitch.Publisher:
                    _result.PublisherName = CurrentText;
                    return true;
                case FieldSwitch.PubLocation:
                    _result.PublisherLocation = CurrentText;
                    return true;
                case FieldSwitch.CallNum:
                    _result.CallNumber = CurrentText;
                    return true;
                case FieldSwitch.Comments:
                    _result.Comment = CurrentText;
                    return true;
                case FieldSwitch.Done:
                default:
                    return false;
            }
        }

        /// <summary>
        /// Copies the current property into CurrentText unchanged, and Done sets null so there is
        /// no text left to search.
        /// </summary>
        protected override void ReadCurrentText()
        {
            switch (_fieldSwitch)
            {
                case FieldSwitch.Title:
                    CurrentText = _result.Title;
                    break;
                case FieldSwitch.Author:
                    CurrentText = _result.Author;
                    break;
                case FieldSwitch.Publisher:
                    CurrentText = _result.PublisherName;
                    break;
                case FieldSwitch.PubLocation:
                    CurrentText = _result.PublisherLocation;
                    break;
                case FieldSwitch.CallNum:
                    CurrentText = _result.CallNumber;
                    break;
                case FieldSwitch.Comments:
                    CurrentText = _result.Comment;
                    break;
                case FieldSwitch.Done:
                default:
                    CurrentText = null;
                    break;
            }
        }

        /// <summary>
        /// Returns an empty string when there is no highlighted change, so the bold Source heading
        /// never appears on its own.
        /// </summary>
        public override string WhatFound()
        {
            var txt = GetShortHighlightedChange();
            return !string.IsNullOrEmpty(txt) ? "<b>" + GlobalStrings.Source + ":</b><br>" + txt : string.Empty;
        }

        public override string WhereFound()
        {
            // The field phrase is lowercased because it sits mid-sentence, before the source
            // title.
            return string.Format(GlobalStrings.FindReplaceCitationWhereFound, GetFieldFoundIn().ToLower(), _result.Title);
        }

        /// <summary>
        /// Done and any unlisted state give an empty phrase.
        /// </summary>
        private string GetFieldFoundIn()
        {
            switch (_fieldSwitch)
            {
                case FieldSwitch.Title:
                    return GlobalStrings.TitleOfSourceInSentence;
                case FieldSwitch.Author:
                    return GlobalStrings.AuthorOriginatorInSentence;
                case FieldSwitch.Publisher:
                    return GlobalStrings.PublisherInSentence;
                case FieldSwitch.PubLocation:
                    return GlobalStrings.PublisherLocationInSentence;
                case FieldSwitch.CallNum:
                    return GlobalStrings.CallNumberInSentence;
                case FieldSwitch.Comments:
                    return GlobalStrings.CommentsInSentence;
                case FieldSwitch.Done:
                default:
                    return string.Empty;
            }
        }
    }
}
