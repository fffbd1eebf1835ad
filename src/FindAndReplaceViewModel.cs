/*
 * Holds find-and-replace options for data binding: text-matching flags, which record kinds to
 * search, the find and replace strings, and their most-recently-used lists. Each flag setter
 * raises a change notification only when the value actually changes, and some setters also drive
 * other flags.
 */
using System.ComponentModel;
using FTM.Shared.ViewModels;

namespace FTM.UI.Common
{
	public class FindAndReplaceViewModel : ViewModelBase
	{
		private bool _matchCase;
		private bool _findWholeWordsOnly;
		private bool _useWildCards;

		private bool _includeFacts;
		private bool _includeNotes;
		private bool _includeSources;
		private bool _includeMedia;
		private bool _includeTasks;
		private bool _includePlaces;

		/// <summary>
		/// Both lists are created here, and their setters are private, so bound controls keep the
		/// same instances.
		/// </summary>
		public FindAndReplaceViewModel()
		{
			FindMru = new BindingList<string>();
			ReplaceMru = new BindingList<string>();
		}

		public bool MatchCase
		{
			get { return _matchCase; }
			set
			{
				if (_matchCase != value)
				{
					_matchCase = value;
					RaisePropertyChanged("MatchCase");
				}
			}
		}

		public bool FindWholeWordsOnly
		{
			get { return _findWholeWordsOnly; }
			set
			{
				if (_findWholeWordsOnly != value)
				{
					_findWholeWordsOnly = value;
					RaisePropertyChanged("FindWholeWordsOnly");
					// Whole-word matching and wildcards exclude each other, so turning one on
					// turns the other off. The inequality check stops the mutual calls after one
					// round.
					if (value)
						UseWildcards = false;
				}
			}
		}

		public bool UseWildcards
		{
			get { return _useWildCards; }
			set
			{
				if (_useWildCards != value)
				{
					_useWildCards = value;
					RaisePropertyChanged("UseWildcards");
					if (value)
						FindWholeWordsOnly = false;
				}
			}
		}

		public bool IncludeFacts
		{
			get { return _includeFacts; }
			set
			{
				if (_includeFacts != value)
				{
					_includeFacts = value;
					RaisePropertyChanged("IncludeFacts");
					// Places follow facts both on and off, but IncludePlaces can still be changed
					// on its own afterwards.
					IncludePlaces = value;
				}
			}
		}

		public bool IncludeNotes
		{
			get { return _includeNotes; }
			set
			{
				if (_includeNotes != value)
				{
					_includeNotes = value;
					RaisePropertyChanged("IncludeNotes");
				}
			}
		}

		public bool IncludeSources
		{
			get { return _includeSources; }
			set
			{
				if (_includeSources != value)
				{
					_includeSources = value;
					RaisePropertyChanged("IncludeSources");
				}
			}
		}

		public bool IncludeMedia
		{
			get { return _includeMedia; }
			set
			{
				if (_includeMedia != value)
				{
					_includeMedia = value;
					RaisePropertyChanged("IncludeMedia");
				}
			}
		}

		public bool IncludeTasks
		{
			get { return _includeTasks; }
			set
			{
				if (_includeTasks != value)
				{
					_includeTasks = value;
					RaisePropertyChanged("IncludeTasks");
				}
			}
		}

		public bool IncludePlaces
		{
			get { return _includePlaces; }
			set
			{
				if (_includePlaces != value)
				{
					_includePlaces = value;
					RaisePropertyChanged("IncludePlaces");
				}
			}
		}

		/// <summary>
		/// Unlike the flags, these two raise no change notification.
		/// </summary>
		public string FindText { get; set; }
		public string ReplaceText { get; set; }

		public BindingList<string> FindMru { get; private set; }
		public BindingList<string> ReplaceMru { get; private set; }
	}
}
