using System.IO;

namespace FTM.Services.CommonUI
{
	public static class PersonProfilesUtil
	{
		/// <summary>The file of a person's profile picture: PersonProfiles\&lt;id&gt;.png in the given folder,
		/// or in the program's user settings folder when none is given.</summary>
		public static string ConstructMediaPath(long personId, string folder)
			=> Path.Combine(folder ?? FTM.Shared.Utils.GetAppUserSettingsRootPath(), "PersonProfiles", personId + ".png");
	}
}
