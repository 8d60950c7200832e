/*
 * Holds one group member's display data for WPF data binding. The image, display name and status
 * setters each store the value and then raise PropertyChanged with the property's name so bound
 * views refresh, and the names passed must match the property names exactly. Member_User_Id raises
 * no event, so views bound to it do not update when it changes.
 */
using System;
using System.ComponentModel;

namespace EvsaNia.Sockets
{
    class GroupMemberBean :INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event only when a handler is attached, and does so on every set, even when
        /// the value is unchanged.
        /// </summary>
        private void NotifyPropertyChange(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private String _Member_Head_Image;
        public String Member_Head_Image
        {
            get
            {
                return _Member_Head_Image;
            }
            set
            {
                _Member_Head_Image = value;
                NotifyPropertyChange("Member_Head_Image");
            }
        }

        

        private String _Member_Display_Name;
        public String Member_Display_Name
        {
            get
            {
                return _Member_Display_Name;
            }
            set
            {
                _Member_Display_Name = value;
                NotifyPropertyChange("Member_Display_Name");
            }
        }

        private int _Member_Status;
        public int Member_Status
        {
            get
            {
                return _Member_Status;
            }
            set
            {
                _Member_Status = value;
                NotifyPropertyChange("Member_Status");
            }
        }

        String _Member_User_Id;
        public String Member_User_Id
        {
            get
            {
                return _Member_User_Id;
            }
            set
            {
                _Member_User_Id = value;
            }
        }

    }
}
