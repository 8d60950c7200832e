/*
 * Returns the fourth '|'-separated field of a camera's full name; fewer than four fields throws.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace EvsaNia.Settings
{
    class CameraPreviewUtils
    {
        public static String camerafullnametoRtsp(String camerafullname)
        {
            String[] str_all = camerafullname.Split('|');
            return str_all[3];
        }
    }
}
