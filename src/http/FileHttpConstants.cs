/*
 * Builds file-storage and head-image addresses from server templates and bases. A download
 * template holds "%@" placeholders: getStorageUrls cuts the template at its last placeholder and
 * fills the rest with a storage kind, and the voice and image helpers then append a user id and a
 * file name.
 */
using System;
namespace EvsaNia.Http
{
    class FileHttpConstants
    {
        public static readonly string VALUE_MSGVOICE = "msgvoice";
        public static readonly string VALUE_MSGIMAGE = "msgimage";

        /// <summary>
        /// A template without "%@" makes LastIndexOf return -1, and Remove then throws. Example:
        /// "h/%@/%@" is cut to "h/%@/", which becomes "h/msgvoice/".
        /// </summary>
        public static string getStorageUrls(string server, string value)
        {
            int lastIndex = server.LastIndexOf("%@");
            server = server.Remove(lastIndex);
            return server.Replace("%@", value);
        }

        public static string getMsgVoiceURLS(string downloadServer, string f_userid, string voiceName)
        {
            string url = FileHttpConstants.getStorageUrls(downloadServer, VALUE_MSGVOICE);
            // Example: template "h/%@/%@", user "u1" and "a.amr" give "h/msgvoice/u1/a.amr".
            return url + f_userid + "/" + voiceName;
        }

        public static string getMsgImageURLS(string downloadServer, string f_userid, string imageName)
        {
            string url = FileHttpConstants.getStorageUrls(downloadServer, VALUE_MSGIMAGE);
            return url + f_userid + "/" + imageName;
        }

        public static string getCompanyUserHeadImage(string webServer, string head_image_url)
        {
            return webServer + head_image_url;
        }

        public static string getUploadHeadImageUrl(string phpServer)
        {
            return phpServer + "UpdateHeadImage";
        }
    }
}
