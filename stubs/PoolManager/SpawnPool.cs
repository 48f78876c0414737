// Stand-in for PathologicalGames PoolManager's SpawnPool and PrefabPool: real pools that reuse instances and send OnSpawned/OnDespawned.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    /// <summary>
    /// Registers in Awake under poolName, or when that is empty its object's name without "Pool"
    /// ("MonsterPool" becomes "Monster"), and leaves the table in OnDestroy. Instances live under
    /// the pool's object; despawned ones are inactive and handed out again first.
    /// </summary>
    public class SpawnPool : MonoBehaviour
    {
        public string poolName = "";
        public bool dontReparent = false;

        private readonly List<PrefabPool> _prefabPools = new List<PrefabPool>();
        private readonly List<Transform> _spawned = new List<Transform>();

        public Transform group { get; private set; }

        private void Awake()
        {
            group = transform;
            if (string.IsNullOrEmpty(poolName))
            {
                poolName = group.name.Replace("Pool", "").Replace("(Clone)", "");
            }
            PoolManager.Pools.Add(this);
        }

        private void OnDestroy()
        {
            PoolManager.Pools.Remove(this);
            // Instances are not destroyed here, unlike PoolManager's SpawnPool, which destroys
            // every instance its prefab pools hold; in this stub only instances under the pool's
            // object go with it, as Unity destroys children.
            _prefabPools.Clear();
            _spawned.Clear();
        }

        /// <summary>
        /// Adds a pool for prefabPool.prefab and creates its preloadAmount instances (despawned).
        /// </summary>
        public void CreatePrefabPool(PrefabPool prefabPool)
        {
            if (GetPrefabPool(prefabPool.prefab) != null)
            {
                Debug.LogWarning(string.Format("SpawnPool {0}: prefab '{1}' already has a pool", poolName, prefabPool.prefab.name));
                return;
            }
            prefabPool.spawnPool = this;
            _prefabPools.Add(prefabPool);
            prefabPool.PreloadInstances();
        }

        public PrefabPool GetPrefabPool(Transform prefab)
        {
            foreach (PrefabPool prefabPool in _prefabPools)
            {
                if (prefabPool.prefab == prefab)
                {
                    return prefabPool;
                }
            }
            return null;
        }

        public Transform Spawn(Transform prefab)
        {
            return Spawn(prefab, Vector3.zero, Quaternion.identity);
        }

        public Transform Spawn(GameObject prefab)
        {
            return Spawn(prefab.transform);
        }

        public Transform Spawn(GameObject prefab, Vector3 pos, Quaternion rot)
        {
            return Spawn(prefab.transform, pos, rot);
        }

        public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
        {
            PrefabPool prefabPool = GetPrefabPool(prefab);
            if (prefabPool == null)
            {
                prefabPool = new PrefabPool(prefab);
                CreatePrefabPool(prefabPool);
            }
            Transform inst = prefabPool.SpawnInstance(pos, rot);
            if (!dontReparent && inst.parent != group)
            {
                inst.parent = group;
            }
            _spawned.Add(inst);
            inst.gameObject.BroadcastMessage("OnSpawned", this, SendMessageOptions.DontRequireReceiver);
            return inst;
        }

        /// <summary>
        /// Sends OnDespawned, deactivates the instance and keeps it for the next Spawn of its prefab.
        /// An instance this pool did not spawn is only logged.
        /// </summary>
        public void Despawn(Transform instance)
        {
            foreach (PrefabPool prefabPool in _prefabPools)
            {
                if (prefabPool.Owns(instance))
                {
                    _spawned.Remove(instance);
                    prefabPool.DespawnInstance(instance);
                    if (!dontReparent && instance != null && instance.parent != group)
                    {
                        instance.parent = group;
                    }
                    return;
                }
            }
            Debug.LogError(string.Format("SpawnPool {0}: {1} wasn't spawned from this pool.", poolName, instance == null ? "null" : instance.name));
        }

        public bool IsSpawned(Transform instance)
        {
            return _spawned.Contains(instance);
        }

        public int Count
        {
            get { return _spawned.Count; }
        }
    }

    /// <summary>
    /// The instances of one prefab: spawned ones and despawned (inactive, ready for reuse) ones.
    /// </summary>
    public class PrefabPool
    {
        public Transform prefab;
        public int preloadAmount = 1;
        public SpawnPool spawnPool;

        private readonly List<Transform> _spawned = new List<Transform>();
        private readonly List<Transform> _despawned = new List<Transform>();

        public PrefabPool(Transform prefab)
        {
            this.prefab = prefab;
            preloadAmount = 0;
        }

        public PrefabPool()
        {
        }

        public List<Transform> spawned
        {
            get { return new List<Transform>(_spawned); }
        }

        public List<Transform> despawned
        {
            get { return new List<Transform>(_despawned); }
        }

        public int totalCount
        {
            get { return _spawned.Count + _despawned.Count; }
        }

        internal bool Owns(Transform instance)
        {
            return _spawned.Contains(instance);
        }

        internal void PreloadInstances()
        {
            while (totalCount < preloadAmount)
            {
                Transform inst = SpawnNew(Vector3.zero, Quaternion.identity);
                _spawned.Remove(inst);
                _despawned.Add(inst);
                inst.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Despawned instances are always reused and new ones are made without bound; PoolManager's
        /// PrefabPool can cap its instance count (limitInstances) and cull despawned ones, which
        /// this stub lacks.
        /// </summary>
        internal Transform SpawnInstance(Vector3 pos, Quaternion rot)
        {
            // Instances destroyed from outside are dropped.
            _despawned.RemoveAll(t => t == null);
            if (_despawned.Count == 0)
            {
                return SpawnNew(pos, rot);
            }
            Transform inst = _despawned[0];
            _despawned.RemoveAt(0);
            _spawned.Add(inst);
            inst.position = pos;
            inst.rotation = rot;
            inst.gameObject.SetActive(true);
            return inst;
        }

        internal void DespawnInstance(Transform instance)
        {
            _spawned.Remove(instance);
            _despawned.Add(instance);
            instance.gameObject.BroadcastMessage("OnDespawned", spawnPool, SendMessageOptions.DontRequireReceiver);
            instance.gameObject.SetActive(false);
        }

        private Transform SpawnNew(Vector3 pos, Quaternion rot)
        {
            GameObject go = (GameObject)Object.Instantiate(prefab.gameObject, pos, rot);
            Transform inst = go.transform;
            // Numbered as PoolManager does: "Name(Clone)001".
            inst.name += (totalCount + 1).ToString("#000");
            if (spawnPool != null && !spawnPool.dontReparent)
            {
                inst.parent = spawnPool.group;
            }
            _spawned.Add(inst);
            return inst;
        }
    }
}
