using System;
using System.IO;
using System.Windows;
using System.Windows.Input;

namespace EvsaNia.Messages
{
    /// <summary>
    /// Plays a downloaded video message; a click pauses or resumes it, and it goes back to the start
    /// when it ends.
    /// </summary>
    public partial class MessageVideoPlay : Window
    {
        private const string TAG = "[CYLANEX]MessageVideoPlay:";

        private String mFileName;
        private bool mPlaying;

        public MessageVideoPlay(String fileName)
        {
            InitializeComponent();
            mFileName = fileName;
            Title = Path.GetFileName(fileName);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                VideoMediaElement.Source = new Uri(Path.GetFullPath(mFileName), UriKind.Absolute);
                VideoMediaElement.Play();
                mPlaying = true;
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog(TAG, "play failed, ex = " + ex.Message);
            }
        }

        private void VideoMediaElement_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (mPlaying) VideoMediaElement.Pause();
            else VideoMediaElement.Play();
            mPlaying = !mPlaying;
        }

        private void VideoMediaElement_MediaEnded(object sender, RoutedEventArgs e)
        {
            VideoMediaElement.Stop();
            mPlaying = false;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            VideoMediaElement.Close();
        }
    }
}
