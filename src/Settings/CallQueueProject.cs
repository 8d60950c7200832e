/*
 * Data objects for a project and its call queues, in the shape bound by the settings screens.
 * Setters of the names, force_acfp and status raise PropertyChanged, so bound text follows
 * changes. A project starts with an empty children collection, and ObservableCollection reports
 * adds and removes on its own.
 */
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Shell;
using System.Security.Cryptography;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
 

namespace EvsaNia.Settings
{
    public class CallQueueProject : INotifyPropertyChanged
    {
        /// <summary>
        /// Creating children here means a new project never has a null queue list.
        /// </summary>
        public CallQueueProject()
        {
            this.children = new ObservableCollection<CallQueueBean>();
        }

        public ObservableCollection<CallQueueBean> children { get; set; }

        /// <summary>
        /// Plain auto-property without notification; a bound view does not see later changes to
        /// project_id.
        /// </summary>
        public string project_id { get; set; }

        string _project_name;
        public string project_name
        {
            get { return _project_name; }
            set
            {
                _project_name = value;
                this.NotifyPropertyChange("project_name");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Skips raising when nobody has subscribed; the name passed must match the property
        /// exactly for bindings to refresh.
        /// </summary>
        private void NotifyPropertyChange(string propertyName)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

    }

    public class CallQueueBean : INotifyPropertyChanged
    {

        /// <summary>
        /// queue_id, org_id and queue_number are plain auto-properties and raise no change
        /// notification.
        /// </summary>
        public string queue_id { get; set; }

        string _queue_name;
        public string queue_name
        {
            get { return _queue_name; }
            set { _queue_name = value; this.NotifyPropertyChange("queue_name"); }
        }

        public string org_id { get; set; }
        public string queue_number { get; set; }

        string _force_acfp;
        public string force_acfp
        {
            get { return _force_acfp; }
            set { _force_acfp = value; this.NotifyPropertyChange("force_acfp"); }
        }
        string _status;
        public string status
        {
            get { return _status; }
            set { _status = value; this.NotifyPropertyChange("status"); }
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
}
