/*
 * Holds one common answer record, with its ids as ints and its text fields, timestamps included,
 * as strings. CommonContentDAO.saveAnswerList writes each property into the answer cache table; it
 * inserts id and org_id unescaped and escapes the strings.
 */
using System;

namespace EvsaNia.Echat
{
    public class CommentInfo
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

        private String _user_id;

        public String user_id
        {
            get { return _user_id; }
            set { _user_id = value; }
        }

        private String _answer;

        public String answer
        {
            get { return _answer; }
            set { _answer = value; }
        }

        /// <summary>
        /// type is stored as given; nothing here restricts its values.
        /// </summary>
        private String _type;

        public String type
        {
            get { return _type; }
            set { _type = value; }
        }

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
