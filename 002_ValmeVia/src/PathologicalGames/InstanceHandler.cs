using UnityEngine;

namespace PathologicalGames
{
    public static class InstanceHandler
    {
        public static InstantiateDelegate InstantiateDelegates;
        public static DestroyDelegate DestroyDelegates;

        // This is where we do the actually Instantiation/Creation of new copy of a prefab
        internal static GameObject InstantiatePrefab(GameObject prefab, Vector3 pos, Quaternion rot)
        {
            // An assigned delegate fully replaces Instantiate. If several are combined, they all
            // run, but only the last one's returned object is used.
            if (InstantiateDelegates != null)
                return InstantiateDelegates(prefab, pos, rot);
            else
                return (GameObject)GameObject.Instantiate(prefab, pos, rot);
        }

        // This is where we do the Destroy on instances when needed
        internal static void DestroyInstance(GameObject instance)
        {
            // An assigned delegate fully replaces Destroy, and every combined handler receives the
            // instance.
            if (DestroyDelegates != null)
                DestroyDelegates(instance);
            else
                GameObject.Destroy(instance);
        }

        public delegate GameObject InstantiateDelegate(GameObject prefab, Vector3 pos, Quaternion rot);
        public delegate void DestroyDelegate(GameObject instance);
    }

}
