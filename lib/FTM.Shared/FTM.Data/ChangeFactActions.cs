namespace FTM.Data
{
	/// <summary>How a bulk change moves a fact's place and description.</summary>
	public enum ChangeFactMoveDataAction
	{
		None,
		MovePlaceToDescription,
		MoveDescriptionToPlace,
		SwapPlaceAndDescription
	}

	/// <summary>How a bulk change sets a fact's private mark.</summary>
	public enum ChangeFactPrivateAction
	{
		None,
		SetPrivate,
		SetNotPrivate
	}
}
