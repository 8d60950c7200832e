using System.ComponentModel;

namespace EvsaNia.Model
{
    class ItemContainerModel : INotifyPropertyChanged
    {
        private int _registerStatus;

        public event PropertyChangedEventHandler PropertyChanged;

        public ItemContainerModel(string name)
        {
            displayname = name;
        }

        public string displayname { get; set; }

        public int registerStatus
        {
            get { return _registerStatus; }
            set
            {
                _registerStatus = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("registerStatus"));
            }
        }
    }
}
