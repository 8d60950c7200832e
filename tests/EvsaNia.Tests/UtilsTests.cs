using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using EvsaNia.domain;
using EvsaNia.Http;
using EvsaNia.http;
using EvsaNia.Utils;
using Newtonsoft.Json.Linq;
using Xunit;

namespace EvsaNia.Tests
{
    [Collection("backend")]
    public class UtilsTests
    {
        [Fact]
        public void DurationsShowMinutesAndSecondsThenHours()
        {
            Assert.Equal("00:00", SecondsConvertToString.ConvertToString(0));
            Assert.Equal("01:15", SecondsConvertToString.ConvertToString(75));
            Assert.Equal("59:59", SecondsConvertToString.ConvertToString(3599));
            Assert.Equal("01:02:05", SecondsConvertToString.ConvertToString(3725));
        }

        [Fact]
        public void SortKeyTakesPinyinInitialsSoNamesSortByLetter()
        {
            Assert.Equal("ZSA", EcanConvertToCh.convertToSortkey("张三a"));
            Assert.Equal("", EcanConvertToCh.convertToSortkey(null));
            string[] names = { "张三", "Bob 2", "阿明", "李四" };
            string[] sorted = names.OrderBy(EcanConvertToCh.convertToSortkey, StringComparer.Ordinal).ToArray();
            Assert.Equal(new[] { "阿明", "Bob 2", "李四", "张三" }, sorted);
            Assert.Equal("BOB 2", EcanConvertToCh.convertToSortkey("Bob 2"));
        }

        [Fact]
        public void FileEncryptedBySenderDecryptsWithTheSameSeed()
        {
            byte[] plain = Encoding.UTF8.GetBytes("report of 2024, 37 bytes long");
            byte[] encrypted = AESUtils.getEncryptBytes(AESUtils.createSeed("7881000001", "a.txt"), plain);
            string path = Path.GetTempFileName();
            FileUtils.streamToFile(FileUtils.bytesToStream(encrypted), path);
            byte[] stored = FileUtils.streamToBytes(FileUtils.fileToStream(path));
            File.Delete(path);

            Assert.Equal(encrypted, stored);
            Assert.NotEqual(plain, encrypted.Take(plain.Length).ToArray());
            Assert.Equal(plain, AESUtils.getDecryptBytes(AESUtils.createSeed("7881000001", "a.txt"), stored));
        }

        [Fact]
        public void TokenHeaderGoesOnlyWhereAsked()
        {
            string userId = Backend.LogIn();
            Assert.Equal(Backend.Url + "api/x/?a=1", FixedHost.map("https://pbx.vendor.example/api/x/?a=1"));
            string url = HttpConstants.getProvisionUrl(DomainDAO.getDomainBean(userId).restapi);

            using (HttpWebResponse response = HttpWebResponseUtility.getHttpResponse(url))
            {
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            }
            WebException error = Assert.Throws<WebException>(() => HttpWebResponseUtility.getHttpResponse(url, null, null, false));
            Assert.Equal(HttpStatusCode.Unauthorized, ((HttpWebResponse)error.Response).StatusCode);
        }

        [Fact]
        public void LocalListenerReturnsTheQueuedAgentStatus()
        {
            ResponseMessageQueue.clear();
            ResponseAgentStatus.updateCurrentStatus(ResponseAgentStatus.IN_RING);
            CylanexHttpListenerUtils.startListen();
            try
            {
                Assert.False(CylanexHttpListenerUtils.IsWebGetquestOpen);
                string body;
                using (WebClient client = new WebClient())
                {
                    body = client.DownloadString(CylanexHttpListenerUtils.LISTEN_PREFIX);
                }
                JObject reply = JObject.Parse(body);
                Assert.Equal(ResponseMessageType.GET_SUCCESS, (int)reply["message_type"]);
                Assert.Equal(ResponseAgentStatus.IN_RING.ToString(), (string)reply["message_value"]);
                Assert.Equal(ResponseErrorCode.RING_CANNOT_CONTROL, (int)reply["error_code"]);
                Assert.True(CylanexHttpListenerUtils.IsWebGetquestOpen);
            }
            finally
            {
                CylanexHttpListenerUtils.stopListen();
                ResponseAgentStatus.mCurrentStatus = ResponseAgentStatus.LOGOUT;
            }
        }
    }
}
