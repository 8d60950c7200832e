using System;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace EvsaNia.Http
{
    /// <summary>
    /// Local HTTP listener that a web page polls for call and agent events: each GET waits up to
    /// POLL_SECONDS for the next queued ResponseMessage and returns it as JSON, or the current agent
    /// status when none came.
    /// </summary>
    class CylanexHttpListenerUtils
    {
        private const string TAG = "[CYLANEX]CylanexHttpListenerUtils";
        public const int WINDOW_TYPE_HOME = 1;
        public static readonly string LISTEN_PREFIX = "http://127.0.0.1:18899/";
        private const int POLL_SECONDS = 10;

        private static HttpListener mListener;
        private static HomeScreen mCurrentWindow;
        private static int mWindowType;
        private static DateTime mLastRequestTime = DateTime.MinValue;

        // True while a web page has polled within the last two poll periods.
        public static bool IsWebGetquestOpen
        {
            get { return mListener != null && (DateTime.Now - mLastRequestTime).TotalSeconds < 2 * POLL_SECONDS; }
        }

        public static void setCurrentWindow(HomeScreen window, int windowType)
        {
            mCurrentWindow = window;
            mWindowType = windowType;
        }

        public static void startListen()
        {
            if (mListener != null)
            {
                return;
            }
            try
            {
                mListener = new HttpListener();
                mListener.Prefixes.Add(LISTEN_PREFIX);
                mListener.Start();
                Thread thread = new Thread(listen);
                thread.IsBackground = true;
                thread.Start(mListener);
            }
            catch (Exception e)
            {
                CylanexConstants.showLog(TAG, "startListen failed, ex : " + e.Message);
                mListener = null;
            }
        }

        public static void stopListen()
        {
            try
            {
                if (mListener != null)
                {
                    mListener.Close();
                }
            }
            catch (Exception e)
            {
                CylanexConstants.showLog(TAG, "stopListen failed, ex : " + e.Message);
            }
            mListener = null;
            mCurrentWindow = null;
        }

        public static void updateAgentStatus(int status)
        {
            ResponseMessageQueue.push(new ResponseMessage(ResponseMessageType.GET_SUCCESS, status.ToString(), ResponseAgentStatus.getErrorCodeByStatus()));
        }

        private static void listen(object state)
        {
            HttpListener listener = (HttpListener)state;
            while (listener.IsListening)
            {
                try
                {
                    HttpListenerContext context = listener.GetContext();
                    ThreadPool.QueueUserWorkItem(reply, context);
                }
                catch (Exception e)
                {
                    CylanexConstants.showLog(TAG, "listen stopped, ex : " + e.Message);
                    return;
                }
            }
        }

        private static void reply(object state)
        {
            HttpListenerContext context = (HttpListenerContext)state;
            try
            {
                mLastRequestTime = DateTime.Now;
                ResponseMessage message = null;
                for (int i = 0; i < POLL_SECONDS * 10 && message == null && mListener != null; i++)
                {
                    message = ResponseMessageQueue.pop();
                    if (message == null)
                    {
                        Thread.Sleep(100);
                    }
                }
                if (message == null)
                {
                    message = new ResponseMessage(ResponseMessageType.GET_SUCCESS, ResponseAgentStatus.getCurrentStatus().ToString(),
                        ResponseAgentStatus.getErrorCodeByStatus());
                }
                mLastRequestTime = DateTime.Now;
                byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(message));
                context.Response.AddHeader("Access-Control-Allow-Origin", "*");
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
            catch (Exception e)
            {
                CylanexConstants.showLog(TAG, "reply failed, ex : " + e.Message);
            }
        }
    }
}
