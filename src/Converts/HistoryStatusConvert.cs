/*
 * Turns a call-history status code into a localized label for display. The value is parsed to an
 * int and matched against six MessageType call constants, covering video and voice calls that are
 * incoming, missed or outgoing. The label is read from application resources by key.
 */
using System;
using System.Windows;
using System.Windows.Data;
using EvsaNia.Messages;

namespace EvsaNia.Converts
{
    /// <summary>
    /// 呼叫类型，
    /// </summary>
    [ValueConversion(typeof(string), typeof(string))]
    public class HistoryStatusConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            // Parse failures and a null value are caught and become an empty string.
            try
            {

                int status = int.Parse(value.ToString());
                // Statuses that match none of the cases leave this as string.Empty, so non-call
                // messages show no label.
                string tags = string.Empty;

                switch (status)
                {
                    case MessageType.MSG_VIDEO_CALL_IN:
                        // TryFindResource returns null when the key is absent, and the as-cast
                        // gives null for a resource that is not a string, so the result can be
                        // null rather than empty.
                        tags = Application.Current.TryFindResource("call_log_type_video_in") as string;
                        break;
                    case MessageType.MSG_VIDEO_CALL_MISSED:
                        tags = Application.Current.TryFindResource("call_log_type_video_miss") as string;
                        break;
                    case MessageType.MSG_VIDEO_CALL_OUT:
                        tags = Application.Current.TryFindResource("call_log_type_video_out") as string;
                        break;
                    case MessageType.MSG_VOICE_CALL_IN:
                        tags = Application.Current.TryFindResource("call_log_type_voice_in") as string;
                        break;
                    case MessageType.MSG_VOICE_CALL_MISSED:
                        tags = Application.Current.TryFindResource("call_log_type_voice_miss") as string;
                        break;
                    case MessageType.MSG_VOICE_CALL_OUT:
                        tags = Application.Current.TryFindResource("call_log_type_voice_out") as string;
                        break;

                }

                return tags;


            }
            catch (Exception)
            {

                return "";
            }


        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
