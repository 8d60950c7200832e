/*
 * Shows a web page in a WPF window in one of two modes, chosen by the constructor. Call mode
 * builds a remote URL from a base URL and the other party's id. Alarm mode loads a local HTML map
 * page. web_type records the mode, and Window_Loaded reads it to set the title.
 * WebContainer_LoadCompleted hides the loading view, shows the browser and, in alarm mode, passes
 * the alarm data into page script.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Web;
using System.Reflection;
using EvsaNia.http;
using EvsaNia.Messages;
using EvsaNia.Settings;

namespace EvsaNia.Call
{
    /// <summary>
    /// BombScreen.xaml 的交互逻辑
    /// </summary>
    public partial class BombScreen : Window
    {
        /// <summary>
        /// 0 means incoming call mode and 1 means alarm location mode; each constructor sets it
        /// before any handler reads it.
        /// </summary>
        private int web_type = 0;

        private string bomb_screen_baseurl;

        private string opposite_user_id;

        private const string TAG = "[CYLANEX]BombScreen:";

        private AlarmVideoBean mAlarmVideoBean;

        public BombScreen(string url, string oppositeuserid)
        {
            InitializeComponent();
            web_type = 0;
            bomb_screen_baseurl = url;
            opposite_user_id = oppositeuserid;
            // Only this constructor subscribes Navigating, so the browser is switched to silent
            // mode only in call mode.
            WebContainer.LoadCompleted += WebContainer_LoadCompleted;
            WebContainer.Navigating += WebContainer_Navigating;
            initIncomingCallview();
        }



        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (web_type == 0)
            {
                // Titles come from resource strings looked up by key; in call mode the other
                // party's id is appended after a hyphen, e.g. key text "Details" and id "1001"
                // give "Details-1001".
                string incoming_Call_details = this.FindResource("incoming_Call_details") as string;
                this.Title = incoming_Call_details + "-" + opposite_user_id;
                this.titleTextBlock.Text = incoming_Call_details;
            }
            else
            {

                string alarm_video_alarm_location = this.FindResource("alarm_video_alarm_location") as string;
                this.Title = alarm_video_alarm_location;
                this.titleTextBlock.Text = alarm_video_alarm_location;
            }
        }

        public BombScreen(AlarmVideoBean bean)
        {
            InitializeComponent();
            web_type = 1;
            mAlarmVideoBean = bean;
            WebContainer.LoadCompleted += WebContainer_LoadCompleted;
            initAlarmLocationView();
        }

        private void initAlarmLocationView()
        {
            // The path starts at the application base directory, so the HTML file has to sit under
            // Resources\html beside the executable.
            string AlarmLocationWholeurl = AppDomain.CurrentDomain.BaseDirectory + @"Resources\html\Alarm_location.html";
            Uri uri = new Uri(AlarmLocationWholeurl, UriKind.Absolute);
            WebContainer.Navigate(uri);
        }

        private void WebContainer_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            SetWebBrowserSilent(sender as WebBrowser, true);
        }

        private void WebContainer_LoadCompleted(object sender, NavigationEventArgs e)
        {
            CylanexConstants.showLog(TAG + "WebContainer_LoadCompleted...");

            LoadingView.Visibility = Visibility.Collapsed;
            WebContainer.Visibility = Visibility.Visible;
            if (web_type == 1 && mAlarmVideoBean != null)
            {
                // The page gets one comma-joined string in the order id, longitude, latitude,
                // address, create time, and setInitInfo runs before addmarker.
                WebContainer.InvokeScript("setInitInfo", new object[] { mAlarmVideoBean.cylanex_id + "," + mAlarmVideoBean.longitude + "," + mAlarmVideoBean.latitude + "," + mAlarmVideoBean.address + "," + mAlarmVideoBean.create_time });
                WebContainer.InvokeScript("addmarker");
            }
        }

        private void initIncomingCallview()
        {
            // The id is appended directly to the base URL, then the whole string is base64-encoded
            // and passed to GetBombScreenWholeUrl with the configured REST domain and access
            // token.
            string incomingCallUrl = bomb_screen_baseurl + opposite_user_id;
            string bombscreen_base64url = MessageJSONUtils.encodeBase64String(incomingCallUrl);
            // When encoding yields null or empty, nothing is navigated, so LoadCompleted never
            // fires and the loading view stays visible.
            if (string.IsNullOrEmpty(bombscreen_base64url))
            {
            }
            else
            {
                string bombscreenUrl = HttpConstants.GetBombScreenWholeUrl(CylanexConfig.getDomainBean().new_php_restapi,
                    CylanexConfig.getAccessToken(), bombscreen_base64url);

                bombscreenUrl += "&type=2";

                Uri uri = new Uri(bombscreenUrl);
                WebContainer.Navigate(uri);
            }
        }




        private void MainWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove is only valid while the left button is down, which this check ensures.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }


        private void Button_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Button mButton = sender as System.Windows.Controls.Button;
            // Buttons are told apart by their Tag text; any tag other than the two below does
            // nothing.
            string tag = mButton.Tag.ToString();
            if (tag == "button_close")
            {
                this.Close();
            }
            else if (tag == "button_min")
            {
                this.WindowState = WindowState.Minimized;
            }
        }


        /// <summary>
        /// Sets the silent mode.
        /// </summary>
        /// <param name="webBrowser">The WebBrowser instance.</param>
        /// <param name="silent">true to enable silent mode; false to disable.</param>
        private void SetWebBrowserSilent(WebBrowser webBrowser, bool silent)
        {
            // Reflection reads the WebBrowser's private ActiveX browser object and sets its Silent
            // property late-bound; if the field or object is absent, nothing changes.
            FieldInfo fi = typeof(WebBrowser).GetField(
                "_axIWebBrowser2",
                BindingFlags.Instance | BindingFlags.NonPublic);
            if (fi != null)
            {
                object browser = fi.GetValue(webBrowser);
                if (browser != null)
                    browser.GetType().InvokeMember(
                        "Silent",
                        BindingFlags.SetProperty,
                        null,
                        browser,
                        new object[] { silent });
            }
        }
    }
}
