/*
 * Shows a borderless modal box with a localized caption, a message and one to three buttons, and
 * reports which one closed it. The static Show overloads record the foreground window in hwnd,
 * make it the owner when WPF hosts it, and block in ShowDialog. Once the box's source exists, a
 * hook on that recorded window catches clicks on it while it is disabled, then activates and
 * blinks the modal window instead. Button clicks store their answer in the static diagResult,
 * which every Show overload reads, resets and maps to a MessageBoxResult.
 */
using EvsaNia.Utils;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Interop;
using wy.malTask.Client;
using System.Windows.Media.Effects;

namespace EvsaNia.Widgets {
    /// <summary>
    /// MessageBoxUI.xaml 的交互逻辑
    /// </summary>
    public partial class MessageBoxUI : Window {
        /// <summary>
        /// Windows sends WM_SETCURSOR when the mouse moves or clicks over a window, including a
        /// window disabled behind a modal one.
        /// </summary>
        private const int WM_SETCURSOR = 0x0020;
        /// <summary>
        /// WM_SETCURSOR carries the hit-test code in the low word of lParam and the mouse message
        /// in the high word; these two values match a left button down or up with the HTERROR hit
        /// test, which is what a click on a window disabled by a modal one reports.
        /// </summary>
        private const int LBUTTONDOWN_HTERROR = 0x0201FFFE;
        private const int LBUTTONUP_HTERROR = 0x0202FFFE;

        /// <summary>
        /// Static because OnSourceInitialized runs inside ShowDialog and has no other way to learn
        /// which window was in front when Show was called; every Show overwrites it.
        /// </summary>
        public static IntPtr hwnd = IntPtr.Zero;

        /// <summary>
        /// Answer from the last button click: true for OK or Yes, false for No or a Cancel button
        /// with IsCancel set, null for a Cancel button without it or for the close button.
        /// </summary>
        public static bool? diagResult = null;

        public MessageBoxUI(string messageBoxText, MessageBoxCaption caption, MessageBoxButton button) {
            InitializeComponent();
            setCaption(caption);
            // The four leading spaces indent the first line of the message.
            MessageTextBlock.Text = "    " + messageBoxText;
            setMessageButton(button);
        }

        /// <summary>
        /// 该方法在窗体的源被初始化后调用。
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSourceInitialized(EventArgs e) {
            base.OnSourceInitialized(e);
            //获取前台窗体的源 
            HwndSource source = HwndSource.FromHwnd(hwnd);
            //添加处理程序 
            if (source != null) {
                // Hooks the window recorded in hwnd, not this box, so its messages reach WndProc
                // while the box is open; a handle that WPF does not host gives a null source, and
                // no hook is added.
                HwndSourceHook hook = new HwndSourceHook(WndProc);
                source.AddHook(hook);
                this.Closed += (s, args) => source.RemoveHook(hook);
            }
        }

