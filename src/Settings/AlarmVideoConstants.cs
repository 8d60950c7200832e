/*
 * Holds a shared constant, DEFAULT_LIMIT, set to 20.
 */
namespace EvsaNia.Settings
{
    class AlarmVideoConstants
    {
        //每页显示的item数
        public const int DEFAULT_LIMIT = 20; 
    }
}
