/*
 * Holds the profile picture path and a list of contact picture strings for a view to read. Neither
 * setter notifies listeners, so a bound view sees new values only when it reads the properties
 * again.
 */
using System.Collections.Generic;
namespace EvsaNia
{
    class MainViewModel
    {
        private string _HeadImage;
        /// <summary>
        /// Stays null until the ContactImages setter runs, because the constructor creates no list.
        /// </summary>
        private List<string> _ContactImages;

        public MainViewModel()
        {
            
        }

        /// <summary>
        /// Writes the same field as the HeadImage setter, so the two paths are interchangeable.
        /// </summary>
        public void setHeadImage(string headImage)
        {
            _HeadImage = headImage;
        }
        public string HeadImage
        {
            get
            {
                return _HeadImage;
            }
            set
            {
                _HeadImage = value;
            }
        }

        public List<string> ContactImages
        {
            get
            {
                return _ContactImages;
            }
            set
            {
                _ContactImages = value;
            }
        }
    }
}
