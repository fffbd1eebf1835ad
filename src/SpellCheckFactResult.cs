/*
 * Wraps one fact's text as a single spell-check or find-and-replace hit, treating the whole text
 * as one match. The constructor builds an owner label and a dates suffix once. WhatFound returns
 * the text and marks matching finished. DoReplace writes the corrected text through an edit-fact
 * command. WhereFound formats a tag-free location line from the fact type and the cached owner
 * label.
 */
using FTM.Data.Commands;
using FTM.Data.Commands.Fact;
using FTM.Shared;
using MyFamily.Shared;
using MyFamily.Shared.Data;
using MyFamily.Shared.Interfaces;
using System.Text.RegularExpressions;

namespace FTM.UI.Common
{
    /// <summary>
    /// Represets a result found in a fact instance.
    /// </summary>
    internal class SpellCheckFactResult : FoundResult
    {
        private IFact _fact;
        private string _factOwnerLabel = "";
        private string _factDates = "";

        public SpellCheckFactResult(IFact result) : base(result)
        {
            _fact = result;

            // A person owner gives its name, plus the person's "ls" formatted string in
            // parentheses. A relationship owner gives a phrase naming both partners, with no
            // dates. Any other owner leaves both strings empty.
            if ((_fact as IOwned).Owner is IPerson person)
            {
                _factOwnerLabel = person.Name.ToString();
                _factDates = $"({person.ToString("ls")})";
                return;
            }

            if ((_fact as IOwned).Owner is IRelationship relationship)
            {
                string primaryName = relationship.Primary != null ? (relationship.Primary.Name.ToString()) : GlobalStrings.Unknown.ToLower();
                string secondaryName = relationship.Secondary != null ? (relationship.Secondary.Name.ToString()) : GlobalStrings.Unknown.ToLower();
                _factOwnerLabel = string.Format(GlobalStrings.TheRelationshipOf, primaryName, secondaryName);
                _factDates = "";
                return;
            }
        }

        public override void DoFind(bool next)
        {
        }

        public override bool DoReplace(string replaceText)
        {
            using (var cmd = FTM.Data.Commands.CommandCreators.FactCommandCreator.Create<CommandEditFact>(_fact))
            {
                // The RTF replacement is flattened to plain text once, and that same string goes
                // both into the command update and onto the fact itself.
                string plainText = RtfUtils.RtfToText(replaceText, true);
                cmd.Update(new FactData() { Text = new Text(plainText) }, FactMember.Text);
                _fact.Text = plainText;
            }
            return true;
        }

        public override string WhatFound()
        {
            _doneMatching = true;
            return _fact.Text;
        }

        public override string WhereFound()
        {
            // The lazy pattern removes every span from "<" to the nearest ">", so markup in the
            // format string or in names never reaches the label.
            return System.Text.RegularExpressions.Regex.Replace(string.Format(GlobalStrings.FindReplaceFactWhereFound, _fact.Type.Label, "description", _factOwnerLabel, _factDates), "<(.|\\n)*?>", string.Empty);
        }
    }
}
