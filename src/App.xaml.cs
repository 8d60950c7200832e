/*
 * Starts the WPF application. The constructor hooks an app-wide handler that logs any unhandled
 * exception with a localized prefix. Startup then reads an optional meeting key from the first
 * launch argument, merges the English or Chinese resource dictionary chosen by
 * SUPPORT_CYLANEX_PHONE_EN, and opens LoginScreen.xaml. The crash handler resolves its prefix
 * through Application.Current, so it depends on the dictionary merged during startup.
 */
using System;
using System.Diagnostics;
using System.Windows;
using EvsaNia.Utils;
using static EvsaNia.PJSIPFunc;
using System.Security.Principal;
using System.Reflection;
namespace EvsaNia
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {

        public App()
        {
            if (CylanexConstants.SUPPORT_CYLANEX_PHONE_EN)
            {

            }
            else
            {

            }
            System.AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
        }
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // FindResource throws if app_Exception is not in the merged dictionaries, so this
            // handler relies on OnStartup having loaded one of them.
            string str = Application.Current.FindResource("app_Exception") as string + e.ExceptionObject.ToString();
            CylanexConstants.showLog(str);
        }
        /// <summary>
        /// 以管理员运行启动
        /// </summary>
        private void CheckAdministrator()
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            bool runAsAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
            // When the current Windows identity is not in the Administrators role, the executable
            // is relaunched through the shell with the runas verb, which asks Windows for
            // elevation.
            if (!runAsAdmin)
            {
                var processInfo = new ProcessStartInfo(Assembly.GetExecutingAssembly().CodeBase);
                processInfo.UseShellExecute = true;
                processInfo.Verb = "runas";
                try
                {
                    Process.Start(processInfo);
                }
                catch (Exception)
                {
                }
                // The exit runs even when Process.Start throws, for example when the elevation
                // prompt is declined, because the catch above ignores the error.
                Environment.Exit(0);
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            try
            {
                Console.WriteLine("on start up");
                if (e.Args.Length > 0 && true)
                {
                    var en = e.Args[0];
                    if (en.StartsWith("cylanex"))
                    {
                        // Takes the nine characters right after the first "cid=", so
                        // "cylanex:cid=123456789" gives the key "123456789". If "cid=" is absent,
                        // no key is stored. A tail shorter
                        // than nine characters throws ArgumentOutOfRangeException, which the catch
                        // below shows.
                        int cidIndex = en.IndexOf("cid=");
                        if (cidIndex >= 0)
                        {
                            CylanexConfig.setTemporaryMeetingkey(en.Substring(cidIndex + 4, 9));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Startup continues after the message box, so a bad launch argument does not stop
                // the resources from loading or the login screen from opening.
                MessageBox.Show(ex.Message.ToString());
            }

            // The dictionary is added to the application resources, so its localized strings
            // resolve in every window opened afterwards.
            if (CylanexConstants.SUPPORT_CYLANEX_PHONE_EN)
            {

                var globalStyle = new ResourceDictionary();
                globalStyle.Source = new Uri(@"pack://application:,,,/Resources/CylanexResources.xaml");
                Application.Current.Resources.MergedDictionaries.Add(globalStyle);
            }
            else
            {

                var globalStyle = new ResourceDictionary();
                globalStyle.Source = new Uri(@"pack://application:,,,/Resources/CylanexResources.zh-CN-cylanex.xaml");
                Application.Current.Resources.MergedDictionaries.Add(globalStyle);
            }
            // Setting StartupUri here still takes effect, because WPF opens that window only after
            // startup handling finishes.
            this.StartupUri = new System.Uri("LoginScreen.xaml", System.UriKind.RelativeOrAbsolute);
        }
    }
}
