using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using EvsaNia.Widgets;

namespace EvsaNia.Messages
{
    /// <summary>
    /// Shows the camera (through the Windows video capture window of avicap32) and, on the button,
    /// saves the current frame and passes its path to sendImageEvent.
    /// </summary>
    public partial class MessageVideoRecord : Window
    {
        private const string TAG = "[CYLANEX]MessageVideoRecord:";

        public delegate void TakePictureEventHandler(String path);
        public event TakePictureEventHandler sendImageEvent;

        private const int WS_CHILD = 0x40000000;
        private const int WS_VISIBLE = 0x10000000;
        private const int WM_CAP_DRIVER_CONNECT = 0x40a;
        private const int WM_CAP_DRIVER_DISCONNECT = 0x40b;
        private const int WM_CAP_FILE_SAVEDIB = 0x419;
        private const int WM_CAP_SET_PREVIEW = 0x432;
        private const int WM_CAP_SET_PREVIEWRATE = 0x434;
        private const int WM_CAP_SET_SCALE = 0x435;
        private const int WM_CAP_GRAB_FRAME = 0x43c;

        [DllImport("avicap32.dll")]
        private static extern IntPtr capCreateCaptureWindowA(string lpszWindowName, int dwStyle, int x, int y, int nWidth, int nHeight, IntPtr hwndParent, int nID);

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, string lParam);

        [DllImport("user32.dll")]
        private static extern bool DestroyWindow(IntPtr hWnd);

        private IntPtr mCaptureHwnd = IntPtr.Zero;

        public MessageVideoRecord()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // the capture window is a Win32 child placed over PreviewBorder, in device pixels
                Matrix toDevice = PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice;
                Point origin = toDevice.Transform(PreviewBorder.TransformToAncestor(this).Transform(new Point(0, 0)));
                Vector size = toDevice.Transform(new Vector(PreviewBorder.ActualWidth, PreviewBorder.ActualHeight));
                IntPtr parent = new WindowInteropHelper(this).Handle;
                mCaptureHwnd = capCreateCaptureWindowA("camera", WS_CHILD | WS_VISIBLE, (int)origin.X, (int)origin.Y, (int)size.X, (int)size.Y, parent, 0);
                if (mCaptureHwnd == IntPtr.Zero || SendMessage(mCaptureHwnd, WM_CAP_DRIVER_CONNECT, IntPtr.Zero, IntPtr.Zero) == IntPtr.Zero)
                {
                    CylanexConstants.showLog(TAG, "no camera");
                    MessageBoxUI.Show(TryFindResource("check_video_devive_exist") as string);
                    Close();
                    return;
                }
                SendMessage(mCaptureHwnd, WM_CAP_SET_SCALE, (IntPtr)1, IntPtr.Zero);
                SendMessage(mCaptureHwnd, WM_CAP_SET_PREVIEWRATE, (IntPtr)66, IntPtr.Zero);
                SendMessage(mCaptureHwnd, WM_CAP_SET_PREVIEW, (IntPtr)1, IntPtr.Zero);
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog(TAG, "open camera failed, ex = " + ex.Message);
                Close();
            }
        }

        private void TakePictureButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".bmp");
                SendMessage(mCaptureHwnd, WM_CAP_GRAB_FRAME, IntPtr.Zero, IntPtr.Zero);
                SendMessage(mCaptureHwnd, WM_CAP_FILE_SAVEDIB, IntPtr.Zero, path);
                if (File.Exists(path) && sendImageEvent != null)
                    sendImageEvent(path);
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog(TAG, "take picture failed, ex = " + ex.Message);
            }
            Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            if (mCaptureHwnd == IntPtr.Zero) return;
            SendMessage(mCaptureHwnd, WM_CAP_DRIVER_DISCONNECT, IntPtr.Zero, IntPtr.Zero);
            DestroyWindow(mCaptureHwnd);
            mCaptureHwnd = IntPtr.Zero;
        }
    }
}
