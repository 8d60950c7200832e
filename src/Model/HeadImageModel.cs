namespace EvsaNia.Model
{
    class HeadImageModel
    {
        public HeadImageModel(string headImage)
        {
            HeadImage = headImage;
        }

        public string HeadImage { get; set; }
    }
}
