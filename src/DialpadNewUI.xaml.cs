using EvsaNia.Call;
using EvsaNia.Widgets;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace EvsaNia
{
    /// <summary>
    /// Dial-pad: the number box, its keys and the voice/video call buttons.
    /// </summary>
    public partial class DialpadNewUI : UserControl
    {
        private const string TAG = "[CYLANEX]DialpadNewUI:";
        private static List<DialpadNewUI> mDialpadList = new List<DialpadNewUI>();

        public DialpadNewUI()
        {
            InitializeComponent();
            Loaded += (s, e) => { if (!mDialpadList.Contains(this)) mDialpadList.Add(this); };
            Unloaded += (s, e) => mDialpadList.Remove(this);
        }

        // clear the number and the calling notice of every dial-pad on screen
        public static void closeAllDialpadNewUI()
        {
            foreach (DialpadNewUI dialpad in mDialpadList)
            {
                dialpad.KeypadTextBox.Text = "";
                dialpad.NoticeStackPanel.Visibility = Visibility.Hidden;
            }
        }

        private void KeyButton_Click(object sender, RoutedEventArgs e)
        {
            Button key = e.OriginalSource as Button;
            if (key == null) return;
            KeypadTextBox.Text += key.Content.ToString();
            KeypadTextBox.CaretIndex = KeypadTextBox.Text.Length;
        }

        private void VoiceCallButton_Click(object sender, RoutedEventArgs e)
        {
            makeCall(false);
        }

        private void VideoCallButton_Click(object sender, RoutedEventArgs e)
        {
            makeCall(true);
        }

        private void makeCall(bool hasVideo)
        {
            string number = KeypadTextBox.Text.Trim();
            CylanexConstants.showLog(TAG + "makeCall " + number);
            if (string.IsNullOrEmpty(number) || CylanexConfig.hasSameCallInfo(number)) return;
            NoticeStackPanel.Visibility = Visibility.Visible;
            string result = string.Empty;
            CallUtils.makecall(1, hasVideo, number, false, null, ref result);
            if (!string.IsNullOrEmpty(result))
            {
                NoticeStackPanel.Visibility = Visibility.Hidden;
                MessageBoxUI.Show(result);
            }
        }
    }
}
