/*
 * Holds one recording entry as string properties named after its JSON fields, and builds the local
 * cache file name for a recording URI.
 */
using System;
using EvsaNia.Http;
using System.IO;
using Newtonsoft.Json;
using EvsaNia.Utils;

namespace EvsaNia.AudioRecord
{
    public class RecordBean
    {
        public string insert_time { get; set; }
        public string uri { get; set; }
        public string record_ms { get; set; }
        public string uuid { get; set; }
        public string answer_time { get; set; }
        public string fileurl { get; set; }
        public string filesize { get; set; }
        public string duration { get; set; }
		

        /// <summary>
        /// Keeps the extension and replaces the rest. For "x/y/call.wav" the result is
        /// FileUtils.getMD5Str("call") followed by ".wav", so any directory part is dropped.
        /// </summary>
        public static String filename(String uri)
        {
            String fileName = string.Empty;

            String valueWithEx = Path.GetFileNameWithoutExtension(uri);
            String Extension = Path.GetExtension(uri);
            fileName = FileUtils.getMD5Str(valueWithEx) + Extension;

            return fileName;
        }
    }
}
