/*
 * Integer codes 0 and 1 for incoming-call and alarm-location web types.
 */
namespace EvsaNia.Web
{
    class WebTypes
    {
        public const int WEB_INCOMING_CALL = 0;
        public const int WEB_ALARM_LOCATION = 1;
    }
}
