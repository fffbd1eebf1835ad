using System.Collections.ObjectModel;

namespace FTM.Shared
{
	/// <summary>An observable collection that views bind to and that is refilled in place.</summary>
	public class ObservableCollectionEx<T> : ObservableCollection<T>
	{
	}
}
