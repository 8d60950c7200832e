/*
 * Shows a borderless dialog for a meeting's name and priority and passes the entered values to
 * subscribers. In create mode it raises createmeeting_event with an empty key; in edit mode it
 * raises updatemeeting_event with the key given to the constructor. The constructor fixes the mode
 * and initial values, and Window_Loaded copies them into the text boxes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvsaNia.Meeting {
    /// <summary>
    /// CreateMeetingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CreateMeetingWindow : Window {
        /// <summary>
        /// Subscribers receive the name, the priority text and the meeting key; the key is an empty
        /// string when a meeting is created.
        /// </summary>
        public delegate void createmeeting(string meeting_name, string priority, string meeting_key);
        public event createmeeting createmeeting_event;
        public event createmeeting updatemeeting_event;

        private bool createMeeting = false;

        private string mMeeting_name;
        private string mPriority;
        private string mMeetingkey;

        public CreateMeetingWindow(bool createmeeting) {
            InitializeComponent();

            createMeeting = createmeeting;
        }

        /// <summary>
        /// Used for editing: the stored name, priority and key are shown on load and the key is
        /// passed back unchanged on save.
        /// </summary>
        public CreateMeetingWindow(bool createmeeting, string meeting_name, string priority, string meetingkey) {
            InitializeComponent();

            createMeeting = createmeeting;
            mMeeting_name = meeting_name;
            mPriority = priority;
            mMeetingkey = meetingkey;
        }

        private void Window_Closed(object sender, EventArgs e) {
            // Clears the static reference so SelectMeetingKeyWindow no longer points at this
            // dialog once it is gone.
            SelectMeetingKeyWindow.mCreateMeetingWindow = null;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            titleTextblock.Text = createMeeting ? FindResource("Create_Meeting") as string : FindResource("Update_Meeting") as string ;
            // A new meeting starts with priority "5"; the priority text is passed on as typed,
            // without parsing.
            priorityTextblock.Text = createMeeting ? "5" : mPriority;
            meeting_Name.Text = createMeeting ? "" : mMeeting_name;
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e) {
            // With an empty name only a message is shown and the dialog stays open, so no event
            // fires.
            if (string.IsNullOrEmpty(meeting_Name.Text)) {
                string msg = FindResource("create_conf_failed_no_name") as string;
                EvsaNia.Widgets.MessageBoxUI.Show(msg);
            } else {
                if (createMeeting) {
                    createmeeting_event(meeting_Name.Text, priorityTextblock.Text, "");
                } else {
                    updatemeeting_event(meeting_Name.Text, priorityTextblock.Text, mMeetingkey);
                }
                
                Close();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e) {
            Button button = sender as Button;

            string tag = button.Tag.ToString();
            if (tag == "button_close") {
                Close();
            } else if (tag == "button_min") {
                this.WindowState = WindowState.Minimized;
            }
        }

        /// <summary>
        /// The window has no system title bar, so pressing the left button on the top row drags it.
        /// </summary>
        private void MainWindow_MouseDown(object sender, MouseButtonEventArgs e) {
            if (e.LeftButton == MouseButtonState.Pressed) {
                DragMove();
            }
        }
    }
}
