using System.Runtime.InteropServices;

namespace EvsaNia.Utils
{
    /// <summary>
    /// Keeps the computer (and, if asked, the screen) awake while a call rings.
    /// </summary>
    static class SystemSleepUtils
    {
        private const uint ES_SYSTEM_REQUIRED = 0x00000001;
        private const uint ES_DISPLAY_REQUIRED = 0x00000002;
        private const uint ES_CONTINUOUS = 0x80000000;

        [DllImport("kernel32.dll")]
        private static extern uint SetThreadExecutionState(uint esFlags);

        public static void PreventSleep(bool includeDisplay)
        {
            SetThreadExecutionState(ES_CONTINUOUS | ES_SYSTEM_REQUIRED | (includeDisplay ? ES_DISPLAY_REQUIRED : 0));
        }

        public static void RestoreSleep()
        {
            SetThreadExecutionState(ES_CONTINUOUS);
        }
    }
}
