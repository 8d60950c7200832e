/*
 * Popup window that opens at a fixed spot near the right of the primary screen and loads a web
 * page into InfoWebBrowser. It can be dragged with the left mouse button and closed or minimized
 * from buttons identified by their Tag strings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;

namespace EvsaNia.CallCenter
{
	/// <summary>
	/// CallUserInfoWindow.xaml 的交互逻辑
	/// </summary>
	public partial class CallUserInfoWindow : Window
	{
		public CallUserInfoWindow(string phoneNumber)
		{
			this.InitializeComponent();
			
			// Insert code required on object creation below this point.
			double screenWidth = SystemParameters.PrimaryScreenWidth;
			double screenHeight = SystemParameters.PrimaryScreenHeight;
			this.WindowStartupLocation = WindowStartupLocation.Manual;  
			// Places the window 100 pixels in from the primary screen's right edge. With a
			// 1920-wide screen and a 400-wide window, Left is 1420.
			this.Left = screenWidth - this.Width - 100.0;
			this.Top = 350.0;

			this.InfoWebBrowser.Navigate(new Uri("http://www.vendor.example"));
		}
		
		void MainWindow_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (e.LeftButton == MouseButtonState.Pressed)
			{
				DragMove();
			}
		}

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			
		}
		
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
						
			Button button = sender as Button;
			String tag = button.Tag.ToString();
			
			// 选择关闭
			if (button.Tag.ToString() == "button_close") 
			{
				this.Close();
				
			} else if (button.Tag.ToString() == "button_min") 
			{
				
				this.WindowState = WindowState.Minimized;
			} 
						
		}

		private void InfoWebBrowser_LoadCompleted(object sender, NavigationEventArgs e)
		{
			
		}

	}
}
