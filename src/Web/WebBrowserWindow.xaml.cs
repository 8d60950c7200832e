using System.Windows;
using System.Windows.Controls;


namespace EvsaNia.Web
{
    /// <summary>
    /// Interaction logic for WebBrowserWindow.xaml
    /// </summary>
    public partial class WebBrowserWindow : Window
    {

        public WebBrowser webBrowser
        {
            get
            {
                return this._webBrowser;
            }
        }

        private WebBrowser _webBrowser;


        public WebBrowserWindow()
        {
            InitializeComponent();

            this.WindowStyle = WindowStyle.None;
            this.ResizeMode = ResizeMode.NoResize;
            this.ShowInTaskbar = false;

            //make a new webbrowser control and add it to the window's grid
            this._webBrowser = new WebBrowser();
           
            this.grid.Children.Add(_webBrowser);

            

        }
    }
}
