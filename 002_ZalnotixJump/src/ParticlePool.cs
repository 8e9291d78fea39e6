// ParticlePool: parked ParticleSystem copies per particle type and index, copied from the given prefab when none is free.
using System.Collections.Generic;
using UnityEngine;

public static class ParticlePool
{
    private static readonly Dictionary<int, List<ParticleSystem>> Pool = new Dictionary<int, List<ParticleSystem>>();
    private static GameObject root;

    /// <summary>
    /// A pooled copy is activated before it is returned; a null prefab with nothing pooled gives
    /// null.
    /// </summary>
    public static ParticleSystem Pop(ParticleTypes type, int index, ParticleSystem prefab)
    {
        List<ParticleSystem> list = GetList(type, index);
        ParticleSystem particle = null;

        // Copies destroyed with their scene are skipped.
        while (list.Count > 0 && !particle)
        {
            particle = list[list.Count - 1];
            list.RemoveAt(list.Count - 1);
        }

        if (particle)
        {
            particle.gameObject.SetActive(true);
            return particle;
        }

        return prefab ? Object.Instantiate(prefab) as ParticleSystem : null;
    }

    public static void Push(ParticleTypes type, int index, ParticleSystem particle)
    {
        if (!root)
        {
            root = new GameObject("ParticlePool");
        }

        particle.Stop();
        particle.transform.parent = root.transform;
        particle.gameObject.SetActive(false);
        GetList(type, index).Add(particle);
    }

    public static void Clear()
    {
        foreach (List<ParticleSystem> list in Pool.Values)
        {
            foreach (ParticleSystem particle in list)
            {
                if (particle)
                    Object.Destroy(particle.gameObject);
            }
        }
        Pool.Clear();
    }

    private static List<ParticleSystem> GetList(ParticleTypes type, int index)
    {
        int key = ((int)type << 8) | index;
        List<ParticleSystem> list;
        if (!Pool.TryGetValue(key, out list))
        {
            Pool.Add(key, list = new List<ParticleSystem>());
        }
        return list;
    }
}
