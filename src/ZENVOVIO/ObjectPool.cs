using System.Collections.Generic;

namespace ZENVOVIO
{
    public interface IPooledObject
    {
        /// <summary>Called when the object goes back into its pool.</summary>
        void OnEnterPool();
    }

    /// <summary>
    /// One pool of reusable objects for each type.
    /// </summary>
    public static class ObjectPool<T> where T : IPooledObject, new()
    {
        private static readonly Stack<T> pool = new Stack<T>();

        public static T Claim()
        {
            return pool.Count > 0 ? pool.Pop() : new T();
        }

        public static void Release(T obj)
        {
            if (obj == null) return;
            obj.OnEnterPool();
            pool.Push(obj);
        }

        public static void Warmup(int count)
        {
            while (pool.Count < count)
            {
                pool.Push(new T());
            }
        }
    }
}
