using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Media;
using EvsaNia.Utils;
using Microsoft.Win32;

namespace EvsaNia.Call
{
    /// <summary>
    /// AudioFileRenameScreen.xaml 的交互逻辑
    /// </summary>
    public partial class AudioFileRenameScreen : Window
    {
        private string mFileName;
        public AudioFileRenameScreen(string filename)
        {
            InitializeComponent();
            this.mFileName = filename;
            this.filenameText.Text = filename;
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

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button br = sender as Button;
            String b = br.Tag.ToString();
            if (b.Equals("save"))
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
            else if (b.Equals("play"))
            {
            }
        }
    }
}
