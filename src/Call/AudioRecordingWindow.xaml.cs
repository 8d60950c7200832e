using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Media;
using EvsaNia.Utils;
using Microsoft.Win32;

namespace EvsaNia.Call
{
    /// <summary>
    /// AudioRecordingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AudioRecordingWindow : Window
    {
        public AudioRecordingWindow()
        {
            InitializeComponent();
            this.FileListBox.ItemsSource = FileUtils.getWavList();
        }

        private string mFileName = String.Empty;
        private string recordfilepath;
        private string recordfilename;
        private string recordurl;

        private DispatcherTimer recordTimer;
        private long mStartTime = 0;

        private void RecordButton_Click(object sender, RoutedEventArgs e)
        {
            Button br = sender as Button;
            String b = br.Tag.ToString();
            if (b.Equals("record"))
            {
                this.RecordingTip.Visibility = Visibility.Visible;
                this.startRecord();
            }
            else if (b.Equals("send"))
            {

            }
            else if (b.Equals("cancel"))
            {
                this.RecordingTip.Visibility = Visibility.Hidden;
                this.stopRecord();
            }
            else if (b.Equals("save"))
            {
                System.IO.File.Move(FileUtils.getRecordfileUrl(mFileName), FileUtils.getRecordfileUrl(filenameText.Text.ToString()));
                NotifyEventArg ne = new NotifyEventArg(filenameText.Text.ToString());
                if (notifyEvent != null)
                {
                    notifyEvent(filenameText.Text.ToString());
                }
                this.Close();
            }
            else if (b.Equals("delete"))
            {
                System.IO.File.Delete(FileUtils.getRecordfileUrl(mFileName));
                this.Close();
            }
        }

        public delegate void NotifyEventHandler(string s);
        public event NotifyEventHandler notifyEvent;
        public class NotifyEventArg : EventArgs
        {
            private string imagePath;

            public string Path
            {
                get { return imagePath; }
            }

            public NotifyEventArg(string path)
            {
                this.imagePath = path;
            }
        }

        private void PlayButtion_Click(object sender, RoutedEventArgs e)
        {
        }

        private void startRecord()
        {
            this.RecordTimeTextblock.Text = "00:00";
            this.recordfilename = DateTime.Now.ToString("yyyyMMddHHmmss");
            PJSIPFunc.stoprecordwave();
            this.recordfilepath = FileUtils.getRecordfileUrl(this.recordfilename + ".wav");
            CylanexConstants.showLog("sendVoiceMessage...filename = " + this.recordfilepath);
            int rInt = PJSIPFunc.recordwave(this.recordfilepath);
            this.StartRecordButtion.IsEnabled = false;
            this.RecordGrid.Visibility = Visibility.Visible;
            recordTimer = new DispatcherTimer();
            recordTimer.Tick += new EventHandler(RecordTimer_Tick);//Tick是秒表的timer达到指定目标后会执行一次的函数；
            recordTimer.Interval = System.TimeSpan.FromSeconds(1);//设置计时间隔
            recordTimer.Start();
            this.mStartTime = DateTime.Now.ToFileTime();
        }

        private void stopRecord()
        {
            if (recordTimer != null)
            {
                recordTimer.Stop();
                recordTimer = null;
            }
            this.StartRecordButtion.IsEnabled = true;
            PJSIPFunc.stoprecordwave();
            this.mFileName = this.recordfilename + ".wav";
            this.filenameText.Text = this.mFileName;
            this.filenameText.Visibility = Visibility.Visible;
            this.savaButtonPanel.Visibility = Visibility.Visible;
            this.recordPanel.Visibility = Visibility.Collapsed;
            this.recordButtonPanel.Visibility = Visibility.Collapsed;
        }

        void RecordTimer_Tick(object sender, EventArgs e)
        {
            long lastTime = this.mStartTime;
            long currentNum = (DateTime.Now.ToFileTime() - lastTime);
            long num = currentNum / 10000000;
            String str = SecondsConvertToString.ConvertToString(num);
            this.RecordTimeTextblock.Text = str;
        }

    }
}
