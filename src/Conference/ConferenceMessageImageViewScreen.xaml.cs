/*
 * Shows the images attached to a conference chat in a full-size window. The constructor loads the
 * list of attachment names for the current user and group and picks the one that was clicked, and
 * Window_Loaded then draws it. showImage reads the file from disk and resets zoom, pan and
 * rotation, so paging always starts from a clean view. The rotate, wheel and drag handlers share
 * that view state: mAngel holds the rotation, and ShowImageScaleTransform and
 * ShowImageTranslateTransform hold zoom and pan. Save copies the source file's bytes to a chosen
 * path, and showTips flashes a one-second message at either end of the list.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using EvsaNia.Utils;
using Microsoft.Win32;
using System.Windows.Threading;

namespace EvsaNia.Conference
{
    /// <summary>
    /// ConferenceMessageImageViewScreen.xaml 的交互逻辑
    /// </summary>
    public partial class ConferenceMessageImageViewScreen : Window
    {
        private string mUserId;

        /// <summary>
        /// Attachment names for this group, in the order ConferenceDAO returns them; each is turned
        /// into a file path through FileUtils.getMsgImageFilePathByUrl.
        /// </summary>
        private List<string> mImageList;

        /// <summary>
        /// Position in mImageList of the image on screen; the next and previous handlers keep it
        /// between 0 and Count - 1.
        /// </summary>
        private int mCurrentIndex;

        /// <summary>
        /// Live timer that hides the tip; null when no tip is pending.
        /// </summary>
        private DispatcherTimer mShowTipsTimer;

        private bool mIsMouseLeftButtonDown = false;

        /// <summary>
        /// Last mouse position relative to the image control, used as the base for the next drag
        /// step.
        /// </summary>
        private Point mPreviousMousePoint = new Point(0, 0);

        /// <summary>
        /// Current rotation in degrees, cycled through 0, 90, 180 and 270 by the rotate button and
        /// reset to 0 whenever showImage runs.
        /// </summary>
        private int mAngel = 0;

        public ConferenceMessageImageViewScreen(string groupUUID, string attachName)
        {
            InitializeComponent();

            mUserId = CylanexConfig.getCurrentUserId();
            mImageList = ConferenceDAO.getConferenceMessageImageList(mUserId, groupUUID);

            // Scans the whole list, so if the name is missing the index stays 0 and if it repeats
            // the last match wins.
            for (int i=0; i < mImageList.Count; i ++)
            {
                if (attachName.Equals(mImageList[i]))
                {
                    mCurrentIndex = i;
                }
            }
        }

        private void MainWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        /// <summary>
        /// Only the tag "button_close" has an action; clicks on buttons with any other tag do
        /// nothing here.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            string tag = button.Tag.ToString();
            if (button.Tag.ToString() == "button_close")
            {
                this.Close();
            }
        }

        /// <summary>
        /// The first image is drawn on Loaded rather than in the constructor, after the constructor
        /// has set mCurrentIndex.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            showImage();
        }

        private void showImage()
        {
            // An empty list or a missing file lands in the catch, which blanks the image instead
            // of leaving the previous one on screen.
            try
            {
                string attachName = mImageList[mCurrentIndex];
                BitmapImage image = null;

                using (FileStream fs = new FileStream(FileUtils.getMsgImageFilePathByUrl(attachName), FileMode.Open))
                {
                    image = new BitmapImage();
                    image.BeginInit();
                    // OnLoad decodes the whole file during EndInit, so the bitmap stays usable
                    // after the using block disposes the stream and the file is not left open.
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.StreamSource = fs;
                    image.EndInit();
                }

                ShowImage.Source = image;

                // Zoom, pan and rotation belong to one image, so they are cleared each time
                // another one is shown.
                ShowImageScaleTransform.ScaleX = 1;
                ShowImageScaleTransform.ScaleY = 1;

                ShowImageTranslateTransform.X = 0;
                ShowImageTranslateTransform.Y = 0;

                mAngel = 0;
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog("showImage failed, ex : " + ex.Message.ToString());
                ShowImage.Source = null;
                mAngel = 0;
            }
        }

        /// <summary>
        /// The file is read again from disk each click and rotated as a whole, so the angle always
        /// applies to the original pixels rather than adding to an earlier rotated copy.
        /// </summary>
        private void ButtonRotation_Click(object sender, RoutedEventArgs e)
        {
            TransformedBitmap bitmap = new TransformedBitmap();

            string attachName = mImageList[mCurrentIndex];
            BitmapImage bit = null;

            try
            {
                using (FileStream fs = new FileStream(FileUtils.getMsgImageFilePathByUrl(attachName), FileMode.Open))
                {
                    bit = new BitmapImage();
                    bit.BeginInit();
                    bit.CacheOption = BitmapCacheOption.OnLoad;
                    bit.StreamSource = fs;
                    bit.EndInit();
                }
            }
            catch (Exception ex)
            {
                CylanexConstants.showLog("rotate message image failed, ex : " + ex.Message.ToString());
                return;
            }

            bitmap.BeginInit();
            bitmap.Source = bit;
            // Steps the angle by 90 degrees and wraps to 0; any value outside the cycle also goes
            // back to 0. Zoom and pan are left as they are.
            if (mAngel == 0)
            {
                mAngel = 90;
            }
            else if (mAngel == 90)
            {
                mAngel = 180;
            }
            else if (mAngel == 180)
            {
                mAngel = 270;
            }
            else
            {
                mAngel = 0;
            }
            RotateTransform rotate = new RotateTransform(mAngel);
            bitmap.Transform = rotate;
            bitmap.EndInit();
            ShowImage.Source = bitmap;
        }

        /// <summary>
        /// Writes the stored file unchanged, so any rotation shown on screen is not saved, and the
        /// bytes keep their own format whatever extension the user picks.
        /// </summary>
        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            string ifileterImage = this.FindResource("image") as string;

            string filter = ifileterImage + "(*.jpg,*.png)|*.jpg;*.png";
            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.Filter = filter;
            saveFileDialog.FileName = this.FindResource("unknown_name") as string;
            saveFileDialog.Title = this.FindResource("title_save_image") as string;

            if (saveFileDialog.ShowDialog() == true) 
            {
                string attachName = mImageList[mCurrentIndex];
                FileStream fs;
                // The source is opened before the target is created, so a missing source reports
                // an error without creating an empty file at the chosen path.
                try
                {
                    fs = new FileStream(FileUtils.getMsgImageFilePathByUrl(attachName), FileMode.Open);
                }
                catch (Exception ex)
                {
                    CylanexConstants.showLog("save message image failed, ex : " + ex.Message.ToString());
                    MessageBox.Show(this, ex.Message, this.FindResource("title_save_image") as string, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                using (fs)
                {
                    // FileMode.Create replaces an existing file at the chosen path.
                    FileStream fileStream = new FileStream(saveFileDialog.FileName, FileMode.Create, FileAccess.ReadWrite);
                    try
                    {
                        byte[] buffers = FileUtils.streamToBytes(fs);
                        fileStream.Write(buffers, 0, buffers.Count());
                    }
                    catch (Exception ex)
                    {
                        CylanexConstants.showLog("save message image failed, ex : " + ex.Message.ToString());
                        MessageBox.Show(this, ex.Message, this.FindResource("title_save_image") as string, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    finally
                    {
                        fileStream.Close();
                        fs.Close();
                    }
                }
            }
        }

        /// <summary>
        /// At the last index the index does not move and a tip is shown instead; the previous
        /// button does the same at index 0.
        /// </summary>
        private void ButtonNext_Click(object sender, RoutedEventArgs e)
        {
            if (mCurrentIndex == (mImageList.Count - 1))
            {
                string tips = this.FindResource("this_is_last_image") as string;
                showTips(tips);
            }
            else
            {
                mCurrentIndex ++;
                showImage();
            }
        }

        private void ButtonPre_Click(object sender, RoutedEventArgs e)
        {
            if (mCurrentIndex == 0)
            {
                string tips = this.FindResource("this_is_first_image") as string;
                showTips(tips);
            }
            else
            {
                mCurrentIndex --;
                showImage();
            }
        }

        private void showTips(string tips)
        {
            ShowTipsText.Text = tips;
            ShowTipsBorder.Visibility = System.Windows.Visibility.Visible;

            // A still-running timer is stopped before it is replaced, so an older tick cannot hide
            // a newer tip early; the tip stays up for one second after the latest call.
            if (null != mShowTipsTimer)
            {
                mShowTipsTimer.Stop();
                mShowTipsTimer = null;
            }

            mShowTipsTimer = new DispatcherTimer();
            mShowTipsTimer.Interval = TimeSpan.FromMilliseconds(1000);
            mShowTipsTimer.Tick += new EventHandler(hideTips_Tick);
            mShowTipsTimer.Start();
        }

        /// <summary>
        /// One-shot: the timer stops itself on its first tick.
        /// </summary>
        private void hideTips_Tick(object sender, EventArgs e)
        {
            mShowTipsTimer.Stop();
            mShowTipsTimer = null;
            ShowTipsBorder.Visibility = System.Windows.Visibility.Hidden;
        }
        #region 鼠标事件
        /// <summary>
        /// 滚轮事件
        /// </summary>
        private void ShowImage_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            var img = sender as System.Windows.Controls.ContentControl;
            if (img == null) return;

            var position = e.GetPosition(img);
            // One standard wheel notch of 120 gives 0.12, so each notch changes the scale by 0.12
            // in both directions.
            var delta = e.Delta * 0.001;
            DowheelZoom(position, delta);
        }

        /// <summary>
        /// Zooms around the cursor: p1 is the cursor point in unscaled image coordinates, and the
        /// new translation keeps p1 under the cursor. Example: scale 1, no pan, cursor (100, 50),
        /// delta 0.12 gives scale 1.12 and X = -(100 × 1.12 - 100) = -12, and 100 × 1.12 - 12 =
        /// 100.
        /// </summary>
        private void DowheelZoom(Point point, double delta)
        {
            var p1 = ShowImageTransformGroup.Inverse.Transform(point);

            // Refuses any step that would take the scale below 0.1; only ScaleX is checked because
            // ScaleX and ScaleY always change together.
            if (this.ShowImageScaleTransform.ScaleX + delta < 0.1) return;
            this.ShowImageScaleTransform.ScaleX += delta;
            this.ShowImageScaleTransform.ScaleY += delta;
            this.ShowImageTranslateTransform.X = -1 * (p1.X * this.ShowImageScaleTransform.ScaleX - point.X);
            this.ShowImageTranslateTransform.Y = -1 * (p1.Y * this.ShowImageScaleTransform.ScaleY - point.Y);
        }

        private void ShowImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var img = sender as System.Windows.Controls.ContentControl;
            if (img == null) return;

            // Capturing the mouse keeps move and button-up events coming even when the pointer
            // leaves the image during a drag.
            img.CaptureMouse();
            mIsMouseLeftButtonDown = true;
            mPreviousMousePoint = e.GetPosition(img);
        }

        private void ShowImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var img = sender as System.Windows.Controls.ContentControl;
            if (img == null) return;

            img.ReleaseMouseCapture();
            mIsMouseLeftButtonDown = false;
        }

        private void ShowImage_MouseMove(object sender, MouseEventArgs e)
        {
            var img = sender as System.Windows.Controls.ContentControl;
            if (img == null) return;

            if (mIsMouseLeftButtonDown)
                Domousemove(img, e);
        }

        /// <summary>
        /// Moves the pan by the mouse's change since the last event. Example: previous point (10,
        /// 10) and new point (15, 8) add 5 to X and subtract 2 from Y.
        /// </summary>
        private void Domousemove(System.Windows.Controls.ContentControl img, MouseEventArgs e)
        {
            // Skips the step if the button was released where the button-up handler did not see
            // it.
            if (e.LeftButton != MouseButtonState.Pressed) return;

            var p = e.GetPosition(img);
            this.ShowImageTranslateTransform.X -= (this.mPreviousMousePoint.X - p.X);
            this.ShowImageTranslateTransform.Y -= (this.mPreviousMousePoint.Y - p.Y);
            this.mPreviousMousePoint = p;
        }

        private void ShowImage_MouseLeave(object sender, MouseEventArgs e)
        {
            
        }
        #endregion
    }
}
