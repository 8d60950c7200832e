/*
 * One key event: a KeyEventType value and a modifier-combined key code.
 */
namespace EvsaNia.MouseKey
{
    /// <summary>
    /// 键盘操作数据类
    /// </summary>
    internal class KeyboardDataBean
    {
        public int keyevent_type { get; set; }
        public int key_code { get; set; }
    }
}
