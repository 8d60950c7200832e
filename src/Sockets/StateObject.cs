/*
 * Pairs a socket with a fixed-size buffer so one AsyncState object gives a receive callback both;
 * buffersize starts equal to buffer.Length.
 */
using System.Net.Sockets;

namespace EvsaNia.Sockets
{
    class StateObject
    {
        public Socket worksocket { get; set; }
        public byte[] buffer { get; set; }
        public int buffersize { get; set; }

        public StateObject(int size, Socket socket)
        {
            this.buffersize = size;
            this.buffer = new byte[size];
            this.worksocket = socket;
        }
    }
}
