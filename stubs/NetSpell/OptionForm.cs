// Stand-in for NetSpell's options form: the spell checker's dictionary (a *.dic file of its
// folder, with its word count) and its options. Only the members FTM.UI.Common calls
// (ProgramSettingsView.cs: the constructor, Enabled and ShowDialog).
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace NetSpell.SpellChecker.Forms
{
	public class OptionForm : Form
	{
		private readonly Spelling _spelling;
		private WordDictionary _chosen;
		private readonly ComboBox _dictionaries = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
		private readonly Label _wordCount = new Label { AutoSize = true };
		private readonly CheckBox _ignoreDigits = new CheckBox { Text = "Ignore words with &digits", AutoSize = true };
		private readonly CheckBox _ignoreAllCaps = new CheckBox { Text = "Ignore words in &UPPER CASE", AutoSize = true };

		/// <summary>Reads the spell checker's dictionary; a missing dictionary file throws.</summary>
		public OptionForm(ref Spelling spelling)
		{
			_spelling = spelling;
			_spelling.Dictionary.Initialize();

			Text = "Spelling Options";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(360, 190);

			var dictionaryLabel = new Label { Text = "Dic&tionary:", AutoSize = true, Location = new Point(12, 15) };
			_dictionaries.Location = new Point(100, 12);
			_dictionaries.Width = 248;
			string folder = Path.GetDirectoryName(_spelling.Dictionary.DictionaryPath);
			_dictionaries.Items.AddRange(Directory.GetFiles(string.IsNullOrEmpty(folder) ? "." : folder, "*.dic")
				.Select(Path.GetFileName).OrderBy(n => n, StringComparer.OrdinalIgnoreCase).ToArray<object>());
			_dictionaries.SelectedItem = _spelling.Dictionary.DictionaryFile;
			_dictionaries.SelectedIndexChanged += Dictionaries_SelectedIndexChanged;
			_wordCount.Location = new Point(100, 42);
			_ignoreDigits.Location = new Point(12, 75);
			_ignoreDigits.Checked = _spelling.IgnoreWordsWithDigits;
			_ignoreAllCaps.Location = new Point(12, 100);
			_ignoreAllCaps.Checked = _spelling.IgnoreAllCapsWords;

			var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(192, 150) };
			var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(273, 150) };
			ok.Click += Ok_Click;
			AcceptButton = ok;
			CancelButton = cancel;

			Controls.AddRange(new Control[] { dictionaryLabel, _dictionaries, _wordCount, _ignoreDigits, _ignoreAllCaps, ok, cancel });
			ShowWordCount();
		}

		/// <summary>Reads the chosen dictionary to show its word count; it is the checker's on OK.</summary>
		private void Dictionaries_SelectedIndexChanged(object sender, EventArgs e)
		{
			_chosen = new WordDictionary
			{
				DictionaryFolder = _spelling.Dictionary.DictionaryFolder,
				DictionaryFile = (string)_dictionaries.SelectedItem,
			};
			_chosen.Initialize();
			ShowWordCount();
		}

		private void ShowWordCount()
		{
			_wordCount.Text = $"{(_chosen ?? _spelling.Dictionary).Count} words";
		}

		private void Ok_Click(object sender, EventArgs e)
		{
			if (_chosen != null)
			{
				_spelling.Dictionary.DictionaryFile = _chosen.DictionaryFile;
				_spelling.Dictionary.Initialize();
			}
			_spelling.IgnoreWordsWithDigits = _ignoreDigits.Checked;
			_spelling.IgnoreAllCapsWords = _ignoreAllCaps.Checked;
		}
	}
}
