/*
 * Makes JPEG thumbnails with System.Drawing and writes raw 24-bit camera frames to a JPEG file.
 * The path-based makeThumbnail loads the file, picks a target size and mode, and hands the image
 * to the second overload. That overload computes the output size and source rectangle, redraws
 * onto a white canvas and saves. It disposes the image it was given, so the caller must not use
 * that image afterwards.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace EvsaNia.Utils{
    class ImageUtils{
        /// <summary>
        /// Modes for the second makeThumbnail. HW keeps the given size, W and H fix one side and
        /// scale the other in proportion, and CUT crops the source around its centre to the target
        /// ratio.
        /// </summary>
        public const int THUMBNAIL_MODE_HW = 0;
        public const int THUMBNAIL_MODE_W = 1;
        public const int THUMBNAIL_MODE_H = 2;
        public const int THUMBNAIL_MODE_CUT = 3;

        /// <summary>
        /// 生成缩略图
        /// </summary>
        /// <param name="originalImagePath">原始图片路径</param>
        /// <param name="thumbnailPath">生成缩略图的路径</param>
        public static bool makeThumbnail(string originalImagePath, string thumbnailPath) {
            // Images within 1000 by 1000 are re-encoded at their own size. Larger ones are scaled
            // so the longer side becomes 1000. Through mode W, 3000 by 2000 becomes 1000 by 666 by
            // integer division; through mode H, 1500 by 2000 becomes 750 by 1000, and squares also
            // take mode H. Errors from Image.FromFile are not caught here and reach the caller.
            Image originalImage = Image.FromFile(originalImagePath);

            int towidth = 1000;
            int toheight = 1000;

            int x = 0;
            int y = 0;
            int ow = originalImage.Width;
            int oh = originalImage.Height;

            if (ow <= towidth && oh <= toheight) {
                return makeThumbnail(originalImage, thumbnailPath, ow, oh, THUMBNAIL_MODE_HW);
            }
            else {
                if (ow > oh) {
                    return makeThumbnail(originalImage, thumbnailPath, towidth, toheight, THUMBNAIL_MODE_W);
                }
                else {
                    return makeThumbnail(originalImage, thumbnailPath, towidth, toheight, THUMBNAIL_MODE_H);
                }
            }
        }
        
        /// <summary>
        /// 使用.net 自带的支持生成缩略图
        /// </summary>
        /// <param name="originalImage">原始图片文件路径</param>
        /// <param name="thumbnailPath">生成缩略图的路径</param>
        /// <param name="width">生成缩略图的宽度</param>
        /// <param name="height">生成缩略图的高度</param>
        /// <param name="mode">生成缩略图的模式</param>
        public static bool makeThumbnail(Image originalImage, string thumbnailPath, int width, int height, int mode) {
            // width and height are the target size. x, y, ow and oh describe the source rectangle,
            // which is the whole image unless mode is CUT. Unknown modes behave like HW.
            int towidth = width;
            int toheight = height;

            int x = 0;
            int y = 0;
            int ow = originalImage.Width;
            int oh = originalImage.Height;

            switch (mode) {
                case THUMBNAIL_MODE_HW:
                    //原样输出
                    break;
                case THUMBNAIL_MODE_W:
                    //按指定宽度按比例抠图
                    toheight = originalImage.Height * width / originalImage.Width;
                    break;
                case THUMBNAIL_MODE_H:
                    //按指定高度按比例抠图
                    towidth = originalImage.Width * height / originalImage.Height;
                    break;
                case THUMBNAIL_MODE_CUT:
                    // Source 400 by 200 with target 100 by 100: the ratio 2 exceeds 1, so the crop
                    // is 200 by 200, starting at x = (400 - 200) / 2 = 100. A relatively taller
                    // source is trimmed equally at top and bottom instead.
                    if ((double)originalImage.Width / (double)originalImage.Height > (double)towidth / (double)toheight) {
                        oh = originalImage.Height;
                        ow = originalImage.Height * towidth / toheight;
                        y = 0;
                        x = (originalImage.Width - ow) / 2;
                    }
                    else {
                        ow = originalImage.Width;
                        oh = originalImage.Width * height / towidth;
                        x = 0;
                        y = (originalImage.Height - oh) / 2;
                    }

                    break;
                default:
                    break;
            }


            //新建一个画板
            Image newImage = null;
            Graphics graphic = null;
            try {
                newImage = new Bitmap(towidth, toheight);
                //创建画布
                graphic = Graphics.FromImage(newImage);
                // High-quality interpolation governs the resize. The canvas is then painted white, so
                // transparent source areas come out white in the JPEG, which has no transparency.
                graphic.InterpolationMode = InterpolationMode.High;
                graphic.SmoothingMode = SmoothingMode.HighQuality;
                //用白色来清除所有内容
                graphic.Clear(Color.White);
                //在指定位置按指定大小绘制原始图片
                graphic.DrawImage(originalImage, new Rectangle(0, 0, towidth, toheight), new Rectangle(x, y, ow, oh), GraphicsUnit.Pixel);
            }
            catch {
                originalImage.Dispose();
                if (newImage != null) newImage.Dispose();
                if (graphic != null) graphic.Dispose();
                throw;
            }
            // Save errors are logged and reported as false. The finally block disposes the source
            // image, the new bitmap and the graphics object whether or not the save worked.
            try {
                //以jpg格式保存缩略图
                newImage.Save(thumbnailPath, ImageFormat.Jpeg);
                return true;
            }
            catch (System.Exception ex) {
                CylanexConstants.showLog("Make thumbnail save failed, e : " + ex.Message.ToString());
                return false;
            }
            finally {
                originalImage.Dispose();
                newImage.Dispose();
                graphic.Dispose();
            }
        }

        /// <summary>
        /// Copies size bytes from vframe as one block starting at the bitmap's first row. vframe
        /// must therefore already be in the bitmap's 24-bit row layout, including any row padding,
        /// and must hold at least size bytes. Every call writes faceImage.jpg in the folder from
        /// FileUtils.getFaceRecImageFolderPath, replacing the previous frame, and failures are only
        /// logged.
        /// </summary>
        public static void byteArrayToImage(byte[] vframe, int width, int height, int size) {
            Bitmap bitmap = null;
            try {
                bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
                BitmapData bmpData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
                Marshal.Copy(vframe, 0, bmpData.Scan0, size);
                bitmap.UnlockBits(bmpData);
                bitmap.Save(FileUtils.getFaceRecImageFolderPath() + "\\faceImage.jpg", ImageFormat.Jpeg);
                bitmap.Dispose();
            }
            catch (System.Exception ex) {
                CylanexConstants.showLog("byteArrayToImage failed, e : " + ex.Message.ToString());
            }
            finally {
                if (bitmap != null) bitmap.Dispose();
            }
        }
    }
}
