using System.Web;
using System.Windows;
using System.Windows.Media.Imaging;

namespace EvsaNia.Call
{
    class ButtonView
    {
        private BitmapImage _StateImage;

        public ButtonView(BitmapImage image)
        {
            _StateImage = image;
        }

        public BitmapImage StateImage
        {
            get { return _StateImage; }
            set { _StateImage = value; }
        }

    }
}
