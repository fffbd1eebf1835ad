namespace FTM.Sources
{
	/// <summary>How a source was made, kept in its MasterSource row.</summary>
	public enum SourceType
	{
		/// <summary>A source written free-form (the default).</summary>
		Free = 0,
		/// <summary>A source made from a source template.</summary>
		SourceTemplate = 1
	}
}
