/*
 * Shows a borderless window over a captured screen region, with the capture as a picture and a
 * transparent ink layer on top where the user draws in red. Init must be called before the window
 * is shown. It sizes the picture and the ink layer to the region, makes the window 28 pixels
 * taller, and places the 110-pixel-wide tool strip under the bottom right corner. OK renders both
 * layers into one bitmap, writes it with a PNG encoder to a file named by a new GUID in the
 * application's base directory, keeps its path in ImagePath, and closes with a true dialog result;
 * Cancel closes with false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;
using System.Windows.Controls.Primitives;
using System.IO;
using System.Drawing.Drawing2D;

namespace EvsaNia.ScreenShot
{
    /// <summary>
    /// WndEditScreenCap.xaml 的交互逻辑
    /// </summary>
    public partial class WndEditScreenCap : Window
    {
        public WndEditScreenCap()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Created on the first Init and then reused, so later Init calls keep binding the same
        /// attributes object to the ink layer.
        /// </summary>
        private DrawingAttributes drawingAttributes { get; set; }

        public void Init(double ALeft, double ATop, double AWidth, double AHeight, ImageSource ASource)
        { 

            ImagePath = "";
            inkCanvasImg.Source = ASource;
            inkCanvasImg.Width = AWidth;
            inkCanvasImg.Height = AHeight;
            inkCanvas.Width = AWidth;
            inkCanvas.Height = AHeight;
            // The extra 28 pixels is the tool strip's height, so the strip sits just below the
            // picture. Example: a 400x300 region gives a 400x328 window with the strip at left
            // 290, top 300.
            this.Height = AHeight + 28;
            this.Width = AWidth;
            this.Left = ALeft;
            this.Top = ATop;
            
            this.toolpanel.Visibility = Visibility.Visible;
            this.toolpanel.SetValue(Canvas.LeftProperty, AWidth - 110);
            this.toolpanel.SetValue(Canvas.TopProperty, AHeight);

            if (this.drawingAttributes == null)
                this.drawingAttributes = new DrawingAttributes();
            inkCanvas.DefaultDrawingAttributes = this.drawingAttributes;
            this.drawingAttributes.Color = Colors.Red;
            this.inkCanvas.EditingMode = InkCanvasEditingMode.Ink;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        public string ImagePath { get; set; }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Hides the tool strip before MainCanvas is rendered, so it is not drawn into the
            // bitmap.
            this.toolpanel.Visibility = Visibility.Hidden;
            // The bitmap is sized to the ink layer's rendered size, rounded to whole pixels.
            // Rendering MainCanvas captures the picture and the strokes together.
            RenderTargetBitmap rtb =new RenderTargetBitmap(Convert.ToInt32(inkCanvas.ActualWidth), Convert.ToInt32(inkCanvas.ActualHeight), 0, 0, PixelFormats.Pbgra32);
            rtb.Render(MainCanvas);

            ////生成新的图片
            Image image = new Image();
            image.Source = rtb;
            //保存截图
            string path = System.AppDomain.CurrentDomain.BaseDirectory + System.Guid.NewGuid().ToString("N") + ".png";
            BitmapSource frame = (BitmapSource)image.Source;
            PngBitmapEncoder png = new PngBitmapEncoder();
            png.Frames.Add(BitmapFrame.Create(frame));

            // File.Create overwrites any existing file at the path, and the using block closes the
            // stream before the window closes.
            using (var stream = System.IO.File.Create(path))
            {
                png.Save(stream);
            }
            ImagePath = path;

            this.DialogResult = true;
            this.Close();

        }
    }
}
