namespace FTM.Shared
{
	/// <summary>The custom colour choice of a colour selector: one colour for a group, four for a four-colour (grandparent lines) group.</summary>
	public enum CustomColorSelectorType
	{
		Group,
		QuadGroupColorSelector
	}
}
