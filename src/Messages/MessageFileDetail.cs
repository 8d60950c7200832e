/*
 * Data shapes for message file listings. MessageFileDetail holds the group names alongside
 * separate file lists for organisation, group and user. MessageFileBean describes one file,
 * together with the numeric codes used to classify it.
 */
using System;
using System.Collections.Generic;

namespace EvsaNia.Messages
{
    class MessageFileDetail
    {
        public List<MessageFileGroup> group_list;

        public List<MessageFileBean> org_file_list;

        public List<MessageFileBean> group_file_list;

        public List<MessageFileBean> user_file_list;
    }

    public class MessageFileGroup
    {
        public int group_id;
        public String group_name;
    }

    public class MessageFileBean
    {
        /// <summary>
        /// Codes for file_type_int; MessageFileDownloadWindow passes that field to
        /// MessageFileUtils.getFileTypImage to choose the icon.
        /// </summary>
        public const int FILE_TYPE_OTHER = -1;
        public const int FILE_TYPE_TXT = 0;
        public const int FILE_TYPE_PDF = 1;
        public const int FILE_TYPE_DOC = 2;
        public const int FILE_TYPE_PPT = 3;
        public const int FILE_TYPE_EXCEL = 4;
        public const int FILE_TYPE_VOICE = 5;
        public const int FILE_TYPE_VIDEO = 6;
        public const int FILE_TYPE_IMAGE = 7;
        public const int FILE_TYPE_APK = 8;
        public const int FILE_TYPE_ZIP = 9;
        public const int FILE_TYPE_EXE = 10;

        /// <summary>
        /// Codes for file_kind, which MessageFileDownloadWindow uses to pick its download route.
        /// FILE_KIND_SERVER fetches file_path straight to disk, while FILE_KIND_LOCAL fetches
        /// through file_server_name and may decrypt the result.
        /// </summary>
        public const int FILE_KIND_SERVER = 0;
        public const int FILE_KIND_LOCAL = 1;

        public const int SERVER_FILE_KIND_ORG = 0;
        public const int SERVER_FILE_KIND_GROUP = 1;
        public const int SERVER_FILE_KIND_USER = 2;

        public int file_kind;
        public int server_file_kind;
        public int file_type_int;
        public String file_type;
        public String file_name;
        public String file_path;
        public String file_size;
        public String file_server_name;
        public String file_user_id;
        public int id;
        public int user_id;
        public int org_id;
        public int group_id;
        public String group_name;
        public String name;
        public String description;
        public String update_time;
        public long local_file_length;
        public long send_index;
        /// <summary>
        /// After a download, true sends the saved path to ConferenceDAO and false sends it to
        /// MessageDAO, both keyed by database_id.
        /// </summary>
        public Boolean is_conf_or_group;
        public int database_id;
    }
}
