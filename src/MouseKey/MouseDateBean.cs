/*
 * Carries one mouse event from MouseHook's callback into JSON.
 */
namespace EvsaNia.MouseKey
{
    /// <summary>
    /// 鼠标操作数据类
    /// </summary>
    internal class MouseDateBean
    {
        public int button_type { get; set; }
        public int event_type { get; set; }
        public int width { get; set; }
        public int height { get; set; }
        public int pos_x { get; set; }
        public int pos_y { get; set; }
        public int dw_data { get; set; }
    }
}
