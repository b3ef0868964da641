// Stand-in for PoolManager's SpawnPool: a scene object that spawns copies of its prefabs and keeps despawned ones for reuse.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public class SpawnPool : MonoBehaviour
    {
        // The prefabs it serves, spawned by their names.
        public List<GameObject> prefabs = new List<GameObject>();

        readonly List<Transform> spawned = new List<Transform>();
        readonly List<Transform> despawned = new List<Transform>();
        readonly Dictionary<Transform, GameObject> prefabOf = new Dictionary<Transform, GameObject>();

        // Registered in PoolManager.Pools under its object's name.
        void Awake() { PoolManager.Pools.Add(this); }

        // The despawned instances go with the pool; the spawned ones are destroyed wherever they are.
        void OnDestroy()
        {
            foreach (Transform instance in spawned)
                if (instance != null) InstanceHandler.DestroyInstance(instance.gameObject);
        }

        // Reuses a despawned instance of the prefab or makes a new one, and puts it, active, under parent.
        public Transform Spawn(string prefabName, Transform parent)
        {
            GameObject prefab = prefabs.Find(p => p.name == prefabName);
            Transform instance = despawned.Find(t => prefabOf[t] == prefab);
            if (instance != null)
            {
                despawned.Remove(instance);
            }
            else
            {
                instance = InstanceHandler.InstantiatePrefab(prefab, prefab.transform.position, prefab.transform.rotation).transform;
                prefabOf[instance] = prefab;
            }
            spawned.Add(instance);
            instance.SetParent(parent, false);
            instance.gameObject.SetActive(true);
            return instance;
        }

        // Deactivates a spawned instance and keeps it under the pool; an instance not spawned is left alone.
        public void Despawn(Transform instance)
        {
            if (!spawned.Remove(instance)) return;
            instance.gameObject.SetActive(false);
            instance.SetParent(transform, false);
            despawned.Add(instance);
        }

        public void DespawnAll()
        {
            spawned.RemoveAll(t => t == null);
            foreach (Transform instance in spawned.ToArray()) Despawn(instance);
        }
    }
}
