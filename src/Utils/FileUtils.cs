/*
 * Maps the client's cached media, recordings, logs and downloads to fixed subfolders under one
 * per-user root folder, and moves bytes between streams, arrays and files. The root comes from
 * getAppDataPath, which reads edition flags on every call, and every other path is that root plus
 * a subfolder name and, for downloaded media, a file name derived from an MD5 hash of the source
 * URL. initFiles creates the folders and must run before getWavList, or any save or stream write,
 * can find them. Saved images are never overwritten, while saved voice clips are.
 */
using EvsaNia.Call;
using EvsaNia.Messages;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Media.Imaging;

namespace EvsaNia.Utils
{
	internal class FileUtils
	{
		/// <summary>
		/// Names of the possible root folders; getAppDataPath picks one of them from the edition
		/// flags.
		/// </summary>
		public static readonly string IXSAVOCALL = "IxsavoCall";

		public static readonly string EASIIOPHONECH = "CylanexPhoneCh";

		public static readonly string EASIIOAUDIO = "CylanexAudio";

		public static readonly string EASIIOPHONEEN = "CylanexPhoneEn";

		/// <summary>
		/// Subfolder names under the root, each created by initFiles and joined with a backslash by
		/// the path helpers below.
		/// </summary>
		public static readonly string HEAD_IMAGE = "HeadImage";

		public static readonly string MSG_FILE = "MsgFile";

		public static readonly string ENCRYPTED_MSG_FILE = "EncryptedMsgFile";

		public static readonly string VOICEMAIL = "VoiceMail";

		public static readonly string RECORD_FILE = "RecordFile";

        public static readonly string DOCUMENTS = "Documents";

		public static readonly string CYLANEX_LOG = "CylanexLog";

		public static readonly string CAMERA_RECORD = "CameraRecord";

		public static readonly string VERSION_UPDATE = "Version";

        public static readonly string ALARM_VIDEO = "AlarmVideo";

		public static readonly string FACE_REC_IMAGE = "FaceRecImage";

		/// <summary>
		/// Avatars and chat images use the same hashed .jpg name, so the same URL maps to one name
		/// in either folder.
		/// </summary>
		public static string getImageFileName(string url)
		{
			return FileUtils.getMD5Str(url) + ".jpg";
		}

		/// <summary>
		/// Voice clips are stored in the MsgFile folder next to chat images and are told apart only
		/// by the .m4a extension.
		/// </summary>
		public static string getVoiceFileName(string url)
		{
			return FileUtils.getMD5Str(url) + ".m4a";
		}

        /// <summary>
        /// Hashes the UTF-8 bytes of the input and writes each digest byte as hex, then uppercases
        /// it, so the same URL always yields the same cache file name.
        /// </summary>
        public static string getMD5Str(string ConvertString)
        {
            MD5 mD5 = new MD5CryptoServiceProvider();
            byte[] bytes = Encoding.UTF8.GetBytes(ConvertString);
            byte[] value = mD5.ComputeHash(bytes);
            StringBuilder stringBuilder = new StringBuilder(16);
            for (int i = 0; i < value.Length; i++)
            {
                stringBuilder.Append(value[i].ToString("x"));
            }
            return stringBuilder.ToString().ToUpper();
        }

		/// <summary>
		/// Flags are checked in order and the first true one wins, so the video-only flag overrides
		/// VIDEO_OPEN. If none of the three flags is set, the result stays empty and every derived
		/// path becomes a bare relative segment.
		/// </summary>
		public static string getAppDataPath()
		{
			string text = string.Empty;
			if (CylanexConstants.SIPMLE_VIDEO_ONLY)
			{
				text = Environment.GetEnvironmentVariable("APPDATA") + "\\" + FileUtils.IXSAVOCALL;
			}
			else if (CylanexConstants.VIDEO_OPEN)
			{
				if (CylanexConstants.SUPPORT_CYLANEX_PHONE_EN)
				{
					text = Environment.GetEnvironmentVariable("APPDATA") + "\\Cylanex\\" + FileUtils.EASIIOPHONEEN;
				}
				else
				{
					text = Environment.GetEnvironmentVariable("APPDATA") + "\\Cylanex\\" + FileUtils.EASIIOPHONECH;
				}
			}
			else if (CylanexConstants.SIPMLE_AUDIO_ONLY)
			{
				text = Environment.GetEnvironmentVariable("APPDATA") + "\\Cylanex\\" + FileUtils.EASIIOAUDIO;
			}
			return text;
		}

