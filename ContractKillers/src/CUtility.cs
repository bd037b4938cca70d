/*
 * Static helpers for version and timestamp text and for reading strings from the shared resource
 * manager. Both GetString overloads start from empty text and call AppendString, which creates the
 * resource by id, appends its text if there is any, and then releases it. The key-registration
 * methods and GetPropertieString have empty bodies.
 */
using System;

using com.zenmetor.shared;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
public class CUtility
    {
        //
        // Properties
        //
        
        internal static string kszAppTimestampFormat = "\n\n\n\n\n\n$Name: TEMPLATE_20100812-1158_N_V_2_0_26 $\n%s %s";
        /// <summary>
        /// These two are evaluated when the class's static fields are first initialized, so they
        /// hold the date and time of that moment at run time.
        /// </summary>
        internal static string kszAppBuildDate = System.DateTime.Now.Date.ToString();
        internal static string kszAppBuildTime = System.DateTime.Now.TimeOfDay.ToString();
        
        private static int VERSION_MAJOR = 1;
        private static int VERSION_MINOR = 2;
        private static int VERSION_MICRO = 3;
        
        
        //
        // Public functions
        //
        
        
        public static void GetVersionString(ref string @out)
        {
            // Gives "1.2.3" from the three fields.
            @out = VERSION_MAJOR + "." + VERSION_MINOR + "." + VERSION_MICRO;
        }

        public static void GetTimestampString(ref string @out)
        {
            // Writes the header text directly instead of reading kszAppTimestampFormat, then
            // appends the date and the time separated by one space.
            @out = "\n\n\n\n\n\n$Name: TEMPLATE_20100812-1158_N_V_2_0_26 $\n" + kszAppBuildDate + " " + kszAppBuildTime;
        }

        public static void GetPropertieString(ref string @out)
        {
        }

        public static void GetString(ref string @out, string id)
        {
            @out = "";
            AppendString(ref @out, id);
        }

        public static string GetString(string id)
        {
            string @out = "";
            AppendString(ref @out, id);
            return @out;
        }

        public static void AppendString(ref string @out, string id)
        {
		    CResourceManager Rmgr = com.zenmetor.shared.CApp.GetResourceManager();
		    CResource Rstr = null;
		    Rmgr.CreateResource(id, out Rstr);
		    // If no resource is created, @out stays unchanged and nothing is released.
		    if (Rstr != null)
		    {
                // The resource data is cast to string; a null payload adds nothing, but the
                // resource is still released.
                string s = (string)Rstr.GetData();
                if (s != null)
                {
                    @out = @out + s;
                }
			    Rmgr.ReleaseResource(id);
		    }
        }

        public static void RegisterUIKeys() { }
        public static void RegisterUISoftkeys() { }
        public static void RegisterGameKeys() { }
        public static void UnregisterUIKeys() { }
        public static void UnregisterUISoftkeys() { }
        public static void UnregisterGameKeys() { }
    }
