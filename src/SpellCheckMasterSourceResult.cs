/*
 * Presents a master source's comment as one spell-check hit. WhatFound returns the comment and
 * ends matching. DoReplace stores the plain-text correction and passes the source's ID and string
 * form to an edit-source command. WhereFound names the comments field and the source title.
 */
using FTM.Data.Commands.CommandCreators;
using FTM.Shared;
using MyFamily.Shared.Data;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common
{
    internal class SpellCheckMasterSourceResult : FoundResult
    {
        private IMasterSource _result;

        public SpellCheckMasterSourceResult(IMasterSource result) : base(result)
        {
            _result = result;
        }

        public override void DoFind(bool next)
        {
        }

        public override bool DoReplace(string replaceText)
        {
            using (var cmd = SourceCommandCreator.Create<FTM.Data.Commands.Sources.CommandEditSource>())
            {
                // The comment is set before UpdateCommand is called, so the command receives the
                // source after the edit.
                _result.Comment = RtfUtils.RtfToText(replaceText, false);
                cmd.UpdateCommand((int)_result.ID, _result.ToString());
            }

            return true;
        }

        public override string WhatFound()
        {
            _doneMatching = true;
            return _result.Comment;
        }

        public override string WhereFound()
        {
            return System.Text.RegularExpressions.Regex.Replace(string.Format(GlobalStrings.FindReplaceCitationWhereFound, GlobalStrings.CommentsInSentence, _result.Title), "<(.|\\n)*?>", string.Empty);
        }
    }
}
