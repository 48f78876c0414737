// Stand-in for PathologicalGames PoolManager's PoolManager and SpawnPoolsDict: the name-to-pool table that every SpawnPool joins.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    public class SpawnPoolsDict
    {
        private readonly Dictionary<string, SpawnPool> _pools = new Dictionary<string, SpawnPool>();

        public int Count
        {
            get { return _pools.Count; }
        }

        /// <summary>
        /// The pool of that name; a missing name is logged and throws KeyNotFoundException.
        /// </summary>
        public SpawnPool this[string key]
        {
            get
            {
                SpawnPool pool;
                if (!_pools.TryGetValue(key, out pool))
                {
                    string message = string.Format("A Pool with the name '{0}' not found. Pools={1}", key, string.Join(", ", _pools.Keys));
                    Debug.LogError(message);
                    throw new KeyNotFoundException(message);
                }
                return pool;
            }
        }

        public bool ContainsKey(string poolName)
        {
            return _pools.ContainsKey(poolName);
        }

        public bool TryGetValue(string poolName, out SpawnPool spawnPool)
        {
            return _pools.TryGetValue(poolName, out spawnPool);
        }

        internal void Add(SpawnPool spawnPool)
        {
            if (_pools.ContainsKey(spawnPool.poolName))
            {
                Debug.LogError(string.Format("A pool with the name '{0}' already exists.", spawnPool.poolName));
                return;
            }
            _pools.Add(spawnPool.poolName, spawnPool);
        }

        internal bool Remove(SpawnPool spawnPool)
        {
            SpawnPool registered;
            // A missing name, or one held by another pool, gives false with no log; PoolManager's
            // own Remove logs an error for a missing name and removes whatever pool holds the
            // name.
            if (spawnPool.poolName != null && _pools.TryGetValue(spawnPool.poolName, out registered) && ReferenceEquals(registered, spawnPool))
            {
                return _pools.Remove(spawnPool.poolName);
            }
            return false;
        }
    }
}
