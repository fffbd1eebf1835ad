// Stand-in for WebServiceProxies.FTMSecurity: the program's account sign-in through its web
// service. There is no account server here, so Login signs nobody in and answers false.
namespace WebServiceProxies
{
	public static class FTMSecurity
	{
		/// <summary>Signs the user in to the program's account; false: not signed in.</summary>
		public static bool Login(bool silent)
		{
			return false;
		}
	}
}
