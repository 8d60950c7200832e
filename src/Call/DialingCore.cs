/*
 * Three small holders pair a device index with a display name for cameras, speakers and
 * microphones.
 */
using System;

namespace EvsaNia.Call
{
    internal class CameraBean
    {
        public int index { get; set; }
        public string name { get; set; }
        /// <summary>
        /// Not set by the constructor, so it starts false until assigned.
        /// </summary>
        public Boolean ischeck { get; set; }

        public CameraBean(int _index, string _name)
        {
            this.index = _index;
            this.name = _name;
        }
    }

    internal class SpeakerBean
    {
        public int index { get; set; }
        public string name { get; set; }

        public SpeakerBean(int _index, string _name)
        {
            this.index = _index;
            this.name = _name;
        }
    }

    internal class MicrophoneBean
    {
        public int index { get; set; }
        public string name { get; set; }

        public MicrophoneBean(int _index, string _name)
        {
            this.index = _index;
            this.name = _name;
        }
    }
}
