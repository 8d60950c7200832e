/*
 * Spins the image endlessly, one turn per second, by starting the "waiting" storyboard once the
 * image loads; Stop pauses it and collapses the whole control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace EvsaNia.Widgets {
    /// <summary>
    /// LoadingProgressSmall.xaml 的交互逻辑
    /// </summary>
    public partial class LoadingProgressSmall : UserControl {

        private Storyboard story = null;

        public LoadingProgressSmall() {
            InitializeComponent();
            story = this.Resources["waiting"] as Storyboard;
        }

        private void Image_Loaded_1(object sender, RoutedEventArgs e) {
            // Passing true makes the storyboard controllable, which the Pause call in Stop needs.
            story.Begin(image, true);
        }

        public void Stop() {
            this.Dispatcher.BeginInvoke(
                new Action(() => {
                    story.Pause(image);
                    this.Visibility = System.Windows.Visibility.Collapsed;
                })
            );
        }
    }
}
