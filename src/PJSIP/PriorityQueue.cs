/*
 * Holds pending PJSIP messages in a process-wide static sorted list and hands them out oldest
 * first. Each message is keyed by an increasing counter. push, pop and clear all lock the same
 * object. push also creates the list on first use, so pop and clear on a never-used queue find it
 * null and do nothing. Before adding a call-status message, push removes older queued messages it
 * makes obsolete: an end-of-call message drops every queued status message for that call, and a
 * start-video request drops earlier start-video requests for that call, except the head entry.
 */
namespace EvsaNia.PJSIP
{
    using System;
    using System.Collections;

    internal class PriorityQueue
    {
        /// <summary>
        /// Keys come from mPriority, so ascending key order is arrival order until the counter
        /// restarts.
        /// </summary>
        private static SortedList mPseudoQueue;//伪队列
        private static long mPriority = 0;
        public static object locker = new object();

        /// <summary>
        /// Reads Count with no lock and no null check, so initPriorityQueue or a push must have run
        /// first.
        /// </summary>
        public static bool Empty => (mPseudoQueue.Count == 0);

        /// <summary>
        /// Restarts the counter and replaces the list, discarding anything still queued.
        /// </summary>
        public static void initPriorityQueue()
        {
            mPriority = 0;
            mPseudoQueue = new SortedList();
        }


        public static void push(PJSIPMsg msg)
        {
            lock (locker)
            {
                if (mPseudoQueue == null)
                {
                    initPriorityQueue();
                }
                if (msg.type == (int)PJSIPMsgType.MSG_TYPE_CALL_STATUS)
                {
                    if (msg.control_type == (int)CallControlCmdType.CONTROL_CMD_TYPE_CALL_END)//通话结束
                    {
                        //移除队列中还未推送的当前呼叫的请求
                        if (mPseudoQueue != null && mPseudoQueue.Count > 0)
                        {
                            PJSIPMsg temp = null;
                            // Count is re-read on every pass because removals shrink the list
                            // while it is being scanned.
                            for (int i = 0; i < mPseudoQueue.Count; i++)
                            {
                                temp = (PJSIPMsg)mPseudoQueue.GetByIndex(i);
                                if ((temp != null) && (temp.type == (int)PJSIPMsgType.MSG_TYPE_CALL_STATUS) && (temp.call_id == msg.call_id))
                                {
                                    mPseudoQueue.RemoveAt(i);
                                    // RemoveAt shifts the next entry into slot i, so i steps back
                                    // to test that entry instead of skipping it; with entries for
                                    // calls 3, 3, 5, both 3s go.
                                    i--;
                                }
                            }
                        }
                    }
                    else if (msg.control_type == (int)CallControlCmdType.CONTROL_CMD_TYPE_RMSG_START_VIDEO)//对方推送开启视频的请求
                    {
                        // With a single entry only the head exists, and the head is never removed,
                        // so the scan is skipped.
                        if (mPseudoQueue != null && mPseudoQueue.Count > 1)
                        {
                            PJSIPMsg temp = null;
                            //第1个要从服务器读数据，一定是回应请求，排除第1个，只有大于1个时才会有重复的问题，而且队列长度不会变短，expire一到马上pop
                            for (int i = 1; i < mPseudoQueue.Count; i++)
                            {
                                temp = (PJSIPMsg)mPseudoQueue.GetByIndex(i);
                                if (temp != null && temp.call_id == msg.call_id && temp.type == (int)PJSIPMsgType.MSG_TYPE_CALL_STATUS
                                        && temp.control_type == (int)CallControlCmdType.CONTROL_CMD_TYPE_RMSG_START_VIDEO)
                                {
                                    mPseudoQueue.RemoveAt(i);
                                    i--;
                                }
                            }
                        }
                    }
                }

                // Pre-increments, so the first message after init gets key 1; once Int64.MaxValue
                // is reached the next key is 0.
                mPriority = (mPriority < Int64.MaxValue) ? (++mPriority) : 0;
                mPseudoQueue.Add(mPriority, msg);// 根据优先级放入消息
            }
        }

        public static PJSIPMsg pop()
        {
            lock (locker)
            {
                PJSIPMsg pmsg = null;
                if ((mPseudoQueue != null) && (mPseudoQueue.Count > 0))
                {
                    // Index 0 holds the smallest key, the earliest push; an empty or never-created
                    // queue returns null.
                    pmsg = (PJSIPMsg)mPseudoQueue.GetByIndex(0);
                    mPseudoQueue.RemoveAt(0);
                }
                return pmsg;
            }
        }

        public static void clear()
        {
            lock (locker)
            {
                if (mPseudoQueue != null)
                {
                    mPseudoQueue.Clear();
                }
            }
        }
    }
}
