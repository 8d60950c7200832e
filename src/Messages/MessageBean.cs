/*
 * Holds one message's fields as plain settable properties and raises PropertyChanged through a
 * single private helper, but only when message_state, message_content or local_file_path is
 * assigned. Every other property changes silently, so a bound view only picks those up when it
 * rereads the whole object.
 */
using System.ComponentModel;

namespace EvsaNia.Messages
{
    internal class MessageBean : INotifyPropertyChanged
    {
        public int id { get; set; }

        public string message_id { get; set; }

        public int message_type { get; set; }

        private int _message_state;
        /// <summary>
        /// Assigning raises the event every time, even when the new value equals the old one.
        /// </summary>
        public int message_state
        {
            get
            {
                return _message_state;
            }
            set
            {
                _message_state = value;

                this.NotifyPropertyChange("message_state");
            }
        }


        public int read_state { get; set; }

        public string opposite_user_id { get; set; }

        public string opposite_user_name { get; set; }

        public string opposite_head_image { get; set; }

        public string msg_source { get; set; }

        public string uuid { get; set; }

        private string _message_content;
        public string message_content
        {
            get
            {
                return _message_content;
            }

            set
            {
                _message_content = value;

                this.NotifyPropertyChange("message_content");
            }
        }

        public string attach_name { get; set; }

        public string send_attach_name { get; set; }

        public long create_time { get; set; }

        private string _local_file_path;
        public string local_file_path
        {
            get
            {
                return _local_file_path;
            }
            set
            {
                _local_file_path = value;

                this.NotifyPropertyChange("local_file_path");
            }
        }

        /// <summary>
        /// Like read_state, has_read and has_video raise no change event.
        /// </summary>
        public int has_read { get; set; }

        public int has_video { get; set; }

        public string display_name { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// Each caller passes its property name as a literal, so renaming a property means updating
        /// that string or bindings stop refreshing.
        /// </summary>
        private void NotifyPropertyChange(string propertyName)
        {
            // With no subscribers the event is null, and the call is skipped.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

    }
}
