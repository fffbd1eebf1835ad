// Stand-in: the FamilySearch sign-in of the web service client. FamilySearch is a remote service
// that can't be reached here, so no one is signed in to it.
namespace WebServiceProxies.FamilySearch
{
	public static class FamilySearchSecurity
	{
		public static bool IsLoggedIn => false;
	}
}
