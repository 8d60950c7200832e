/*
 * Edits the custom SIP account. The constructor fills the fields from the stored custom provision.
 * OK builds a new ProvisionInfo from the fields, saves it through UserDAO.saveCustomProvision and
 * closes the window. The transport string is set by CallUtils.matchTransportByindex when the user
 * changes the combo box, or otherwise taken from the combo box text at save time.
 */
using EvsaNia.Call;
using EvsaNia.user;
using EvsaNia.Utils;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace EvsaNia
{
    /// <summary>
    /// SipSettingScreen.xaml 的交互逻辑
    /// </summary>
    public partial class SipSettingScreen : Window
    {
        private ObservableCollection<LoginUserInfo> loginUserList;
        /// <summary>
        /// Stays null until the user changes the transport selection, and okButton_Click then falls
        /// back to the combo box text.
        /// </summary>
        private String transport;
        private int transport_index;
        public SipSettingScreen()
        {
            this.InitializeComponent();

            ProvisionInfo info = UserDAO.getProvisionInfo(UserDAO.CUSTOM_SIP_USER_ID);
            // A null phone means no custom account is stored yet, so only the default transport is
            // chosen.
            if (info.phone != null)
            {
                this.phone.Text = info.phone;
                this.sip_passwd.Text = info.sip_passwd;
                this.sip_realm.Text = info.sip_realm;
                this.sip_proxies_port.Text = info.sip_proxies_port0;
                // Indexes follow the combo items TLS=0, TCP=1, UDP=2; an unrecognized stored value
                // falls back to UDP.
                int index = 2;
                if (info.sip_proxies_transport0 == "UDP")
                {
                    index = 2;
                }
                else if (info.sip_proxies_transport0 == "TCP")
                {
                    index = 1;
                }
                else if (info.sip_proxies_transport0 == "TLS")
                {
                    index = 0;
                }
                // Only the value 1 ticks Enable; 0 or any other number leaves it unticked.
                this.enableCb.IsChecked = info.is_use_custom_sip == 1? true: false;
                this.TransportComoBox.SelectedIndex = index;
            }
            else
            {
                this.TransportComoBox.SelectedIndex = 2;
            }
        }
        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            ProvisionInfo provisionInfo = new ProvisionInfo();
            provisionInfo.phone = this.phone.Text;
            provisionInfo.sip_realm = this.sip_realm.Text;
            // The phone number doubles as auth id and username.
            provisionInfo.sip_authid = this.phone.Text;
            provisionInfo.sip_passwd = this.sip_passwd.Text;
            // The single port field is copied to all three proxy slots, and the proxy hosts are
            // stored blank.
            provisionInfo.sip_proxies_port0 = this.sip_proxies_port.Text;
            provisionInfo.sip_proxies_port1 = this.sip_proxies_port.Text;
            provisionInfo.sip_proxies_port2 = this.sip_proxies_port.Text;
            provisionInfo.sip_proxies_host0 = "";
            provisionInfo.sip_proxies_host1 = "";
            provisionInfo.sip_proxies_host2 = "";
            provisionInfo.username = this.phone.Text;
            // With no recorded change, the selected item's text, such as "UDP", is saved.
            transport = transport == null ? this.TransportComoBox.Text : transport;
            provisionInfo.sip_proxies_transport0 = transport;
            provisionInfo.sip_proxies_transport1 = transport;
            provisionInfo.sip_proxies_transport2 = transport;
            // IsChecked is a nullable bool, so only true maps to 1, while false or null store 0.
            provisionInfo.is_use_custom_sip = this.enableCb.IsChecked == true ? 1: 0;
            UserDAO.saveCustomProvision(provisionInfo);
            this.Close();
        }
        /// <summary>
        /// 被选中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
             this.enableCb.IsChecked = true;
        }
        /// <summary>
        /// 未被选中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Checkbox_Unchecked(object sender, RoutedEventArgs e)
        {
            this.enableCb.IsChecked = false;
        }

        private void cancleButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        void ComoBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skips selections that replace nothing, such as the SelectedIndex set in the
            // constructor, so loading stored values does not set transport.
            if (e.RemovedItems.Count > 0)
            {
                ComboBox combobox = sender as ComboBox;
                int index = combobox.SelectedIndex;
                String buttonValue = combobox.Tag.ToString();
                if (buttonValue.Equals("transport"))
                {
                    transport_index = index;
                    // Converts the index into the transport string, which is written back through
                    // the ref parameter.
                    CallUtils.matchTransportByindex(transport_index, ref transport);
                }
            }


        }
    }
}
