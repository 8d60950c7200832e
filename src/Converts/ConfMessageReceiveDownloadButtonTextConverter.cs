/*
 * Chooses the caption for a received file's button. It shows a download-and-save label while no
 * file name is known, and a save-as label once a non-empty name string is bound.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace EvsaNia.Converts
{
    [ValueConversion(typeof(String), typeof(String))]
    public class ConfMessageReceiveDownloadButtonTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // FindResource, unlike TryFindResource, throws when the key is missing. This null
            // branch sits outside the try, so such an error goes to the caller.
            if (value == null)
            {
                return Application.Current.FindResource("download_and_save") as string;
            }
            else
            {
                try
                {
                    // A non-string value becomes null under the as cast, so it also gets the
                    // download label.
                    string filename = value as string;
                    if (string.IsNullOrEmpty(filename))
                    {
                        return Application.Current.FindResource("download_and_save") as string;
                    }
                    else
                    {
                        return Application.Current.FindResource("save_as") as string;
                    }
                }
                catch (Exception ex)
                {
                    // On failure, the exception message is logged and the download label is
                    // requested again as the fallback.
                    CylanexConstants.showLog("MessageReceiveDownloadButtonTextConverter failed, ex : " + ex.Message.ToString());
                    return Application.Current.FindResource("download_and_save") as string;
                }
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
