/*
 * Turns a server document-list JSON response into MessageFileBean lists, and converts file
 * metadata for display and for chat message text. parseServerFiles walks the user, org and group
 * document arrays. For each file it derives the name, extension, type code, full path and display
 * size through getFileTypeIntByStr and formatFileSizeByStr. The codes from getFileTypeIntByStr are
 * the keys getFileTypImage uses to pick an icon. A shared-file message is built by
 * formatShareServerFileContent, recognised by isShareServerFileContent and split back into a bean
 * by getServerFileBeanByContent or getLocalFileBeanByContent, all through the two marker
 * constants; every method is static and keeps no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using EvsaNia.Utils;

namespace EvsaNia.Messages
{
    class MessageFileUtils
    {
        private const String TAG = "[EVSANIA]MessageFileUtils";

        /// <summary>
        /// Markers that frame a shared-file message: the size marker starts the text, and the path
        /// marker comes before the path, which runs to the end of the text.
        /// </summary>
        public const String SERVER_FILE_FLAG_SIZE = "E-FILE-SIZE:";
        public const String SERVER_FILE_FLAG_PATH = "E-FILE-PATH:";

        /// <summary>
        /// Returns null when the response is not a JSON object, lacks response.status, or has a
        /// status other than "ok". Otherwise it returns a detail object whose four lists are always
        /// set, though any may be empty. weburl is joined to each file's relative filename to form
        /// file_path.
        /// </summary>
        public static MessageFileDetail parseServerFiles(string response, string weburl)
        {
            
            try
            {
                MessageFileDetail detailObj = new MessageFileDetail();
                List<MessageFileGroup> groups = new List<MessageFileGroup>();

                List<MessageFileBean> documents = new List<MessageFileBean>();
                List<MessageFileBean> orgFiles = new List<MessageFileBean>();
                List<MessageFileBean> groupFiles = new List<MessageFileBean>();

                JObject obj = (JObject)JsonConvert.DeserializeObject(response);
                String status = obj["response"]["status"].ToString();
                if (!status.Equals("ok")) {
                    return null;
                }

                // If documents is missing, dobj is null and each section below fails inside its
                // own try, so the result holds empty lists rather than null.
                JObject dobj = (JObject)obj["response"]["documents"];
                // Each of the three sections has its own try, so an entry that throws stops only
                // its own section: files added before it are kept and the later sections still
                // run.
                try {
                    JArray userDocuments = (JArray)dobj["userDocuments"];
                    for (int i = 0; i < userDocuments.Count; i++)
                    {
                        JObject doc = (JObject)userDocuments[i];
                        MessageFileBean fileObj = new MessageFileBean();
                        // An absent id or user_id becomes -1 and absent text fields become empty
                        // strings, but a present non-numeric id makes int.Parse throw, which ends
                        // the user section.
                        fileObj.id = doc.Property("id") != null ? int.Parse(doc["id"].ToString()) : -1;
                        fileObj.user_id = doc.Property("user_id") != null ? int.Parse(doc["user_id"].ToString()) : -1;
                        fileObj.name = doc.Property("name") != null ? doc["name"].ToString() : "";
                        fileObj.description = doc.Property("description") != null ? doc["description"].ToString() : "";
                        // server_file_kind records the source list: 2 for user documents, 0 for
                        // org documents and 1 for group documents; file_kind 0 marks a server
                        // file.
                        fileObj.file_kind = 0;
                        fileObj.server_file_kind = 2;

                        // Example: filename "/docs/2/report.PDF" gives file_name "report.PDF",
                        // file_type "PDF", type code 1 and file_path weburl + "docs/2/report.PDF".
                        // With no dot, idx_p is -1 and file_type becomes the whole filename, which
                        // maps to -1. An empty filename makes Substring(1) throw, ending the
                        // section.
                        String filename = doc.Property("filename") != null ? doc["filename"].ToString() : "";
                        int idx = filename.LastIndexOf("/");
                        int idx_p = filename.LastIndexOf(".");
                        fileObj.file_name = filename.Substring(idx + 1);
                        fileObj.file_type = filename.Substring(idx_p + 1);
                        fileObj.file_type_int = MessageFileUtils.getFileTypeIntByStr(fileObj.file_type);
                        // Substring(1) drops the first character, the leading slash in the example
                        // above, so the joined path relies on weburl ending with the separator.
                        fileObj.file_path = weburl + filename.Substring(1);

                        // A missing filesize passes an empty string, which formatFileSizeByStr
                        // logs as a parse failure and turns into an empty size.
                        String filesizeStr = doc.Property("filesize") != null ? doc["filesize"].ToString() : "";
                        fileObj.file_size = MessageFileUtils.formatFileSizeByStr(filesizeStr);
                        
                        fileObj.update_time = doc.Property("update_time") != null ? doc["update_time"].ToString() : "";
                        documents.Add(fileObj);
                    }
                }
                catch (Exception ex) {
                    LogUtils.error(TAG, "parseServerFiles failed,user documents, ex " + ex.Message.ToString());
                }

                try
                {
                    JArray orgDocuments = (JArray)dobj["orgDocuments"];
                    for (int i = 0; i < orgDocuments.Count; i++)
                    {
                        JObject doc = (JObject)orgDocuments[i];
                        MessageFileBean fileObj = new MessageFileBean();
                        // Same field rules as the user section, except that org_id is read instead
                        // of user_id.
                        fileObj.id = doc.Property("id") != null ? int.Parse(doc["id"].ToString()) : -1;
                        fileObj.org_id = doc.Property("org_id") != null ? int.Parse(doc["org_id"].ToString()) : -1;
                        fileObj.name = doc.Property("name") != null ? doc["name"].ToString() : "";
                        fileObj.description = doc.Property("description") != null ? doc["description"].ToString() : "";
                        fileObj.file_kind = 0;
                        fileObj.server_file_kind = 0;

                        String filename = doc.Property("filename") != null ? doc["filename"].ToString() : "";
                        int idx = filename.LastIndexOf("/");
                        int idx_p = filename.LastIndexOf(".");
                        fileObj.file_name = filename.Substring(idx + 1);
                        fileObj.file_type = filename.Substring(idx_p + 1);
                        fileObj.file_type_int = MessageFileUtils.getFileTypeIntByStr(fileObj.file_type);
                        fileObj.file_path = weburl + filename.Substring(1);

                        String filesizeStr = doc.Property("filesize") != null ? doc["filesize"].ToString() : "";
                        fileObj.file_size = MessageFileUtils.formatFileSizeByStr(filesizeStr);

                        fileObj.update_time = doc.Property("update_time") != null ? doc["update_time"].ToString() : "";
                        orgFiles.Add(fileObj);
                    }
                }
                catch (Exception ex)
                {
                    LogUtils.error(TAG, "parseServerFiles failed,org documents, ex " + ex.Message.ToString());
                }

                try
                {
                    JArray groupsDocuments = (JArray)dobj["groupsDocuments"];
                    for (int j = 0; j < groupsDocuments.Count; j++)
                    {
                        JObject groupDocument = (JObject)groupsDocuments[j];
                        MessageFileGroup fileGroup = new MessageFileGroup();
                        // Unlike the document fields, group_id and name have no fallback, so a
                        // missing or non-numeric value ends the group section before this group is
                        // added. A group is added before its documents are read, so a group
                        // lacking a documents array stays in group_list while the section stops.
                        fileGroup.group_id = int.Parse(groupDocument["group_id"].ToString());
                        fileGroup.group_name = groupDocument["name"].ToString();
                        groups.Add(fileGroup);

                        JArray docs = (JArray)groupDocument["documents"];
                        for (int i = 0; i < docs.Count; i++)
                        {
                            JObject doc = (JObject)docs[i];
                            MessageFileBean fileObj = new MessageFileBean();
                            fileObj.id = doc.Property("id") != null ? int.Parse(doc["id"].ToString()) : -1;
                            // Each group file keeps the group_id from its own document, or -1, so
                            // group_file_list is one flat list tied to group_list only through
                            // that id.
                            fileObj.group_id = doc.Property("group_id") != null ? int.Parse(doc["group_id"].ToString()) : -1;
                            fileObj.name = doc.Property("name") != null ? doc["name"].ToString() : "";
                            fileObj.description = doc.Property("description") != null ? doc["description"].ToString() : "";
                            fileObj.file_kind = 0;
                            fileObj.server_file_kind = 1;

                            String filename = doc.Property("filename") != null ? doc["filename"].ToString() : "";
                            int idx = filename.LastIndexOf("/");
                            int idx_p = filename.LastIndexOf(".");
                            fileObj.file_name = filename.Substring(idx + 1);
                            fileObj.file_type = filename.Substring(idx_p + 1);
                            fileObj.file_type_int = MessageFileUtils.getFileTypeIntByStr(fileObj.file_type);
                            fileObj.file_path = weburl + filename.Substring(1);

                            String filesizeStr = doc.Property("filesize") != null ? doc["filesize"].ToString() : "";
                            fileObj.file_size = MessageFileUtils.formatFileSizeByStr(filesizeStr);

                            fileObj.update_time = doc.Property("update_time") != null ? doc["update_time"].ToString() : "";
                            groupFiles.Add(fileObj);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogUtils.error(TAG, "parseServerFiles failed,org documents, ex " + ex.Message.ToString());
                }
                detailObj.user_file_list = documents;
                detailObj.org_file_list = orgFiles;
                detailObj.group_list = groups;
                detailObj.group_file_list = groupFiles;
                return detailObj;
            }
            catch (Exception ex)
            {
                LogUtils.error(TAG, "parseServerFiles failed, ex " + ex.Message.ToString());
                
                return null;
            }
        }

        /// <summary>
        /// Treats the input as kilobytes. Values below 1024 get "K"; larger ones are divided once
        /// by 1024 and get "M", both rounded to two places. "512" gives "512K", "1536" gives "1.5M"
        /// and "2097152" gives "2048M". Parsing and printing follow the current culture;
        /// unparseable, empty or null input is logged and yields an empty string.
        /// </summary>
        public static String formatFileSizeByStr(String sizeStr) {
            try {
                double size = double.Parse(sizeStr);

                if (size >= 1024) {
                    double result = size / 1024;
                    double sizeNum = Math.Round(result, 2);
                    return sizeNum.ToString() + "M";
                }

                double _result = Math.Round(size, 2);
                return _result.ToString() + "K";
            }
            catch (Exception ex) {
                LogUtils.error(TAG, "formatFileSizeByStr failed, ex " + ex.Message.ToString());
                return "";
            }
        }

        /// <summary>
        /// Takes a byte count, picks B, K, M or G by the 1024 thresholds, and rounds to two places.
        /// 1023 gives "1023B", 1536 gives "1.5K" and 1048576 gives "1M". 1048575 shows as "1024K"
        /// because rounding happens after the unit is chosen. Negative counts take the byte branch.
        /// </summary>
        public static String formatFileSize(long fileS) {
            String fileSizeString = "";
            if (fileS < 1024) {
                fileSizeString = fileS.ToString() + "B";
            } else if (fileS < 1048576) {
                fileSizeString = (Math.Round(fileS * 1.0 / 1024,2)).ToString() + "K";
            } else if (fileS < 1073741824) {
                fileSizeString = (Math.Round(fileS * 1.0 / 1048576,2)).ToString() + "M";
            } else {
                fileSizeString = (Math.Round(fileS * 1.0 / 1073741824,2)).ToString() + "G";
            }

            return fileSizeString;
        } 

        /// <summary>
        /// Matching is case-insensitive. The codes are 0 for text and source files, 1 pdf, 2
        /// doc/docx, 3 ppt/pptx, 4 xls/xlsx, 5 audio, 6 video, 7 image, 8 apk, 9 archives, and -1
        /// for null, empty or unlisted input.
        /// </summary>
        public static int getFileTypeIntByStr(String typeStr) {
            int fileType = -1;
            if (String.IsNullOrEmpty(typeStr)) {
                return fileType;
            }

            typeStr = typeStr.ToLower();
            // Every dot is removed, not only a leading one, so ".PDF" becomes "pdf" but "tar.gz"
            // becomes "targz" and falls through to -1.
            if (typeStr.IndexOf(".") >= 0) {
                //去掉.
                typeStr = typeStr.Replace(".","");
            }

            // Input made only of dots is empty after removal.
            if (String.IsNullOrEmpty(typeStr)) {
                return fileType;
            }

            switch (typeStr) {
                case "txt":
                case "xml":
                case "html":
                case "c":
                case "cpp":
                case "php":
                case "java":
                    return 0;
                case "pdf":
                    return 1;
                case "doc":
                case "docx":
                    return 2;
                case "ppt":
                case "pptx":
                    return 3;
                case "xls":
                case "xlsx":
                    return 4;
                case "wav":
                case "mp3":
                case "mid":
                case "wma":
                    return 5;
                case "rmvb":
                case "mp4":
                case "3gp":
                    return 6;
                case "jpg":
                case "jpeg":
                case "gif":
                case "bmp":
                case "png":
                    return 7;
                case "apk":
                    return 8;
                case "zip":
                case "tar":
                case "rar":
                    return 9;
            }

            return -1;
        }

        /// <summary>
        /// Builds a new BitmapImage from an application pack resource on each call. Codes -1 and 10
        /// share the generic icon. Any other code outside -1 to 10 returns null, so callers passing
        /// unchecked codes must handle null.
        /// </summary>
        public static BitmapImage getFileTypImage(int file_type) {
            switch (file_type) {
                case -1:
                    return new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_file_type_other.png", UriKind.Absolute));
                case 0:
                    return new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_file_type_txt.png", UriKind.Absolute));
                case 1:
                    return new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_file_type_pdf.png", UriKind.Absolute));
                case 2:
                    return new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_file_type_doc.png", UriKind.Absolute));
                case 3:
                    return new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_file_type_ppt.png", UriKind.Absolute));
                case 4:
                    return new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_file_type_xls.png", UriKind.Absolute));
                case 5:
                    return new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_file_type_voice.png", UriKind.Absolute));
                case 6:
                    return new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_file_type_video.png", UriKind.Absolute));
                case 7:
                    return new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_file_type_image.png", UriKind.Absolute));
                case 8:
                    return new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_file_type_apk.png", UriKind.Absolute));
                case 9:
                    return new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_file_type_zip.png", UriKind.Absolute));
                case 10:
                    return new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_file_type_other.png", UriKind.Absolute));
            }

            return null;
        }

        /// <summary>
        /// Example: filePath "files/a.pdf" and fileSize "1.5M" give "E-FILE-SIZE:1.5M
        /// E-FILE-PATH:files/a.pdf"; the space is trimmed away again when the size is read back.
        /// </summary>
        public static String formatShareServerFileContent(String filePath,String fileSize) {
            return SERVER_FILE_FLAG_SIZE + fileSize + " " + SERVER_FILE_FLAG_PATH + filePath;
        }

        /// <summary>
        /// Checks only that the size marker starts the text and that the path marker appears
        /// somewhere; their order and whether a size or path follows are not checked.
        /// </summary>
        public static bool isShareServerFileContent(String content) {
            if (String.IsNullOrEmpty(content)) {
                return false;
            }

            if (content.StartsWith(SERVER_FILE_FLAG_SIZE) && content.Contains(SERVER_FILE_FLAG_PATH)) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Tracing the example above: the path marker is at index 17, so the size is the 5
        /// characters from index 12, "1.5M " trimmed to "1.5M". The path is "files/a.pdf", the name
        /// "a.pdf" and the type "pdf", with code 1. The size marker is assumed to start the text,
        /// not checked. Without the path marker, idx is -1, Substring throws, and null is returned
        /// after logging.
        /// </summary>
        public static MessageFileBean getServerFileBeanByContent(String content) {
            try
            {
                MessageFileBean fileObj = new MessageFileBean();
                int idx = content.IndexOf(SERVER_FILE_FLAG_PATH);
                String sizeStr = content.Substring(SERVER_FILE_FLAG_SIZE.Length, idx - SERVER_FILE_FLAG_SIZE.Length).Trim();
                String fileUrlPath = content.Substring(idx + SERVER_FILE_FLAG_PATH.Length);
                String fileName = fileUrlPath.Substring(fileUrlPath.LastIndexOf("/") + 1);
                String fileType = fileUrlPath.Substring(fileUrlPath.LastIndexOf(".") + 1);

                fileObj.file_kind = 0;
                fileObj.file_name = fileName;
                fileObj.file_path = fileUrlPath;
                fileObj.file_size = sizeStr;
                fileObj.file_type = fileType;
                fileObj.file_type_int = getFileTypeIntByStr(fileType);

                return fileObj;
            }
            catch (Exception ex) {
                LogUtils.error(TAG,"getServerFileBeanByContent failed, ex : "+ex.Message.ToString());

                return null;
            }
        }

        /// <summary>
        /// Returns everything after the path marker: the whole path, not only its last segment.
        /// Without the marker, idx is -1 and the text from index 11 is returned. Null or shorter
        /// content throws, since nothing is caught here.
        /// </summary>
        public static String getFileName(String content) {
            int idx = content.IndexOf(SERVER_FILE_FLAG_PATH);
            String fileName = content.Substring(idx + SERVER_FILE_FLAG_PATH.Length);

            return fileName;
        }

        /// <summary>
        /// Same split as getServerFileBeanByContent, but file_kind 1 marks the file as local,
        /// file_name holds the full path and file_path is left unset.
        /// </summary>
        public static MessageFileBean getLocalFileBeanByContent(String content) {
            try
            {
                MessageFileBean fileObj = new MessageFileBean();
                int idx = content.IndexOf(SERVER_FILE_FLAG_PATH);
                String sizeStr = content.Substring(SERVER_FILE_FLAG_SIZE.Length, idx - SERVER_FILE_FLAG_SIZE.Length).Trim();
                String filePath = content.Substring(idx + SERVER_FILE_FLAG_PATH.Length);
                String fileType = filePath.Substring(filePath.LastIndexOf(".") + 1);

                fileObj.file_kind = 1;
                fileObj.file_name = filePath;
                fileObj.file_size = sizeStr;
                fileObj.file_type = fileType;
                fileObj.file_type_int = getFileTypeIntByStr(fileType);

                return fileObj;
            }
            catch (Exception ex) {
                LogUtils.error(TAG, "getLocalFileBeanByContent failed, ex : " + ex.Message.ToString());

                return null;
            }
        }

        /// <summary>
        /// Only forward slashes are searched, and idx &lt;= 0 returns null. So "a.txt", "/a.txt"
        /// and backslash paths give null, "dir/a.txt" gives "a.txt", and "dir/" gives an empty
        /// string.
        /// </summary>
        public static String getFileNameByPath(String path) {
            if (String.IsNullOrEmpty(path)) {
                return null;
            }

            int idx = path.LastIndexOf("/");
            if (idx <= 0) {
                return null;
            }

            return path.Substring(idx + 1);
        }
    }
}
