/*
 * Presents a task's text as one spell-check hit. WhatFound returns it and ends matching, and
 * DoReplace stores the plain-text correction while an edit-task command is open. WhereFound
 * formats the location from the task text itself.
 */
using FTM.Data.Commands.CommandCreators;
using FTM.Data.Commands.Tasks;
using FTM.Shared;
using MyFamily.Shared.Data;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common
{
    internal class SpellCheckTaskResult : FoundResult
    {
        private ITask _result;

        public SpellCheckTaskResult(ITask result) : base(result)
        {
            _result = result;
        }

        public override void DoFind(bool next)
        {
        }

        public override bool DoReplace(string replaceText)
        {
            using (var cmd = TaskCommandCreator.Create<CommandEditTask>(_result))
            {
                _result.Text = RtfUtils.RtfToText(replaceText, true);
            }
            return true;
        }

        public override string WhatFound()
        {
            _doneMatching = true;
            return _result.Text;
        }

        public override string WhereFound()
        {
            // The regex strips any angle-bracket tags, so "<b>Call</b> archive" becomes "Call
            // archive".
            return System.Text.RegularExpressions.Regex.Replace(string.Format(GlobalStrings.FindReplaceTaskWhereFound, _result.Text), "<(.|\\n)*?>", string.Empty);
        }
    }
}
