// JDC.BufferPool<T>: the name the robot's connection uses for GALVONEX.BufferPool<T>; it hands
// every call on to that one pool.
namespace JDC
{
    public static class BufferPool<T>
    {
        public static T[] GetBuffer(int size)
        {
            return GALVONEX.BufferPool<T>.GetBuffer(size);
        }

        public static void Release(T[] buffer, bool clear)
        {
            GALVONEX.BufferPool<T>.Release(buffer, clear);
        }

        public static void Resize(ref T[] buffer, int size)
        {
            GALVONEX.BufferPool<T>.Resize(ref buffer, size);
        }

        public static void EnsureNewSize(ref T[] buffer, int size, int keep)
        {
            GALVONEX.BufferPool<T>.EnsureNewSize(ref buffer, size, keep);
        }
    }
}
