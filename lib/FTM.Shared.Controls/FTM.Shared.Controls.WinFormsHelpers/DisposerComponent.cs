using System;
using System.ComponentModel;

namespace FTM.Shared.Controls.WinFormsHelpers
{
	/// <summary>A component that calls its action when it is disposed: added to a form's components, the action runs as the form is disposed.</summary>
	public class DisposerComponent : Component
	{
		private readonly Action<bool> _onDispose;

		public DisposerComponent(Action<bool> onDispose)
		{
			_onDispose = onDispose;
		}

		protected override void Dispose(bool disposing)
		{
			_onDispose?.Invoke(disposing);
			base.Dispose(disposing);
		}
	}
}
