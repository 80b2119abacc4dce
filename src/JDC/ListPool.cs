// JDC.ListPool<T>: reusable lists for short-lived work (ThreadHelperBase's event batches, UI
// checks). Get gives an empty list, Release clears it and keeps it for the next Get. Safe to use
// from several threads. GALVONEX.ListPool<T> is the same pool.
using System.Collections.Generic;

namespace JDC
{
    public static class ListPool<T>
    {
        private const int MAX_POOLED = 16;
        private static readonly object poolLock = new object();
        private static readonly Stack<List<T>> pool = new Stack<List<T>>();

        public static List<T> Get()
        {
            lock (poolLock)
            {
                if (pool.Count > 0)
                {
                    return pool.Pop();
                }
            }
            return new List<T>();
        }

        public static void Release(List<T> list)
        {
            if (list == null)
            {
                return;
            }
            list.Clear();
            lock (poolLock)
            {
                if (pool.Count < MAX_POOLED && !pool.Contains(list))
                {
                    pool.Push(list);
                }
            }
        }
    }
}
