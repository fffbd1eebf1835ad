using System;
using System.Windows.Forms;

namespace FTM.Shared
{
	/// <summary>
	/// The application's context: its main window (MainForm) and, while it is up, the splash
	/// window.
	/// </summary>
	public class FTMApplicationContext : ApplicationContext
	{
		private static readonly Lazy<FTMApplicationContext> _instance =
			new Lazy<FTMApplicationContext>(() => new FTMApplicationContext());

		public static FTMApplicationContext Instance => _instance.Value;

		/// <summary>
		/// The splash window, held weakly so a closed splash can be collected.
		/// </summary>
		public WeakReference SplashWindow { get; set; }
	}
}
