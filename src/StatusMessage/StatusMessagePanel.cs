/*
 * Hosts the status message bar in a WinForms control and owns the queue and display controller
 * built around it. Messages enter through ShowMessage and pass through StatusMessageQueue to
 * StatusMessageDisplayController. That controller runs on a pool thread and calls back into the
 * IStatusMessageHost members here, most of which marshal to the UI thread with Invoke. The inner
 * panel moves vertically inside this control, with Top running from minus the control's height
 * (hidden) to 0 (shown). Content comes from layout templates created on first use and cached per
 * layout, and colours follow the message's status type.
 */
namespace FTM.UI.Common.StatusMessage
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Windows.Forms;

	using FTM.Shared;
	using FTM.UI.Common.StatusMessage.Templates;

	public class StatusMessagePanel : UserControl, IStatusMessageHost
	{
		private readonly IDictionary<StatusMessageLayout, StatusMessageTemplateBase> _loadedLayouts = new Dictionary<StatusMessageLayout, StatusMessageTemplateBase>();
		private readonly StatusMessageDisplayController _displayController;
		private readonly StatusMessageQueue _messageQueue;
		/// <summary>
		/// Height after designer resources are applied, used as the hidden offset; being readonly,
		/// it does not follow later resizes.
		/// </summary>
		private readonly int _height;

		/// <summary>
		/// Template currently inside panel; null until the first message is configured, hence the
		/// null-conditional calls on it.
		/// </summary>
		private StatusMessageTemplateBase _activeLayout;
		/// <summary>
		/// Read by panel_Paint and set per status type in ConfigurePanelViewByMessage.
		/// </summary>
		private Color _borderColor = Color.Black;

		private System.ComponentModel.IContainer components;
		public Panel panel;

		public StatusMessagePanel()
		{
			InitializeComponent();
			_height = Height;
			// The controller is built before the queue, which takes it in its constructor.
			_displayController = new StatusMessageDisplayController(this);
			_messageQueue = new StatusMessageQueue(_displayController);
		}

		public void ShowMessage(FtmStatusMessage message)
		{
			_messageQueue.ShowMessage(message);
		}

		/// <summary>
		/// Casting to the interface lets the explicit implementations call each other and lets
		/// Invoke re-enter the same member on the UI thread.
		/// </summary>
		private IStatusMessageHost StatusMessageHost
		{
			get { return this; }
		}

		#region IStatusMessageHost implementation

		void IStatusMessageHost.AnimateMessage(int step)
		{
			// Invoke blocks until the UI thread has run the call, so the controller's next delay
			// starts only after the move is applied.
			if (InvokeRequired)
			{
				Invoke((Action)(() => StatusMessageHost.AnimateMessage(step)));
				return;
			}
			panel.Top += step;
			// Update repaints at once, so each 2-pixel step is drawn instead of being merged with
			// later ones.
			Update();
		}

		bool IStatusMessageHost.CanAnimateOpen()
		{
			// True while any part of the bar is still above the top edge.
			return panel.Top < 0;
		}

		bool IStatusMessageHost.CanAnimateClose()
		{
			// True until the bar is fully above the top edge, at Top equal to minus the height.
			return panel.Top > -_height;
		}

		void IStatusMessageHost.FinalizeAnimationStep()
		{
			// Snaps to hidden when closing is allowed, or back to fully shown when focus returned
			// during the slide-out.
			StatusMessageHost.SetMessagePosition(_displayController.StatusMessageCloseController.CanClose ? -_height : 0);
		}

		void IStatusMessageHost.SetMessagePosition(int value)
		{
			if (InvokeRequired)
			{
				Invoke((Action)(() => StatusMessageHost.SetMessagePosition(value)));
				return;
			}

			panel.Top = value;
			Refresh();
		}

		void IStatusMessageHost.StartDisplayMessage()
		{
			if (InvokeRequired)
			{
				// Placing the bar above the top edge lets the open animation slide it down;
				// BringToFront keeps it over sibling controls.
				Invoke((Action)(StatusMessageHost.StartDisplayMessage));
				return;
			}
			BringToFront();
			panel.Top = -_height;
			Visible = true;
		}

		void IStatusMessageHost.EndDisplayMessage()
		{
			if (InvokeRequired)
			{
				Invoke((Action)(StatusMessageHost.EndDisplayMessage));
				return;
			}
			Visible = false;
		}

		void IStatusMessageHost.StopDisplayMessage()
		{
			_messageQueue.StopDisplayMessage();
		}

		void IStatusMessageHost.ConfigurePanelViewByMessage(FtmStatusMessage message)
		{
			if (InvokeRequired)
			{
				Invoke((Action)(() => StatusMessageHost.ConfigurePanelViewByMessage(message)));
				return;
			}

			// Only tree messages asking for the Links layout get the link template; every other
			// message uses the common one.
			if (message is IFtmTreeStatusMessage && ((IFtmTreeStatusMessage)message).Layout == StatusMessageLayout.Links)
			{
				SwitchLayoutTo(StatusMessageLayout.Links);
			}
			else
			{
				SwitchLayoutTo(StatusMessageLayout.Common);
			}
			// The template is switched and loaded before the colours are set.
			_activeLayout.LoadMessage(message);

			switch (message.StatusType)
			{
				case FtmStatusType.Error:
					panel.BackColor = Color.FromArgb(255, 192, 192);
					_borderColor = Color.FromArgb(192, 0, 0);
					break;
				case FtmStatusType.FtmTrial:
				case FtmStatusType.Warning:
					panel.BackColor = Color.FromArgb(255, 192, 128);
					_borderColor = Color.FromArgb(224, 128, 0);
					PlaySound();
					break;
				case FtmStatusType.Notification:
					panel.BackColor = Color.FromArgb(255, 255, 192);
					_borderColor = Color.FromArgb(160, 128, 0);
					PlaySound();
					break;
				case FtmStatusType.NoConnection:
					panel.BackColor = Color.FromArgb(255, 255, 192);
					_borderColor = Color.FromArgb(160, 128, 0);
					PlaySound();
					break;
				case FtmStatusType.NotLatestVersion:
					panel.BackColor = Color.FromArgb(255, 192, 128);
					_borderColor = Color.FromArgb(224, 128, 0);
					PlaySound();
					break;
				default:
					panel.BackColor = Color.FromArgb(255, 255, 192);
					_borderColor = Color.FromArgb(160, 128, 0);
					PlaySound();
					break;
			}
		}

		bool IStatusMessageHost.TrySetFont()
		{
			bool res;
			if (InvokeRequired)
			{
				res = false;
				// Invoke is synchronous, so res holds the UI-thread result by the time it is
				// returned.
				Invoke((Action)(() => { res = StatusMessageHost.TrySetFont(); }));
				return res;
			}
			var form = FindForm();
			// Without a parent form the template can't take its font, and DisplayMessage then
			// drops the message.
			if (form == null)
			{
				return false;
			}
			OnFontChange(form);
			return true;
		}

		#endregion

		private void SwitchLayoutTo(StatusMessageLayout layout)
		{
			StatusMessageTemplateBase child;

			// A cached template that is already active needs no change; otherwise the cached or
			// newly built one replaces the panel's contents.
			if (_loadedLayouts.TryGetValue(layout, out child))
			{
				if (ReferenceEquals(_activeLayout, child))
				{
					return;
				}
			}
			else
			{
				switch (layout)
				{
					case StatusMessageLayout.Links:
						child = new StatusMessageLinkLabelTemplate();
						child.Dock = DockStyle.Fill;
						break;
					case StatusMessageLayout.Common:
					default:
						child = new StatusMessageCommonTemplate();
						child.Dock = DockStyle.Fill;
						break;
				}
				_loadedLayouts.Add(layout, child);
				// Attached once, at creation; reused templates keep their host.
				child.AttachHost(this, _displayController);
			}

			// Clear only detaches the old template, which stays in _loadedLayouts for reuse.
			panel.Controls.Clear();
			panel.Controls.Add(child);
			
			_activeLayout = child;
		}

		protected void OnFontChange(Form form)
		{
			_activeLayout?.OnFontChange(form);
		}

		/// <summary>
		/// Play a sound
		/// </summary>
		private static void PlaySound()
		{
			// Errors from playing the system sound are ignored so they don't stop the message from
			// showing.
			try
			{
				System.Media.SystemSounds.Asterisk.Play();
			}
			catch
			{
			}
		}

		private void panel_Paint(object sender, PaintEventArgs e)
		{
			// x = -1 and Width + 1 lie outside the panel's client area, so the left and right
			// lines are clipped and the top and bottom lines span the full width.
			int l = -1;
			int t = 0;
			int r = panel.Width + 1;
			int b = panel.Height - 1;

			using (Pen p = new Pen(_borderColor))
			{
				e.Graphics.DrawLine(p, l, t, r, t);      // T edge
				e.Graphics.DrawLine(p, r, t, r, b);      // R edge
				e.Graphics.DrawLine(p, l, t, l, b);      // L edge
				e.Graphics.DrawLine(p, l, b, r, b);      // B edge
			}
		}

		private void StatusMessagePanel_Load(object sender, EventArgs e)
		{
			// Clicks and hover on the panel go to whichever template is active when the event
			// fires.
			panel.Click += (o, args) => _activeLayout?.OnMouseClick();
			panel.MouseEnter += (o, args) => _activeLayout?.OnMouseEnter();
			panel.MouseLeave += (o, args) => _activeLayout?.OnMouseLeave();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StatusMessagePanel));
			panel = new Panel();
			SuspendLayout();
			// 
			// panel
			// 
			resources.ApplyResources(panel, "panel");
			panel.Name = "panel";
			panel.Paint += new PaintEventHandler(panel_Paint);
			// 
			// StatusMessagePanel
			// 
			AutoScaleMode = AutoScaleMode.Inherit;
			BackColor = Color.Transparent;
			resources.ApplyResources(this, "$this");
			Controls.Add(panel);
			Name = "StatusMessagePanel";
			Load += new EventHandler(StatusMessagePanel_Load);
			ResumeLayout(false);
		}
	}
}
