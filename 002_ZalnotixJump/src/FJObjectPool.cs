/*
 * Pools object instances per object id. Push parks an instance disabled under a lazily created
 * holder, with no limit per id. Pop returns the oldest parked instance for that id, or a new one,
 * and enables it either way. Clear destroys everything parked.
 */
using System.Collections.Generic;
using UnityEngine;

public static class FJObjectPool {
	private static Dictionary<int, List<FJObjectImpl>> Pool = new Dictionary<int, List<FJObjectImpl>>();
	private static GameObject root;
	private static GameObject Root {
		get {
			if (!root) {
				root = new GameObject("ObjectPool");
				root.transform.position = new Vector3(-3000, 0, 0);
			}
			return root;
		}
	}

	public static void Push(FJObjectImpl obj) {
		// Skipped entirely when caching is off, leaving the object as it was.
		if (obj == null || ThemeStore.Shared.DisableCaches) {
			return;
		}
		List <FJObjectImpl> pool = null;
		if (!Pool.TryGetValue(obj.LinkedObjectId, out pool)) {
			Pool.Add(obj.LinkedObjectId, pool = new List<FJObjectImpl>());
		}

		obj.SkeletonImpl.Root.Trans.parent = Root.transform;
		obj.SkeletonImpl.Root.Trans.localPosition = Vector3.zero;
		obj.Disable();
		pool.Add(obj);
	}

	public static FJObjectImpl Pop(int id)
	{
		FJObjectImpl obj = null;
		List<FJObjectImpl> pool = null;
		if (!Pool.TryGetValue(id, out pool) || pool.Count == 0) {
			obj = new FJObjectImpl(id);
		} else {
			obj = pool[0];
			pool.RemoveAt(0);
		}

		obj.Enable();
		return obj;
	}

	public static void Clear() {
		foreach (var pool in Pool) {
			foreach (var obj in pool.Value) {
				obj.Destroy(true);
			}
		}
		Pool.Clear();
	}
}
