/*
 * Fetches bitmaps for chat message images on one background thread and hands each result to
 * subscribers on the thread of the Image that asked for it. Queue splits the url into an owner id
 * and a file name, builds the server request url, enqueues the item under a lock on Stacks and
 * then signals autoEvent. The worker dequeues under the same lock and tries the local cache first,
 * then HTTP or a file url. It freezes the result and saves fresh downloads to the cache. Results
 * arrive only through the static OnComplate event, so a subscriber must be attached before any
 * image can be delivered.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Collections;
using EvsaNia.http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using EvsaNia.Messages;

namespace EvsaNia.Utils
{
    class MessageImageQueue
    {
        
        /// <summary>
        /// Starts signaled, so the worker's first WaitOne passes at once. Each Set in Queue lets
        /// one wait through, and the event resets itself afterwards.
        /// </summary>
        static private System.Threading.AutoResetEvent autoEvent;
        /// <summary>
        /// Shared between callers and the worker; every Enqueue and Dequeue happens inside lock
        /// (Stacks).
        /// </summary>
        static Queue<ImageQueueInfo> Stacks = new Queue<ImageQueueInfo>();
        
        /// <summary>
        /// One pending request: the target control, the url as queued, the two parts split from it
        /// and the server url built from those parts.
        /// </summary>
        private class ImageQueueInfo
        {
            public Image image { get; set; }
            public string url { get; set; }

            public string owner_user_id { get; set; }
            public string file_name { get; set; }

            public string request_url { get; set; }
        }

        /// <summary>
        /// Runs once, before the class is first used, so the worker thread exists before any Queue
        /// call. IsBackground keeps the thread from holding the process open.
        /// </summary>
        static MessageImageQueue()
        {
      
            autoEvent = new AutoResetEvent(true);
            
            Thread thread = new Thread(DownloadImage);
            thread.Name = "DownloadMessageImageQueue";
            thread.IsBackground = true;
            thread.Start();
        }
        

        /// <summary>
        /// Takes one item per pass and loads it. It sleeps on autoEvent only after it sees Stacks
        /// empty.
        /// </summary>
        private static void DownloadImage()
        {
            Console.WriteLine("DownloadMessageImage");
            while (true)
            {
                ImageQueueInfo info = null;
                lock (Stacks)
                {
                    if (Stacks.Count > 0)
                    {
                        info = Stacks.Dequeue();
                    }
                }
                if (info != null)
                {
                    try
                    {
                        bool downloadDone = false;
                        String request_url = info.request_url;
                        if (string.IsNullOrEmpty(request_url))
                        {
                            return;
                        }else
                        {
                            request_url = request_url.ToLower();
                            // Applies the same extension check as Queue, so items are filtered
                            // again here.
                            if (!request_url.EndsWith("jpg") && !request_url.EndsWith("jpeg") && !request_url.EndsWith("png"))
                            {
                                return;
                            }
                        }
                        Uri uri = new Uri(info.request_url);
                        BitmapImage bmp = null;
                        // The cache check uses the queued url, not request_url, so a cache hit
                        // never touches the network.
                        if(FileUtils.isMsgImageExistByUrl(info.url)){
                            if (CylanexConstants.IS_DEBUG)
                            {
                                Console.WriteLine("Download Image Exist url : "+info.url);
                            }
                            // Marks a cache hit so that the save step below is skipped.
                            downloadDone = true;
                                
                            using(FileStream fs = new FileStream(FileUtils.getMsgImageFilePathByUrl(info.url), FileMode.Open))
                            {
                                bmp = new BitmapImage();
                                bmp.BeginInit();
                                // OnLoad decodes the whole stream during EndInit, which lets the
                                // using block close the file right after.
                                bmp.CacheOption = BitmapCacheOption.OnLoad;
                                bmp.StreamSource = fs;
                                bmp.EndInit();
                            }
                        }
                        else if (string.Equals(uri.Scheme, "http", StringComparison.CurrentCultureIgnoreCase) || string.Equals(uri.Scheme, "https", StringComparison.CurrentCultureIgnoreCase))
                        {
                            // define our web client
                            if (CylanexConstants.IS_DEBUG)
                            {
                                Console.WriteLine("Download Image HTTP request_url : " + info.request_url + ", owner_user_id = "+info.owner_user_id+", file_name = "+ info.file_name);
                            }
                            WebClient webClient = new WebClient();
                            webClient.Headers[HttpWebResponseUtility.AUTHORIZATION] = HttpWebResponseUtility.AUTHORIZATION_STR;
                            
                            byte[] imageBytes = webClient.DownloadData(info.request_url);
                            Stream fs;
                            String seed = AESUtils.createSeed(info.owner_user_id, info.file_name);

                            // A file_name starting with http is used as downloaded. Any other
                            // file_name is run through AESUtils.getDecryptBytes with the seed
                            // built from the owner id and file name.
                            if (info.file_name.StartsWith("http"))
                            {
                                fs = FileUtils.bytesToStream(imageBytes);
                            }else
                            {
                                fs = new MemoryStream(AESUtils.getDecryptBytes(seed, imageBytes));
                            }

                            bmp = new BitmapImage();
                            bmp.BeginInit();
                            bmp.CacheOption = BitmapCacheOption.OnLoad;
                            bmp.StreamSource = fs;
                            bmp.EndInit();
                            
                        }
                        else if (string.Equals(uri.Scheme, "file", StringComparison.CurrentCultureIgnoreCase))
                        {
                            using (FileStream fs = new FileStream(info.url, FileMode.Open))
                            {
                                bmp = new BitmapImage();
                                bmp.BeginInit();
                                bmp.CacheOption = BitmapCacheOption.OnLoad;
                                bmp.StreamSource = fs;
                                bmp.EndInit();
                            }
                        }
                        if (bmp != null)
                        {
                            // Freezing lets the bitmap, which was made on this worker, be read on
                            // the Image's dispatcher thread.
                            if (bmp.CanFreeze) bmp.Freeze();
                            if (!downloadDone) {
                                FileUtils.saveMsgImageByUrl(info.url, bmp);
                            }
                            // Runs on the thread that owns info.image. The event is read there, so
                            // the subscribers listed at that moment get the image, the url as
                            // queued and the bitmap.
                            info.image.Dispatcher.BeginInvoke(new Action<ImageQueueInfo, BitmapImage>((ImageQueueInfo i, BitmapImage bitmap)=>{
                                if (OnComplate != null)
                                {
                                    OnComplate(i.image,i.url,  bitmap);
                                }
                            }), info ,bmp);
                        }
                    }
                    catch (Exception e)
                    {
                        // The failed item is dropped, not requeued, and the loop moves on to the
                        // next one.
                        CylanexConstants.showLog("Load Image Failed, e : "+e.Message.ToString());
                        continue;
                    }
                }
                if (Stacks.Count > 0)
                {
                    continue;
                }
                // A Set made while the worker was busy leaves the event signaled, so this wait
                // then returns at once.
                autoEvent.WaitOne();
            }
        }


        public delegate void ComplateDelegate(Image i ,string u, BitmapImage b);

        public static event ComplateDelegate OnComplate;
        
        public static void Queue(Image img, string url)
        {
            if (string.IsNullOrEmpty(url))
                return;
            lock (Stacks)
            {
                string urlLower = url.ToLower();
                // Urls that do not end in jpg, jpeg or png are ignored without notice.
                if (!urlLower.EndsWith("jpg") && !urlLower.EndsWith("jpeg") && !urlLower.EndsWith("png"))
                {
                    return;
                }
                ImageQueueInfo info = new ImageQueueInfo();
                info.image = img;
                info.url = url;
                // The first ten characters are taken as the owner id and everything after index 10
                // as the file name. For 0123456789_a.png that gives 0123456789 and a.png. A url of
                // fewer than 11 characters throws here, to the caller.
                string owner_user_id = url.Substring(0,10);
                string file_name = url.Substring(10+1);
                info.file_name = file_name;
                info.owner_user_id = owner_user_id;
                info.request_url = MessageUtils.getMsgImageServerUrl(owner_user_id, file_name);

                Stacks.Enqueue(info);
                autoEvent.Set();
            }
        }
    }
}   
