/*
 * Event codes MouseHook sends; None is never forwarded.
 */
namespace EvsaNia.MouseKey
{
    public class MouseEventType
    {
        public const int None = 0;
        public const int MouseDown = 1;
        public const int MouseUp = 2;
        public const int DoubleClick = 3;
        public const int MouseWheel = 4;
        public const int MouseMove = 5;
    }
}
