using System;

namespace FTM.UI.Common {
	/// <summary>
	///     Represents text to display in splash status label and the time it needs to be visible.
	/// </summary>
	public class SplashStatusTextItem {
		#region Public Fields

		/// <summary>
		/// Zero means no minimum, and the next queued text replaces this one at once.
		/// </summary>
		public readonly TimeSpan MinimumTimeSpanDisplayed;
		public readonly string Text;

		#endregion

		public SplashStatusTextItem(string text)
			: this(text, TimeSpan.Zero) {
			return;
		}

		public SplashStatusTextItem(string text, TimeSpan minimumTimeSpanDisplayed) {
			this.Text = text;
			this.MinimumTimeSpanDisplayed = minimumTimeSpanDisplayed;
			return;
		}
	}
}
