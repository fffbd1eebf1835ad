/*
 * On Windows 7, reads the Internet Explorer version from the registry and, when its minor part is
 * below 11, shows a modal prompt. If the user accepts, a download page is opened. While the prompt
 * is up, any open splash window is taken out of topmost and then restored, each change invoked on
 * the splash window's thread. Every exception in the check is swallowed, so the method never
 * throws to its caller.
 */
using System;
using System.Windows.Forms;
using FTM.Shared;
using FTM.UI.Controls;
using Microsoft.Win32;
using MyFamily.Shared.LocationConfiguration;


namespace FTM.UI.Common.RequiredSoftwareChecker
{
    public class RequiredSoftwareChecker
    {
        public static void CheckIE11forWin7()
        {
            try
            {
                OperatingSystem osVersion = Environment.OSVersion;
                //if it is the windows 7
                if (osVersion.Version.Major == 6 && osVersion.Version.Minor == 1)
                {
                    //get the minor version of ie
                    Version ieVersion = new Version(Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Internet Explorer", "Version", "0").ToString());
                    // If the key is missing, GetValue returns null and ToString throws. The "0"
                    // fallback has one component, so new Version throws. Both cases end silently
                    // in the catch.
                    if (ieVersion.Minor < 11)
                    {
                        using (IE11requried ShowForm = new IE11requried())
                        {
                            SplashForm splashForm = FTMApplicationContext.Instance.SplashWindow?.Target as SplashForm;

                            if (splashForm != null && !splashForm.IsFormClosed)
                            {
                                splashForm.Invoke((Action) (() => {
			                        splashForm.TopMost = false;
		                        }));
                            }

                            DialogResult dialogResult = ShowForm.ShowDialog();

                            if (splashForm != null && !splashForm.IsFormClosed)
                            {
                                splashForm.Invoke((Action) (() => {
			                        splashForm.TopMost = true;
		                        }));
                            }

                            if (dialogResult == DialogResult.OK)
                            {
                                Utils.OpenUrlInBrowser(LocationProvider.Current.DownlodadIE11URL.AbsoluteUri);
                            }
                        }
                    }
                }
            }
            catch {
                     
            }
        }
    }

}
