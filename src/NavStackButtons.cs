/*
 * Builds two flat, borderless 24-pixel image buttons side by side and turns their clicks into the
 * Back and Forward events, each raised with this control as sender.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FTM.Shared;

namespace FTM.UI.Common
{
	/// <summary>
	/// The back and forward buttons of the people navigation stack; Back and Forward tell which
	/// was clicked.
	/// </summary>
	[ToolboxItem(true)]
	public class NavStackButtons : UserControl
	{
		private readonly Button _back = new Button();
		private readonly Button _forward = new Button();

		public event EventHandler Back;
		public event EventHandler Forward;

		public NavStackButtons()
		{
			_back.Name = "btnBack";
			_back.Image = GlobalResources.NavStackBackButton;
			_back.FlatStyle = FlatStyle.Flat;
			_back.FlatAppearance.BorderSize = 0;
			_back.Dock = DockStyle.Left;
			_back.Width = 24;
			_back.Click += (s, e) => Back?.Invoke(this, EventArgs.Empty);
			_forward.Name = "btnForward";
			_forward.Image = GlobalResources.NavStackForwardButton;
			_forward.FlatStyle = FlatStyle.Flat;
			_forward.FlatAppearance.BorderSize = 0;
			_forward.Dock = DockStyle.Left;
			_forward.Width = 24;
			_forward.Click += (s, e) => Forward?.Invoke(this, EventArgs.Empty);
			// Docking starts from the last control added, so adding _forward first puts _back at
			// the left edge and _forward beside it.
			Controls.Add(_forward);
			Controls.Add(_back);
			Size = new Size(48, 24);
		}
	}
}
