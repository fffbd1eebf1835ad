// Stand-in for the Composite UI Application Block (CAB) and the Smart Client Library: smart part
// infos and the workspaces that show smart parts (a window, a deck and a tab workspace).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.SmartClient.Library.Workspaces;

namespace Microsoft.Practices.CompositeUI.SmartParts
{
	public interface ISmartPartInfo
	{
		string Title { get; set; }
		string Description { get; set; }
	}

	public interface ISmartPartInfoProvider
	{
		ISmartPartInfo GetSmartPartInfo(Type smartPartInfoType);
	}

	public class SmartPartInfo : ISmartPartInfo
	{
		public SmartPartInfo()
		{
		}

		public SmartPartInfo(string title, string description)
		{
			Title = title;
			Description = description;
		}

		public string Title { get; set; }
		public string Description { get; set; }
	}

	/// <summary>
	/// Unlike CAB's IWorkspace, this one declares no SmartParts list and no SmartPartActivated or
	/// SmartPartClosing events, so callers can neither list what a workspace shows nor cancel a
	/// close.
	/// </summary>
	public interface IWorkspace
	{
		object ActiveSmartPart { get; }
		void Show(object smartPart);
		void Show(object smartPart, ISmartPartInfo smartPartInfo);
		void Activate(object smartPart);
		void Hide(object smartPart);
		void Close(object smartPart);
	}

	internal static class SmartPartInfoReader
	{
		/// <summary>The info the smart part gives for the type the workspace asks, else the one passed.</summary>
		public static T Read<T>(object smartPart, ISmartPartInfo given) where T : ISmartPartInfo, new()
		{
			if (given is T typed)
				return typed;
			ISmartPartInfo info = (smartPart as ISmartPartInfoProvider)?.GetSmartPartInfo(typeof(T)) ?? given;
			if (info is T result)
				return result;
			result = new T();
			if (info != null)
			{
				result.Title = info.Title;
				result.Description = info.Description;
			}
			return result;
		}
	}
}

namespace Microsoft.Practices.CompositeUI.WinForms
{
	public class TabSmartPartInfo : SmartPartInfo
	{
		public TabSmartPartInfo()
		{
		}

		public TabSmartPartInfo(string title, string description) : base(title, description)
		{
		}

		public bool ActivateTab { get; set; } = true;
	}

	/// <summary>Shows one smart part at a time, filling the workspace.</summary>
	public class DeckWorkspace : Panel, IWorkspace
	{
		public object ActiveSmartPart { get; private set; }

		public void Show(object smartPart)
		{
			Show(smartPart, null);
		}

		public void Show(object smartPart, ISmartPartInfo smartPartInfo)
		{
			Control control = (Control)smartPart;
			if (!Controls.Contains(control))
			{
				control.Dock = DockStyle.Fill;
				Controls.Add(control);
			}
			Activate(smartPart);
		}

		/// <summary>
		/// Activate makes any control visible and active here, even one never shown in this
		/// workspace; CAB's workspaces throw for a smart part not shown before.
		/// </summary>
		public void Activate(object smartPart)
		{
			Control control = (Control)smartPart;
			control.Visible = true;
			control.BringToFront();
			ActiveSmartPart = smartPart;
		}

		public void Hide(object smartPart)
		{
			((Control)smartPart).Visible = false;
			if (ActiveSmartPart == smartPart)
				ActiveSmartPart = null;
		}

		/// <summary>
		/// Close removes the control at once with no event first; in CAB the workspace raises
		/// SmartPartClosing, and a handler can cancel the close.
		/// </summary>
		public void Close(object smartPart)
		{
			Controls.Remove((Control)smartPart);
			if (ActiveSmartPart == smartPart)
				ActiveSmartPart = null;
		}
	}

	/// <summary>Shows each smart part on a tab of its own, titled by its tab info.</summary>
	public class TabWorkspace : TabControl, IWorkspace
	{
		private readonly Dictionary<object, TabPage> _pages = new Dictionary<object, TabPage>();

		public object ActiveSmartPart
		{
			get
			{
				foreach (var pair in _pages)
					if (pair.Value == SelectedTab)
						return pair.Key;
				return null;
			}
		}

		public void Show(object smartPart)
		{
			Show(smartPart, null);
		}

		public void Show(object smartPart, ISmartPartInfo smartPartInfo)
		{
			TabSmartPartInfo info = SmartPartInfoReader.Read<TabSmartPartInfo>(smartPart, smartPartInfo);
			if (!_pages.TryGetValue(smartPart, out TabPage page))
			{
				Control control = (Control)smartPart;
				page = new TabPage(info.Title ?? control.Text) { ToolTipText = info.Description };
				control.Dock = DockStyle.Fill;
				page.Controls.Add(control);
				_pages[smartPart] = page;
				TabPages.Add(page);
			}
			if (info.ActivateTab)
				SelectedTab = page;
		}

