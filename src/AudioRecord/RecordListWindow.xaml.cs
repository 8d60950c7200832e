using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using EvsaNia.Settings;

namespace EvsaNia.AudioRecord
{
    /// <summary>
    /// Lists recordings; starting one stops the others.
    /// </summary>
    public partial class RecordListWindow : Window
    {
        private const string TAG = "[CYLANEX]RecordListWindow:";

        // Read by the playing items, which stop when the window closes.
        public static bool mIsClosing = false;

        private List<RecordListItem> mItems = new List<RecordListItem>();

        public RecordListWindow(List<RecordBean> recordList)
        {
            InitializeComponent();
            mIsClosing = false;
            if (recordList == null || recordList.Count == 0)
            {
                RecordEmptyTextBlock.Visibility = Visibility.Visible;
                return;
            }
            for (int i = 0; i < recordList.Count; i++)
            {
                RecordListItem item = new RecordListItem(this, recordList[i], i + 1, new PlayOrStopButtonListener());
                mItems.Add(item);
                RecordListPanel.Children.Add(item);
            }
        }

        private class PlayOrStopButtonListener : RecordListItem.OnClickRecord_PlayOrStopButtonListener
        {
            public void OnClickRecord_PlayOrStopButton(RecordListWindow recordListWindow, int index)
            {
                for (int i = 0; i < recordListWindow.mItems.Count; i++)
                {
                    if (i != index)
                    {
                        recordListWindow.mItems[i].stopPlayingMedia();
                    }
                }
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            CylanexConstants.showLog(TAG + "Window_Closing...");
            mIsClosing = true;
            if (CallRecordWindow.mRecordListWindow == this)
            {
                CallRecordWindow.mRecordListWindow = null;
            }
            if (SettingsUI.mRecordListWindow == this)
            {
                SettingsUI.mRecordListWindow = null;
            }
        }

        private void MainWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            string tag = (sender as Button).Tag.ToString();
            if (tag == "button_close")
            {
                Close();
            }
            else if (tag == "button_min")
            {
                WindowState = WindowState.Minimized;
            }
        }
    }
}
