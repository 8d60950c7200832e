using System;
using System.Diagnostics;

namespace EvsaNia.Utils
{
    /// <summary>
    /// Starts the camera monitor program that sits beside the app; its arguments are an
    /// ExternalProcessType command line.
    /// </summary>
    class ProcessExternal
    {
        private const string TAG = "[CYLANEX]ProcessExternal";
        public static readonly string MONITOR_PROCESS_NAME = "CylanexMonitor";

        public static bool IsOpen_monitor_process()
        {
            return Process.GetProcessesByName(MONITOR_PROCESS_NAME).Length > 0;
        }

        public static void startProcess(object arguments)
        {
            try
            {
                Process process = new Process();
                process.StartInfo.FileName = AppDomain.CurrentDomain.BaseDirectory + MONITOR_PROCESS_NAME + ".exe";
                process.StartInfo.Arguments = arguments as string;
                process.StartInfo.UseShellExecute = false;
                process.Start();
                process.WaitForExit();
            }
            catch (Exception e)
            {
                CylanexConstants.showLog(TAG, "startProcess failed, ex : " + e.Message);
            }
        }
    }
}