		/// <summary>
		/// A smart part with no tab here is passed over without error, where CAB throws for a smart
		/// part the workspace never showed.
		/// </summary>
		public void Activate(object smartPart)
		{
			if (_pages.TryGetValue(smartPart, out TabPage page))
				SelectedTab = page;
		}

		public void Hide(object smartPart)
		{
			if (_pages.TryGetValue(smartPart, out TabPage page))
				TabPages.Remove(page);
		}

		public void Close(object smartPart)
		{
			if (!_pages.TryGetValue(smartPart, out TabPage page))
				return;
			page.Controls.Clear();
			TabPages.Remove(page);
			_pages.Remove(smartPart);
		}
	}
}

namespace Microsoft.Practices.SmartClient.Library.Workspaces
{
	public class WindowSmartPartInfo : SmartPartInfo
	{
		public bool Modal { get; set; }
		public bool MinimizeBox { get; set; } = true;
		public bool MaximizeBox { get; set; } = true;
		public bool ControlBox { get; set; } = true;
		public int Width { get; set; }
		public int Height { get; set; }
		public Point Location { get; set; }

		/// <summary>Further form properties by name (AcceptButton, FormBorderStyle, FormStartPosition, ...).</summary>
		public Dictionary<string, object> Keys { get; } = new Dictionary<string, object>();
	}

	/// <summary>Shows each smart part in a form of its own, modal when its window info says so.</summary>
	public class WindowWorkspace : IWorkspace
	{
		private readonly Dictionary<object, Form> _forms = new Dictionary<object, Form>();
		private readonly IWin32Window _owner;

		public WindowWorkspace(IWin32Window owner = null)
		{
			_owner = owner;
		}

		public object ActiveSmartPart { get; private set; }

		public void Show(object smartPart)
		{
			Show(smartPart, null);
		}

		public void Show(object smartPart, ISmartPartInfo smartPartInfo)
		{
			WindowSmartPartInfo info = SmartPartInfoReader.Read<WindowSmartPartInfo>(smartPart, smartPartInfo);
			Control control = (Control)smartPart;
			if (_forms.TryGetValue(smartPart, out Form previous))
			{
				previous.Controls.Remove(control);
				_forms.Remove(smartPart);
				previous.Dispose();
			}
			Form form = new Form
			{
				Text = info.Title ?? control.Text,
				MinimizeBox = info.MinimizeBox,
				MaximizeBox = info.MaximizeBox,
				ControlBox = info.ControlBox,
				StartPosition = FormStartPosition.CenterParent
			};
			if (info.Width > 0 && info.Height > 0)
				form.Size = new Size(info.Width, info.Height);
			else
				form.ClientSize = control.Size;
			foreach (var key in info.Keys)
				SetFormProperty(form, key.Key, key.Value);
			control.Dock = DockStyle.Fill;
			form.Controls.Add(control);
			_forms[smartPart] = form;
			ActiveSmartPart = smartPart;
			// The window lives as long as its smart part: after a modal window closes, the caller
			// still reads the form's DialogResult through the smart part's Parent.
			control.Disposed += (s, e) =>
			{
				Forget(smartPart, form);
				form.Dispose();
			};
			form.FormClosed += (s, e) =>
			{
				if (!form.Modal)
					Forget(smartPart, form);
			};
			if (info.Modal)
				form.ShowDialog(_owner ?? Form.ActiveForm);
			else
				form.Show(_owner ?? Form.ActiveForm);
		}

		private void Forget(object smartPart, Form form)
		{
			if (_forms.TryGetValue(smartPart, out Form shown) && shown == form)
			{
				_forms.Remove(smartPart);
				if (ActiveSmartPart == smartPart)
					ActiveSmartPart = null;
			}
		}

		private static void SetFormProperty(Form form, string name, object value)
		{
			if (name == "FormStartPosition")
				name = nameof(Form.StartPosition);
			PropertyInfo property = typeof(Form).GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase);
			property?.SetValue(form, value);
		}

		public void Activate(object smartPart)
		{
			if (_forms.TryGetValue(smartPart, out Form form))
				form.Activate();
		}

		public void Hide(object smartPart)
		{
			if (_forms.TryGetValue(smartPart, out Form form))
				form.Hide();
		}

		public void Close(object smartPart)
		{
			if (_forms.TryGetValue(smartPart, out Form form))
				form.Close();
		}
	}
}
