namespace EvsaNia.Call
{
    /// <summary>
    /// Commands that MonitorControlWindow sends to a monitored device in MessageJSONBean.command.
    /// </summary>
    public static class RemoteControlCommand
    {
        public const string DIGIT_0 = "digit_0";
        public const string DIGIT_1 = "digit_1";
        public const string DIGIT_2 = "digit_2";
        public const string DIGIT_3 = "digit_3";
        public const string DIGIT_4 = "digit_4";
        public const string DIGIT_5 = "digit_5";
        public const string DIGIT_6 = "digit_6";
        public const string DIGIT_7 = "digit_7";
        public const string DIGIT_8 = "digit_8";
        public const string DIGIT_9 = "digit_9";
        public const string DIGIT_STAR = "digit_star";
        public const string DIGIT_POUND = "digit_pound";

        public const string BACK = "back";
        public const string STOP_CONF = "stop_conf";
        public const string MUTE = "mute";
        public const string UNMUTE = "unmute";
        public const string VOLUME_UP = "volume_up";
        public const string VOLUME_DOWN = "volume_down";
        public const string CMD_OK = "ok";
        public const string MOVE_UP = "move_up";
        public const string MOVE_DOWN = "move_down";
        public const string MOVE_LEFT = "move_left";
        public const string MOVE_RIGHT = "move_right";

        public const string LAYOUT_0 = "layout_0";
        public const string LAYOUT_1 = "layout_1";
        public const string LAYOUT_2 = "layout_2";
        public const string LAYOUT_3 = "layout_3";
        public const string LAYOUT_4 = "layout_4";
        public const string LAYOUT_5 = "layout_5";
        public const string LAYOUT_6 = "layout_6";
        public const string LAYOUT_7 = "layout_7";
    }
}
