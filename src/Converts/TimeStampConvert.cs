using System;
using System.Windows.Data;

using EvsaNia.Messages;

namespace EvsaNia.Converts
{
    /// <summary>
    /// A stored message time (FileTime, or milliseconds since 1970) as a local date and time
    /// </summary>
    [ValueConversion(typeof(long), typeof(string))]
    public class TimeStampConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                long time = long.Parse(value.ToString());
                return MessageUtils.getDateTimeByTimeSpan(time).ToString();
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
