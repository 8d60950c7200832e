/*
 * Holds one auto-call project's fields and the customers to call in it, as AutoCallBean items.
 * Only replacing the Children collection raises PropertyChanged, so bound views do not see changes
 * to the plain auto-properties.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace EvsaNia.Settings
{
    public class AutoCallProjectBean : INotifyPropertyChanged
    {
        public AutoCallProjectBean()
        {
            // Children starts as an empty collection, so it is null only if a caller assigns null.
            Children = new ObservableCollection<AutoCallBean>();
        }

        private ObservableCollection<AutoCallBean> _Children;

        public ObservableCollection<AutoCallBean> Children
        {
            get { return _Children; }
            // Assigning a new collection notifies bindings; adding or removing customers is
            // reported by the ObservableCollection itself.
            set { _Children = value; NotifyPropertyChange("Children"); }
        }


        public int id { get; set; }
        public int org_id { get; set; }
        public String name { get; set; }
        public String visibility { get; set; }
        public String user_list { get; set; }
        public String create_time { get; set; }
        public int is_auto_call { get; set; }
        public int is_full_auto_called { get; set; }
        public int switch_full_auto_call { get; set; }


        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChange(string propertyName)
        {

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
