using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using FTM.UI.Common;

namespace FTM.Host
{
	/// <summary>The entry tools and the mini-navigator's jobs on the Jobs menu.</summary>
	public partial class MainForm
	{
		private void AddEntryToolJobs(ToolStripMenuItem jobs)
		{
			AddJob(jobs, "GPS entry (C8)", () =>
			{
				// A fact editor's location box: the typed text is read when the box is left.
				using (Form form = new Form { Text = "GPS entry", Width = 420, Height = 110 })
				{
					GPSTextInputControl gps = new GPSTextInputControl { Name = "gps", Dock = DockStyle.Top };
					Button ok = new Button { Name = "ok", Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
					form.Controls.Add(gps);
					form.Controls.Add(ok);
					form.AcceptButton = ok;
					if (form.ShowDialog(this) != DialogResult.OK)
						return;
					ReportStatus(gps.Latitude == null ? "GPS: none" : string.Format(CultureInfo.InvariantCulture, "GPS: {0:0.####}, {1:0.####} ({2})", gps.Latitude, gps.Longitude, gps.Text));
				}
			});
			AddJob(jobs, "Place entry (C6)", () =>
			{
				// A fact's place box and the multi-place list of a place filter.
				using (Form form = new Form { Text = "Place entry", Width = 420, Height = 220 })
				{
					PlaceNameWithIconControl place = new PlaceNameWithIconControl { Name = "place", Dock = DockStyle.Top };
					MultiPlaceAuthorityTextBox places = new MultiPlaceAuthorityTextBox { Name = "places", Dock = DockStyle.Fill };
					Button ok = new Button { Name = "ok", Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
					form.Controls.Add(places);
					form.Controls.Add(place);
					form.Controls.Add(ok);
					if (form.ShowDialog(this) != DialogResult.OK)
						return;
					ReportStatus("Place: " + place.PlaceName + " (code " + place.PlaceName?.Code + "); list: " + string.Join("; ", places.PlaceNames));
				}
			});
			AddJob(jobs, "Person name entry (C7)", () =>
			{
				// A person's name box: the typed name is parsed when the box is left; titles and
				// nicknames in quotes are warned of, allowed or made facts as the settings say.
				using (Form form = new KeyGuardForm(ReportFailure) { Text = "Person name", Width = 420, Height = 110 })
				{
					PersonNameWithIconControl name = new PersonNameWithIconControl { Name = "name", Dock = DockStyle.Top };
					// The selected person's name is edited: facts the settings ask for are made on the person.
					MyFamily.Shared.Interfaces.IPerson person = RootWorkItem.State["SelectedPerson"] as MyFamily.Shared.Interfaces.IPerson;
					name.Person = person;
					name.PersonName = person?.Name;
					Button ok = new Button { Name = "ok", Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
					form.Controls.Add(name);
					form.Controls.Add(ok);
					if (form.ShowDialog(this) != DialogResult.OK)
						return;
					var fixes = name.FixesToMake ?? new System.Collections.Generic.Dictionary<MyFamily.Shared.Interfaces.FactTypeID, string>();
					ReportStatus("Name: " + name.PersonName?.ToString("R") + "; facts: " + string.Join(", ", fixes.Select(f => f.Key + " " + f.Value)) + (name.AutoFixesCreated ? " (made)" : ""));
				}
			});
			// The mini-navigator's nodes: child, selected person, spouse, father, mother.
			AddJob(jobs, "Mini-navigator: click the child node (D5)", OfSelectedPerson(() => MiniNavNode(0).PerformClick()));
			AddJob(jobs, "Add person: the father of the selected person (C3)", OfSelectedPerson(() =>
			{
				// The empty father node of the mini-navigator opens Add person as a father.
				MiniNavSplitButton father = MiniNavNode(3);
				if (father.Tag != null)
					ReportStatus("The selected person has a father: " + father.Text);
				else
					father.PerformClick();
			}));
		}

		/// <summary>
		/// A job's form whose Tab and Enter handlers may fail (a WPF dialog that can't load): Mono
		/// runs them outside its message loop's guard, and a failure let out of a dialog's loop ends
		/// the program's loop too. It is reported, as a job's failure is.
		/// </summary>
		private class KeyGuardForm : Form
		{
			private readonly System.Action<System.Exception> _report;

			public KeyGuardForm(System.Action<System.Exception> report)
			{
				_report = report;
			}

			protected override bool ProcessDialogKey(Keys keyData)
			{
				try
				{
					return base.ProcessDialogKey(keyData);
				}
				catch (System.Exception ex)
				{
					_report(ex);
					return true;
				}
			}
		}

		private MiniNavSplitButton MiniNavNode(int index)
		{
			return People.MiniNav.Controls.OfType<MiniNavSplitButton>().ElementAt(index);
		}
	}
}
