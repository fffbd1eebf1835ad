using System;

namespace MyFamily.Shared.Source
{
	/// <summary>The flags of a citation (ICitation.Info), kept in the citation's row.</summary>
	[Flags]
	public enum CitationInfoBits
	{
		None = 0,
		/// <summary>The citation gives just facts: find and replace leaves its footnote alone.</summary>
		JustFacts = 1,
		/// <summary>The citation was made from a sharpened source record.</summary>
		HasSharpenedRecord = 2,
		/// <summary>The citation was made from an Evidence Explained template record.</summary>
		HasEvidenceExplainedRecord = 4
	}
}
