/*
 * Keeps unused platforms in one list per controller type so they can be reused instead of
 * instantiated again. Push resets a platform, disables its collider, shrinks it to zero scale and
 * parks it under a root object far off to the side. Pop takes the oldest entry, restores collider
 * and scale, and reruns Start, or instantiates the prefab when the list is empty. Stats counts
 * only fresh instantiations, and DumpStats prints those counts.
 */
using UnityEngine;
using System.Collections.Generic;

public static class PlatformPool
{
    static Dictionary<byte, List<PlatformBase>> Pool = new Dictionary<byte, List<PlatformBase>>();

    static Dictionary<byte, int> Stats = new Dictionary<byte, int>();

    static GameObject Root { get; set;}

    public static PlatformBase Pop(PlatformBase prefab)
    {
        List<PlatformBase> list = null;

        if (!Pool.TryGetValue((byte)prefab.ControllerType, out list))
        {
            Pool.Add((byte)prefab.ControllerType, list = new List<PlatformBase>(Mathf.ClosestPowerOfTwo(PlatformControllerFactory.WarmupTable[(byte)prefab.ControllerType])));
        }

        PlatformBase platform = null;

        // Takes from the front and skips entries Unity reports as destroyed, such as platforms
        // under Root after Clear, until a live one or an empty list remains.
        while (list.Count > 0 && !platform)
        {
            platform = list[0];
            list.RemoveAt(0);
        }

        if (platform == null)
        {
            // A fresh copy runs Awake and Start itself, so the reuse setup below applies only to
            // pooled platforms.
            platform = Object.Instantiate(prefab) as PlatformBase;

            byte id = (byte)prefab.ControllerType;

            if (!Stats.ContainsKey(id))
            {
                Stats.Add(id, 1);
            }
            else
            {
                Stats[id]++;
            }
        }
        else
        {
            // Recicled is cleared before Start, which only registers for updates when the platform
            // is not recycled.
            platform.Recicled = false;
            platform.Collider.enabled = true;
            platform.Start();
            platform.Controller.PoppedOutFromStore(platform);
            platform.transform.localScale = Vector3.one;
        }

        return platform;
    }

    public static void Push(PlatformBase pf)
    {
        List<PlatformBase> list = null;

        if (!Pool.TryGetValue((byte)pf.ControllerType, out list))
        {
            Pool.Add((byte)pf.ControllerType, list = new List<PlatformBase>(Mathf.ClosestPowerOfTwo(PlatformControllerFactory.WarmupTable[(byte)pf.ControllerType])));
        }

        // Reset sets Recicled, so later DestroyPlatform calls on a pooled platform return at once.
        pf.Reset();

        if (!Root)
        {
            Root = new GameObject("PlatformPool");
            // Parked at x = 10000, away from the play area; the zero scale below also keeps it
            // hidden.
            Root.transform.position = new Vector3(10000, 0, 0);
        }

        pf.Collider.enabled = false;
        pf.Trans.parent = Root.transform;
        pf.Trans.localPosition = Vector3.zero;
        pf.Controller.PushedToStore(pf);
        
        pf.transform.localScale = Vector3.zero;
        
        list.Add(pf);
    }

    /// <summary>
    /// Destroys the root and every parked platform under it. The per-type lists are left as they
    /// are, and Pop skips their destroyed entries.
    /// </summary>
    public static void Clear()
    {
        if (Root)
            Object.Destroy(Root);
    }

    public static void DumpStats()
    {
        int count = 0;

        string dump = string.Empty;

        // Lists only the types that have been instantiated at least once, one line each, written
        // as name and count.
        for(int i = 0;i < (int)PlatformControllers.Max;i++)
        {
            if (Stats.TryGetValue((byte)i, out count))
            {
                dump += string.Format("{0}: {1}\n", (PlatformControllers)i, count);
            }
        }
        
        Debug.LogError(dump);
    }
}
