/*
 * Recycles skeleton instances per skeleton id so they can be reused instead of rebuilt. Bury parks
 * a skeleton, disabled, under one shared holder object and files it in that id's list. Summon
 * hands back the most recently buried one for that id, re-enabled, or builds a new one. Purge and
 * PurgeBy destroy what is held, and Count and Dump report how many are waiting.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// skeleton recycler
/// </summary>
public static class FJGraveyard {
	/// <summary>
	/// A skeleton buried when its id's list already holds this many is purged instead of kept.
	/// </summary>
	private const int MAX_SKELETON_BY_ID = 16;

	private static Dictionary<int, List<FJSkeletonImpl>> Skeletons = new Dictionary<int, List<FJSkeletonImpl>> ();

	public static GameObject Graveyard {
		get;
		set;
	}

	/// <summary>
	/// Does nothing when the skeleton or its root transform is missing, or when ThemeStore turns
	/// caches off; the skeleton is then left as it was.
	/// </summary>
	public static void Bury(FJSkeletonImpl skeleton) {
		if (skeleton == null ||
		    skeleton.Root == null ||
		    skeleton.Root.Trans == null ||
		    ThemeStore.Shared.DisableCaches) {
			return;
		}
		List <FJSkeletonImpl> skeletonBuffer = null;
		if (!Skeletons.TryGetValue(skeleton.LinkedSkeletonId, out skeletonBuffer)) {
			Skeletons.Add(skeleton.LinkedSkeletonId, skeletonBuffer = new List<FJSkeletonImpl>(4));
		}

		if (skeletonBuffer.Count >= MAX_SKELETON_BY_ID) {
			skeleton.Purge();
		} else {
			skeletonBuffer.Add(skeleton);
			// Unity's destroyed-object check makes this true after Purge destroys the holder, so a
			// new holder is built even though the property still keeps the old reference.
			if (!Graveyard) {
				Graveyard = new GameObject("Graveyard");
				Graveyard.transform.position = new Vector3(7000, 0, 0);
			}
			skeleton.Root.Trans.parent = Graveyard.transform;
			skeleton.Root.Trans.localPosition = Vector3.zero;
			skeleton.Disable();
		}
	}

	public static FJSkeletonImpl Summon(int skeletonId) {
		List<FJSkeletonImpl> skeletons;
		if (!Skeletons.TryGetValue(skeletonId, out skeletons)) {
			return new FJSkeletonImpl(skeletonId);
		}

		FJSkeletonImpl skeleton = null;
		if (skeletons.Count > 0) {
			skeleton = skeletons[skeletons.Count - 1];
			skeleton.Enable();
			skeletons.RemoveAt(skeletons.Count - 1);
		} else {
			skeleton = new FJSkeletonImpl(skeletonId);
		}
		return skeleton;
	}

	public static void Purge() {
		foreach (var skeletons in Skeletons) {
			foreach (var skeleton in skeletons.Value) {
				skeleton.Purge();
			}
			skeletons.Value.Clear();
		}
		Skeletons.Clear();

		if (Graveyard) {
			Object.Destroy(Graveyard);
		}
	}

	public static void PurgeBy(int skeletonId) {
		List<FJSkeletonImpl> skeletons;
		if (!Skeletons.TryGetValue(skeletonId, out skeletons)) {
			return;
		}

		foreach (FJSkeletonImpl skeleton in skeletons) {
			skeleton.Purge();
		}

		skeletons.Clear();
		Skeletons.Remove(skeletonId);
	}

	public static int Count() {
		int count = 0;

		foreach (var skeletons in Skeletons) {
			count += skeletons.Value.Count;
		}

		return count;
	}

	public static void Dump() {
		StringBuilder sb = new StringBuilder("Graveyard: " + Skeletons.Count + "\n", Skeletons.Count + 1);
		int sum = 0;
		foreach (var skeletons in Skeletons) {
			sb.AppendFormat("{0}: {1}\n", skeletons.Key, skeletons.Value.Count);
			sum += skeletons.Value.Count;
		}

		sb.AppendFormat("Sum: {0}", sum);
		Debug.Log(sb.ToString());
	}
}
