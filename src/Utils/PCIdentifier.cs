using System;
using System.Management;

namespace EvsaNia.Utils
{
    /// <summary>
    /// Identifies this computer in the "logged in elsewhere" notice: the board UUID, or the
    /// machine name where it can't be read.
    /// </summary>
    class PCIdentifier
    {
        private const string TAG = "[CYLANEX]PCIdentifier";

        public static string getPCIdentifier()
        {
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT UUID FROM Win32_ComputerSystemProduct"))
                {
                    foreach (ManagementObject mo in searcher.Get())
                    {
                        return mo["UUID"].ToString();
                    }
                }
            }
            catch (Exception e)
            {
                CylanexConstants.showLog(TAG, "getPCIdentifier failed, ex : " + e.Message);
            }
            return Environment.MachineName;
        }
    }
}
