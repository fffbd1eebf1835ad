/*
 * Find-and-replace result for a fact that is also a person name, searching one field: the name's
 * text as given by ToString. _fieldSwitch moves from Description to Done, and reaching Done ends
 * matching. A replacement is re-parsed through NameAuthority, and the parsed name's text is stored
 * on the fact. WhatFound and WhereFound build the HTML and location text shown for the hit.
 */
using System;
using System.Text.RegularExpressions;
using FTM.Shared;
using MyFamily.Shared;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common
{
    internal class FoundPersonNameResult : FindReplaceFoundResult
    {
        private enum FieldSwitch
        {
            Description,
            Done
        }

        private readonly IFact _result;
        private readonly IPersonName _personName;
        private FieldSwitch _fieldSwitch;

        public FoundPersonNameResult(IFact result, Regex searchCriteria)
            : base(result, searchCriteria)
        {
            _result = result;
            _personName = result as IPersonName;
        }

        protected override void SwitchToNextField()
        {
            switch (_fieldSwitch)
            {
                case FieldSwitch.Description:
                    // A name whose family, given and suffix parts are all empty ends matching at
                    // once, without running the regex.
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

            if (HasMatchesInCurrentField())
            {
                return;
            }

            // When no match is left in the name text, moving to Done and calling SwitchField
            // re-enters DoFind. That call lands in the Done case above and ends matching.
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

        protected override void ApplyChanges()
        {
            // A NameAuthority is created only for the Description field, the only case the switch
            // below writes back.
            var nameAuth = _fieldSwitch == FieldSwitch.Description ? new NameAuthority() : null;
            if (nameAuth != null)
            {
                nameAuth.ParseFailure += Auth_ParseFailure;
            }

            switch (_fieldSwitch)
            {
                case FieldSwitch.Description:
                    _result.Text = nameAuth.ParseName(base.CurrentText).Text;
                    break;
            }
        }

        protected override void ReadCurrentText()
        {
            switch (_fieldSwitch)
            {
                case FieldSwitch.Description:
                    CurrentText = _personName?.ToString();
                    break;
                case FieldSwitch.Done:
                default:
                    CurrentText = null;
                    break;
            }
        }

        public override string WhatFound()
        {
            return "<b>" + _result.Type.Label + ":</b><br>" + GetHighlightedChange();
        }

        public override string WhereFound()
        {
            var owned = _result as IOwned;
            var person = owned?.Owner as IPerson;
            // When the fact has no person owner, the same format is filled with empty strings for
            // the name and the person text.
            return person != null ? String.Format(GlobalStrings.FindReplaceFactNameWhereFound, _result.Type.Label, person.Name.ToString(), person.ToString("ls")) : String.Format(GlobalStrings.FindReplaceFactNameWhereFound, _result.Type.Label, String.Empty, String.Empty);
        }

        private static void Auth_ParseFailure(object sender, NameParseEventArgs e)
        {
        }
    }
}
