namespace OracleUtility
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Reuses tiles: Despawn puts an object back for its prefab, and the next Spawn of that prefab
    /// hands it out again instead of making a new copy.
    /// </summary>
    public static class ObjectPooling
    {
        // the prefab each spawned object was copied from
        static readonly Dictionary<GameObject, GameObject> prefabs = new Dictionary<GameObject, GameObject>();
        // the despawned objects of each prefab, waiting for its next Spawn
        static readonly Dictionary<GameObject, Stack<GameObject>> pools = new Dictionary<GameObject, Stack<GameObject>>();

        public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
        {
            GameObject obj;
            if (pools.TryGetValue(prefab, out Stack<GameObject> pool) && pool.Count > 0)
            {
                obj = pool.Pop();
                obj.transform.position = position;
                obj.transform.rotation = rotation;
            }
            else
            {
                obj = Object.Instantiate(prefab, position, rotation);
                prefabs[obj] = prefab;
            }
            obj.SetActive(true);
            return obj;
        }

        public static void Despawn(GameObject obj)
        {
            obj.SetActive(false);
            GameObject prefab = prefabs[obj];
            if (!pools.ContainsKey(prefab))
            {
                pools[prefab] = new Stack<GameObject>();
            }
            pools[prefab].Push(obj);
        }
    }
}