        /// <summary>
        /// Directory.CreateDirectory does nothing for a folder that already exists, so calling this
        /// again is harmless. Only IOException is caught; an access-denied error still propagates
        /// to the caller.
        /// </summary>
        public static void initFiles()
        {
            try
            {
                Directory.CreateDirectory(FileUtils.getAppDataPath());
                Directory.CreateDirectory(FileUtils.getAppDataPath() + "\\" + FileUtils.HEAD_IMAGE);
                Directory.CreateDirectory(FileUtils.getAppDataPath() + "\\" + FileUtils.MSG_FILE);
                Directory.CreateDirectory(FileUtils.getAppDataPath() + "\\" + FileUtils.ENCRYPTED_MSG_FILE);
                Directory.CreateDirectory(FileUtils.getAppDataPath() + "\\" + FileUtils.VOICEMAIL);
                Directory.CreateDirectory(FileUtils.getAppDataPath() + "\\" + FileUtils.RECORD_FILE);
                Directory.CreateDirectory(FileUtils.getAppDataPath() + "\\" + FileUtils.DOCUMENTS);
                Directory.CreateDirectory(FileUtils.getAppDataPath() + "\\" + FileUtils.CYLANEX_LOG);
                Directory.CreateDirectory(FileUtils.getAppDataPath() + "\\" + FileUtils.CAMERA_RECORD);
                Directory.CreateDirectory(FileUtils.getAppDataPath() + "\\" + FileUtils.VERSION_UPDATE);
                Directory.CreateDirectory(FileUtils.getAppDataPath() + "\\" + FileUtils.ALARM_VIDEO);
                Directory.CreateDirectory(FileUtils.getAppDataPath() + "\\" + FileUtils.FACE_REC_IMAGE);
            }
            catch (IOException ex)
            {
                Console.WriteLine("\n initFiles failed, ex = " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns the log folder itself, while getCylanexLog below appends a file name to it.
        /// </summary>
        public static string getCylanexCatalog()
        {
            return FileUtils.getAppDataPath() + "\\" + FileUtils.CYLANEX_LOG;
        }

        public static string getCylanexLog(string name)
		{
			return FileUtils.getAppDataPath() + "\\" + FileUtils.CYLANEX_LOG + "\\" + name;
		}

		/// <summary>
		/// Checks the hashed avatar name in HeadImage only, not the MsgFile folder that holds chat
		/// images.
		/// </summary>
		public static bool isHeadImageExistByUrl(string url)
		{
			string fileName = FileUtils.getImageFileName(url);
			string headImageFilePath = FileUtils.getHeadImageFilePath(fileName);
			return File.Exists(headImageFilePath);
		}

		public static string getHeadImageFilePathByUrl(string url)
		{
			string fileName = FileUtils.getImageFileName(url);
			return FileUtils.getHeadImageFilePath(fileName);
		}

		public static string getHeadImageFilePath(string fileName)
		{
			return FileUtils.getAppDataPath() + "\\" + FileUtils.HEAD_IMAGE + "\\" + fileName;
		}

		/// <summary>
		/// Entries with a null or empty URL are skipped. Each remaining image goes through
		/// saveImageByPath, which leaves an avatar that is already on disk unchanged.
		/// </summary>
		public static void saveHeadImageByUrl(List<ImageSendInfo> bitmaplist)
		{
			if (bitmaplist == null || bitmaplist.Count <= 0)
			{
				return;
			}
			for (int i = 0; i < bitmaplist.Count; i++)
			{
				if (string.IsNullOrEmpty(bitmaplist[i].url))
				{
					continue;
				}
				string fileName = FileUtils.getImageFileName(bitmaplist[i].url);
				string headImageFilePath = FileUtils.getHeadImageFilePath(fileName);
				FileUtils.saveImageByPath(headImageFilePath, bitmaplist[i].image);
			}
		}

		public static bool isMsgImageExistByUrl(string url)
		{
			string fileName = FileUtils.getImageFileName(url);
			string msgFilePath = FileUtils.getMsgFilePath(fileName);
			return File.Exists(msgFilePath);
		}

		public static string getMsgImageFilePathByUrl(string url)
		{
			string fileName = FileUtils.getImageFileName(url);
			return FileUtils.getMsgFilePath(fileName);
		}

		/// <summary>
		/// A null bitmap or an empty URL makes this a no-op rather than an error.
		/// </summary>
		public static void saveMsgImageByUrl(string url, BitmapImage bitmap)
		{
			if (bitmap == null || string.IsNullOrEmpty(url))
			{
				return;
			}
			string fileName = FileUtils.getImageFileName(url);
			string msgFilePath = FileUtils.getMsgFilePath(fileName);
			FileUtils.saveImageByPath(msgFilePath, bitmap);
		}

		public static bool isMsgVoiceExistByUrl(string url)
		{
			string fileName = FileUtils.getVoiceFileName(url);
			string msgFilePath = FileUtils.getMsgFilePath(fileName);
			return File.Exists(msgFilePath);
		}

		public static string getMsgVoiceFilePathByUrl(string url)
		{
			string fileName = FileUtils.getVoiceFileName(url);
			return FileUtils.getMsgFilePath(fileName);
		}

		public static string getVoiceFileUrl(string filename)
		{
			return FileUtils.getAppDataPath() + "\\" + FileUtils.VOICEMAIL + "\\" + filename;
		}

		public static bool IsVoiceFileExist(string filename)
		{
			string voiceFileUrl = FileUtils.getVoiceFileUrl(filename);
			return File.Exists(voiceFileUrl);
		}

		/// <summary>
		/// Directory.GetFiles throws if RecordFile is missing, so initFiles must have run. Only
		/// top-level files are listed, in the order the file system returns them.
		/// </summary>
		public static List<RecordFileInfo> getWavList()
		{
			List<RecordFileInfo> list = new List<RecordFileInfo>();
			string str = FileUtils.getAppDataPath() + "\\" + FileUtils.RECORD_FILE;
			string[] files = Directory.GetFiles(str);
			for (int i = 0; i < files.Length; i++)
			{
				string text = files[i];
				RecordFileInfo recordFileInfo = new RecordFileInfo();
				// Matches the extension case-insensitively, so a file named call.WAV is listed
				// with filename "call".
				if (FileUtils.IsTexture(Path.GetExtension(text)))
				{
					recordFileInfo.filepath = text;
					recordFileInfo.filename = Path.GetFileNameWithoutExtension(text);
					recordFileInfo.filesize = MessageFileUtils.formatFileSize(FileUtils.GetFileSize(text));
					list.Add(recordFileInfo);
				}
			}
			return list;
		}

		/// <summary>
		/// Lowercases the extension and looks for it in a one-entry list, so only .wav passes.
		/// </summary>
		private static bool IsTexture(string ext)
		{
			string[] source = new string[]
			{
				".wav"
			};
			return source.Contains(ext.ToLower());
		}

		/// <summary>
		/// A missing file yields 0 instead of an exception, so callers can format its size without
		/// checking first.
		/// </summary>
		public static long GetFileSize(string sFullName)
		{
			long result = 0L;
			if (File.Exists(sFullName))
			{
				result = new FileInfo(sFullName).Length;
			}
			return result;
		}

		public static string getRecordfileUrl(string filename)
		{
			return FileUtils.getAppDataPath() + "\\" + FileUtils.RECORD_FILE + "\\" + filename;
		}

		public static bool IsRecordfileExistByUrl(string filename)
		{
			string recordfileUrl = FileUtils.getRecordfileUrl(filename);
			return File.Exists(recordfileUrl);
		}

        public static string getDocumentUrl(string filename)
        {
            return FileUtils.getAppDataPath() + "\\" + FileUtils.DOCUMENTS + "\\" + filename;
        }

        public static string getDocumentFolderUrl()
        {
            return FileUtils.getAppDataPath() + "\\" + FileUtils.DOCUMENTS;
        }

        public static bool IsDocumentExisByUrl(string filename)
        {
            string filepath = FileUtils.getDocumentUrl(filename);
            return File.Exists(filepath);
        }

        /// <summary>
        /// FileMode.Create truncates any existing clip, so a repeated download replaces it. The
        /// output file is created before the input is read. The finally block closes both streams,
        /// including the caller's stream, so the caller cannot reuse it afterwards.
        /// </summary>
        public static void saveMsgVoiceByUrl(string url, Stream stream)
		{
			if (stream == null || string.IsNullOrEmpty(url))
			{
				return;
			}
			string fileName = FileUtils.getVoiceFileName(url);
			string msgFilePath = FileUtils.getMsgFilePath(fileName);
			FileStream fileStream = new FileStream(msgFilePath, FileMode.Create, FileAccess.ReadWrite);
			byte[] array;
			try
			{
				array = FileUtils.streamToBytes(stream);
				fileStream.Write(array, 0, array.Count<byte>());
			}
			catch (Exception ex)
			{
				CylanexConstants.showLog("saveMsgVoiceByUrl failed, ex : " + ex.Message.ToString());
				fileStream.Close();
				File.Delete(msgFilePath);
			}
			finally
			{
				fileStream.Close();
				stream.Close();
			}
		}

		/// <summary>
		/// An existing file is left as is and returns at once, so cached images are written only
		/// the first time. Any encode or write error is caught and only printed to the console.
		/// </summary>
		public static void saveImageByPath(string filePath, BitmapImage bitmap)
		{
			if (bitmap == null || string.IsNullOrEmpty(filePath))
			{
				return;
			}
			if (File.Exists(filePath))
			{
				return;
			}
			try
			{
				JpegBitmapEncoder jpegBitmapEncoder = new JpegBitmapEncoder();
				jpegBitmapEncoder.Frames.Add(BitmapFrame.Create(bitmap));
				FileStream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite);
				try
				{
					jpegBitmapEncoder.Save(fileStream);
				}
				catch
				{
					fileStream.Close();
					File.Delete(filePath);
					throw;
				}
				fileStream.Close();
			}
			catch (Exception ex)
			{
				Console.WriteLine("\n saveImageByPath failed, e : " + ex.Message.ToString());
			}
		}

		public static string getMsgFilePath(string fileName)
		{
			return FileUtils.getAppDataPath() + "\\" + FileUtils.MSG_FILE + "\\" + fileName;
		}

		public static string getEncryptedMsgFilePath(string fileName)
		{
			return FileUtils.getAppDataPath() + "\\" + FileUtils.ENCRYPTED_MSG_FILE + "\\" + fileName;
		}

		public static string getVersionFilePath(string filename)
		{
			return FileUtils.getAppDataPath() + "\\" + FileUtils.VERSION_UPDATE + "\\" + filename;
		}

		public static string getVersionFolderPath()
		{
			return FileUtils.getAppDataPath() + "\\" + FileUtils.VERSION_UPDATE;
		}

		public static string getCameraRecordFolderPath(string rtsp)
		{
			string[] array = rtsp.Split(new char[]
			{
				'/'
			});
			// The timestamp uses only dashes, so the name contains no characters that are invalid
			// in Windows file names. Two recordings from the same camera started in the same
			// second get the same path.
			string filename = "MonitorCam" + array[3] + "-" + DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss") + ".flv";
			return FileUtils.getAppDataPath() + "\\" + FileUtils.CAMERA_RECORD + "\\" + filename;
		}

		public static string getCameraRecordFolder()
		{
			return FileUtils.getAppDataPath() + "\\" + FileUtils.CAMERA_RECORD;
		}

		public static string getAlarmVideoFolderPath()
		{
			return FileUtils.getAppDataPath() + "\\" + FileUtils.ALARM_VIDEO;
		}

		public static string getAlarmRecordFilePath(string filename)
		{
			return FileUtils.getAppDataPath() + "\\" + FileUtils.ALARM_VIDEO + "\\" + filename;
		}

		public static bool IsAlarmRecordFileExistByfilename(string filename)
		{
			string alarmRecordFilePath = FileUtils.getAlarmRecordFilePath(filename);
			return File.Exists(alarmRecordFilePath);
		}

		public static string getFaceRecImageFolderPath()
		{
			return FileUtils.getAppDataPath() + "\\" + FileUtils.FACE_REC_IMAGE;
		}

		/// <summary>
		/// Resolves against the application's install folder, not the per-user data root, so this
		/// file ships with the program.
		/// </summary>
		public static string getFaceResourcesFilePath()
		{
			return AppDomain.CurrentDomain.BaseDirectory + "Resources\\face\\facedata.json";
		}

		/// <summary>
		/// Sizes the buffer from stream.Length, so the stream must be seekable. It then rewinds to
		/// position 0 so the caller can read the stream again.
		/// </summary>
		public static byte[] streamToBytes(Stream stream)
		{
			byte[] array = new byte[stream.Length];
			stream.Read(array, 0, array.Length);
			stream.Seek(0L, SeekOrigin.Begin);
			return array;
		}

		public static Stream bytesToStream(byte[] bytes)
		{
			Stream result = new MemoryStream(bytes);
			return result;
		}

		/// <summary>
		/// Buffers the whole stream in memory, rewinds the source, and then overwrites or creates
		/// the target file. Closing the writer before the FileStream keeps the buffered bytes from
		/// being lost.
		/// </summary>
		public static void streamToFile(Stream stream, string fileName)
		{
			byte[] buffer = new byte[stream.Length];
			stream.Read(buffer, 0, buffer.Length);
			stream.Seek(0L, SeekOrigin.Begin);
			FileStream fileStream = new FileStream(fileName, FileMode.Create);
			BinaryWriter binaryWriter = new BinaryWriter(fileStream);
			binaryWriter.Write(buffer);
			binaryWriter.Close();
			fileStream.Close();
		}

		/// <summary>
		/// Reads the whole file into memory and closes it before returning, so the returned
		/// MemoryStream holds no lock on the file. A missing file throws FileNotFoundException.
		/// </summary>
		public static Stream fileToStream(string fileName)
		{
			FileStream fileStream = new FileStream(fileName, FileMode.Open);
			byte[] buffer = new byte[fileStream.Length];
			fileStream.Read(buffer, 0, buffer.Length);
			fileStream.Close();
			Stream result = new MemoryStream(buffer);
			return result;
		}

		public static string GetVoiceTime(string path)
		{
			return "";
		}

		/// <summary>
		/// Decodes the whole file as UTF-8, for example the JSON at getFaceResourcesFilePath. A
		/// missing file throws instead of returning an empty string.
		/// </summary>
		public static string fileStreamToString(string fileName)
		{
			FileStream fileStream = new FileStream(fileName, FileMode.Open);
			byte[] array = new byte[fileStream.Length];
			fileStream.Read(array, 0, array.Length);
			fileStream.Close();
			return Encoding.UTF8.GetString(array);
		}
	}
}
