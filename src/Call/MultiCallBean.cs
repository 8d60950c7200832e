/*
 * Per-participant row for a conference list that bound views can watch. Only ismajor, isconnected
 * and isfisrtcall raise PropertyChanged, once on every set even if the value is unchanged. The
 * other properties are plain auto-properties, so changing them after binding does not refresh the
 * view.
 */
using System.ComponentModel;


/**
 * 会议中的客户信息封装类
 */
namespace EvsaNia.Call
{
    public class multicallbean : INotifyPropertyChanged
    {
        public string head_image { get; set; }
        public string display_name { get; set; }
        public string contact_user_id { get; set; }
        public bool has_video { get; set; }
        public int call_id { get; set; }// 呼叫标识

        private bool _ismajor;
        public bool ismajor
        {
            get
            {
                return _ismajor;
            }
            set
            {
                _ismajor = value;
                NotifyPropertyChange("ismajor");
            }
        }
        private bool _isconnected;
        public bool isconnected
        {
            get
            {
                return _isconnected;
            }
            set
            {
                _isconnected = value;
                NotifyPropertyChange("isconnected");
            }
        }

        /// <summary>
        /// Public field: writing it directly skips the notification raised by the isfisrtcall
        /// setter.
        /// </summary>
        public bool _isfisrtcall = false;

        public bool isfisrtcall
        {
            get
            {
                return _isfisrtcall;
            }
            set
            {
                _isfisrtcall = value;
                NotifyPropertyChange("isfisrtcall");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given name only when a handler is attached; the name
        /// must match the property exactly for bindings to react.
        /// </summary>
        private void NotifyPropertyChange(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
