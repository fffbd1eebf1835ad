/*
 * Represents one repository matched by find/replace and steps through its address, email, name and
 * phone fields in that order. SwitchToNextField keeps the current field while it has more matches,
 * otherwise moves to the next one, and Done ends matching. ReadCurrentText copies the current
 * field into CurrentText, and ApplyChanges writes CurrentText back to the same field.
 */
namespace FTM.UI.Common
{
    using System.Text.RegularExpressions;
    using FTM.Shared;
    using MyFamily.Shared.Interfaces;

    internal class FoundRepositoryResult : FindReplaceFoundResult
    {
        /// <summary>
        /// The ascending order of these values is the order in which fields are searched, and Done
        /// must stay last.
        /// </summary>
        private enum FieldSwitch
        {
            Address = 0,
            Email = 1,
            Name = 2,
            Phone = 3,
            Done = 4
        }

        private readonly IRepository _result;

        private FieldSwitch _fieldSwitch;

        public FoundRepositoryResult(IRepository result, Regex searchCriteria) : base(result, searchCriteria)
        {
            _result = result;
        }

        /// <summary>
        /// For example, after the last match in Email the state moves to Name and SwitchField is
        /// called. After Phone it moves to Done, and the next call marks matching as done.
        /// </summary>
        protected override void SwitchToNextField()
        {
            if (_fieldSwitch == FieldSwitch.Done)
            {
                SetDoneMatching();
                return;
            }

            if (HasMatchesInCurrentField()) return;

            switch (_fieldSwitch)
            {
                case FieldSwitch.Address:
                    _fieldSwitch = FieldSwitch.Email;
                    SwitchField();
                    break;
                case FieldSwitch.Email:
                    _fieldSwitch = FieldSwitch.Name;
                    SwitchField();
                    break;
                case FieldSwitch.Name:
                    _fieldSwitch = FieldSwitch.Phone;
                    SwitchField();
                    break;
                case FieldSwitch.Phone:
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
        /// Writes without comparing, so true is returned for any current field even if its text is
        /// unchanged; Done returns false.
        /// </summary>
        protected override bool ApplyChanges()
        {
            switch (_fieldSwitch)
            {
                case FieldSwitch.Address:
                    _result.Address = CurrentText;
                    return true;
                case FieldSwitch.Email:
                    _result.Email = CurrentText;
                    return true;
                case FieldSwitch.Name:
                    _result.Name = CurrentText;
                    return true;
                case FieldSwitch.Phone:
                    _result.Phone = CurrentText;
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
                case FieldSwitch.Address:
                    CurrentText = _result.Address;
                    break;
                case FieldSwitch.Email:
                    CurrentText = _result.Email;
                    break;
                case FieldSwitch.Name:
                    CurrentText = _result.Name;
                    break;
                case FieldSwitch.Phone:
                    CurrentText = _result.Phone;
                    break;
                case FieldSwitch.Done:
                default:
                    CurrentText = null;
                    return;
            }
        }

        /// <summary>
        /// Returns empty when there is no highlighted change, so the bold repository label never
        /// appears on its own.
        /// </summary>
        public override string WhatFound()
        {
            string highlightedChange = GetHighlightedChange();
            return !string.IsNullOrEmpty(highlightedChange) ?
                "<b>" + GlobalStrings.Repository + ":</b><br>" + highlightedChange
                : string.Empty;
        }

        /// <summary>
        /// Reuses the citation where-found format with the field label lower-cased, and names the
        /// repository by its Name.
        /// </summary>
        public override string WhereFound()
        {
            return string.Format(GlobalStrings.FindReplaceCitationWhereFound, GetFieldFoundIn().ToLower(), this._result.Name);
        }

        /// <summary>
        /// Address uses a different label resource from the other three fields, which use
        /// in-sentence labels; WhereFound lower-cases all of them.
        /// </summary>
        private string GetFieldFoundIn()
        {
            switch (_fieldSwitch)
            {
                case FieldSwitch.Address:
                    return GlobalStrings.FindReplaceAddressLabel;
                case FieldSwitch.Email:
                    return GlobalStrings.EmailInSentence;
                case FieldSwitch.Name:
                    return GlobalStrings.NameInSentence;
                case FieldSwitch.Phone:
                    return GlobalStrings.PhoneInSentence;
                case FieldSwitch.Done:
                default:
                    return string.Empty;
            }
        }
    }
}
