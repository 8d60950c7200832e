/*
 * Holds the metadata of one shared document and sorts files into kind codes by their extension.
 * The FILE_TYPE constants give the org, group or user level and the FILE_KIND constants give the
 * kind codes. filekind maps an extension to one of the kinds from -1 to 9 and never returns -3 or
 * -2. Only isdownload and downloadprecent raise PropertyChanged, so a bound view updates live for
 * those two while the other properties change silently.
 */
using System.ComponentModel;
using System.IO;
namespace EvsaNia.Settings
{
    class DocumentBean : INotifyPropertyChanged
    {
        /// <summary>
        /// 部门级
        /// </summary>
        public const int FILE_TYPE_ORG = 0;
        /// <summary>
        /// 部门组级
        /// </summary>
        public const int FILE_TYPE_GROUP = 1;
        /// <summary>
        /// 用户级
        /// </summary>
        public const int FILE_TYPE_USER = 2;

        /// <summary>
        /// 主动退出
        /// </summary>
        public const int FILE_KIND_BACK = -3;
        /// <summary>
        /// 增加文件夹
        /// </summary>
        public const int FILE_KIND_FOLDER = -2;
        /// <summary>
        /// 其它类型
        /// </summary>
        public const int FILE_KIND_OTHER = -1;
        /// <summary>
        /// 文本
        /// </summary>
        public const int FILE_KIND_TXT = 0;
        /// <summary>
        /// pdf
        /// </summary>
        public const int FILE_KIND_PDF = 1;
        /// <summary>
        /// word文档
        /// </summary>
        public const int FILE_KIND_DOC = 2;
        /// <summary>
        /// ppt
        /// </summary>
        public const int FILE_KIND_PPT = 3;
        /// <summary>
        /// excel
        /// </summary>
        public const int FILE_KIND_EXCEL = 4;
        /// <summary>
        /// 语音格式的
        /// </summary>
        public const int FILE_KIND_VOICE = 5;
        /// <summary>
        /// 视频格式的
        /// </summary>
        public const int FILE_KIND_VIDEO = 6;
        /// <summary>
        /// 图片格式
        /// </summary>
        public const int FILE_KIND_IMAGE = 7;
        /// <summary>
        /// apk安装包
        /// </summary>
        public const int FILE_KIND_APK = 8;
        /// <summary>
        /// zip压缩包
        /// </summary>
        public const int FILE_KIND_ZIP = 9;

        /// <summary>
        /// 根据对应的后缀找出它是什么类型的文档
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static int filekind(string filename)
        {
            string extension = string.Empty;
            // Path.GetExtension keeps the leading dot and returns only the last suffix, so
            // "report.v2.docx" gives ".docx" and maps to FILE_KIND_DOC; a null name gives null,
            // which falls to default.
            extension = System.IO.Path.GetExtension(filename);
            // The starting -1 equals FILE_KIND_OTHER, and every branch replaces it.
            int result = -1;
            // The match is case-sensitive: "PHOTO.JPG" yields ".JPG", which matches no case and
            // returns FILE_KIND_OTHER.
            switch (extension)
            {
                case ".docx":
                case ".doc":
                    result = FILE_KIND_DOC;
                    break;
                // Source and markup files such as .xml, .html, .c or .java count as plain text.
                case ".txt":
                case ".xml":
                case ".html":
                case ".c":
                case ".cpp":
                case ".php":
                case ".java":
                    result = FILE_KIND_TXT;
                    break;
                case ".pdf":
                    result = FILE_KIND_PDF;
                    break;
                case ".ppt":
                case ".pptx":
                    result = FILE_KIND_PPT;
                    break;
                case ".xls":
                case ".xlsx":
                    result = FILE_KIND_EXCEL;
                    break;
                case ".wav":
                case ".mp3":
                case ".mid":
                case ".wma":
                    result = FILE_KIND_VOICE;
                    break;
                case ".rmvb":
                case ".mp4":
                case ".3gp":
                    result = FILE_KIND_VIDEO;
                    break;
                case ".jpg":
                case ".jpeg":
                case ".gif":
                case ".bmp":
                case ".png":
                    result = FILE_KIND_IMAGE;
                    break;
                case ".apk":
                    result = FILE_KIND_APK;
                    break;
                case ".zip":
                case ".tar":
                case ".rar":
                    result = FILE_KIND_ZIP;
                    break;
                // Unknown extensions and names with no extension end up here.
                default:
                    result = FILE_KIND_OTHER;
                    break;
            }
            return result;
        }

        /// <summary>
        /// 获得文件名
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static string filename(string filename)
        {
            string extension = string.Empty;
            // Returns the part after the last directory separator with its extension kept, so
            // "docs/team/plan.pdf" gives "plan.pdf".
            extension = System.IO.Path.GetFileName(filename);
            return extension;
        }

        /// <summary>
        /// The auto-properties from here down to file_path raise no change notification, so a
        /// binding that shows them won't update if they are set after display.
        /// </summary>
        public int document_type { get; set; }

        public int document_kind { get; set; }

        public long group_id { get; set; }

        public string group_name { get; set; }

        public long id { get; set; }

        public long user_id { get; set; }

        public long org_id { get; set; }

        public string name { get; set; }

        public string desc { get; set; }

        public string file_name { get; set; }

        public double file_size { get; set; }

        public string create_time { get; set; }

        public string update_time { get; set; }

        public string file_path { get; set; }

        private string _isdownload;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The given name must match the property name exactly for a binding to react; with no
        /// subscribers the event is null and nothing is raised.
        /// </summary>
        private void NotifyPropertyChange(string propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public string isdownload
        {
            get
            {
                return _isdownload;
            }
            set
            {
                // The event fires on every set, even when the value is unchanged.
                _isdownload = value;
                NotifyPropertyChange("isdownload");
            }
        }

        private string _downloadprecent;

        public string downloadprecent
        {
            get
            {
                return _downloadprecent;
            }
            set
            {
                // Same pattern as isdownload: stores the value, then notifies under the name
                // "downloadprecent", spelled as the property is.
                _downloadprecent = value;
                NotifyPropertyChange("downloadprecent");
            }
        }
    }
}
