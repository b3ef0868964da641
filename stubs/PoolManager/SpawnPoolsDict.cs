// Stand-in for PoolManager's SpawnPoolsDict: the SpawnPools in the scene, by pool name.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public class SpawnPoolsDict
    {
        readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

        public SpawnPool this[string poolName] { get { return pools[poolName]; } }

        internal void Add(SpawnPool pool)
        {
            pools[pool.name] = pool;
        }

        // Destroys every pool with all its instances.
        public void DestroyAll()
        {
            foreach (SpawnPool pool in pools.Values) Object.Destroy(pool.gameObject);
            pools.Clear();
        }
    }
}
