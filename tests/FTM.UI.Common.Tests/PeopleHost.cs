using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FTM.Data;
using FTM.Host;
using FTM.Shared;
using Microsoft.Practices.CompositeUI.EventBroker;
using MyFamily.Shared.Interfaces;

namespace FTM.UI.Common.Tests
{
	/// <summary>
	/// The host with a copy of the sample tree open (its people workspace built, the home person
	/// selected), and a way to answer the modal dialogs a job opens.
	/// </summary>
	internal sealed class PeopleHost : IDisposable
	{
		private readonly string _path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".ftm");

		public PeopleHost(Action<DataManager> prepare = null)
		{
			using (DataManager tree = DataManager.CreateSample(_path))
				prepare?.Invoke(tree);
			Host = new MainForm();
			Host.Show();
			Host.OpenTree(_path);
		}

		public MainForm Host { get; }

		/// <summary>Selects the person as the mini-navigator and the index do.</summary>
		public void Select(int personId)
		{
			IPerson person = Host.RootWorkItem.Services.Get<IDataService>().People.Get(personId);
			Host.RootWorkItem.EventTopics["PersonSelected"].Fire(this, new EventArgs<Tuple<IPerson, bool>>(Tuple.Create(person, false)), Host.RootWorkItem, PublicationScope.Global);
		}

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
			string media = Path.Combine(Path.GetDirectoryName(_path), Path.GetFileNameWithoutExtension(_path) + " Media");
			if (Directory.Exists(media))
				Directory.Delete(media, true);
		}
	}
}
