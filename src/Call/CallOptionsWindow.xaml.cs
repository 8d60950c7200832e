/*
 * Small borderless dialog offering three ways to reach one user. Its buttons map to call types,
 * and the call is placed through CallUtils.makecall with the user id given to the constructor.
 * Dragging anywhere with the left button moves the window, and the two title buttons minimise or
 * close it. Every call choice closes the dialog afterwards, first showing a warning if makecall
 * returned a message.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using EvsaNia.Widgets;


/**
 * 坐席客户接线提示小窗口
 * 调度中心人员点单呼、监听、强插时使用
 */
namespace EvsaNia.Call
{

    public partial class CallOptionsWindow : Window
    {
        private const string TAG = "[CYLANEX]CallOptionsWindow:";

        private string mOppositeUserId = null;
        private bool mhasvedio = false;

        public CallOptionsWindow(string OppositeUserId, bool hasvedio)
        {
            InitializeComponent();
            mOppositeUserId = OppositeUserId;
            mhasvedio = hasvedio;
            initView();
        }

        private void initView()
        {
            // TryFindResource returns null when the key is missing, leaving the title null instead
            // of throwing.
            Title = this.TryFindResource("Make_Call_Select") as string;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button button_sender = sender as Button;
            // Title buttons are told apart by Tag, while the call buttons below are told apart by
            // x:Name.
            string tag = button_sender.Tag.ToString();
            if (tag == "button_close")
            {
                this.Close();
            }
            else if (tag == "button_min")
            {
                this.WindowState = WindowState.Minimized;
            }
        }

        private void MainWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void MakeCall_Click(object sender, RoutedEventArgs e)
        {
            if (CylanexConfig.hasSameCallInfo(mOppositeUserId))
            {
                this.Close();
                return;
            }
            Button button_sender = sender as Button;
            string tag = button_sender.Name.ToString();

            bool isAlarmCall = false;
            // Name to type: direct_call gives 1, monitor_call 15, alarm_call 25 with isAlarmCall
            // set; any other name keeps -1.
            int _callType = -1;
            if(tag == "direct_call") {
                _callType = 1;
            }
            else if (tag == "monitor_call")
            {
                _callType = 15;
            }
            else if (tag == "alarm_call")
            {
                _callType = 25;
                isAlarmCall = true;
            }
            
            CylanexConstants.showLog(TAG + "CallSelect : " + tag);
            String message = String.Empty;
            // makecall writes any problem for the user into message through ref; an empty message
            // means there is nothing to show.
            CallUtils.makecall(_callType, true, mOppositeUserId, isAlarmCall, null, ref message);
            if(!string.IsNullOrEmpty(message))
                MessageBoxUI.Show(message, MessageBoxCaption.Warning);
            this.Close();
        }
    }
}
