/*
 * Holds one company file record as cached by CommonContentDAO.saveCompanyFilesList. It has two int
 * ids and string fields for name, description, file name, fileurl, keywords and timestamps.
 */
using System;

namespace EvsaNia.Echat
{
    public class CompanyFileInfo
    {
        private int _id;
        public int id
        {
            get { return _id; }
            set { _id = value; }
        }

        private int _org_id;
        public int org_id
        {
            get { return _org_id; }
            set { _org_id = value; }
        }

        private String _name;

        public String name
        {
            get { return _name; }
            set { _name = value; }
        }

        private String _desc;

        public String desc
        {
            get { return _desc; }
            set { _desc = value; }
        }

        /// <summary>
        /// filename is the only field getCompanyListTableByFileName searches, using a substring
        /// match.
        /// </summary>
        private String _filename;

        public String filename
        {
            get { return _filename; }
            set { _filename = value; }
        }

        private String _fileurl;

        public String fileurl
        {
            get { return _fileurl; }
            set { _fileurl = value; }
        }

        private String _keywords;

        public String keywords
        {
            get { return _keywords; }
            set { _keywords = value; }
        }

        /// <summary>
        /// Timestamps stay as whatever strings are assigned; nothing here parses or checks them.
        /// </summary>
        private String _create_time;

        public String create_time
        {
            get { return _create_time; }
            set { _create_time = value; }
        }

        private String _update_time;

        public String update_time
        {
            get { return _update_time; }
            set { _update_time = value; }
        }
    }
}
