/*
 * Loads avatar pictures on one background thread and shows them on WPF elements that carry the
 * attached ImgSource string. Setting ImgSource calls OnSourceWithSourceChanged, which queues the
 * element and its comma-separated source list with ImageQueue.Queue. The DownloadImage loop
 * resolves each entry from built-in resources, a local cache file, an http(s) download or a file
 * path, freezes the bitmaps, and posts the list back to the element's UI thread through the
 * OnComplate event. ImageDecoder subscribes to that event in its static constructor and fills an
 * Image, Ellipse or Rectangle with the first picture, or rebuilds a Grid as one to five circles.
 * The state shared across threads is the request queue, guarded by a lock, and the event that
 * wakes the worker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.IO;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Threading;
using System.Net;


namespace EvsaNia.Utils
{
    ///<summary> 
    ///图像解码类 
    ///</summary> 
    public static class ImageDecoder
    {
        //--解析XAML中的图像地址源--// 
        public static readonly DependencyProperty ImgSourceProperty
                 = DependencyProperty.RegisterAttached(
                                                "ImgSource",
                                                typeof(string),
                                                typeof(ImageDecoder),
                                                new PropertyMetadata(new PropertyChangedCallback(OnSourceWithSourceChanged)));

        /// <summary>
        /// Reads the attached value set in XAML or by SetImgSource, or null when none was set. A
        /// null element throws before any lookup.
        /// </summary>
        public static string GetImgSource(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("Image");
            }

            return (string)element.GetValue(ImgSourceProperty);
        }



        /// <summary>
        /// Writing a different value here raises OnSourceWithSourceChanged, which starts the load.
        /// Setting the same string again raises no change callback, so nothing is reloaded.
        /// </summary>
        public static void SetImgSource(DependencyObject element, string value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("Image");
            }

            element.SetValue(ImgSourceProperty, value);
        }

        /// <summary>
        /// Runs before the first use of any ImageDecoder member, including the ImgSourceProperty
        /// field that XAML touches. From then on, every completed load is routed through
        /// ImageQueue_OnComplate.
        /// </summary>
        static ImageDecoder()
        {
            ImageQueue.OnComplate += ImageQueue_OnComplate;
        }
        /// <summary>
        /// Builds one avatar circle for the Grid layouts. It has a white outline of the given
        /// thickness and a fixed size and alignment inside the cell. It is filled with the picture
        /// or, when image is null, with the default round contact photo from the application
        /// resources.
        /// </summary>
        private static Ellipse getCustomEp(int strokethickness, Stretch stretch, VerticalAlignment ver, HorizontalAlignment hor, Thickness thickness, double width, double height, BitmapImage image)
        {
            Ellipse ep = new Ellipse();
            ep.StrokeThickness = strokethickness;
            ep.Stretch = stretch;
            ep.VerticalAlignment = ver;
            ep.HorizontalAlignment = hor;
            ep.Width = width;
            ep.Height = height;
            ep.Stroke = new SolidColorBrush(System.Windows.Media.Colors.White);
            ep.Margin = thickness;
            ep.Fill = new ImageBrush(image == null ? new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_contact_list_default_round_photo.png", UriKind.Absolute)) : image);
            return ep;
        }
        ///<summary> 
        ///后台异步加载完成之后，执行该方法 
        ///</summary> 
        ///<param name="o">控件对象</param> 
        ///<param name="u">url</param> 
        ///<param name="blist">图片流</param> 
        private static void ImageQueue_OnComplate(DependencyObject o, string u, List<ImageSendInfo> blist)
        {
            // Runs on the element's UI thread after the worker posts it. blist is handed to
            // FileUtils.saveHeadImageByUrl before the staleness test, so that call happens even
            // for results that are then dropped.
            FileUtils.saveHeadImageByUrl(blist);
            // Compares the element's current source with the source the request was queued with.
            // If ImgSource changed while the load was pending, this older result is ignored and
            // only the newer request's result is shown.
            string url = GetImgSource(o);
            if (url == u.ToString())
            {
                if (blist != null && blist.Count > 0)
                {
                    // A single-picture element uses only the first entry, and only when it loaded.
                    // A null image leaves the element showing what it had.
                    if (o is Image && blist[0].image != null)
                    {
                        Image img = o as Image;
                        img.Source = blist[0].image;
                    }
                    else if (o is Ellipse && blist[0].image != null)
                    {
                        Ellipse ep = o as Ellipse;
                        ep.Fill = new ImageBrush(blist[0].image);
                    }
                    else if (o is Rectangle && blist[0].image != null)
                    {
                        Rectangle rl = o as Rectangle;
                        rl.Fill = new ImageBrush(blist[0].image);
                    }
                    else if (o is Grid)
                    {
                        // A Grid is rebuilt even when pictures failed, because getCustomEp fills
                        // null entries with the default photo. The layouts cover counts one to
                        // five. The count is the number of entries left after the worker drops the
                        // last comma entry, so "a,b,c," gives three circles.
                        Grid gl = o as Grid;
                        gl.Children.Clear();
                        int ct = blist.Count;
                        // One source fills a 40 by 40 centered circle cropped by UniformToFill;
                        // the multi-picture layouts use Uniform instead.
                        if (ct == 1)
                        {
                            Ellipse ep = getCustomEp(0, Stretch.UniformToFill, VerticalAlignment.Center, HorizontalAlignment.Center, new Thickness(0), 40, 40, blist[0].image);
                            gl.Children.Add(ep);
                        }
                        else if (ct == 2)
                        {
                            // Two circles of 25 sit in opposite corners, top-left and
                            // bottom-right. The second is added later, so it is drawn above the
                            // first, and its 1-pixel white outline separates them.
                            Ellipse ep = getCustomEp(0, Stretch.Uniform, VerticalAlignment.Top, HorizontalAlignment.Left, new Thickness(0), 25, 25, blist[0].image);
                            Ellipse ep2 = getCustomEp(1, Stretch.Uniform, VerticalAlignment.Bottom, HorizontalAlignment.Right, new Thickness(0), 25, 25, blist[1].image);
                            gl.Children.Add(ep);
                            gl.Children.Add(ep2);
                        }
                        else if (ct == 3)
                        {
                            // Three circles of 22: two in the bottom corners and one centered at
                            // the top, which is added last so it is drawn on top.
                            Ellipse ep = getCustomEp(0, Stretch.Uniform, VerticalAlignment.Bottom, HorizontalAlignment.Left, new Thickness(0), 22, 22, blist[0].image);
                            Ellipse ep2 = getCustomEp(1, Stretch.Uniform, VerticalAlignment.Bottom, HorizontalAlignment.Right, new Thickness(0), 22, 22, blist[1].image);
                            Ellipse ep3 = getCustomEp(1, Stretch.Uniform, VerticalAlignment.Top, HorizontalAlignment.Center, new Thickness(0), 22, 22, blist[2].image);
                            gl.Children.Add(ep);
                            gl.Children.Add(ep2);
                            gl.Children.Add(ep3);
                        }
                        else if (ct == 4)
                        {
                            // Four circles of 20, one per corner, with the top pair added last.
                            Ellipse ep = getCustomEp(0, Stretch.Uniform, VerticalAlignment.Bottom, HorizontalAlignment.Left, new Thickness(0), 20, 20, blist[0].image);
                            Ellipse ep2 = getCustomEp(1, Stretch.Uniform, VerticalAlignment.Bottom, HorizontalAlignment.Right, new Thickness(0), 20, 20, blist[1].image);
                            Ellipse ep3 = getCustomEp(1, Stretch.Uniform, VerticalAlignment.Top, HorizontalAlignment.Left, new Thickness(0), 20, 20, blist[2].image);
                            Ellipse ep4 = getCustomEp(1, Stretch.Uniform, VerticalAlignment.Top, HorizontalAlignment.Right, new Thickness(0), 20, 20, blist[3].image);
                            gl.Children.Add(ep);
                            gl.Children.Add(ep2);
                            gl.Children.Add(ep3);
                            gl.Children.Add(ep4);
                        }
                        else if (ct == 5)
                        {
                            // Five circles of 18. The bottom pair is pulled 5 pixels in from the
                            // sides and the top corner pair is pushed 10 pixels down. The fifth,
                            // centered at the top and added last, is drawn over the others.
                            Ellipse ep = getCustomEp(0, Stretch.Uniform, VerticalAlignment.Bottom, HorizontalAlignment.Left, new Thickness(5, 0, 0, 0), 18, 18, blist[0].image);
                            Ellipse ep2 = getCustomEp(1, Stretch.Uniform, VerticalAlignment.Bottom, HorizontalAlignment.Right, new Thickness(0, 0, 5, 0), 18, 18, blist[1].image);
                            Ellipse ep3 = getCustomEp(1, Stretch.Uniform, VerticalAlignment.Top, HorizontalAlignment.Left, new Thickness(0, 10, 0, 0), 18, 18, blist[2].image);
                            Ellipse ep4 = getCustomEp(1, Stretch.Uniform, VerticalAlignment.Top, HorizontalAlignment.Right, new Thickness(0, 10, 0, 0), 18, 18, blist[3].image);
                            Ellipse ep5 = getCustomEp(1, Stretch.Uniform, VerticalAlignment.Top, HorizontalAlignment.Center, new Thickness(0), 18, 18, blist[4].image);
                            gl.Children.Add(ep);
                            gl.Children.Add(ep2);
                            gl.Children.Add(ep3);
                            gl.Children.Add(ep4);
                            gl.Children.Add(ep5);
                        }
                    }
                }
            }
        }

        ///<summary> 
        ///对已经绑定的时间进行监控 
        ///</summary> 
        ///<param name="o"></param> 
        ///<param name="e">事件参数，其中包含 Url </param> 
        private static void OnSourceWithSourceChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            // Invoked by WPF whenever ImgSource changes. A null or empty value never reaches the
            // queue: a Grid is reset to one default circle, and other element types keep their
            // current picture. Any other value is queued, even "," alone, which splits to one
            // empty entry and so also ends as a single default circle on a Grid.
            if (string.IsNullOrEmpty(e.NewValue as string))
            {
                if (o is Grid)
                {
                    Grid gl = o as Grid;
                    gl.Children.Clear();
                    Ellipse ep = getCustomEp(0, Stretch.UniformToFill, VerticalAlignment.Center, HorizontalAlignment.Center, new Thickness(0), 40, 40, null);
                    gl.Children.Add(ep);
                }

            }
            else
            {
                ImageQueue.Queue(o, (string)e.NewValue);
            }

        }
    }
    #region imageSend
    ///<summary> 
    ///用于返回的图片、地址对象 
    ///</summary> 
    public class ImageSendInfo
    {
        /// <summary>
        /// 图片流
        /// </summary>
        public BitmapImage image { get; set; }
        /// <summary>
        /// 图片地址
        /// </summary>
        public string url { get; set; }
    }

    ///<summary> 
    ///加载缩略图到缓存 
    ///</summary> 
    #endregion
    public static class ImageQueue
    {
        /// <summary>
        /// Holds pending requests for the single worker thread. The AutoResetEvent starts
        /// signalled, so the worker's first wait returns at once. After that, each Queue call sets
        /// it and one wait consumes the signal. Several Set calls before a wait collapse into one,
        /// which is why the loop checks the queue count again before sleeping.
        /// </summary>
        private static AutoResetEvent autoEvent;
        /// <summary>
        /// FIFO of element and source pairs; Queue and the dequeue in DownloadImage both lock on
        /// this object.
        /// </summary>
        private static Queue<ImageQueueInfo> Stacks = new Queue<ImageQueueInfo>();
        //如果其他线程想用这个事件来更新图片，只要把更新图片的代码按ComplateDelegate格式编写 
        //然后加到OnComplate队列上来,退出的时候需要移除对应的应用代码--》队列中减去对应的方法。
        public delegate void ComplateDelegate(DependencyObject o, string u, List<ImageSendInfo> iList);
        ///<summary> 
        ///图片下载
        ///</summary> 

        static ImageQueue()
        {
            // The worker is a background thread, so it does not keep the process alive at exit. It
            // starts the first time ImageQueue is used and loops for the life of the process.
            autoEvent = new AutoResetEvent(true);
            Thread drawThread = new Thread(new ThreadStart(DownloadImage));
            drawThread.Name = "DownloadImageQueue";
            drawThread.IsBackground = true;
            drawThread.Start();
        }
        /// <summary>
        /// Each pass of the worker loop takes at most one request, loads its pictures one after
        /// another on this thread, posts the list to the UI, and sleeps only when the queue looks
        /// empty.
        /// </summary>
        private static void DownloadImage()
        {
            Console.WriteLine("DownloadImage");
            while (true)
            {
                ImageQueueInfo stack = null;

                lock (Stacks)
                {
                    if (Stacks.Count > 0)
                    {

                        stack = Stacks.Dequeue();
                    }
                }
                if (stack != null)
                {

                    try
                    {
                        //新建显示图片骇体的类，包含了要显示的图片列表ImageList，和对应的图片地址Url
                        List<ImageSendInfo> imageList = new List<ImageSendInfo>();
                        // When the split gives two or more entries, the last is dropped before
                        // loading. "a,b" loads only a, "a,b," loads a and b, and a single entry
                        // with no comma is kept.
                        List<string> urlList = stack.url.Split(',').ToList();
                        //最后一个图片，由于ImageLoadedQueue这个队列，每次发回来的最后一个图片，都会有前面所有的图片，
                        //所以说，只需要最后一次的图片，就可以表达所有与用户相关的头像图片。
                        if (urlList != null && urlList.Count > 1)
                        {
                            urlList.RemoveAt(urlList.Count - 1);
                        }
                        for (int i = 0; i < urlList.Count; i++)
                        {
                            ImageSendInfo imageSend = new ImageSendInfo();
                            BitmapImage bm = null;
                            // An empty entry still yields a slot with a null image, so slots stay
                            // in source order; a Grid shows the default photo there.
                            if (string.IsNullOrEmpty(urlList[i]))
                            {
                                imageSend.image = bm;
                                imageSend.url = urlList[i];
                                imageList.Add(imageSend);
                            }
                            else
                            {
                                // Fixed keywords map to pictures packed in the application, and
                                // the three conference and meeting keywords share one icon.
                                // Matching is exact and case-sensitive.
                                if (urlList[i].Equals("cylanex_login_head_image"))
                                {
                                    bm = new BitmapImage(new Uri("pack://application:,,,/Resources/images/login_photo_icon.png",
                                                                                          UriKind.Absolute));
                                }
                                else if (urlList[i].Equals("cylanex_group_chat_head_image"))
                                {
                                    bm = new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_default_group_chat.png",
                                                                                          UriKind.Absolute));
                                }
                                else if (urlList[i].Equals("cylanex_video_conference_head_image"))
                                {
                                    bm = new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_default_conference.png",
                                                                                          UriKind.Absolute));
                                }
                                else if (urlList[i].Equals("cylanex_voice_conference_head_image"))
                                {
                                    bm = new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_default_conference.png",
                                                                                          UriKind.Absolute));
                                }
                                else if (urlList[i].Equals("cylanex_video_meeting_head_image"))
                                {
                                    bm = new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_default_conference.png",
                                                                                          UriKind.Absolute));
                                }
                                else if (urlList[i].Equals("cylanex_multi_call_head_image"))
                                {
                                    bm = new BitmapImage(new Uri("pack://application:,,,/Resources/images/main_photo_icon_multicall.png",
                                                                                          UriKind.Absolute));
                                }
                                else if (FileUtils.isHeadImageExistByUrl(urlList[i]))
                                {
                                    // When FileUtils reports a cached copy for this source, that
                                    // file is read instead of the original location. OnLoad
                                    // decodes the whole picture during EndInit, so the using block
                                    // can close the stream and the bitmap still works.
                                    using (FileStream fs = new FileStream(FileUtils.getHeadImageFilePathByUrl(urlList[i]), FileMode.Open))
                                    {
                                        bm = new BitmapImage();
                                        bm.BeginInit();
                                        bm.CacheOption = BitmapCacheOption.OnLoad;
                                        bm.StreamSource = fs;
                                        bm.EndInit();
                                    }
                                }
                                else
                                {
                                    // new Uri throws on a relative or malformed string, and the
                                    // catch below then abandons the whole request, including
                                    // entries already loaded. Schemes other than http, https or
                                    // file leave bm null, and the slot is added empty.
                                    Uri imgUri = new Uri(urlList[i]);
                                    if ("https".Equals(imgUri.Scheme, StringComparison.CurrentCultureIgnoreCase) || "http".Equals(imgUri.Scheme, StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        //网络头像
                                        WebClient client = new WebClient();
                                        // The picture is downloaded synchronously on the worker
                                        // thread, so every request queued behind this one waits
                                        // until it finishes.
                                        using (MemoryStream ms = new MemoryStream(client.DownloadData(imgUri)))
                                        {
                                            bm = new BitmapImage();
                                            bm.BeginInit();
                                            bm.CacheOption = BitmapCacheOption.OnLoad;
                                            bm.StreamSource = ms;
                                            bm.EndInit();
                                        }
                                    }
                                    else if ("file".Equals(imgUri.Scheme, StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        //本地头像
                                        using (FileStream fs = new FileStream(imgUri.LocalPath, FileMode.Open))
                                        {
                                            bm = new BitmapImage();
                                            bm.BeginInit();
                                            bm.CacheOption = BitmapCacheOption.OnLoad;
                                            bm.StreamSource = fs;
                                            bm.EndInit();
                                        }
                                    }
                                }
                                //freez object from other thread
                                if (bm != null && bm.CanFreeze)
                                    bm.Freeze();
                                //create image info object
                                imageSend.image = bm;
                                imageSend.url = urlList[i];
                                imageList.Add(imageSend);

                            }
                        }


                        // At least one slot always exists here: the split yields at least one
                        // entry, the removal keeps at least one, and every entry adds a slot.
                        if (imageList.Count > 0)
                        {
                            // BeginInvoke queues the callback on the target element's dispatcher
                            // without waiting, so the worker moves on at once. The bitmaps were
                            // frozen above because a WPF object created on this thread can be used
                            // on the UI thread only once it is frozen. OnComplate is read when the
                            // callback runs, so the handlers attached at that moment are the ones
                            // notified.
                            stack.obj.Dispatcher.BeginInvoke(new Action<DependencyObject, string, List<ImageSendInfo>>((i, s, bl) =>
                            {
                                //通知所有订阅图片刷新的对象
                                if (OnComplate != null)
                                {
                                    OnComplate(i, s, imageList);
                                }

                            }), stack.obj, stack.url, imageList);
                        }

                    }
                    catch (Exception e)
                    {
                        // Any exception, from a missing file to a failed download or decode, drops
                        // this request without notifying anyone. The loop then starts its next
                        // pass at once, without the wait.
                        continue;
                    }


                }
                // If more requests are waiting, the loop repeats without sleeping; otherwise it
                // blocks until Queue sets the event. A request enqueued between this check and the
                // wait has already set the event, so the wait returns immediately.
                if (Stacks.Count > 0)
                {
                    continue;
                }
                //睡眠
                autoEvent.WaitOne();

            }


        }
        /// <summary>
        /// Raised on the target element's UI thread once per processed request. It carries the
        /// element, the full unsplit source string and one slot per remaining entry; ImageDecoder
        /// compares that string with the current ImgSource to drop stale results.
        /// </summary>
        public static event ComplateDelegate OnComplate;
        ///<summary> 
        ///放入后台队列执行 
        ///</summary> 
        ///<param name="o"></param> 
        ///<param name="url"></param> 
        public static void Queue(DependencyObject o, string url)
        {


            // Empty sources are ignored. Requests are never merged, so setting ImgSource on one
            // element twice queues two loads. The event is set inside the lock, so the wake-up
            // always follows its enqueue.
            if (string.IsNullOrEmpty(url)) return;
            lock (Stacks)
            {
                Stacks.Enqueue(new ImageQueueInfo() { url = url, obj = o });
                autoEvent.Set();
            }

        }

        /// <summary>
        /// Pairs the element to update with the source string exactly as set; that string is passed
        /// back unchanged for the staleness comparison.
        /// </summary>
        class ImageQueueInfo
        {
            public DependencyObject obj { get; set; }
            public string url { get; set; }
        }

    }
}
