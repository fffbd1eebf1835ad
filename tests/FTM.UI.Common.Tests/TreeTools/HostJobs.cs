using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FTM.Data;
using FTM.Host;

namespace FTM.UI.Common.Tests.TreeTools
{
	/// <summary>
	/// Runs a job from the host's Jobs menu and drives the modal windows it shows: each step runs on
	/// the next modal window that opens, again on each tick until it returns true. A step that opens
	/// a window of its own is still running when that window shows, so each step gets a new timer
	/// (Mono's timer doesn't tick inside its own handler).
	/// </summary>
	internal static class HostJobs
	{
		/// <summary>A host with a copy of the sample tree open, after the test's own changes to it.</summary>
		public static MainForm OpenSample(Action<DataManager> change = null)
		{
			string path = Path.Combine(Path.GetTempPath(), "tree-" + Guid.NewGuid().ToString("N") + ".ftm");
			using (DataManager tree = DataManager.CreateSample(path))
				change?.Invoke(tree);
			MainForm host = new MainForm();
			host.OpenTree(path);
			return host;
		}

		public static T Find<T>(Control form, string name) where T : Control
		{
			return (T)form.Controls.Find(name, true).Single();
		}

		/// <summary>Clicks the Jobs menu item (or one of its submenus' items) whose text starts with the given text while the steps drive the windows it opens.</summary>
		public static void Run(MainForm host, string job, params Func<Form, bool>[] steps)
		{
			ToolStripMenuItem jobs = host.MainMenuStrip.Items.Cast<ToolStripMenuItem>().Single(i => i.Text == "&Jobs");
			ToolStripItem item = Items(jobs).Single(i => i.Text.StartsWith(job));
			Driver driver = new Driver(steps);
			using (new ThisThreadPosts(host))
			{
				driver.Arm();
				item.PerformClick();
				// A job that opens its window after an await opens it from the message loop.
				while (driver.Left != 0 && driver.Failure == null)
					Application.DoEvents();
				driver.Stop();
			}
			if (driver.Failure != null)
				throw new Exception("Step failed", driver.Failure);
			if (host.StatusText.StartsWith("Failed"))
				throw new Exception(host.StatusText);
			if (driver.Left != 0)
				throw new Exception(driver.Left + " steps did not run");
		}

		private static IEnumerable<ToolStripItem> Items(ToolStripMenuItem menu)
			=> menu.DropDownItems.Cast<ToolStripItem>().SelectMany(i => i is ToolStripMenuItem sub && sub.HasDropDownItems ? Items(sub) : new[] { i });

		private class Driver
		{
			private readonly List<Func<Form, bool>> _steps;
			private int _next;
			private readonly HashSet<Form> _handled = new HashSet<Form>();
			private readonly List<Timer> _timers = new List<Timer>();
			private readonly DateTime _deadline = DateTime.Now.AddSeconds(120);

			public Driver(IEnumerable<Func<Form, bool>> steps)
			{
				_steps = steps.ToList();
			}

			public Exception Failure { get; private set; }

			public int Left
			{
				get { return _steps.Count - _next; }
			}

			public void Arm()
			{
				Timer timer = new Timer { Interval = 50 };
				timer.Tick += (s, e) => Tick(timer);
				_timers.Add(timer);
				timer.Start();
			}

			public void Stop()
			{
				foreach (Timer timer in _timers)
					timer.Dispose();
			}

			private void Tick(Timer timer)
			{
				if (DateTime.Now > _deadline || Failure != null)
				{
					timer.Stop();
					Failure = Failure ?? new TimeoutException("The job's windows were not driven to the end.");
					foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).Reverse().ToList())
						f.Close();
					return;
				}
				Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
				if (top == null || _handled.Contains(top) || _next == _steps.Count)
					return;
				timer.Stop();
				_handled.Add(top);
				Arm();
				try
				{
					int step = _next++;
					if (!_steps[step](top))
					{
						_next = step;
						_handled.Remove(top);
					}
				}
				catch (Exception ex)
				{
					Failure = Failure ?? ex;
					top.Close();
				}
			}
		}
	}
}
