using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FTM.Data;
using FTM.Host;

namespace FTM.UI.Common.Tests
{
	/// <summary>
	/// The host with a copy of the sample tree open (its people workspace built, the home person
	/// selected), and a way to answer the modal dialogs a job opens.
	/// </summary>
	internal sealed class PeopleHost : IDisposable
	{
		private readonly string _path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".ftm");

		public PeopleHost()
		{
			DataManager.CreateSample(_path).Dispose();
			Host = new MainForm();
			Host.Show();
			Host.OpenTree(_path);
		}

		public MainForm Host { get; }

		public T Find<T>(Control parent, string name) where T : class
		{
			return parent.Controls.Find(name, true).FirstOrDefault() as T;
		}

		public static T Item<T>(ToolStrip strip, string name) where T : ToolStripItem
		{
			return (T)strip.Items.Find(name, true).First();
		}

		/// <summary>Runs the job; when a form of type T shows, answers it with the action.</summary>
		public static void Answer<T>(Action job, Action<T> answer) where T : Form
		{
			bool answered = false;
			using (Timer timer = new Timer { Interval = 50 })
			{
				timer.Tick += (s, e) =>
				{
					T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
					if (form == null)
						return;
					timer.Stop();
					answered = true;
					answer(form);
				};
				timer.Start();
				job();
			}
			if (!answered)
				throw new InvalidOperationException(typeof(T).Name + " was not shown");
		}

		public void Dispose()
		{
			Host.Dispose();
			File.Delete(_path);
		}
	}
}
