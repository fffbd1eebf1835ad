// Stand-in for NetSpell: a spell checker over a word list file (one word a line; a Hunspell-style
// count line and "/flags" are allowed and skipped). Only the members FTM.UI.Common calls
// (ProgramSettingsView.cs), and TestWord, the check itself.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace NetSpell.SpellChecker
{
	/// <summary>The spell checker: a word dictionary and the options of the check.</summary>
	public class Spelling : Component
	{
		public WordDictionary Dictionary { get; } = new WordDictionary();

		public bool IgnoreWordsWithDigits { get; set; } = true;

		public bool IgnoreAllCapsWords { get; set; } = true;

		/// <summary>True when the word is spelled right: it is in the dictionary (its first letter
		/// may be upper case), or the options say to leave it alone.</summary>
		public bool TestWord(string word)
		{
			if (string.IsNullOrEmpty(word))
				return true;
			if (IgnoreWordsWithDigits && word.Any(char.IsDigit))
				return true;
			if (IgnoreAllCapsWords && word.Length > 1 && word.All(c => !char.IsLetter(c) || char.IsUpper(c)))
				return true;
			if (!Dictionary.Initialized)
				Dictionary.Initialize();
			return Dictionary.Contains(word)
				|| Dictionary.Contains(char.ToLowerInvariant(word[0]) + word.Substring(1));
		}
	}

	/// <summary>The words of one dictionary file in a folder.</summary>
	public class WordDictionary
	{
		private readonly HashSet<string> _words = new HashSet<string>(StringComparer.Ordinal);

		/// <summary>The dictionary file's name, as "en-US.dic".</summary>
		public string DictionaryFile { get; set; } = "en-US.dic";

		/// <summary>The folder of the dictionary files.</summary>
		public string DictionaryFolder { get; set; } = string.Empty;

		public bool Initialized { get; private set; }

		public int Count => _words.Count;

		/// <summary>The full path of the dictionary file; a Windows path's backslashes are read as
		/// this platform's separators.</summary>
		public string DictionaryPath
		{
			get
			{
				string folder = DictionaryFolder.Replace('\\', Path.DirectorySeparatorChar);
				return Path.Combine(folder, DictionaryFile);
			}
		}

		/// <summary>Reads the words of the file; a missing file throws FileNotFoundException.</summary>
		public void Initialize()
		{
			_words.Clear();
			bool first = true;
			foreach (string line in File.ReadLines(DictionaryPath))
			{
				string word = line.Trim();
				int slash = word.IndexOf('/');
				if (slash >= 0)
					word = word.Substring(0, slash);
				if (first && word.All(char.IsDigit))
				{
					first = false;
					continue;
				}
				first = false;
				if (word.Length > 0)
					_words.Add(word);
			}
			Initialized = true;
		}

		public bool Contains(string word)
		{
			return _words.Contains(word);
		}
	}
}
