using System.Collections.Generic;
using UnityEngine;


namespace PathologicalGames
{
    /// <summary>
    /// Used mainly as a container for SpawnPools. This can be used as a 
    /// traditional static class for all common uses, but you can create 
    /// instances if you need separate object for some reason.
    /// </summary>
    public static class PoolManager
    {
        /// <summary>
        /// Dictionary with poolNames as the keys and :ref: PathologicalGames.SpawnPool as values.
        /// </summary>
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

}
