// Stand-in for the Dissonance voice engine's ConcurrentPool<T>: a small thread-safe pool of reusable objects.
using System;
using System.Collections.Generic;

namespace Dissonance.Datastructures
{
    public class ConcurrentPool<T> where T : class
    {
        private readonly int m_MaxSize;
        private readonly Func<T> m_Factory;
        private readonly Stack<T> m_Items = new Stack<T>();

        public ConcurrentPool(int maxSize, Func<T> factory)
        {
            if (factory == null) throw new ArgumentNullException(nameof(factory));
            m_MaxSize = maxSize;
            m_Factory = factory;
        }

        public T Get()
        {
            lock (m_Items)
                if (m_Items.Count > 0) return m_Items.Pop();
            return m_Factory();
        }

        // Kept for reuse while the pool has room.
        public void Put(T item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            lock (m_Items)
                if (m_Items.Count < m_MaxSize) m_Items.Push(item);
        }
    }
}
