namespace MyFamily.Shared.Interfaces
{
	/// <summary>What a cache lets go of when flushed.</summary>
	public enum FlushOption
	{
		All
	}

	/// <summary>A manager that keeps records it has read; the tree's managers here read each record from the file and keep none.</summary>
	public interface ICaching
	{
		void FlushCache(FlushOption option);
	}
}
