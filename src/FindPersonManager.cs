using System.Threading;
using System.Threading.Tasks;
using FTM.Data.Sort;

namespace FTM.UI.Common
{
	/// <summary>A window that searches a person list by name and is told the result.</summary>
	public interface ISearchUIInterface
	{
		void BeginSearch();
		/// <summary>The index of the first match, -1 when none.</summary>
		void SearchResult(int index);
		void EndSearch();
	}

	/// <summary>
	/// Runs a name search of a sorted person list off the UI thread. A new search or Cancel drops the
	/// result of the one before, so only the latest text is reported.
	/// </summary>
	public class FindPersonManager
	{
		private readonly ISearchUIInterface _ui;
		private CancellationTokenSource _cancel;

		public FindPersonManager(ISearchUIInterface ui)
		{
			_ui = ui;
		}

		public void Cancel()
		{
			_cancel?.Cancel();
		}

		/// <summary>Finds the first person whose name contains the text and reports it to the window; -1 when none or when cancelled.</summary>
		public async Task<int> SearchAsync(IFtmPersonSortedList list, string text, bool reverseName)
		{
			Cancel();
			var cancel = _cancel = new CancellationTokenSource();
			if (list == null)
				return -1;
			_ui.BeginSearch();
			try
			{
				int index = await Task.Run(() => list.FindFirstIndexAmongName(text, reverseName));
				if (cancel.IsCancellationRequested)
					return -1;
				_ui.SearchResult(index);
				return index;
			}
			finally
			{
				_ui.EndSearch();
			}
		}
	}
}
