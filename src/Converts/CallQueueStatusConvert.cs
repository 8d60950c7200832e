/*
 * Turns an agent status string from a binding into the localized label stored in the application
 * resources under a matching key, for display only. Only four exact, case-sensitive status strings
 * are recognised; any other text gives an empty string.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace EvsaNia.Converts
{
    [ValueConversion(typeof(string), typeof(string))]
    public class CallQueueStatusConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // A null value makes ToString throw, and the empty catch turns that into the
                // empty-string result. A missing or non-string resource gives null instead.
                switch (value.ToString())
                {
                    case "Logged Out":
                        return Application.Current.TryFindResource("CallQueue_Status_Logged_Out") as string;

                    case "Available":
                        return Application.Current.TryFindResource("CallQueue_Status_Available") as string;

                    case "On Break":
                        return Application.Current.TryFindResource("CallQueue_Status_On_Break") as string;

                    case "Available (On Demand)":
                        return Application.Current.TryFindResource("CallQueue_Status_Available_On_Demand") as string;
                }


            }
            catch (Exception) { }

            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
