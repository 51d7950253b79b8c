using System;
using System.Collections.Generic;

namespace Ralridor
{
    /// <summary>
    /// A pool that starts with the given number of objects made by the factory and makes a new one
    /// when it runs dry.
    /// </summary>
    public class ObjectPool<T>
    {
        readonly Stack<T> pool = new Stack<T>();
        readonly Func<T> factory;

        public ObjectPool(int count, Func<T> factory)
        {
            this.factory = factory;
            for (int i = 0; i < count; i++)
                pool.Push(factory());
        }

        public T Pop()
        {
            return pool.Count > 0 ? pool.Pop() : factory();
        }

        public void Push(T item)
        {
            pool.Push(item);
        }
    }
}
