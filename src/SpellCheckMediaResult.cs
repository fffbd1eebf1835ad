/*
 * Treats a media item as a hit with two fields, caption and then description, tracked by a private
 * cursor. DoFind moves the cursor forward and sets the location label. WhatFound and DoReplace
 * read or write whichever field the cursor points at, and WhereFound shows that label with the
 * media caption. Once the cursor reaches Done, WhatFound yields an empty string and DoReplace
 * returns false.
 */
using System.Collections.Generic;
using FTM.Data.Commands.Media;
using MyFamily.Shared.Data;
using MyFamily.Shared.Interfaces;
using FTM.Shared;

namespace FTM.UI.Common
{
    internal class SpellCheckMediaResult : FoundResult
    {
        private IMedia _result;
        /// <summary>
        /// Starts at Caption, the enum's default value, so a new result points at the caption
        /// before any DoFind call.
        /// </summary>
        private FieldSwitch fieldSwitch;
        /// <summary>
        /// Stays empty while the cursor is on the caption; DoFind fills it with the description
        /// label when it leaves Caption.
        /// </summary>
        private string _fieldFoundIn = "";

        public SpellCheckMediaResult(IMedia result) : base(result)
        {
            _result = result;
        }

        public override void DoFind(bool next)
        {
            // Trace: the first call moves Caption to Description, and the second moves to Done and
            // sets _doneMatching. Later calls only set it again. The next flag is not consulted.
            if (_doneMatching == false)
            {
                switch (fieldSwitch)
                {
                    case FieldSwitch.Caption:
                        {
                            _fieldFoundIn = GlobalStrings.Description;
                            fieldSwitch = FieldSwitch.Description;
                            break;
                        }
                    case FieldSwitch.Description:
                        {
                            _doneMatching = true;
                            fieldSwitch = FieldSwitch.Done;
                            break;
                        }
                    case FieldSwitch.Done:
                    default:
                        {
                            _doneMatching = true;

                            break;
                        }
                }
            }
        }

        public override bool DoReplace(string replaceText)
        {
            // Each case opens an edit-media command around the assignment. The caption is
            // converted with the true flag and the description with false.
            FieldSwitch fs = fieldSwitch;
            switch (fs)
            {
                case (FieldSwitch.Caption):
                    {
                        using (var cmd = FTM.Data.Commands.CommandCreators.MediaCommandCreator.Create<CommandEditMedia>(new List<IMedia> { _result }, (IMediaContainer)null, true, true))
                        {
                            _result.Caption = RtfUtils.RtfToText(replaceText, true);
                        }
                        return true;
                    }
                case (FieldSwitch.Description):
                    {
                        using (var cmd = FTM.Data.Commands.CommandCreators.MediaCommandCreator.Create<CommandEditMedia>(new List<IMedia> { _result }, (IMediaContainer)null, true, true))
                        {
                            _result.Description = RtfUtils.RtfToText(replaceText, false);
                        }
                        return true;
                    }
                default:
                    return false;
            }
        }

        public override string WhatFound()
        {
            string foundString = "";
            // Done has no case, so foundString keeps its empty default.
            switch (fieldSwitch)
            {
                case FieldSwitch.Caption:
                    {
                        foundString = _result.Caption;
                        break;
                    }
                case FieldSwitch.Description:
                    {
                        foundString = _result.Description;
                        break;
                    }
            }
            return foundString;
        }

        public override string WhereFound()
        {
            return System.Text.RegularExpressions.Regex.Replace(string.Format(GlobalStrings.FindReplaceMediaWhereFound, _fieldFoundIn, _result.Caption), "<(.|\\n)*?>", string.Empty);
        }

        private enum FieldSwitch
        {
            Caption,
            Description,
            Done,
        }
    }
}
