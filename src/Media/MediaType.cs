/*
 * Defines the window-type code that MediaElementWindow checks on close.
 */
namespace EvsaNia.Media
{
    class MediaType
    {
		public const int ALARM_VIDEO_WINDOW_TYPE = 0;
    }
}