        /// <summary>
        /// 处理在源初始化之后接收Windows Messages的windows过程。
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) {
            // Every message returns IntPtr.Zero; only handled decides whether the window's own
            // procedure still sees the message.
            if (msg == WM_SETCURSOR) {
                WmSetCursor(lParam, ref handled);   // 处理 WM_SETCURSOR
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// 处理 WM_SETCURSOR
        /// </summary>
        private void WmSetCursor(IntPtr lParam, ref bool handled) {
            // 如果鼠标在被禁用的窗体上按下或抬起，则闪烁模式窗体
            if (lParam.ToInt32() == LBUTTONUP_HTERROR || lParam.ToInt32() == LBUTTONDOWN_HTERROR) {
                WindowCollection wcs = Application.Current.Windows;
                // More than one window must exist because the box itself is among them;
                // FirstOrDefault takes the first window, in collection order, whose IsModal() is
                // true.
                if (wcs != null && wcs.Count > 1) {
                    // 获取模式窗体
                    Window mwin = wcs.OfType<Window>().FirstOrDefault(p => p.IsModal());
                    if (mwin != null) {
                        // 激活模式窗体
                        mwin.Activate();
                        // 启动闪烁
                        WindowBlinker.Blink(mwin);
                        // 不让其他窗体继续处理这条消息
                        handled = true;
                        return;
                    }
                }
            }
            // 让其他窗体继续处理这条消息
            handled = false;
        }

        /// <summary>
        /// The first button is always the default one, which Enter presses. In OKCancel, YesNo and
        /// YesNoCancel the second is the cancel one, which Escape presses. YesNoCancel's third
        /// button, Cancel, has IsCancel false, so MessageButton_Click can tell it apart from
        /// OKCancel's Cancel.
        /// </summary>
        private void setMessageButton(MessageBoxButton button) {
            switch (button) {
                case MessageBoxButton.OK:
                    ButtonStackPanel.Children.Add(create_button(this.FindResource("app_messagebox_message_OK") as string, this.FindResource("button_background_brush") as SolidColorBrush, new SolidColorBrush(Colors.White), true, false));
                    break;
                case MessageBoxButton.OKCancel:
                    ButtonStackPanel.Children.Add(create_button(this.FindResource("app_messagebox_message_OK") as string, this.FindResource("button_background_brush") as SolidColorBrush, new SolidColorBrush(Colors.White), true, false));
                    ButtonStackPanel.Children.Add(create_button(this.FindResource("app_messagebox_message_Cancel") as string, new SolidColorBrush(Colors.Silver), new SolidColorBrush(Colors.Gray), false, true));
                    break;
                case MessageBoxButton.YesNo:
                    ButtonStackPanel.Children.Add(create_button(this.FindResource("app_messagebox_message_Yes") as string, this.FindResource("button_background_brush") as SolidColorBrush, new SolidColorBrush(Colors.White), true, false));
                    ButtonStackPanel.Children.Add(create_button(this.FindResource("app_messagebox_message_No") as string, new SolidColorBrush(Colors.Silver), new SolidColorBrush(Colors.Gray), false, true));
                    break;
                case MessageBoxButton.YesNoCancel:
                    ButtonStackPanel.Children.Add(create_button(this.FindResource("app_messagebox_message_Yes") as string, this.FindResource("button_background_brush") as SolidColorBrush, new SolidColorBrush(Colors.White), true, false));
                    ButtonStackPanel.Children.Add(create_button(this.FindResource("app_messagebox_message_No") as string, new SolidColorBrush(Colors.Silver), new SolidColorBrush(Colors.Gray), false, true));
                    ButtonStackPanel.Children.Add(create_button(this.FindResource("app_messagebox_message_Cancel") as string, new SolidColorBrush(Colors.Silver), new SolidColorBrush(Colors.Gray), false, false));
                    break;
                default:
                    ButtonStackPanel.Children.Add(create_button(this.FindResource("app_messagebox_message_OK") as string, this.FindResource("button_background_brush") as SolidColorBrush, new SolidColorBrush(Colors.White), true, false));
                    break;
            }
        }

        /// <summary>
        /// Every button gets the same 56 by 24 size, a 15-unit right margin and the
        /// TextButtonTemplate resource, and sends its click to MessageButton_Click.
        /// </summary>
        private Button create_button(string content, SolidColorBrush backbrush, SolidColorBrush forebrush, bool isdefault, bool iscancel) {
            Button button = new Button();
            button.Width = 56;
            button.Height = 24;
            button.Content = content;
            button.Background = backbrush;
            button.Foreground = forebrush;
            button.Margin = new Thickness(0, 0, 15, 0);
            button.IsDefault = isdefault;
            button.IsCancel = iscancel;
            button.Template = this.FindResource("TextButtonTemplate") as ControlTemplate;
            button.Click += new RoutedEventHandler(MessageButton_Click);
            return button;
        }

        void MessageButton_Click(object sender, RoutedEventArgs e) {
            Button button = sender as Button;
            string content = button.Content.ToString();
            // Identifies the button by comparing its caption to the localized resources, OK first,
            // then Cancel, Yes and No; a caption matching none leaves diagResult unchanged. For
            // example, OKCancel's Cancel (IsCancel true) sets false, while YesNoCancel's Cancel
            // (IsCancel false) sets null.
            if (content.Equals(this.FindResource("app_messagebox_message_OK") as string))
                diagResult = true;
            else if (content.Equals(this.FindResource("app_messagebox_message_Cancel") as string) && button.IsCancel)
                diagResult = false;
            else if (content.Equals(this.FindResource("app_messagebox_message_Cancel") as string) && !button.IsCancel)
                diagResult = null;
            else if (content.Equals(this.FindResource("app_messagebox_message_Yes") as string))
                diagResult = true;
            else if (content.Equals(this.FindResource("app_messagebox_message_No") as string))
                diagResult = false;
            Close();
        }

        private void setCaption(MessageBoxCaption caption) {
            switch (caption) {
                case MessageBoxCaption.None:
                    titleTextBlock.Text = "";
                    break;
                case MessageBoxCaption.Notify:
                    titleTextBlock.Text = this.FindResource("app_messagebox_message_notify") as string;
                    break;
                case MessageBoxCaption.Warning:
                    titleTextBlock.Text = this.FindResource("app_messagebox_message_warning") as string;
                    break;
                case MessageBoxCaption.Error:
                    titleTextBlock.Text = this.FindResource("app_messagebox_message_error") as string;
                    break;
                default:
                    titleTextBlock.Text = "";
                    break;
            }
            // The window title copies the caption text, and stays empty for None.
            this.Title = titleTextBlock.Text;
        }

        private void MainWindow_MouseDown(object sender, MouseButtonEventArgs e) {
            if (e.LeftButton == MouseButtonState.Pressed) {
                // With WindowStyle None there is no title bar, so pressing anywhere on the grid
                // drags the window; DragMove may run only while the left button is down.
                this.DragMove();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e) {
            Button button = sender as Button;
            string tag = button.Tag.ToString();
            // Only the close button carries this tag; closing with it leaves diagResult null,
            // which the three-argument Show maps to None, or to Cancel for YesNoCancel.
            if (tag == "button_close") {
                diagResult = null;
                this.Close();
            }
        }

        public static MessageBoxResult Show(string messageBoxText) {
            // Must be captured before the box is created, because ShowDialog raises
            // OnSourceInitialized, which reads it to place the hook.
            hwnd = User32.GetForegroundWindow();
            MessageBoxUI mbui = new MessageBoxUI(messageBoxText, MessageBoxCaption.None, MessageBoxButton.OK);
            mbui.ShowInTaskbar = false;
            HwndSource source = HwndSource.FromHwnd(hwnd);
            // The owner is set only when the foreground handle belongs to a WPF window; otherwise
            // the box has no owner.
            mbui.Owner = source == null ? null : source.RootVisual as Window;
            bool? b = mbui.ShowDialog(); 
            // The click's stored answer replaces ShowDialog's return value and is cleared; only
            // true gives OK.
            b = diagResult;
            diagResult = null;
            return b == true ? MessageBoxResult.OK : MessageBoxResult.None; 
        }

        public static MessageBoxResult Show(string messageBoxText, MessageBoxCaption caption) {
            hwnd = User32.GetForegroundWindow();
            MessageBoxUI mbui = new MessageBoxUI(messageBoxText, caption, MessageBoxButton.OK);
            mbui.ShowInTaskbar = false;
            HwndSource source = HwndSource.FromHwnd(hwnd);
            mbui.Owner = source == null ? null : source.RootVisual as Window;
            bool? b = mbui.ShowDialog();
            b = diagResult;
            diagResult = null;
            return b == true ? MessageBoxResult.OK : MessageBoxResult.None; 
        }

        public static MessageBoxResult Show(string messageBoxText, MessageBoxCaption caption, MessageBoxButton button) {
            hwnd = User32.GetForegroundWindow();
            MessageBoxUI mbui = new MessageBoxUI(messageBoxText, caption, button);
            mbui.ShowInTaskbar = false;
            HwndSource source = HwndSource.FromHwnd(hwnd);
            mbui.Owner = source == null ? null : source.RootVisual as Window;
            bool? b = mbui.ShowDialog();
            // The click's stored answer replaces ShowDialog's return value, and diagResult is
            // cleared so the next box starts from null.
            b = diagResult;
            diagResult = null;
            // OKCancel maps true, false and null to OK, Cancel and None; YesNoCancel maps null,
            // from its Cancel button or the close button, to Cancel rather than None.
            switch (button) {
                case MessageBoxButton.OK:
                    return b == true ? MessageBoxResult.OK : MessageBoxResult.None;
                case MessageBoxButton.OKCancel:
                    return b == true ? MessageBoxResult.OK : b == false ? MessageBoxResult.Cancel : MessageBoxResult.None;
                case MessageBoxButton.YesNo:
                    return b == true ? MessageBoxResult.Yes : b == false ? MessageBoxResult.No : MessageBoxResult.None;
                case MessageBoxButton.YesNoCancel:
                    return b == true ? MessageBoxResult.Yes : b == false ? MessageBoxResult.No : MessageBoxResult.Cancel;
                default:
                    return b == true ? MessageBoxResult.OK : MessageBoxResult.None;
            }
        }
    }
}
