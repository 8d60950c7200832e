/*
 * Turns a bound priority value into the image ContactsUtils.getHsPriorityImage picks for its
 * string form, for use in one-way WPF bindings.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Windows;

using EvsaNia.Contacts;

namespace EvsaNia.Converts
{
    [ValueConversion(typeof(int), typeof(BitmapImage))]  
    class HsticketPriorityConvert : System.Windows.Data.IValueConverter
    {
      
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) 
        {
            // Only ToString is used, so an int 3 is looked up as "3"; a null value throws here.
            string priority = value.ToString();
            return ContactsUtils.getHsPriorityImage(priority);
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Images cannot be mapped back to a priority.
            throw new NotSupportedException(); 
        }
    }
}
