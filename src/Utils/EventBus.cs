/*
 * Keeps a static list of subscribers guarded by a lock. post copies the list under the lock and
 * then calls each handler outside it, so a handler can register or unregister without a deadlock
 * or a collection-modified error.
 */
using System.Collections.Generic;

namespace PC8824.Utils
{
    /// <summary>
    /// Hands each posted message to every registered callback, on the posting thread.
    /// </summary>
    public class EventBus
    {
        private static readonly List<EventCallBack> callBacks = new List<EventCallBack>();

        public static void register(EventCallBack callBack)
        {
            lock (callBacks)
            {
                // A repeated register is ignored, so each callback receives a message once.
                if (!callBacks.Contains(callBack))
                {
                    callBacks.Add(callBack);
                }
            }
        }

        public static void unregister(EventCallBack callBack)
        {
            lock (callBacks)
            {
                callBacks.Remove(callBack);
            }
        }

        public static void post(EventMessage eventMessage)
        {
            EventCallBack[] targets;
            lock (callBacks)
            {
                targets = callBacks.ToArray();
            }
            foreach (EventCallBack callBack in targets)
            {
                callBack.handle(eventMessage);
            }
        }
    }
}
