namespace MyFamily.Shared
{
	public static class DateExtensions
	{
		/// <summary>Lets go of dates kept from reading the tree. Dates are read from their text each time here (DateAuthority), so none are kept.</summary>
		public static void ClearDateHash()
		{
		}
	}
}
