// GALVONEX.BufferPool<T>: reusable arrays for the network code (socket reads, message
// compression and parsing), shared by all threads. Pooled arrays have power-of-two lengths
// (at least 16), so GetBuffer may give a longer array than asked for; callers pass the length
// they use. Release gives an array back (optionally cleared); arrays of other lengths are not
// kept. Resize makes an array exactly n long and EnsureNewSize at least n long, both keeping its
// content and giving the old array back to the pool.
using System;
using System.Collections.Generic;

namespace GALVONEX
{
    public static class BufferPool<T>
    {
        private const int MIN_LENGTH = 16;
        private const int MAX_POOLED_PER_LENGTH = 8;
        private static readonly object poolLock = new object();
        private static readonly Dictionary<int, Stack<T[]>> pools = new Dictionary<int, Stack<T[]>>();

        private static int PooledLength(int size)
        {
            int length = MIN_LENGTH;
            while (length < size)
            {
                length <<= 1;
            }
            return length;
        }

        public static T[] GetBuffer(int size)
        {
            int length = PooledLength(size);
            lock (poolLock)
            {
                Stack<T[]> pool;
                if (pools.TryGetValue(length, out pool) && pool.Count > 0)
                {
                    return pool.Pop();
                }
            }
            return new T[length];
        }

        public static void Release(T[] buffer, bool clear)
        {
            if (buffer == null || buffer.Length != PooledLength(buffer.Length))
            {
                return;
            }
            if (clear)
            {
                Array.Clear(buffer, 0, buffer.Length);
            }
            lock (poolLock)
            {
                Stack<T[]> pool;
                if (!pools.TryGetValue(buffer.Length, out pool))
                {
                    pool = new Stack<T[]>();
                    pools.Add(buffer.Length, pool);
                }
                if (pool.Count < MAX_POOLED_PER_LENGTH && !pool.Contains(buffer))
                {
                    pool.Push(buffer);
                }
            }
        }

        /// <summary>
        /// Makes buffer exactly size long, keeping as much of its content as fits.
        /// </summary>
        public static void Resize(ref T[] buffer, int size)
        {
            if (buffer != null && buffer.Length == size)
            {
                return;
            }
            T[] resized = new T[size];
            if (buffer != null)
            {
                Array.Copy(buffer, resized, Math.Min(buffer.Length, size));
                Release(buffer, true);
            }
            buffer = resized;
        }

        /// <summary>
        /// Makes sure buffer holds at least size elements; a longer pooled array replaces a short
        /// one, keeping its first keep elements.
        /// </summary>
        public static void EnsureNewSize(ref T[] buffer, int size, int keep)
        {
            if (buffer != null && buffer.Length >= size)
            {
                return;
            }
            T[] longer = GetBuffer(size);
            if (buffer != null)
            {
                Array.Copy(buffer, longer, Math.Min(Math.Min(keep, buffer.Length), longer.Length));
                Release(buffer, true);
            }
            buffer = longer;
        }
    }
}
