using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;

namespace com.zenmetor.shared
{
    /// <summary>
    /// The device core: leaving the app, opening a URL outside it, and what the device and
    /// platform are. The device here is the machine the game runs on.
    /// </summary>
    public class ICCore
    {
        private static ICCore s_instance;

        public static ICCore GetInstance()
        {
            if (s_instance == null)
            {
                s_instance = new ICCore();
            }
            return s_instance;
        }

        /// <summary>
        /// Ends the game the way the applet ends: XNA's Game.Exit, which raises OnExiting.
        /// </summary>
        public void ExitApp()
        {
            CApplet.GetInstance().Exit();
        }

        /// <summary>
        /// Opens the URL in the system's browser, as the phone's browser task did.
        /// </summary>
        public void LaunchURL(string url)
        {
            try
            {
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch (System.ComponentModel.Win32Exception)
            {
                // No browser or URL opener is installed on this machine.
            }
        }

        /// <summary>
        /// The device language ("en"), of the UI culture: CGameApp.OnInit sets the thread's culture to
        /// the invariant one. A string argument cannot be filled in, so the answer is the return value.
        /// </summary>
        public string DetectLanguage(string locale)
        {
            return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
        }

        /// <summary>
        /// The device region ("US"), or "" when the culture names none.
        /// </summary>
        public string DetectLocale(string locale)
        {
            string name = CultureInfo.CurrentUICulture.Name;
            int dash = name.LastIndexOf('-');
            return dash < 0 ? "" : name.Substring(dash + 1);
        }

        /// <summary>
        /// A stable id of this device: the hash of the machine's name, as 8 hex digits.
        /// </summary>
        public static string GetDeviceIdentifier()
        {
            return CHandleFactory.CreateHashKey(Environment.MachineName).ToString("x8");
        }

        public static string GetPlatformIdentifier()
        {
            return RuntimeInformation.OSDescription;
        }

        public static string GetPlatformName()
        {
            return Environment.OSVersion.Platform.ToString();
        }

        public static string GetPlatformVersion()
        {
            return Environment.OSVersion.Version.ToString();
        }
    }
}
