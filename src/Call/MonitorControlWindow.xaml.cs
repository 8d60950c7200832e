/*
 * Floating remote-control panel for a monitor call: each button click turns the clicked button's
 * Name into a remote-control command, wraps it in a JSON message and queues it as a SIP text
 * message to the opposite user. The constructor resolves the current user and the opposite contact
 * once, and the three click handlers (digits, navigation and volume, layouts) read those fields on
 * every click. initView places the window beside the call screen and gives each control button a
 * ButtonView holding its image. The provisioning record is read fresh on every click, so the SIP
 * realm used is whatever is stored at that moment.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using EvsaNia.Messages;
using EvsaNia.PJSIP;
using EvsaNia.user;
using EvsaNia.Contacts;

namespace EvsaNia.Call
{
    /// <summary>
    /// MonitorControlWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MonitorControlWindow : Window
    {
        /// <summary>
        /// Height of the call screen; initView puts this window 2 units below it.
        /// </summary>
        double callscreenHeight;

        /// <summary>
        /// Current user id, read once at construction; used to look up provisioning and as the
        /// sender of every queued message.
        /// </summary>
        private string mUserId;
        /// <summary>
        /// Contact record of the far end; its contact_user_id becomes the destination of every
        /// command sent from this window.
        /// </summary>
        private CompanyUser mOppositeUser;

        /// <summary>
        /// height is the call screen's height and oppositeUserid the remote party, looked up among
        /// the current user's contacts.
        /// </summary>
        public MonitorControlWindow(double height, string oppositeUserid)
        {
            // Must run before initView, which reads the named buttons and this.Width created by
            // the XAML.
            InitializeComponent();
            this.callscreenHeight = height;
            // Set before the next line, which needs it to scope the contact lookup.
            this.mUserId = CylanexConfig.getCurrentUserId();
            this.mOppositeUser = ContactsDAO.getCompanyUserByUserId(mUserId, oppositeUserid);
            this.initView();
        }

        private void initView() {
            // The "as string" cast leaves Title null if the resource is missing or is not a
            // string.
            this.Title = this.TryFindResource("MonitorControl") as string;
            double fullWidth = System.Windows.SystemParameters.PrimaryScreenWidth;
            double fullHeight = System.Windows.SystemParameters.PrimaryScreenHeight;

            // Docks the window under the call screen at the right edge of the primary screen: with
            // a 1920-wide screen, a 300-wide window and a 600-high call screen, Top is 602 and
            // Left is 1920 - 300 - 10 = 1610.
            this.Top = callscreenHeight+2;
            this.Left = fullWidth-this.Width-10;

            // Each image is loaded from the application's resources by pack URI and wrapped in a
            // ButtonView set as that button's DataContext.
            System.Windows.Media.Imaging.BitmapImage controlbackimage = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/images/monitor_return_new.png", UriKind.Absolute));
            Control_back.DataContext = new ButtonView(controlbackimage);

            System.Windows.Media.Imaging.BitmapImage mutebackimage = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/images/monitor_mute_new.png", UriKind.Absolute));
            Control_mute.DataContext = new ButtonView(mutebackimage);

            System.Windows.Media.Imaging.BitmapImage unmutebackimage = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/images/monitor_mute_nor_new.png", UriKind.Absolute));
            Control_unmute.DataContext = new ButtonView(unmutebackimage);

            System.Windows.Media.Imaging.BitmapImage volumeupbackimage = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/images/monitor_volume_up_new.png", UriKind.Absolute));
            Control_volume_up.DataContext = new ButtonView(volumeupbackimage);

            System.Windows.Media.Imaging.BitmapImage volumedownbackimage = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/images/monitor_volume_down_new.png", UriKind.Absolute));
            Control_volume_down.DataContext = new ButtonView(volumedownbackimage);

            // A single BitmapImage instance is shared by all four move buttons.
            System.Windows.Media.Imaging.BitmapImage arrowbackimage = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/images/monitor_right_new.png", UriKind.Absolute));
            
            Control_move_up.DataContext = new ButtonView(arrowbackimage);
            Control_move_down.DataContext = new ButtonView(arrowbackimage);
            Control_move_left.DataContext = new ButtonView(arrowbackimage);
            Control_move_right.DataContext = new ButtonView(arrowbackimage);

            // The image file numbers do not follow the button numbers: Control_mode_0 gets
            // display_mode_6, Control_mode_1 gets display_mode_7, Control_mode_6 gets
            // display_mode_0.
            System.Windows.Media.Imaging.BitmapImage modebackimage0 = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/images/btn_voip_set_display_mode_6.png", UriKind.Absolute));
            Control_mode_0.DataContext = new ButtonView(modebackimage0);

            System.Windows.Media.Imaging.BitmapImage modebackimage1 = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/images/btn_voip_set_display_mode_7.png", UriKind.Absolute));
            Control_mode_1.DataContext = new ButtonView(modebackimage1);

            System.Windows.Media.Imaging.BitmapImage modebackimage2 = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/images/btn_voip_set_display_mode_2.png", UriKind.Absolute));
            Control_mode_2.DataContext = new ButtonView(modebackimage2);

            System.Windows.Media.Imaging.BitmapImage modebackimage3 = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/images/btn_voip_set_display_mode_3.png", UriKind.Absolute));
            Control_mode_3.DataContext = new ButtonView(modebackimage3);

            System.Windows.Media.Imaging.BitmapImage modebackimage4 = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/images/btn_voip_set_display_mode_4.png", UriKind.Absolute));
            Control_mode_4.DataContext = new ButtonView(modebackimage4);

            System.Windows.Media.Imaging.BitmapImage modebackimage5 = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/images/btn_voip_set_display_mode_5.png", UriKind.Absolute));
            Control_mode_5.DataContext = new ButtonView(modebackimage5);

            System.Windows.Media.Imaging.BitmapImage modebackimage6 = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/images/btn_voip_set_display_mode_0.png", UriKind.Absolute));
            Control_mode_6.DataContext = new ButtonView(modebackimage6);

            // Control_mode_7 uses a camera image rather than a display mode image.
            System.Windows.Media.Imaging.BitmapImage modebackimage7 = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/images/btn_voip_camera_nor.png", UriKind.Absolute));
            Control_mode_7.DataContext = new ButtonView(modebackimage7);
        }

        /// <summary>
        /// The check matters because DragMove throws InvalidOperationException when the left button
        /// is not down.
        /// </summary>
        private void MainWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        /// <summary>
        /// Minimizes only; the window stays open and can still send commands when restored.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        /// <summary>
        /// Sends the keypad command for the clicked DIGIT_ button; the rest of the steps match
        /// Control_Click and ControlMode_Click, so a change to the sending path must be made in all
        /// three.
        /// </summary>
        private void DIGIT_Click(object sender, RoutedEventArgs e){
            Button btn = (Button)sender;
            // The button's Name is the lookup key, so renaming a button in the XAML changes or
            // drops the command it sends.
            string key = btn.Name.ToString();
            MessageJSONBean jsonbean = new MessageJSONBean();
            // A new GUID per click becomes the message id passed to createMessageJSON.
            string id = System.Guid.NewGuid().ToString();
            jsonbean.msg_type = MessageType.MSG_TYPE_REMOTE_CONTROL;
            switch (key)
            {
                case "DIGIT_0":
                    jsonbean.command = RemoteControlCommand.DIGIT_0;
                    break;
                case "DIGIT_1":
                    jsonbean.command = RemoteControlCommand.DIGIT_1;
                    break;
                case "DIGIT_2":
                    jsonbean.command = RemoteControlCommand.DIGIT_2;
                    break;
                case "DIGIT_3":
                    jsonbean.command = RemoteControlCommand.DIGIT_3;
                    break;
                case "DIGIT_4":
                    jsonbean.command = RemoteControlCommand.DIGIT_4;
                    break;
                case "DIGIT_5":
                    jsonbean.command = RemoteControlCommand.DIGIT_5;
                    break;
                case "DIGIT_6":
                    jsonbean.command = RemoteControlCommand.DIGIT_6;
                    break;
                case "DIGIT_7":
                    jsonbean.command = RemoteControlCommand.DIGIT_7;
                    break;
                case "DIGIT_8":
                    jsonbean.command = RemoteControlCommand.DIGIT_8;
                    break;
                case "DIGIT_9":
                    jsonbean.command = RemoteControlCommand.DIGIT_9;
                    break;
                case "DIGIT_STAR":
                    jsonbean.command = RemoteControlCommand.DIGIT_STAR;
                    break;
                case "DIGIT_POUND":
                    jsonbean.command = RemoteControlCommand.DIGIT_POUND;
                    break;
                // A name not listed still sends a message, with an empty command.
                default:
                    jsonbean.command = "";
                    break;
            }
            // Every handler in this window tags its messages with the same monitor constant.
            jsonbean.radom_id = MessageRADOM_ID.MONITOR_RADOM_ID;
            string msg_json = MessageJSONUtils.createMessageJSON(id, jsonbean);
            // With no provisioning record the handler returns and nothing is sent, with no
            // feedback to the user.
            ProvisionInfo provisionInfo = UserDAO.getProvisionInfo(mUserId);
            if (provisionInfo == null)
            {
                return;
            }
            // The destination is built from the contact's user id and the provisioned SIP realm.
            string dest_url = MessageUtils.getDestUrl(mOppositeUser.contact_user_id, provisionInfo.sip_realm);
            PJSIPMsg pjmsg = new PJSIPMsg();
            // All three handlers use the same type value 16; keep them identical.
            pjmsg.type = 16;
            pjmsg.user_id = this.mUserId;
            pjmsg.dest_url = dest_url;
            pjmsg.mime_type = MessageUtils.MIME_TYPE_TEXT;
            pjmsg.msg_content = msg_json;
            // The message is only queued here; the handler returns without waiting for it to be
            // sent.
            PriorityQueue.push(pjmsg);
        }

        /// <summary>
        /// Sends navigation, volume, mute and stop commands, chosen by the clicked button's Name.
        /// </summary>
        private void Control_Click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            string key = btn.Name.ToString();
            MessageJSONBean jsonbean = new MessageJSONBean();
            string id = System.Guid.NewGuid().ToString();
            jsonbean.msg_type = MessageType.MSG_TYPE_REMOTE_CONTROL;
            switch (key)
            {
                case "Control_back":
                    jsonbean.command = RemoteControlCommand.BACK;
                    break;
                case "Control_stop":
                    jsonbean.command = RemoteControlCommand.STOP_CONF;
                    break;
                case "Control_mute":
                    jsonbean.command = RemoteControlCommand.MUTE;
                    break;
                case "Control_unmute":
                    jsonbean.command = RemoteControlCommand.UNMUTE;
                    break;
                case "Control_volume_up":
                    jsonbean.command = RemoteControlCommand.VOLUME_UP;
                    break;
                case "Control_volume_down":
                    jsonbean.command = RemoteControlCommand.VOLUME_DOWN;
                    break;
                case "Control_ok":
                    jsonbean.command = RemoteControlCommand.CMD_OK;
                    break;
                case "Control_move_up":
                    jsonbean.command = RemoteControlCommand.MOVE_UP;
                    break;
                case "Control_move_down":
                    jsonbean.command = RemoteControlCommand.MOVE_DOWN;
                    break;
                case "Control_move_left":
                    jsonbean.command = RemoteControlCommand.MOVE_LEFT;
                    break;
                case "Control_move_right":
                    jsonbean.command = RemoteControlCommand.MOVE_RIGHT;
                    break;
                // An unlisted button name sends an empty command.
                default:
                    jsonbean.command = "";
                    break;
            }
            jsonbean.radom_id = MessageRADOM_ID.MONITOR_RADOM_ID;
            string msg_json = MessageJSONUtils.createMessageJSON(id, jsonbean);
            // As in DIGIT_Click, a missing provisioning record drops the click silently.
            ProvisionInfo provisionInfo = UserDAO.getProvisionInfo(mUserId);
            if (provisionInfo == null)
            {
                return;
            }
            string dest_url = MessageUtils.getDestUrl(mOppositeUser.contact_user_id, provisionInfo.sip_realm);
            PJSIPMsg pjmsg = new PJSIPMsg();
            pjmsg.type = 16;
            pjmsg.user_id = this.mUserId;
            pjmsg.dest_url = dest_url;
            pjmsg.mime_type = MessageUtils.MIME_TYPE_TEXT;
            pjmsg.msg_content = msg_json;
            PriorityQueue.push(pjmsg);
        }

        /// <summary>
        /// Maps Control_mode_N to LAYOUT_N by the number in the button name, not by the image
        /// number set in initView; for example Control_mode_0 shows display_mode_6 but sends
        /// LAYOUT_0.
        /// </summary>
        private void ControlMode_Click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            string key = btn.Name.ToString();
            MessageJSONBean jsonbean = new MessageJSONBean();
            string id = System.Guid.NewGuid().ToString();
            jsonbean.msg_type = MessageType.MSG_TYPE_REMOTE_CONTROL;
            switch (key)
            {
                case "Control_mode_0":
                    jsonbean.command = RemoteControlCommand.LAYOUT_0;
                    break;
                case "Control_mode_1":
                    jsonbean.command = RemoteControlCommand.LAYOUT_1;
                    break;
                case "Control_mode_2":
                    jsonbean.command = RemoteControlCommand.LAYOUT_2;
                    break;
                case "Control_mode_3":
                    jsonbean.command = RemoteControlCommand.LAYOUT_3;
                    break;
                case "Control_mode_4":
                    jsonbean.command = RemoteControlCommand.LAYOUT_4;
                    break;
                case "Control_mode_5":
                    jsonbean.command = RemoteControlCommand.LAYOUT_5;
                    break;
                case "Control_mode_6":
                    jsonbean.command = RemoteControlCommand.LAYOUT_6;
                    break;
                case "Control_mode_7":
                    jsonbean.command = RemoteControlCommand.LAYOUT_7;
                    break;
                // Any other name sends an empty command.
                default:
                    jsonbean.command = "";
                    break;
            }
            jsonbean.radom_id = MessageRADOM_ID.MONITOR_RADOM_ID;
            string msg_json = MessageJSONUtils.createMessageJSON(id, jsonbean);
            // A missing provisioning record ends the click here, so no layout command is queued.
            ProvisionInfo provisionInfo = UserDAO.getProvisionInfo(mUserId);
            if (provisionInfo == null)
            {
                return;
            }
            string dest_url = MessageUtils.getDestUrl(mOppositeUser.contact_user_id, provisionInfo.sip_realm);
            PJSIPMsg pjmsg = new PJSIPMsg();
            pjmsg.type = 16;
            pjmsg.user_id = this.mUserId;
            pjmsg.dest_url = dest_url;
            pjmsg.mime_type = MessageUtils.MIME_TYPE_TEXT;
            pjmsg.msg_content = msg_json;
            PriorityQueue.push(pjmsg);
        }
    }
}
