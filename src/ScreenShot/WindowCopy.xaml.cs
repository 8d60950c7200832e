using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace EvsaNia.ScreenShot
{
    /// <summary>
    /// Shows a capture of the primary screen over the whole screen. Dragging with the left button picks a
    /// region, which WndEditScreenCap then lets the user draw on; its saved picture is passed to
    /// screenShotEvent. Escape or the right button cancels.
    /// </summary>
    public partial class WindowCopy : Window
    {
        private const string TAG = "[CYLANEX]WindowCopy:";

        public delegate void ScreenShotEventHandler(String path);
        public event ScreenShotEventHandler screenShotEvent;

        private Point mStartPoint;
        private bool mSelecting;

        public WindowCopy(ImageSource source)
        {
            InitializeComponent();
            Width = SystemParameters.PrimaryScreenWidth;
            Height = SystemParameters.PrimaryScreenHeight;
            ScreenImage.Width = Width;
            ScreenImage.Height = Height;
            ScreenImage.Source = source;
        }

        private void MainCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            mStartPoint = e.GetPosition(MainCanvas);
            mSelecting = true;
            MainCanvas.CaptureMouse();
            updateSelection(mStartPoint);
            SelectRectangle.Visibility = Visibility.Visible;
        }

        private void MainCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (mSelecting) updateSelection(e.GetPosition(MainCanvas));
        }

        private void MainCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!mSelecting) return;
            mSelecting = false;
            MainCanvas.ReleaseMouseCapture();
            Rect rect = updateSelection(e.GetPosition(MainCanvas));
            if (rect.Width < 2 || rect.Height < 2)
            {
                SelectRectangle.Visibility = Visibility.Collapsed;
                return;
            }
            editSelection(rect);
        }

        private void MainCanvas_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape) Close();
        }

        private Rect updateSelection(Point point)
        {
            Rect rect = new Rect(mStartPoint, point);
            Canvas.SetLeft(SelectRectangle, rect.X);
            Canvas.SetTop(SelectRectangle, rect.Y);
            SelectRectangle.Width = rect.Width;
            SelectRectangle.Height = rect.Height;
            return rect;
        }

        /// <summary>
        /// The capture has screen pixels and the window device-independent units, so the region is
        /// scaled to the capture before it is cut out.
        /// </summary>
        private void editSelection(Rect rect)
        {
            try
            {
                BitmapSource source = (BitmapSource)ScreenImage.Source;
                double scaleX = source.PixelWidth / MainCanvas.ActualWidth;
                double scaleY = source.PixelHeight / MainCanvas.ActualHeight;
                int x = (int)(rect.X * scaleX), y = (int)(rect.Y * scaleY);
                int width = Math.Min((int)(rect.Width * scaleX), source.PixelWidth - x);
                int height = Math.Min((int)(rect.Height * scaleY), source.PixelHeight - y);
                CroppedBitmap cropped = new CroppedBitmap(source, new Int32Rect(x, y, width, height));

                WndEditScreenCap editor = new WndEditScreenCap();
                editor.Init(Left + rect.X, Top + rect.Y, rect.Width, rect.Height, cropped);
                editor.Owner = this;
                editor.Topmost = true;
                if (editor.ShowDialog() == true && screenShotEvent != null)
                    screenShotEvent(editor.ImagePath);
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog(TAG, "editSelection failed, ex = " + ex.Message);
            }
            Close();
        }
    }
}
