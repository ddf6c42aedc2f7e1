// Stand-in for PathologicalGames' PoolManager: named pools that reuse despawned instances of prefabs.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public static class PoolManager
	{
		public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
	}

	public sealed class SpawnPoolsDict
	{
		readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

		// A pool is made on first use, as an object of its own that is kept across loads.
		public SpawnPool this[string key]
		{
			get
			{
				if (pools.TryGetValue(key, out var pool) && pool != null) return pool;
				var go = new GameObject(key);
				Object.DontDestroyOnLoad(go);
				return pools[key] = go.AddComponent<SpawnPool>();
			}
		}
	}

	public sealed class SpawnPool : MonoBehaviour
	{
		readonly Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();
		readonly HashSet<Transform> spawned = new HashSet<Transform>();

		// Reuses a despawned instance of the prefab, or makes one; it comes back active, under the pool.
		public Transform Spawn(Transform prefab)
		{
			Transform inst = null;
			foreach (var pair in prefabOf)
				if (pair.Value == prefab && pair.Key != null && !spawned.Contains(pair.Key)) { inst = pair.Key; break; }
			if (inst == null) prefabOf[inst = Instantiate(prefab)] = prefab;
			spawned.Add(inst);
			inst.parent = transform;
			inst.gameObject.SetActive(true);
			return inst;
		}

		public bool IsSpawned(Transform instance) => spawned.Contains(instance);

		public void Despawn(Transform instance) => Despawn(instance, transform);
		public void Despawn(Transform instance, Transform parent)
		{
			if (!spawned.Remove(instance)) return;
			instance.gameObject.SetActive(false);
			instance.parent = parent;
		}

		public void DespawnToSelf(Transform instance) => Despawn(instance, transform);
		public void DespawnAll() { foreach (var t in new List<Transform>(spawned)) Despawn(t); }
		public void DespawnAllToSelf() => DespawnAll();
	}
}
