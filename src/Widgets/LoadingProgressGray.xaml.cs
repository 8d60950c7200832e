/*
 * Spinner that rotates its image with the waiting storyboard from the moment the image loads,
 * until Stop pauses it and collapses the control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace EvsaNia.Widgets
{
    /// <summary>
    /// LoadingProgressGray.xaml 的交互逻辑
    /// </summary>
    public partial class LoadingProgressGray : UserControl
    {
        Storyboard story;
        public LoadingProgressGray()
        {
            InitializeComponent();
            story = this.Resources["waiting"] as Storyboard;
        }
        private void Image_Loaded_1(object sender, RoutedEventArgs e)
        {

            // Passing true makes the storyboard controllable, which the later Pause on the same
            // image needs.
            story.Begin(image, true);

        }
        public void Stop()
        {
            // Queued on the control's dispatcher, so Stop can be called from any thread.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                story.Pause(image);
                this.Visibility = Visibility.Collapsed;
            }));
        }
    }
}
