/*
 * Supplies the app's display name and executable path, and switches starting at logon on or off
 * through the current user's Run registry key. getAppName chooses a name from feature flags in
 * CylanexConstants. selfRunning takes a name and path, such as these two, and adds or removes a
 * Run value with that name.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Animation;
using Microsoft.Win32;

namespace EvsaNia.Utils
{
    class AppSetting
    {
        public static string getAppName()
        {
            string app = string.Empty;
            // The flags are tested in this order, so video-only wins over the others; if none is
            // set, the result is the empty string.
            if (CylanexConstants.SIPMLE_VIDEO_ONLY)
            {
                app = FileUtils.IXSAVOCALL;
            }
            else if (CylanexConstants.VIDEO_OPEN)
            {
                if (CylanexConstants.SUPPORT_CYLANEX_PHONE_EN)
                    app = FileUtils.EASIIOPHONEEN;
                else
                    app = FileUtils.EASIIOPHONECH;
            }
            else if (CylanexConstants.SIPMLE_AUDIO_ONLY)
            {
                app = FileUtils.EASIIOAUDIO;
            }
            return app;
        }

        public static string getAppPath()
        {
            // Joins the base directory with the assembly name and ".exe", so this matches the real
            // file only when the executable carries the assembly's name.
            return AppDomain.CurrentDomain.BaseDirectory + System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ".exe";
        }


        //true: start, false: stop
        public static void selfRunning(bool isStart, string appName, string appPath)
        {
            RegistryKey reg = null;
            try
            {
                bool isExist = false;
                // Opened writable because values may be set or deleted; the key is created when it
                // is missing.
                reg = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
                if (reg == null)
                {
                    reg = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run");
                }

                string[] valueNames = reg.GetValueNames();
                foreach (string string_value in valueNames)
                {
                    // Names are compared ignoring case, so an existing entry that differs only in
                    // case counts as present.
                    if (string_value.ToUpper() == appName.ToUpper())
                    {
                        isExist = true;
                        break;
                    }
                }
                // When the entry already matches the requested state, nothing is written, so an
                // existing entry keeps its old path even if appPath differs.
                if (isExist && isStart)
                    return;
                if (!isExist && !isStart)
                    return;

                if (!isExist && isStart)
                {
                    reg.SetValue(appName, appPath);
                    reg.Close();
                }
                else if (isExist && !isStart)
                {
                    reg.DeleteValue(appName);
                    reg.Close();
                }
            }
            catch (System.Exception Exp)
            {
                // Registry failures are logged and not rethrown, so callers cannot tell whether
                // the change happened.
                CylanexConstants.showLog("selfRunning, ex: " + Exp.Message.ToString());
            }
            finally
            {
                if (reg != null)
                    reg.Close();
            }
        }
    }
}
