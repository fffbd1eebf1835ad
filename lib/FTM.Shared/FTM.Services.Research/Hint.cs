using System.Windows.Media.Imaging;
using FTM.Shared.Services;

namespace FTM.Services.Research
{
	/// <summary>What a research service found for a person: records about them and trees holding them.</summary>
	public class Hint
	{
		public int RecordCount { get; set; }

		public int TreeCount { get; set; }
	}

	/// <summary>The hints of a person as counts, as the tree view's leaf shows them.</summary>
	public class HintCount : Hint
	{
	}

	/// <summary>The view that asks for hints.</summary>
	public enum HintRequestSource
	{
		FamilyNode
	}

	/// <summary>A research service that gives hints.</summary>
	public interface IHintProvider
	{
		IHintResourceManager ResourceManager { get; }
	}

	/// <summary>The images of a provider's hints.</summary>
	public interface IHintResourceManager
	{
		/// <summary>The leaf showing the counts, in the form of the view that asks; dimmed when offline.</summary>
		BitmapSource GetBitmapSource(HintCount hint, bool connected, HintRequestSource source);
	}
}
