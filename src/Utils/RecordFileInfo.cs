namespace EvsaNia.Utils
{
    /// <summary>
    /// A recording file in the app's RecordFile folder.
    /// </summary>
    public class RecordFileInfo
    {
        public string filename { get; set; }
        public string filepath { get; set; }
        public string filesize { get; set; }
        public string duration { get; set; }
    }
}
