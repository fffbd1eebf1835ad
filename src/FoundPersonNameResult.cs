/*
 * Find-and-replace result for a fact that is a person name, searching the name's text form as its
 * only field. A two-state enum tracks whether that field is still being searched. When the field
 * has no matches, the state moves to Done and the base class finishes. Replacements are written
 * back by parsing the edited text with NameAuthority and storing the parsed name's text on the
 * fact.
 */
using System.Text.RegularExpressions;
using FTM.Shared;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common
{
    internal class FoundPersonNameResult : FindReplaceFoundResult
    {
        private readonly IFact _result;

        private readonly IPersonName _personName;
        private FieldSwitch _fieldSwitch;

        public FoundPersonNameResult(IFact result, Regex searchCriteria)
            : base(result, searchCriteria)
        {
            _result = result;
            // _personName is null when the fact is not an IPersonName, and ReadCurrentText then
            // yields null text.
            _personName = result as IPersonName;
        }

        protected override void SwitchToNextField()
        {
            switch (_fieldSwitch)
            {
                case FieldSwitch.Description:
                    // A name whose family name, given name and suffix are all empty is not
                    // searched at all.
                    if (_personName.FamilyName.Length + _personName.GivenName.Length + _personName.NameSuffix.Length == 0)
                    {
                        SetDoneMatching();
                        return;
                    }
                    break;
                case FieldSwitch.Done:
                    SetDoneMatching();
                    return;
            }

            // A match in the field ends this step so the match can be shown, and the base class
            // keeps its index.
            if (HasMatchesInCurrentField())
            {
                return;
            }

            switch (_fieldSwitch)
            {
                case FieldSwitch.Description:
                    // With no matches, switching to Done makes SwitchField read null text and
                    // re-enter this method through DoFind(false), where the Done case ends
                    // matching.
                    _fieldSwitch = FieldSwitch.Done;
                    SwitchField();
                    return;
                default:
                    SetDoneMatching();
                    break;
            }
        }

        protected override bool ApplyChanges()
        {
            switch (_fieldSwitch)
            {
                case FieldSwitch.Description:
                    var auth = new NameAuthority();
                    // The handler is empty, so a parse failure raises nothing here and the parsed
                    // result is still applied.
                    auth.ParseFailure += Auth_ParseFailure;
                    var bufferName = auth.ParseName(CurrentText);

                    _result.Text = bufferName.Text;
                    return true;
                // Only the Description state writes back; once Done, nothing is applied and false
                // is returned.
                default:
                    return false;
            }
        }

        protected override void ReadCurrentText()
        {
            switch (_fieldSwitch)
            {
                case FieldSwitch.Description:
                    CurrentText = _personName?.ToString();
                    break;
                default:
                    CurrentText = null;
                    break;
            }
        }

        public override string WhatFound()
        {
            // Builds an HTML fragment: the fact type label in bold, a line break, then the name
            // with the current match highlighted.
            return "<b>" + _result.Type.Label + ":</b><br>" + GetHighlightedChange();
        }

        public override string WhereFound()
        {
            // Only a fact owned by a person gets the owner's name and its "ls" form; otherwise
            // both placeholders are filled with empty strings.
            if (_result is IOwned owned)
            {
                if (owned.Owner is IPerson owner)
                {
                    return string.Format(GlobalStrings.FindReplaceFactNameWhereFound, _result.Type.Label, owner.Name.ToString(), owner.ToString("ls"));
                }
            }
            return string.Format(GlobalStrings.FindReplaceFactNameWhereFound, _result.Type.Label, string.Empty, string.Empty);
        }

        private static void Auth_ParseFailure(object sender, NameParseEventArgs e)
        {
        }

        /// <summary>
        /// Description is the enum's default value, so each new result starts by searching the
        /// name.
        /// </summary>
        private enum FieldSwitch
        {
            Description,

            Done
        }
    }
}
