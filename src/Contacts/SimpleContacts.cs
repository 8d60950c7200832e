/*
 * Plain data classes for web chat visitors and company contacts, plus two WPF-bindable view
 * models. EchatApi fills EchatInfo and WebVisitorInfo from JSON before they go to the database
 * layer. companygroup holds its contacts in an ObservableCollection of companyContactslist, so a
 * bound list sees items added or removed. Each view model raises PropertyChanged only for a few of
 * its properties.
 */
using EvsaNia.Echat;
using EvsaNia.http;
using EvsaNia.Messages;
using EvsaNia.SqliteHelpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using WebSocketSharp;

namespace EvsaNia.Contacts
{
    /// <summary>
    /// One web chat visitor as handed to EchatDAO. time holds a millisecond string when built by
    /// the online refresh, but the server's enter_time when built from init data. status takes the
    /// CompanyUserTable visitor status constants.
    /// </summary>
    class EchatInfo
    {
        public string uuid { get; set; }
        public string id { get; set; }
        public string displayname { get; set; }
        public string msg_source { get; set; }
        public string nickname { get; set; }
        public string headimgurl { get; set; }
        public string time { get; set; }
        public int status { get; set; }
        public string country { get; set; }
        public string countryCode { get; set; }
        public string region { get; set; }
        public string province { get; set; }
        public string city { get; set; }
        public string url { get; set; }
        public string duration { get; set; }
        public string agent { get; set; }
    }

    /// <summary>
    /// Location and visit details looked up per visitor uuid by getPersionData; the online refresh
    /// builds a display name from countryCode, city and regionName.
    /// </summary>
    class WebVisitorInfo
    {

        public string ip{get;set;}
     
        public string url { get; set; }

        public string duration { get; set; }

        public string from_website { get; set; }

        public string status { get; set; }
   
        public string country { get; set; }

        public string countryCode { get; set; }
  
        public string region { get; set; }

        public string regionName { get; set; }

        public string city { get; set; }
    }
    class CompanyConnection
    {
        public int contact_id;
        public int group_id;
    }
    class CompanyUser
    {

        public int contact_type { get; set; }
        public int contact_id { get; set; }
        public int parent_id { get; set; }

        public int group_id { get; set; }
        public string contact_user_id { get; set; }
        public string display_name { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string title { get; set; }
        public string department { get; set; }
        public string head_image { get; set; }
        public string description { get; set; }
        public string group_ext { get; set; }
        public string group_phone { get; set; }
        public int status { get; set; }
        public string ext { get; set; }

        public List<CompanyUserInfo> contact_info_list;

        public int device_status { get; set; }
        public string device_name { get; set; }
        public int admin_id { get; set; }

        public int call_status { get; set; }
        public int agent_status { get; set; }
        public string queue_id { get; set; }
        public string queue_name { get; set; }
    }
    /// <summary>
    /// Bindable row for one company contact. Only Company_Contact_Status and
    /// Company_Contact_Head_Image raise PropertyChanged, so only those two update a bound view
    /// live; changes to the other properties are not pushed to it.
    /// </summary>
    public class companyContactslist : INotifyPropertyChanged
    {
        private int _Company_Contact_Status; private string _Company_Contact_Head_Image;
        public int Company_Contact_Type { get; set; }
        public int Company_Contact_ID { get; set; }

        public int Company_Contact_Status
        {
            get { return _Company_Contact_Status; }
            set { _Company_Contact_Status = value; NotifyPropertyChange("Company_Contact_Status"); }
        }
        public string Company_Contact_User_ID { get; set; }
        public string Company_Ext_Number { get; set; }
        public string Company_Contact_Head_Image
        {
            get { return _Company_Contact_Head_Image; }
            set { _Company_Contact_Head_Image = value; NotifyPropertyChange("Company_Contact_Head_Image"); }
        }
        public string Company_Contact_Display_Name { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given name and does nothing when there is no subscriber;
        /// the name must match the property exactly, since WPF bindings match on it.
        /// </summary>
        private void NotifyPropertyChange(string propertyName)
        {
            if (PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }


    }

    /// <summary>
    /// Group node for the contact list. Replacing children as a whole raises PropertyChanged, while
    /// adding or removing items is reported by the ObservableCollection itself. onlinecount and
    /// totalcount notify, but the other properties do not. The constructor creates an empty
    /// collection, so children is not null unless set to null.
    /// </summary>
    public class companygroup : INotifyPropertyChanged
    {
        private System.Collections.ObjectModel.ObservableCollection<companyContactslist> _children;
        private int _onlinecount;
        private int _totalcount;

        public companygroup()
        {
            children = new System.Collections.ObjectModel.ObservableCollection<companyContactslist>();
        }

        public System.Collections.ObjectModel.ObservableCollection<companyContactslist> children
        {
            get { return _children; }
            set { _children = value; NotifyPropertyChange("children"); }
        }

        public int contact_type { get; set; }
        public int contact_id { get; set; }
        public string head_image { get; set; }
        public string display_name { get; set; }
        public int Status { get; set; }

        public int onlinecount
        {
            get { return _onlinecount; }
            set { _onlinecount = value; NotifyPropertyChange("onlinecount"); }
        }
        public int totalcount
        {
            get { return _totalcount; }
            set { _totalcount = value; NotifyPropertyChange("totalcount"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChange(string propertyName)
        {
            if (PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }


    }


    /// <summary>
    /// One labelled contact entry, a label with its content, kept in CompanyUser.contact_info_list.
    /// </summary>
    class CompanyUserInfo
    {
        public int contact_type;
        public int contact_id;
        public string label;
        public string content;

    }

    class CompanyUserStatus
    {
        public long contactId;
        public int status;
    }

}
