/*
 * Shows one company group as a toggle header with its contacts in a collapsible list, and turns
 * clicks on that list into actions: opening a contact's info, opening a message view, or asking a
 * listener to start a voice or video call. The constructor stores the group, the home screen and
 * the call listener, then binds the group to the header and its children to the list. Toggling the
 * header shows the list and attaches wheel and focus handlers. Item actions read either the list's
 * selected item or the clicked row's data, and only contacts of the user type can be messaged or
 * called.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace EvsaNia.Widgets
{
    /// <summary>
    /// ContactsListItem.xaml 的交互逻辑
    /// </summary>
    public partial class ContactsListItem : UserControl
    {

        /// <summary>
        /// Only passed on to the call listener, so it knows which home screen started the call.
        /// </summary>
        private HomeScreen mHomeScreen;
        /// <summary>
        /// The group shown by this tile: its children become the list items, and its contact_id is
        /// what the header image opens.
        /// </summary>
        private EvsaNia.Contacts.companygroup mcompanygroup;
        private const string TAG = "[CYLANEX]HomeScreen:";

        /// <summary>
        /// The listener may be null, in which case the call menu items do nothing. initview runs
        /// last because it reads mcompanygroup.
        /// </summary>
        public ContactsListItem(HomeScreen homeScreen, EvsaNia.Contacts.companygroup Companygroup, CallClickListener listener)
        {
            InitializeComponent();
            mHomeScreen = homeScreen;
            mcompanygroup = Companygroup;
            mCallClickListener = listener;
            initview();
        }

        private void initview()
        {

            GroupButton.DataContext = (mcompanygroup != null) ? mcompanygroup : null;

            // A null children collection leaves the list empty rather than failing.
            ContactsListBox.ItemsSource = (mcompanygroup.children != null) ? mcompanygroup.children : null;
            

        }


        //滚动父类视图
        private void ContactsListBox_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Routes wheel turns over the open list to the outer scroll view, so scrolling keeps
            // moving the page instead of stopping at the list.
            try
            {
                CylanexConstants.showLog("[CYLANEX]HomeScreen:ContactsListBox_MouseWheel...");
                // Walks a fixed chain of parents from the list up to the outer ScrollViewer's
                // parent, then searches down from there for the first ScrollViewer. If any link in
                // the chain is missing or of another type, the cast yields null and the next
                // Parent throws, which the catch below only logs.
                ScrollViewer scroll_viewer = GetVisualChild<ScrollViewer>((((((ContactsListBox.Parent as StackPanel)
                                                                                              .Parent as Grid)
                                                                                              .Parent as ContactsListItem)
                                                                                              .Parent as Grid)
                                                                                              .Parent as ScrollViewer)
                                                                                              .Parent);
                if (scroll_viewer != null)
                {
                    // Delta is positive when the wheel turns away from the user, so an offset of
                    // 300 with a Delta of 120 becomes 180 and the view moves up.
                    scroll_viewer.ScrollToVerticalOffset(scroll_viewer.VerticalOffset - e.Delta);
                }
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog("ContactsListBox_MouseWheel failed ex " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Depth-first search of the visual tree below parent. Each child is tested, and if it is
        /// not a T, its own subtree is searched before the next sibling. Returns the first match,
        /// or null when none exists; parent itself is never tested.
        /// </summary>
        private T GetVisualChild<T>(DependencyObject parent) where T : Visual
        {
            T child = default(T);

            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                {
                    child = GetVisualChild<T>(v);
                }
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }

        private void GroupButton_Click(object sender, RoutedEventArgs e)
        {
            CylanexConstants.showLog("[CYLANEX]HomeScreen:GroupButton_Click...");
            // IsChecked is compared to true because a ToggleButton's IsChecked is a nullable bool.
            if (GroupButton.IsChecked == true)
            {
                ContactsListBox.Visibility = System.Windows.Visibility.Visible;
                // Removing before adding keeps a single subscription however often the group is
                // opened. The third argument makes the handler run even after the list's own
                // scroll viewer has marked the wheel event handled.
                this.ContactsListBox.RemoveHandler(UIElement.MouseWheelEvent, new MouseWheelEventHandler(this.ContactsListBox_MouseWheel));
                this.ContactsListBox.AddHandler(UIElement.MouseWheelEvent, new MouseWheelEventHandler(this.ContactsListBox_MouseWheel), true);
                ContactsListBox.LostFocus -= new RoutedEventHandler(ContactsListBox_LostFocus);
                ContactsListBox.LostFocus += new RoutedEventHandler(ContactsListBox_LostFocus);
            }
            else
            {
                ContactsListBox.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Clearing the selection means a later menu or double-click action finds no selected item
        /// and does nothing until a contact is selected again.
        /// </summary>
        private void ContactsListBox_LostFocus(object sender, RoutedEventArgs e)
        {
            CylanexConstants.showLog("[CYLANEX]HomeScreen:ContactsListBox_LostFocus...");
            ContactsListBox.SelectedIndex = -1;
        }

        private void ButtonHeadImage_Click(object sender, RoutedEventArgs e)
        {
            CylanexConstants.showLog("[CYLANEX]HomeScreen:ButtonHeadImage_Click...");
            // ContainerFromElement maps the head-image button inside the item template to its
            // ListBoxItem, whose Content is the bound contact. This uses the clicked row even when
            // it is not the selected one.
            Object obj = ((ListBoxItem)ContactsListBox.ContainerFromElement((Button)sender)).Content;


            EvsaNia.Contacts.companyContactslist companyContactslist = obj as EvsaNia.Contacts.companyContactslist;
            if (companyContactslist == null)
            {
                return;
            }
            int local_contactId = companyContactslist.Company_Contact_ID;

            CylanexConfig.showContactInfoView(local_contactId);
        }

        private void groupButtonHeadImage_Click(object sender, RoutedEventArgs e)
        {
            CylanexConstants.showLog("[CYLANEX]HomeScreen:groupButtonHeadImage_Click...");
            // The group's own contact id, not one of its children's.
            int local_contactId = mcompanygroup.contact_id;

            CylanexConfig.showContactInfoView(local_contactId);
        }

        /// <summary>
        /// Implemented by the owner to place a call; isVideo is false for a voice call and true for
        /// a video call.
        /// </summary>
        public interface CallClickListener
        {
            void call(HomeScreen homescreen, String opposite_user_id, Boolean isVideo);
        }

        private CallClickListener mCallClickListener;

        /// <summary>
        /// Shared by all context menu items. The switch below picks the action by the clicked
        /// item's Name, so those names must match the x:Name values in the XAML.
        /// </summary>
        private void ContactsMenu_Click(object sender, RoutedEventArgs e)
        {
            CylanexConstants.showLog("[CYLANEX]HomeScreen:ContactsMenu_Click...");

            try
            {
                // Acts on the selected item, not on the row under the mouse; with no selection the
                // as-cast yields null and nothing happens.
                Object obj = ContactsListBox.SelectedItem;

                EvsaNia.Contacts.companyContactslist companyContactslist = obj as EvsaNia.Contacts.companyContactslist;
                if (companyContactslist == null) return;
                // 联系人id
                string user_id = companyContactslist.Company_Contact_User_ID;
                // 本地库id
                int local_contactId = companyContactslist.Company_Contact_ID;
                // 联系人类型
                int contact_type = companyContactslist.Company_Contact_Type;
                //检查user_id合法性
                if (string.IsNullOrEmpty(user_id))
                {
                    return;
                }

                MenuItem menuItem = sender as MenuItem;
                switch (menuItem.Name)
                {
                    //查看个人资料
                    case "ContactsMenuViewInfo":
                        CylanexConfig.showContactInfoView(local_contactId);
                        break;
                    //发送信息
                    case "ContactsMenuSendMessage":
                        {
                            // Messaging and calling need a user contact; for other contact types
                            // the menu click has no effect.
                            if (contact_type != EvsaNia.SqliteHelpers.SQLiteHelperUtils.CompanyUserTable.TYPE_USER)
                            {
                                return;
                            }
                            CylanexConfig.showMessageView(user_id);
                            break;
                        }
                    //呼叫TA
                    case "ContactsMenuCall":
                        {
                            if (contact_type != EvsaNia.SqliteHelpers.SQLiteHelperUtils.CompanyUserTable.TYPE_USER)
                            {
                                return;
                            }
                            if (mCallClickListener != null) mCallClickListener.call(mHomeScreen, user_id, false);
                            break;
                        }
                    case "ContactsMenuVideoCall":
                        {
                            if (contact_type != EvsaNia.SqliteHelpers.SQLiteHelperUtils.CompanyUserTable.TYPE_USER)
                            {
                                return;
                            }
                            if (mCallClickListener != null) mCallClickListener.call(mHomeScreen, user_id, true);
                            break;
                        }
                    
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a sender that is not a MenuItem, is logged under TAG and
                // not rethrown.
                EvsaNia.Utils.LogUtils.error(TAG, "ContactsMenu_Click failed, ex : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Double-clicking a user contact opens its message view, the same as the send-message menu
        /// case. Other contact types and an empty selection are ignored.
        /// </summary>
        private void ContactsListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            CylanexConstants.showLog("[CYLANEX]HomeScreen:ContactsListBox_MouseDoubleClick...");
            try
            {
                Object obj = ContactsListBox.SelectedItem;

                if (obj == null) return;

                EvsaNia.Contacts.companyContactslist companyContactslist = obj as EvsaNia.Contacts.companyContactslist;
                if (companyContactslist == null) return;

                if (companyContactslist.Company_Contact_Type != EvsaNia.SqliteHelpers.SQLiteHelperUtils.CompanyUserTable.TYPE_USER)
                {
                    return;
                }
                string user_id = companyContactslist.Company_Contact_User_ID;

                CylanexConfig.showMessageView(user_id);
            }
            catch (Exception ex)
            {
                EvsaNia.Utils.LogUtils.error(TAG, "ContactsListBox_MouseDoubleClick failed, ex : " + ex.Message.ToString());
            }
        }
    }
}
