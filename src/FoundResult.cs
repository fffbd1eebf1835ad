namespace FTM.UI.Common
{
    using System;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using FTM.Shared;

    /// <summary>
    /// Base class for one found item. It tracks where the last replacement ended and how far later
    /// match positions have shifted.
    /// </summary>
    internal abstract class FoundResult
    {
        #region Fields

        private readonly object _result;
        protected int _replacePosition;
        /// <summary>
        /// Total change in length from earlier replacements in the same text. Match indices still
        /// refer to the unchanged text, so this offset is added to them. Example: replacing "ab"
        /// with "xyz" at index 5 makes the offset +1, so a second match at index 10 is then
        /// replaced at 11.
        /// </summary>
        protected int _offset;
        protected bool _doneMatching;

        #endregion

        #region Public events

        public event EventHandler<EventArgs<string>> PlaceNameChanging;

        #endregion

        #region Constructor

        protected FoundResult(object result)
        {
            _result = result;
        }

        #endregion

        #region Protected methods

        protected virtual void OnPlaceNameChanging(string newPlaceName)
        {
            PlaceNameChanging?.Invoke(this, new EventArgs<string>(newPlaceName));
        }

        #endregion

        #region Public properties

        /// <summary>
        /// By default replace-all behaves exactly like a single replace.
        /// </summary>
        public virtual bool DoReplaceAll(string replaceText)
        {
            return DoReplace(replaceText);
        }

        public bool DoneMatching
        {
            get { return _doneMatching; }
        }

        #endregion

        /// <summary>
        /// Indicate where the item was found (optional - if not overriden, will simply indicate
        /// the item was found in "this file")
        /// </summary>
        /// <returns>Message to show in the list</returns>
        public virtual string WhereFound()
        {
            return GlobalStrings.FoundInFile;
        }

        public virtual string WhatFound()
        {
            return _result.ToString();
        }

        public virtual object GetObject()
        {
            return _result;
        }

        /// <summary>
        /// Can this item's text or fields be replaced
        /// </summary>
        /// <returns>True if it is possible to replace this item's text. False otherwise</returns>
        public virtual bool CanReplace
        {
            get { return true; }
        }
        public abstract void DoFind(bool next);
        public abstract bool DoReplace(string replaceText);


        protected virtual string ReplaceText(Match match, string originalText, string replaceText, bool updateOffset = false)
        {
            return ReplacePlainText(match, originalText, replaceText, updateOffset);
        }

        protected string ReplacePlainText(Match match, string originalText, string replaceText, bool updateOffset)
        {
            StringBuilder newString = new StringBuilder();

            int beginningOfMatch = match.Index + _offset;
            // No prefix is copied when the match starts the text or its shifted start is at or
            // before 0.
            if (match.Index != 0 && beginningOfMatch > 0)
            {
                newString.Append(originalText.Substring(0, beginningOfMatch));
            }
            newString.Append(replaceText);
            // Marks the position just past the inserted replacement in the new string.
            _replacePosition = newString.Length;
            int endOfText = beginningOfMatch + match.Length;
            // The remainder is appended only when the match ends before the end of the text.
            if (endOfText >= 0 && endOfText < originalText.Length)
            {
                newString.Append(originalText.Substring(endOfText));
            }
            // The offset is carried forward only when asked to, so that later matches in the same
            // text line up.
            if (updateOffset)
            {
                _offset += replaceText.Length - match.Length;
            }
            return newString.ToString();
        }

        private const int MaxWordsInVisibleTextOfFoundItem = 100;

        /// <summary>
        /// Method to shorten long strings to make the fields easier to read in the UI
        /// </summary>
        /// <param name="toBeShortened">The original string</param>
        /// <param name="centerWordIndex">The index of the center of the string</param>
        /// <param name="maxWords">The maximum number of "words" in the returned string</param>
        /// <returns>The shortened string if longer than <c>maxWords</c>, or the original if < = <c>maxWords</c></returns>
        private static string ShortenString(string toBeShortened, int centerWordIndex, int maxWords)
        {
            // Words are split on single spaces only, so runs of spaces produce empty words.
            var individualWords = toBeShortened.Split(' ');
            // Strings with at most maxWords words are returned unchanged, as are centre positions
            // at 0 or past the end of the text.
            if (individualWords.Length > maxWords && centerWordIndex < toBeShortened.Length && centerWordIndex > 0)
            {
                int currentIndex = 0;
                int currentWordIndex = 0;
                // centerWordIndex is used as a character position. Each word adds its length plus
                // one space until that position is reached. Example: in "aa bb cc" with position
                // 4, the loop stops with currentWordIndex 2.
                while (currentIndex < centerWordIndex)
                {
                    currentIndex += individualWords[currentWordIndex++].Length + 1;
                }
                StringBuilder shortenedString = new StringBuilder("...");
                // Centres the window on that word. Example: with word 70 and maxWords 100, words
                // 20 to 119 are kept, capped at the word count.
                int startIndex = currentWordIndex < maxWords / 2 ? 0 : currentWordIndex - (maxWords / 2);
                int endIndex = startIndex + maxWords <= individualWords.Length ? startIndex + maxWords : individualWords.Length;
                for (int currentWordsCopied = startIndex; currentWordsCopied < endIndex; currentWordsCopied++)
                {
                    shortenedString.AppendFormat("{0} ", individualWords[currentWordsCopied]);
                }
                // Drops the trailing space left by the last word. The result is always wrapped in
                // "..." on both sides.
                shortenedString.Remove(shortenedString.Length - 1, 1);
                shortenedString.Append("...");
                return shortenedString.ToString();
            }
            return toBeShortened;
        }

        protected static string ShortenString(string toBeShortened, int centerWordIndex)
        {
            return ShortenString(toBeShortened, centerWordIndex, MaxWordsInVisibleTextOfFoundItem);
        }
    }
}
