namespace FTM.Shared.Navigation
{
	/// <summary>How a node of the tree view stands: a person, the selected person, or an empty place to add one.</summary>
	public enum SelectionState
	{
		None,
		Selected,
		AddNewNode
	}
}
