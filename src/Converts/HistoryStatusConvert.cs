using System;
using System.Windows;
using System.Windows.Data;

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

            try
            {

                int status = int.Parse(value.ToString());
                string tags = string.Empty;

                switch (status)
                {
                    case 11103:
                        tags = Application.Current.TryFindResource("call_log_type_video_in") as string;
                        break;
                    case 11105:
                        tags = Application.Current.TryFindResource("call_log_type_video_miss") as string;
                        break;
                    case 11104:
                        tags = Application.Current.TryFindResource("call_log_type_video_out") as string;
                        break;
                    case 11100:
                        tags = Application.Current.TryFindResource("call_log_type_voice_in") as string;
                        break;
                    case 11102:
                        tags = Application.Current.TryFindResource("call_log_type_voice_miss") as string;
                        break;
                    case 11101:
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
