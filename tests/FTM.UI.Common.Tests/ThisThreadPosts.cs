using System;
using System.Reflection;
using System.Windows.Forms;

namespace FTM.UI.Common.Tests
{
	/// <summary>
	/// Mono's WindowsFormsSynchronizationContext posts to one control made on the first thread that
	/// used it, and xunit runs tests on other threads: what a window awaits or a worker reports
	/// would never come back. While this lives, it posts to a control of the test's thread
	/// (.NET has no such field, and needs none).
	/// </summary>
	internal sealed class ThisThreadPosts : IDisposable
	{
		private static readonly FieldInfo InvokeControl = typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", BindingFlags.NonPublic | BindingFlags.Static);
		private readonly object _previous;

		public ThisThreadPosts(Control control)
		{
			_previous = InvokeControl?.GetValue(null);
			IntPtr handle = control.Handle;
			InvokeControl?.SetValue(null, control);
		}

		public void Dispose()
		{
			InvokeControl?.SetValue(null, _previous);
		}
	}
}
