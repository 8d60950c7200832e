// Stands in for the Aliyun OSS .NET SDK (Aliyun.OSS, not served here): downloading one object
// with GetObject, signed with the access key (OSS header signature), reporting progress.
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace Aliyun.OSS
{
    public class OssClient
    {
        private readonly string endpoint;
        private readonly string accessKeyId;
        private readonly string accessKeySecret;

        public OssClient(string endpoint, string accessKeyId, string accessKeySecret)
        {
            this.endpoint = endpoint;
            this.accessKeyId = accessKeyId;
            this.accessKeySecret = accessKeySecret;
        }

        /// <summary>
        /// GETs https://bucket.endpoint/key (path style for an IP or localhost endpoint) and reads
        /// it whole, raising StreamTransferProgress as it goes.
        /// </summary>
        public OssObject GetObject(GetObjectRequest request)
        {
            Uri baseUri = new Uri(endpoint.Contains("://") ? endpoint : "https://" + endpoint);
            bool pathStyle = baseUri.HostNameType != UriHostNameType.Dns || baseUri.IsLoopback;
            string url = baseUri.Scheme + "://" + (pathStyle ? baseUri.Authority + "/" + request.BucketName : request.BucketName + "." + baseUri.Authority)
                + "/" + request.Key;
            DateTime now = DateTime.UtcNow;
            string date = now.ToString("r");
            string toSign = "GET\n\n\n" + date + "\n/" + request.BucketName + "/" + request.Key;
            string signature;
            using (HMACSHA1 hmac = new HMACSHA1(Encoding.UTF8.GetBytes(accessKeySecret)))
            {
                signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(toSign)));
            }
            try
            {
                HttpWebRequest web = (HttpWebRequest)WebRequest.Create(url);
                web.Date = now;
                web.Headers.Add("Authorization", "OSS " + accessKeyId + ":" + signature);
                using (HttpWebResponse response = (HttpWebResponse)web.GetResponse())
                using (Stream stream = response.GetResponseStream())
                {
                    MemoryStream content = new MemoryStream();
                    long total = response.ContentLength, done = 0;
                    byte[] buffer = new byte[64 * 1024];
                    int len;
                    while ((len = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        content.Write(buffer, 0, len);
                        done += len;
                        request.report(done, total);
                    }
                    request.report(done, done);
                    content.Position = 0;
                    return new OssObject { Content = content };
                }
            }
            catch (WebException e)
            {
                throw new Common.OssException(e.Message, e);
            }
        }
    }

    public class GetObjectRequest
    {
        public string BucketName { get; private set; }
        public string Key { get; private set; }
        public event EventHandler<StreamTransferProgressArgs> StreamTransferProgress;

        public GetObjectRequest(string bucketName, string key)
        {
            BucketName = bucketName;
            Key = key;
        }

        internal void report(long transferred, long total)
        {
            if (StreamTransferProgress != null && total > 0)
            {
                StreamTransferProgress(this, new StreamTransferProgressArgs((int)(transferred * 100 / total)));
            }
        }
    }

    public class OssObject
    {
        public Stream Content { get; set; }
    }

    public class StreamTransferProgressArgs : EventArgs
    {
        public int PercentDone { get; private set; }

        public StreamTransferProgressArgs(int percentDone)
        {
            PercentDone = percentDone;
        }
    }
}

namespace Aliyun.OSS.Common
{
    public class OssException : Exception
    {
        public OssException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
