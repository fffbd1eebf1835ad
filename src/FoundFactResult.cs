/*
 * Walks one genealogy fact through its searchable fields for find-and-replace, in the order date,
 * place name, place display name, then description. The current position lives in _fieldSwitch,
 * which starts at Date because that is the enum's first member, and moves forward only.
 * SwitchToNextField skips fields that have nothing to search or no matches left, and calls
 * SwitchField after each move. ReadCurrentText, ApplyChanges, WhatFound and WhereFound all branch
 * on that same value. The owner label and dates used in WhereFound are built once in the
 * constructor, from the fact's owner when it is a person or a relationship.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using FTM.Shared;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common
{
    internal class FoundFactResult : FindReplaceFoundResult
    {
        /// <summary>
        /// Member order is the search order, and Done is the final state reached after Description.
        /// </summary>
        private enum FieldSwitch
        {
            Date,
            PlaceName,
            PlaceDisplayName,
            Description,
            Done
        }

        private readonly IFact _result;
        private FieldSwitch _fieldSwitch;

        /// <summary>
        /// Both labels stay empty unless the owner is a person or a relationship, because the
        /// constructor's switch has no default branch.
        /// </summary>
        private readonly string _factOwnerLabel = string.Empty;
        private readonly string _factDates = string.Empty;

        public FoundFactResult(IFact result, Regex searchCriteria) : base(result, searchCriteria)
        {
            _result = result;

            // The owner is read through IOwned, so a fact that is not IOwned or has a null owner
            // matches no case and keeps the empty labels.
            switch (((_result as IOwned)?.Owner))
            {
                case IPerson person:
                    _factOwnerLabel = person.Name.ToString();
                    // The dates use the person's "ls" format and are wrapped in parentheses, so
                    // WhereFound can place them straight after the name.
                    _factDates = $"({person.ToString("ls")})";
                    break;
                case IRelationship relationship:
                    // A missing partner on either side is shown as the lowercased
                    // GlobalStrings.Unknown text instead of failing on a null Name.
                    var relSipLabel = relationship.Primary?.Name.ToString() ?? GlobalStrings.Unknown.ToLower();
                    var relSepLabel = relationship.Secondary?.Name.ToString() ?? GlobalStrings.Unknown.ToLower();
                    _factOwnerLabel = string.Format(GlobalStrings.TheRelationshipOf, relSipLabel, relSepLabel);
                    _factDates = "";
                        break;
            }
        }

        /// <summary>
        /// Works in two stages. The first switch moves past states whose field has nothing to
        /// search. The second advances one step once the current field has no matches left.
        /// </summary>
        protected override void SwitchToNextField()
        {
            switch (_fieldSwitch)
            {
                // A null date jumps straight to PlaceName, while a non-null date falls through to
                // the match check below.
                case FieldSwitch.Date:
                    if (_result.Date == null)
                    {
                        _fieldSwitch = FieldSwitch.PlaceName;
                        SwitchField();
                        return;
                    }
                    break;
                case FieldSwitch.PlaceName:
                    // During replace-all, both place fields are skipped and searching moves on to
                    // the description.
                    if (IsReplaceAll)
                    {
                        _fieldSwitch = FieldSwitch.Description;
                        SwitchField();
                        return;
                    }
                    if (_result.Place == null)
                    {
                        _fieldSwitch = FieldSwitch.Description;
                        SwitchField();
                        return;
                    }
                    break;
                // Reaching PlaceDisplayName here always moves on to Description, without checking
                // that field for matches.
                case FieldSwitch.PlaceDisplayName:
                    _fieldSwitch = FieldSwitch.Description;
                    SwitchField();
                    return;
                // A null description leaves nothing more to search, so matching ends.
                case FieldSwitch.Description:
                    if (_result.Text != null)
                        break;

                    SetDoneMatching();
                    return;
                case FieldSwitch.Done:
                    SetDoneMatching();
                    return;
            }

            // Staying on a field that still has matches lets repeated calls step through several
            // hits within one field.
            if (HasMatchesInCurrentField())
                return;

            // try the next field
            switch (_fieldSwitch)
            {
                // Each state hands over to the next one in enum order, and Done ends matching.
                case FieldSwitch.Date:
                    _fieldSwitch = FieldSwitch.PlaceName;
                    SwitchField();
                    break;
                case FieldSwitch.PlaceName:
                    _fieldSwitch = FieldSwitch.PlaceDisplayName;
                    SwitchField();
                    break;
                case FieldSwitch.PlaceDisplayName:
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
        /// Writes CurrentText back to the field it was read from and returns whether the fact
        /// changed. Dates are never written: the Date branch re-reads the original value instead,
        /// which matches CanReplace being false for that state. Place names go through
        /// OnPlaceNameChanging rather than a direct assignment.
        /// </summary>
        protected override bool ApplyChanges()
        {
            switch (_fieldSwitch)
            {
                case FieldSwitch.Date:
                    ReadCurrentText();
                    return false;
                case FieldSwitch.PlaceName:
                    OnPlaceNameChanging(CurrentText);
                    return true;
                case FieldSwitch.PlaceDisplayName:
                    _result.Place.DisplayName = CurrentText;
                    return true;
                case FieldSwitch.Description:
                    _result.Text = CurrentText;
                    return true;
                case FieldSwitch.Done:
                default:
                    return false;
            }
        }

        /// <summary>
        /// Replacement is offered for every state except Date.
        /// </summary>
        public override bool CanReplace => _fieldSwitch != FieldSwitch.Date;

        /// <summary>
        /// Loads the current field into CurrentText as a string, giving null for a missing date or
        /// place and for Done.
        /// </summary>
        protected override void ReadCurrentText()
        {
            switch (_fieldSwitch)
            {
                case FieldSwitch.Date:
                    CurrentText = _result.Date?.ToString();
                    break;
                case FieldSwitch.PlaceName:
                    CurrentText = _result.Place?.ToString();
                    break;
                case FieldSwitch.PlaceDisplayName:
                    CurrentText = _result.Place?.DisplayName;
                    break;
                case FieldSwitch.Description:
                    CurrentText = _result.Text;
                    break;
                case FieldSwitch.Done:
                default:
                    CurrentText = null;
                    break;
            }
        }

        /// <summary>
        /// Builds an HTML summary with the fact type label in bold, followed by a borderless table
        /// of date, place and description rows. The row for the field being searched shows its
        /// highlighted change.
        /// </summary>
        public override string WhatFound()
        {
            var (date, place, description) = GetDisplayInfo();

            var sb = new StringBuilder();
            sb.AppendFormat("<b>{0}:</b><br>", _result.Type.Label);

            sb.Append("<table cellspacing='0' cellpadding='0'>");
            sb.AppendFormat("<tr><td>{0}:&nbsp;&nbsp;</td><td>{1}</td></tr>", GlobalStrings.Date, date);
            sb.AppendFormat("<tr><td>{0}:&nbsp;&nbsp;</td><td>{1}</td></tr>", GlobalStrings.Place, place);
            sb.AppendFormat("<tr><td>{0}:&nbsp;&nbsp;</td><td>{1}</td></tr>", GlobalStrings.Description, description);
            sb.Append("</table>");

            return sb.ToString();
        }

        /// <summary>
        /// Fills the where-found template with the fact type, the phrase for the current field, and
        /// the owner label and dates from the constructor.
        /// </summary>
        public override string WhereFound()
        {
            return
                string.Format(GlobalStrings.FindReplaceFactWhereFound, _result.Type.Label, GetFieldFoundIn(), _factOwnerLabel, _factDates);
        }

        /// <summary>
        /// Returns the three display values, with the current field's slot replaced by
        /// GetHighlightedChange(). Place name and display name share the place slot. A missing date
        /// or place becomes an empty string, while a null description is passed on as null, which
        /// AppendFormat prints as nothing.
        /// </summary>
        private (string date, string place, string description) GetDisplayInfo()
        {
            switch (_fieldSwitch)
            {
                case FieldSwitch.Date:
                    return (GetHighlightedChange(), _result.Place?.ToString() ?? string.Empty, _result.Text);
                case FieldSwitch.PlaceName:
                case FieldSwitch.PlaceDisplayName:
                    return (_result.Date?.ToString() ?? string.Empty, GetHighlightedChange(), _result.Text);
                case FieldSwitch.Description:
                    return (_result.Date?.ToString() ?? string.Empty, _result.Place?.ToString() ?? string.Empty, GetHighlightedChange());
                case FieldSwitch.Done:
                default:
                    return (string.Empty, string.Empty, string.Empty);
            }
        }

        /// <summary>
        /// Both place states report as place, and Done gives an empty phrase.
        /// </summary>
        private string GetFieldFoundIn()
        {
            switch (_fieldSwitch)
            {
                case FieldSwitch.Date:
                    return GlobalStrings.DateInSentence;
                case FieldSwitch.PlaceName:
                case FieldSwitch.PlaceDisplayName:
                    return GlobalStrings.PlaceInSentence;
                case FieldSwitch.Description:
                    return GlobalStrings.DescriptionInSentence;
                case FieldSwitch.Done:
                default:
                    return string.Empty;
            }
        }
    }
}
