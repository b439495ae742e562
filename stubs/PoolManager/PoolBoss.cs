// Stand-in for the PoolBoss pooling library: Spawn takes an inactive pooled copy of the prefab, or
// instantiates one, and places it under the parent; Despawn puts it back in the pool.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolBoss
    {
        static readonly Dictionary<Transform, List<Transform>> pools = new Dictionary<Transform, List<Transform>>();

        public static Transform Spawn(Transform prefab, Vector3 position, Quaternion rotation, Transform parent)
        {
            if (!pools.TryGetValue(prefab, out List<Transform> pool)) pools[prefab] = pool = new List<Transform>();
            pool.RemoveAll(t => !t.gameObject.inScene);
            Transform item = pool.Find(t => !t.gameObject.activeSelf);
            if (item == null)
            {
                item = Object.Instantiate(prefab);
                pool.Add(item);
            }
            item.SetParent(parent);
            item.position = position;
            item.rotation = rotation;
            item.gameObject.SetActive(true);
            return item;
        }

        public static void Despawn(Transform item)
        {
            item.gameObject.SetActive(false);
        }
    }
}
