namespace FTM.UI.Common
{
	/// <summary>
	/// The outline of a TabButton: a long tab (the default), a tab along the bottom of a panel, or
	/// one on its side.
	/// </summary>
	public enum ButtonLayoutType
	{
		LongNormal,
		Bottom,
		Side
	}
}
