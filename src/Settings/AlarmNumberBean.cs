/*
 * Holds one alarm device as the monitoring window lists it. alarm_status, status and is_login
 * raise PropertyChanged when set, so the timer's in-place updates reach the grid; the window reads
 * status and is_login above 0 as online and logged in, and alarm_status 1 as alarming.
 */
using System.ComponentModel;

namespace EvsaNia.Settings
{
    public class AlarmNumberBean : INotifyPropertyChanged
    {
        public string id { get; set; }
        public string cylanex_id { get; set; }
        public string name { get; set; }

        private int _alarm_status;

        public int alarm_status
        {
            get { return _alarm_status; }
            set 
            {
                _alarm_status = value;
                this.NotifyPropertyChange("alarm_status");
            }
        }
        private int _status;
        public int status
        {
            get { return _status; }
            set
            {
                _status = value;
                this.NotifyPropertyChange("status");
            }
        }
        private int _is_login;
        public int is_login
        {
            get { return _is_login; }
            set
            {
                _is_login = value;
                this.NotifyPropertyChange("is_login");
            }
        }

        public string longitude { get; set; }

        public string latitude { get; set; }

        public string create_time { get; set; }

        public string update_time { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChange(string propertyName)
        {
            // The event is null while nothing is subscribed.
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
