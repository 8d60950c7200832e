/*
 * Holds one status string along with display texts for the available, on-break and logged-out
 * states, and their selection indexes 0, 1 and 2.
 */
namespace EvsaNia.Lanvolio
{
    public class LanvolioBean
    {
        public static readonly string AVAILABLE = "Available";
        public static readonly string LOGGEDOUT = "Logged Out";
        public static readonly string ONBREAK = "On Break";

        public static readonly int STATUS_SELECT_AVAILABLE = 0;
        public static readonly int STATUS_SELECT_ONBREAK = 1;
        public static readonly int STATUS_SELECT_LOGGEDOUT = 2;

        public string status { get; set; }
    }
}
