using System;
using System.Windows;
using System.Windows.Controls;

using EvsaNia.Utils;
using System.Windows.Threading;

namespace EvsaNia.Call
{
    /// <summary>
    /// CallNote.xaml 的交互逻辑
    /// </summary>
    public partial class CallNote : Window
    {
        private string recordfilepath;
        private string recordfilename;
        private string recordurl;
        private DispatcherTimer recordTimer;
        private long mStartTime = 0;

        public CallNote()
        {
            InitializeComponent();
        }

        private void RecordButton_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            string tag = btn.Tag.ToString();

            if (tag.Equals("record"))
            {
                startRecord();
            }
            else if (tag.Equals("send"))
            {
                return;
            }
            else if (tag.Equals("cancel"))
            {
                stopRecord();
            }

        }


        private void startRecord()
        {
            //创建文件名及目录
            RecordTimeTextblock.Text = "00:00";

            recordfilename = System.DateTime.Now.ToString("yyyyMMddHHmmss");
            PJSIPFunc.stoprecordwave();
            string filepath = FileUtils.getRecordfileUrl(recordfilename + ".wav");
            CylanexConstants.showLog("sendVoiceMessage...filename = " + filepath);
            int retcode = PJSIPFunc.recordwave(filepath);

            StartRecordButtion.IsEnabled = false;
            RecordGrid.Visibility = Visibility.Visible;

            recordTimer = new DispatcherTimer();
            recordTimer.Tick += new EventHandler(RecordTimer_Tick);
            recordTimer.Interval = TimeSpan.FromSeconds(1);
            recordTimer.Start();

            mStartTime = DateTime.Now.ToFileTime();
        }

        private void stopRecord()
        {
            if (recordTimer != null)
            {
                recordTimer.Stop();
                recordTimer = null;
            }

            StartRecordButtion.IsEnabled = true;

            PJSIPFunc.stoprecordwave();

            this.Close();
        }

        void RecordTimer_Tick(object sender, EventArgs e)
        {
            long startTime = mStartTime;
            long _time = DateTime.Now.ToFileTime() - startTime;
            //计算秒数
            long seconds = _time / 10000000;
            //计算分钟和剩余秒数
            string timeformat = SecondsConvertToString.ConvertToString(seconds);
            RecordTimeTextblock.Text = timeformat;
        }


    }
}
