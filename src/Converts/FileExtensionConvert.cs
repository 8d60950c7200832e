/*
 * Maps a numeric file-type code from a message attachment to the pack URI of the matching icon
 * image for a WPF binding. The value is parsed as an int through its string form. Codes 0 through
 * 9 each select one icon, and any other integer gets the generic 'other' icon. Anything that fails
 * to parse yields an empty string.
 */
using System;
using System.Windows.Data;

namespace EvsaNia.Converts
{
    /// <summary>
    /// message传入的附件信息转换为显示相应的Icon
    /// </summary>
    [ValueConversion(typeof(int), typeof(string))]
    public class FileExtensionConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            // A null value makes ToString throw, and a non-numeric string makes int.Parse throw;
            // both land in the catch below and produce an empty string instead of an icon path.
            try
            {

                int fileExtension = int.Parse(value.ToString());
                string src = "";
                switch (fileExtension)
                {
                    case 2:
                        src = "/EvsaNia;component/Resources/images/icon_file_type_doc.png";
                        break;
                    case 0:
                        src = "/EvsaNia;component/Resources/images/icon_file_type_txt.png";
                        break;
                    case 1:
                        src = "/EvsaNia;component/Resources/images/icon_file_type_pdf.png";
                        break;
                    case 3:
                        src = "/EvsaNia;component/Resources/images/icon_file_type_ppt.png";
                        break;
                    case 4:
                        src = "/EvsaNia;component/Resources/images/icon_file_type_xls.png";
                        break;
                    case 5:
                        src = "/EvsaNia;component/Resources/images/icon_file_type_voice.png";
                        break;
                    case 6:
                        src = "/EvsaNia;component/Resources/images/icon_file_type_video.png";
                        break;
                    case 7:
                        src = "/EvsaNia;component/Resources/images/icon_file_type_image.png";
                        break;
                    case 8:
                        src = "/EvsaNia;component/Resources/images/icon_file_type_apk.png";
                        break;
                    case 9:
                        src = "/EvsaNia;component/Resources/images/icon_file_type_zip.png";
                        break;
                    // Well-formed codes outside 0 to 9, such as 10 or -1, fall here, so they still
                    // show an icon.
                    default:
                        src = "/EvsaNia;component/Resources/images/icon_file_type_other.png";
                        break;
                }


                return src;

            }
            catch (Exception)
            {

                return "";
            }


        }

        /// <summary>
        /// Conversion is one-way; a two-way binding that writes back gets a NotSupportedException.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

}
