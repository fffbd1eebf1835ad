using System.Windows.Forms;
using FTM.UI.Common;
using Microsoft.Practices.CompositeUI;
using MyFamily.Shared.Interfaces;

namespace FTM.Host
{
	/// <summary>The tree tools on the Jobs menu, each started the way the full program starts it.</summary>
	public partial class MainForm
	{
		private void AddTreeToolJobs(ToolStripMenuItem jobs)
		{
			AddJob(jobs, "Soundex calculator (C1)", () =>
			{
				var soundex = RootWorkItem.WorkItems.AddNew<ControlledWorkItem<SoundexCalculatorDialogController>>();
				soundex.Controller.InitSoundexController("");
				soundex.Run();
			});
			AddJob(jobs, "Date calculator (C2)", () =>
			{
				// Opened on the selected person's birth date, as its callers set BirthDate.
				using (DateCalculatorDlg calculator = new DateCalculatorDlg())
				{
					calculator.BirthDate = (RootWorkItem.State["SelectedPerson"] as IPerson)?.Birth?.Date;
					calculator.ShowDialog(this);
				}
			});
			AddJob(jobs, "Find place (C4)", () =>
			{
				var findPlace = RootWorkItem.WorkItems.AddNew<ControlledWorkItem<FindPlaceDialogController>>();
				findPlace.Run();
				ReportStatus("Place: " + (findPlace.Controller.Place?.ToString() ?? "none"));
			});
			AddJob(jobs, "Select family (C5)", () =>
			{
				// Opened as a detach of the selected person starts it: one card for each of the person's families.
				using (SelectFamilyDialog selectFamily = new SelectFamilyDialog(RootWorkItem.Services.Get<IDataService>()))
				{
					selectFamily.Attaching = false;
					selectFamily.SelectedPerson = RootWorkItem.State["SelectedPerson"] as IPerson;
					if (selectFamily.ShowDialog(this) != DialogResult.OK)
						return;
					IRelationship family = selectFamily.SelectedRelationship;
					ReportStatus(selectFamily.NewRelationship ? "Family: new" : "Family: " + family.Primary?.Name + " & " + family.Secondary?.Name);
				}
			});
			AddJob(jobs, "Custom fact sentence check (C16)", () =>
			{
				// The sentence editor that calls the check is not in the library: a plain form takes the sentence.
				using (Form form = new Form { Text = "Custom fact sentence", Width = 420, Height = 110 })
				{
					TextBox sentence = new TextBox { Name = "sentence", Dock = DockStyle.Top };
					Button check = new Button { Name = "check", Text = "Check", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
					form.Controls.Add(sentence);
					form.Controls.Add(check);
					form.AcceptButton = check;
					if (form.ShowDialog(this) != DialogResult.OK)
						return;
					string missing = CustomFactSentenceInputErrorChecker.FindMissingBrackets(sentence.Text);
					string unknown = string.Join(" ", CustomFactSentenceInputErrorChecker.FindUnknownTags(sentence.Text));
					ReportStatus("Sentence: missing bracket " + (missing.Length == 0 ? "none" : missing) + "; unknown tags " + (unknown.Length == 0 ? "none" : unknown));
				}
			});
		}
	}
}
