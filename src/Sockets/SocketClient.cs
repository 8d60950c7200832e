/*
 * Wraps one IPv4 TCP client socket. The constructor starts an asynchronous connect, beginSend and
 * beginReceive queue asynchronous operations on that same socket, and destroySocket shuts it down
 * and clears the field. beginSend, beginReceive and destroySocket return early once the field is
 * null, so calls after destroySocket do nothing. Connect and send errors are logged rather than
 * thrown to the caller.
 */
using System.Net.Sockets;
using System.Net;

namespace EvsaNia.Sockets
{
    class SocketClient
    {

        /// <summary>
        /// Set by the constructor when it gets a non-null address, and set back to null by
        /// destroySocket; every member reads it.
        /// </summary>
        private Socket clientsocket;


        public SocketClient(IPAddress server, int port)
        {
            if (server == null || clientsocket != null)
                return;

            IPEndPoint serverendpoint = new IPEndPoint(server, port);

            clientsocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            // The connect finishes on a callback thread, so the socket may still be unconnected
            // when the constructor returns. The socket is passed as state so the callback can call
            // EndConnect on it. A failed connect is only logged, and the field stays set.
            clientsocket.BeginConnect(serverendpoint, (asyncResult) =>
            {
                Socket socket = (Socket)asyncResult.AsyncState;
                try
                {
                    socket.EndConnect(asyncResult);
                }
                catch (SocketException e)
                {
                    CylanexConstants.showLog(TAG + "EndConnect is error,ex :" + e.Message.ToString());
                }
            }, clientsocket);
        }

        public void beginSend(byte[] data)
        {
            if (clientsocket == null)
                return;
            try { 
            // Sends all of data from offset 0. Errors raised when starting are caught below, and
            // those raised on completion are caught inside the callback.
            clientsocket.BeginSend(data, 0, data.Length, SocketFlags.None, (asyncResult) =>
             {
                 Socket socket = (Socket)asyncResult.AsyncState;
                 try
                 {
                     int sent = socket.EndSend(asyncResult);
                 }
                 catch (SocketException e)
                 {
                     CylanexConstants.showLog(TAG + "EndSend is error,ex :" + e.Message.ToString());
                 }
             }, clientsocket);
            }
            catch (SocketException e)
            {
                CylanexConstants.showLog(TAG + "beginSend is error,ex :" + e.Message.ToString());
            }
        }


        public void beginReceive()
        {
            if (clientsocket == null)
                return;
            try
            {
                // Each call allocates a new 1024-byte buffer that carries the socket into the
                // callback through AsyncState, so one call reads at most 1024 bytes.
                StateObject state = new StateObject(1024, clientsocket);
                clientsocket.BeginReceive(state.buffer, 0, state.buffersize, SocketFlags.None, (asyncResult) =>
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
            if (clientsocket != null)
            {
                // Shutdown and Disconnect run only on a connected socket. Close and the reset to
                // null happen either way.
                if (clientsocket.Connected)
                {
                    clientsocket.Shutdown(SocketShutdown.Both);
                    clientsocket.Disconnect(true);
                }
                clientsocket.Close();
                clientsocket = null;
            }
        }

        private string TAG = "[EVSANIA]SocketServer";
    }
}
