using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using EvsaNia.http;
using EvsaNia.Messages;
using EvsaNia.Utils;
using EvsaNia.user;
using Xunit;

namespace EvsaNia.Tests
{
    [Collection("backend")]
    public class MessageFileTests
    {
        private const string Alice = "7881000001";

        // As MessageWindow.sendVoiceMessage / sendImageMessage and the file send window: encrypt with the sender's seed
        // into the encrypted-file folder, then upload by message type.
        private static byte[] send(string fileName, int msgType, string text)
        {
            byte[] plain = Encoding.UTF8.GetBytes(text);
            byte[] encrypted = AESUtils.getEncryptBytes(AESUtils.createSeed(Alice, fileName), plain);
            FileUtils.streamToFile(FileUtils.bytesToStream(encrypted), FileUtils.getEncryptedMsgFilePath(fileName));
            Assert.NotNull(HttpWebResponseUtility.uploadMsgFileToServer(fileName, Alice, msgType));
            return plain;
        }

        // As MessageVoicePlayer / MessageImageQueue / MessageFileDownloadWindow: fetch with the token, decrypt with the owner's seed.
        private static byte[] receive(string url, string owner, string fileName)
        {
            using (WebClient client = new WebClient())
            {
                client.Headers[HttpWebResponseUtility.AUTHORIZATION] = HttpWebResponseUtility.AUTHORIZATION_STR;
                return AESUtils.getDecryptBytes(AESUtils.createSeed(owner, fileName), client.DownloadData(url));
            }
        }

        // Alice sends a voice note, an image and a file; bob fetches each from the address his windows build and keeps the voice note.
        [Fact]
        public void SentAttachmentsAreFetchedDecryptedAndSavedByTheReceiver()
        {
            Backend.LogIn();
            string voice = MessageUtils.createMessageVoiceName(), image = MessageUtils.createMessageImageName(), file = MessageUtils.createMessageFileName("pdf");
            byte[] voicePlain = send(voice, MessageType.MSG_TYPE_VOICE, "voice note of alice");
            byte[] imagePlain = send(image, MessageType.MSG_TYPE_IMAGE, "image of alice");
            byte[] filePlain = send(file, MessageType.MSG_TYPE_FILE, "file of alice, 2 pages");

            Backend.LogIn("bob", "bob-pass");
            string attach = Alice + ":" + voice;
            string owner = attach.Substring(0, 10), name = attach.Substring(11);
            FileUtils.saveMsgVoiceByUrl(attach, new MemoryStream(receive(MessageUtils.getMsgVoiceServerUrl(owner, name), owner, name)));
            Assert.Equal(voicePlain, File.ReadAllBytes(FileUtils.getMsgVoiceFilePathByUrl(attach)));
            Assert.Equal(imagePlain, receive(MessageUtils.getMsgImageServerUrl(Alice, image), Alice, image));
            Assert.Equal(filePlain, receive(MessageUtils.getMsgFileServerUrl(Alice, file), Alice, file));

            WebException noToken = Assert.Throws<WebException>(() => new WebClient().DownloadData(MessageUtils.getMsgFileServerUrl(Alice, file)));
            Assert.Equal(HttpStatusCode.Forbidden, ((HttpWebResponse)noToken.Response).StatusCode);
        }

        // The file send window once its upload is done: the chat row, then the envelope, kept for bob while he is away.
        [Fact]
        public void FileSentInAChatReachesTheReceiverFromItsSender()
        {
            Backend.LogIn();
            string file = MessageUtils.createMessageFileName("pdf");
            send(file, MessageType.MSG_TYPE_FILE, "minutes");
            Backend.RunHandler(typeof(MessageFileSendWindow), "progress_Send_Completed",
                new object[] { new MessageFileBean { file_name = "minutes.pdf", file_size = "7", file_server_name = file, file_path = "minutes.pdf" } },
                ("mUserId", Alice), ("mOppositeUserId", "7881000002"), ("mProvisionInfo", UserDAO.getProvisionInfo(Alice)));

            Backend.LogIn("bob", "bob-pass");
            Assert.True(GetOfflineMessage.getOfflineMessage(CylanexConfig.getDomainBean().restapi, "7881000002"));
            var chat = new ObservableCollection<MessageBean>();
            MessageDAO.getMessageContentDataTable(ref chat, "7881000002", "", Alice, 50);
            MessageBean got = chat.Single();
            Assert.Equal(MessageType.MSG_TYPE_FILE, got.message_type);
            Assert.Equal(MessageFileUtils.formatShareServerFileContent("minutes.pdf", "7"), got.message_content);
            Assert.Equal(Alice + ":" + file, got.attach_name);
        }
    }
}
