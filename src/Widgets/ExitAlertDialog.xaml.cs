/*
 * Borderless exit confirmation window that can be dragged anywhere with the left mouse button; its
 * Close button dismisses it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvsaNia.Widgets
{
    /// <summary>
    /// ExitAlertDialog.xaml 的交互逻辑
    /// </summary>
    public partial class ExitAlertDialog : Window
    {
        public ExitAlertDialog()
        {
            InitializeComponent();
        }

        //窗口拖动
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove is only started while the left button is down, since it throws otherwise.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }

        //关闭
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Close();
        }

        
    }
}
