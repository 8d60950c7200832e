/*
 * Runs a single-peer IPv4 TCP listener. The constructor binds, listen starts queuing, beginAccept
 * takes one incoming connection into remotesocket, and beginSend and beginReceive then work on
 * that accepted socket. Calls must come in that order, because send and receive return early until
 * an accept has completed. destroySocket closes both sockets and leaves the object unusable, since
 * nothing re-creates serversocket.
 */
using System.Net;
using System.Net.Sockets;


namespace EvsaNia.Sockets
{
    class SocketServer
    {

        /// <summary>
        /// Listening socket bound in the constructor. It is null if the address was null, and after
        /// destroySocket.
        /// </summary>
        private Socket serversocket;
        /// <summary>
        /// Connection from the latest completed accept. Each accept overwrites it, so only one peer
        /// is tracked at a time.
        /// </summary>
        private Socket remotesocket;
     


        public SocketServer(IPAddress server, int port)
        {
            if (server == null || serversocket != null)
                return;
            serversocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // ReuseAddress must be set before Bind to take effect. Bind errors are not caught
            // here, so they leave the constructor as exceptions.
            serversocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            IPEndPoint endpoint = new IPEndPoint(server, port);
            serversocket.Bind(endpoint);
        }

        public void listen(int backlog)
        {
            if (serversocket == null)
                return;
            // backlog is how many pending connections the OS queues before an accept takes them.
            serversocket.Listen(backlog);

        }

        public void beginAccept()
        {
            try
            {
                if (serversocket == null)
                    return;
                // Accepts one connection per call; calling again accepts another, which replaces
                // remotesocket.
                serversocket.BeginAccept((asyncResult) =>
                {
                    Socket socket = (Socket)asyncResult.AsyncState;
                    try
                    {
                        remotesocket = socket.EndAccept(asyncResult);
                    }
                    catch (System.ObjectDisposedException)
                    {
                    }
                    catch (SocketException e)
                    {
                        CylanexConstants.showLog(TAG + "EndAccept is error,ex :" + e.Message.ToString());
                    }

                }, serversocket); }
            catch (SocketException e)
            {
                CylanexConstants.showLog(TAG+"BeginAccept is error,ex :" + e.Message.ToString());
            }
        }



        public void beginSend(byte[] data)
        {
            if (serversocket == null || remotesocket == null)
                return;
            try
            {
                // Sends all of data to the accepted peer. The guard above needs both sockets, so
                // nothing is sent before an accept or after destroySocket.
                remotesocket.BeginSend(data, 0, data.Length, SocketFlags.None, (asyncResult) =>
                {
                    Socket remotesocket = (Socket)asyncResult.AsyncState;
                    try
                    {
                        int sent = remotesocket.EndSend(asyncResult);
                    }
                    catch (SocketException e)
                    {
                        CylanexConstants.showLog(TAG + "EndSend is error,ex :" + e.Message.ToString());
                    }
                }, remotesocket);
            }
            catch (SocketException e)
            {
                CylanexConstants.showLog(TAG + "beginSend is error,ex :" + e.Message.ToString());
            }
        }


        public void beginReceive()
        {
            if (serversocket == null || remotesocket == null)
                return;
            // Each call allocates a new 1024-byte buffer and posts one read of up to that size. A
            // bytesRead of 0 means the peer closed its side.
            StateObject state = new StateObject(1024, remotesocket);
            try
            {
                remotesocket.BeginReceive(state.buffer, 0, state.buffersize, SocketFlags.None, (asyncResult) =>
                {
                    StateObject so = (StateObject)asyncResult.AsyncState;
                    Socket ar_socket = so.worksocket;
                    int bytesRead = ar_socket.EndReceive(asyncResult);
                    if (bytesRead > 0)
                    {
                    }
                }, state);
            }
            catch (SocketException e)
            {
                CylanexConstants.showLog(TAG + "beginReceive is error,ex :" + e.Message.ToString());
            }
        }
        public void destroySocket()
        {
            if (remotesocket != null)
            {
                // Shutdown runs only on a connected socket, but Close runs either way. The peer
                // connection is closed before the listener.
                if (remotesocket.Connected)
                    remotesocket.Shutdown(SocketShutdown.Both);
                remotesocket.Close();
                remotesocket = null;
            }

            if (serversocket != null)
                serversocket.Close();
            serversocket = null;
        }

        private string TAG = "[EVSANIA]SocketServer";

    }
}
