/*
 * Defines two data holders: AlarmVideoBean, a record of an alarm video with sender and receiver
 * IDs and names, upload ID, duration, times, position, address and note; and Aliyun_OssAuthBean,
 * which carries an expiration timestamp with a storage endpoint, key pair and bucket name. Only
 * is_handled raises PropertyChanged, so a bound view refreshes when that flag changes and not when
 * other fields are set.
 */
using System;
using System.ComponentModel;

namespace EvsaNia.Settings
{
    public class AlarmVideoBean : INotifyPropertyChanged
    {
        public string id { get; set; }
        public string cylanex_id { get; set; }
        public string cylanex_id_name { get; set; }
        public string to_cylanex_id { get; set; }
        public string to_cylanex_id_name { get; set; }
        public string name { get; set; }
        public string upload_uuid { get; set; }
        public string duration { get; set; }
        public string time { get; set; }
        public string create_time { get; set; }
        public string update_time { get; set; }
        public string longitude { get; set; }
        public string latitude { get; set; }
        public string address { get; set; }
        public string note { get; set; }

        private bool _is_handled;

        public bool is_handled
        {
            get { return _is_handled; }
            set 
            {
                _is_handled = value;
                // The string must match the property name for bindings to refresh.
                this.NotifyPropertyChange("is_handled");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChange(string propertyName)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    public class Aliyun_OssAuthBean
    {
        public Int64 expiration { get; set; }  //时间戳格式，转成DataTime格式  
        public string endpoint { get; set; }
        public string accessKeyId { get; set; }
        public string accessKeySecret { get; set; }
        public string bucketName { get; set; }
    }
}
