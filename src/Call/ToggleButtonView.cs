using System.Web;
using System.Windows;
using System.Windows.Media.Imaging;

namespace EvsaNia.Call
{
    class ToggleButtonView
    {
        private BitmapImage _CheckedImage;
        private BitmapImage _UnCheckedImage;

        public ToggleButtonView(BitmapImage checkedimage, BitmapImage uncheckedimage )
        {
            _CheckedImage = checkedimage;
            _UnCheckedImage = uncheckedimage;
        }

        public BitmapImage CheckedImage
        {
            get { return _CheckedImage; }
            set { _CheckedImage = value; }
        }

        public BitmapImage UnCheckedImage
        {
            get { return _UnCheckedImage; }
            set { _UnCheckedImage = value; }
        }

    }
}
