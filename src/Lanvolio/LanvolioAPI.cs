/*
 * Static bridge between the agent-status server and the main window. setLanvolioWindow must be
 * called with the HomeScreen before the UI helpers do anything. Those helpers marshal reads and
 * writes of the window's status combo box onto its dispatcher, and setLanvolioStatus(int) remembers
 * the previous selection so that ResetLanvolioStatus can put it back once. The server methods all
 * use the same URL from HttpConstants: a GET reads the agent's status, a POST with a status value
 * sets it, and a POST with status 9 returns the company's agents and queue names, which are turned
 * into AgentStatusBean records and saved through ContactsUtils.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Windows;
using EvsaNia.http;
using EvsaNia;
using EvsaNia.Messages;
using EvsaNia.Contacts;

namespace EvsaNia.Lanvolio
{
    class LanvolioAPI
    {
        public static readonly string TAG = "[CYLANEX]LANVOLIO";

        /// <summary>
        /// Holds the main window. Every UI helper casts it to HomeScreen, so any other window type
        /// makes the queued action throw InvalidCastException.
        /// </summary>
        private static Window mWindow;
        /// <summary>
        /// Combo-box index saved by setLanvolioStatus(int) for ResetLanvolioStatus; -1 means nothing
        /// is saved.
        /// </summary>
        private static int mLanvolioSelectIndex = -1;
        public static void setLanvolioWindow(Window window)
        {
            mWindow = window;
        }

        public static int getLanvolioStatus()
        {
            int status = -1;
            if (mWindow != null)
            {
                // Invoke is synchronous, so status is filled in before the method returns. If no
                // window has been set, the result stays -1.
                mWindow.Dispatcher.Invoke(new Action(() => {
                    HomeScreen wm = (HomeScreen)mWindow;
                    status = wm.StatusComboBox.SelectedIndex;
                }), new object[] { });
            }
            return status;
        }

        public static void setLanvolioStatus(int status)
        {
            if (mWindow != null)
            {
                // BeginInvoke queues the change and returns at once, without waiting for the combo
                // box to update.
                mWindow.Dispatcher.BeginInvoke(new Action(() => {
                    HomeScreen wm = (HomeScreen)mWindow;
                    // Saves the index in place before the change, so a second call before a reset
                    // replaces it. For example, starting at 0, set(2) saves 0, then set(3) saves
                    // 2, and a reset restores 2.
                    mLanvolioSelectIndex = wm.StatusComboBox.SelectedIndex;
                    wm.StatusComboBox.SelectedIndex = status;
                }), new object[] { });
            }
        }

        public static void ResetLanvolioStatus()
        {
            // Does nothing unless a previous index was saved. The field goes back to -1 after
            // restoring, so a second reset has no effect.
            if (mWindow != null)
            {
                mWindow.Dispatcher.BeginInvoke(new Action(() => {
                    if (mLanvolioSelectIndex == -1)
                    {
                        return;
                    }
                    HomeScreen wm = (HomeScreen)mWindow;
                    wm.StatusComboBox.SelectedIndex = mLanvolioSelectIndex;
                    mLanvolioSelectIndex = -1;
                }), new object[] { });
            }
        }

        /// <summary>
        /// Reads the status string from the JSON response's status member. Returns null when no
        /// response comes back or a WebException is thrown; JSON or missing-member errors are not
        /// caught and reach the caller.
        /// </summary>
        public static LanvolioBean getLanvolioStatuc(string server)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                string url = HttpConstants.getLanvolioStatus(server);
                HttpWebResponse webRespone = HttpWebResponseUtility.getHttpResponse(url);
                if (webRespone == null)
                {
                    return null;
                }
                Stream sResponseStream = webRespone.GetResponseStream();
                StreamReader srResponseRead = new StreamReader(sResponseStream, System.Text.Encoding.GetEncoding("utf-8"));
                string responeResult = srResponseRead.ReadToEnd();
                srResponseRead.Close();
                sResponseStream.Close();
                JObject responeResultObject = (JObject)JsonConvert.DeserializeObject(responeResult);

                LanvolioBean lanvolio = new LanvolioBean();
                lanvolio.status = responeResultObject["status"].ToString();
                return lanvolio;
            }
            catch (WebException e) {
                CylanexConstants.showLog("get Lanvolio Status failed, ex: " + e.Message.ToString());
            }

            return null;
        }

        public static bool setLanvolioStatus(string server, int status)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                string url = HttpConstants.getLanvolioStatus(server);
                IDictionary<string, string> paramDic = new Dictionary<string, string>();
                paramDic.Add("status", status.ToString());
                // Posts the status as a form value. The reply is only logged, so true means a
                // response arrived, whatever its content.
                HttpWebResponse webRespone = HttpWebResponseUtility.postHttpResponse(url, paramDic, null, null, encoding);
                if (webRespone == null)
                {
                    return false;
                }
                Stream sResponseStream = webRespone.GetResponseStream();
                StreamReader srResponseRead = new StreamReader(sResponseStream, System.Text.Encoding.GetEncoding("utf-8"));
                string responeResult = srResponseRead.ReadToEnd();
                CylanexConstants.showLog(TAG, "set lanvolio ret = " + responeResult);
                srResponseRead.Close();
                sResponseStream.Close();
            }
            catch (WebException e)
            {
                CylanexConstants.showLog("set Lanvolio Status failed, ex: " + e.Message.ToString());
                return false;
            }
            return true;
        }

        public static bool getLanvolioAgentList(string server, string mUserId) {
            try
            {
                Encoding encoding = Encoding.GetEncoding("utf-8");
                string url = HttpConstants.getLanvolioStatus(server);
                IDictionary<string, string> paramDic = new Dictionary<string, string>();
                // Posting status 9 to the same endpoint returns the agents and queuenames lists
                // that are parsed below.
                paramDic.Add("status", "9");
                HttpWebResponse webRespone = HttpWebResponseUtility.postHttpResponse(url, paramDic, null, null, encoding);
                if (webRespone == null)
                {
                    return false;
                }
                Stream sResponseStream = webRespone.GetResponseStream();
                StreamReader srResponseRead = new StreamReader(sResponseStream, System.Text.Encoding.GetEncoding("utf-8"));
                string responeResult = srResponseRead.ReadToEnd();
                srResponseRead.Close();
                sResponseStream.Close();
                List<AgentStatusBean> mList = new List<AgentStatusBean>();
                JObject responeResultObject = (JObject)JsonConvert.DeserializeObject(responeResult);
                JArray arrayResult = (JArray)responeResultObject["agents"];
                JArray extensionArray = (JArray)responeResultObject["queuenames"];
                foreach (var item in arrayResult)
                {
                    JArray queueArray = (JArray)item["queues"];
                    string queueIDs = "";
                    string queueName = "";
                    // Joins the agent's queue IDs with commas. For example, [1, 2] gives "1,2" and
                    // [1] gives "1", while an empty array leaves queueIDs empty.
                    for (int i = 0; i < queueArray.Count; i++)
                    {
                        if (queueArray.Count == 1)
                        {
                            queueIDs = queueArray[i] +"";
                        }
                        else
                        {
                            if (i == queueArray.Count - 1)
                            {
                                queueIDs = queueIDs + queueArray[i] ;
                            }
                            else
                            {
                                queueIDs = queueIDs + queueArray[i] + ",";
                            }
                        }
                    }

                    // Only "1", "2" and "1,2" get a name, taken from queuenames[0] and
                    // queuenames[1] up to the '@', so "sales@ctx" becomes "sales". Other
                    // combinations, such as "2,1", leave queue_name empty. A queue name without
                    // '@' makes Substring throw ArgumentOutOfRangeException, which is not caught.
                    if (queueIDs == "1")
                    {
                        queueName = (extensionArray[0] + "").Substring(0, (extensionArray[0] + "").IndexOf("@"));
                    }
                    else if (queueIDs == "2")
                    {
                        queueName = (extensionArray[1] + "").Substring(0, (extensionArray[1] + "").IndexOf("@"));
                    }
                    else if (queueIDs == "1,2")
                    {
                        queueName = (extensionArray[0] + "").Substring(0, (extensionArray[0] + "").IndexOf("@")) + "," + (extensionArray[1] + "").Substring(0, (extensionArray[1] + "").IndexOf("@"));
                    }
                    AgentStatusBean agent = new AgentStatusBean();
                    agent.name = item["name"].ToString();
                    // status and state must be integer text. Otherwise int.Parse throws
                    // FormatException, which propagates out of this method.
                    agent.status = int.Parse(item["status"].ToString());
                    agent.state = int.Parse(item["state"].ToString());
                    agent.easiioid = item["easiioid"].ToString();
                    agent.ext = item["ext"].ToString();
                    agent.queue_id = queueIDs;
                    agent.queue_name = queueName;
                    mList.Add(agent);
                }
                // Saves the whole list for mUserId. The boolean it returns is not used, so the
                // result below depends only on how many agents were parsed.
                bool ret = ContactsUtils.parseCompanyUserAndSaveToDB(mUserId, mList, "https://pbx.example/");
                // True when at least one agent came back, even if the save failed.
                return mList.Count > 0;
            }
            catch (WebException e)
            {
                CylanexConstants.showLog("set Lanvolio Status failed, ex: " + e.Message.ToString());
                return false;
            }
        }
    }
}
