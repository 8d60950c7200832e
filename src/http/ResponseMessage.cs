/*
 * Holds outgoing response messages in a static queue shared across threads. push stamps each
 * message with a rising key and stores it in a SortedList, whose smallest key sits at index 0, so
 * pop removes the entry pushed earliest. push, pop and clear all lock on the same object.
 */
using System.Collections.Generic;
using WebSocketSharp;

namespace EvsaNia.Http
{
    class ResponseMessage
    {
        public int message_type;
        public string message_value;
        public int error_code;

        public ResponseMessage(int _type, string _value, int _code)
        {
            message_type = _type;
            message_value = _value;
            error_code = _code;
        }
    }

	class ResponseMessageQueue
	{
		private static System.Collections.SortedList mPseudoQueue;
		public static object locker = new object();
		private static long mPriority = 0;
		/// <summary>
		/// Reads the list without taking the lock, and counts a list that was never created as
		/// empty.
		/// </summary>
		public static bool Empty { get { return mPseudoQueue == null || mPseudoQueue.Count == 0; } }

		public static void initPriorityQueue()
		{
			mPriority = 0;
			mPseudoQueue = new System.Collections.SortedList();
		}

		public static void push(ResponseMessage msg)
		{
			lock (locker)
			{
				if (mPseudoQueue == null)
				{
					initPriorityQueue();
				}
				// The counter is bumped before Add, so the first key after initPriorityQueue is 1.
				mPriority = (mPriority < long.MaxValue) ? mPriority + 1 : 0;
				mPseudoQueue.Add(mPriority, msg);
			}
		}

		public static ResponseMessage pop()
		{
			lock (locker)
			{
				ResponseMessage responseMsg = null;
				if (mPseudoQueue != null && mPseudoQueue.Count > 0)
				{
					responseMsg = (ResponseMessage)mPseudoQueue.GetByIndex(0);
					// pop returns null when the list is missing or empty.
					mPseudoQueue.RemoveAt(0);
				}
				return responseMsg;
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
