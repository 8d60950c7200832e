/*
 * Data holders for screen sharing. DesktopShareBean describes a source either as raw image memory
 * with a stride or as a window handle, and the constructor used decides which fields are filled.
 * DesktopShareItemBean pairs a preview image and an icon with a name.
 */
using System;

namespace EvsaNia.Call
{
    public class DesktopShareBean
    {
        /// <summary>
        /// Only the pointer value is stored; the pixel memory is not copied or owned here.
        /// </summary>
        public IntPtr mImage;
        public int mWidth;
        public int mHeight;
        public int mStrideFrame;
        public int mhwnd;
        public bool mIsWnd;
        /// <summary>
        /// Leaves mhwnd at 0 and mIsWnd false.
        /// </summary>
        public DesktopShareBean(IntPtr image, int stride_frame, int width, int height)
        {
            this.mImage = image;
            this.mStrideFrame = stride_frame;
            this.mWidth = width;
            this.mHeight = height;
        }

        /// <summary>
        /// Leaves mImage as IntPtr.Zero and mStrideFrame at 0, so readers should branch on mIsWnd.
        /// </summary>
        public DesktopShareBean(int hwnd, bool isWnd, int width, int height)
        {
            this.mhwnd = hwnd;
            this.mWidth = width;
            this.mHeight = height;
            this.mIsWnd = isWnd;
        }
    }

    public class DesktopShareItemBean
    {
        private System.Windows.Media.Imaging.BitmapSource _image;
        private System.Windows.Media.Imaging.BitmapSource _icon;
        private String _name;

        public DesktopShareItemBean(System.Windows.Media.Imaging.BitmapSource _image, System.Windows.Media.Imaging.BitmapSource _icon, string _name)
        {
            this._image = _image;
            this._icon = _icon;
            this._name = _name;
        }

        /// <summary>
        /// Plain get/set wrappers over the private fields, with no change notification.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapSource image
        {
            get { return this._image; }
            set { _image = value; }
        }
        public System.Windows.Media.Imaging.BitmapSource icon
        {
            get { return this._icon; }
            set { _icon = value; }
        }
        public String name
        {
            get { return this._name; }
            set { _name = value; }
        }


  
    }

 
}
