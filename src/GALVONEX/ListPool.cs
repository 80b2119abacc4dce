// GALVONEX.ListPool<T>: the name some pages use for JDC.ListPool<T>; it hands every call on to
// that one pool.
using System.Collections.Generic;

namespace GALVONEX
{
    public static class ListPool<T>
    {
        public static List<T> Get()
        {
            return JDC.ListPool<T>.Get();
        }

        public static void Release(List<T> list)
        {
            JDC.ListPool<T>.Release(list);
        }
    }
}
