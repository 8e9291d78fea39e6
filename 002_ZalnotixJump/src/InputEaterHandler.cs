// InputEaterHandler: hands out the one full-screen InputEater (Resources prefab "InputEater") that dims and blocks input behind popups.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stacked requesters share one eater: it sits behind the newest requester and goes back to the
/// previous one when that requester dies; it is destroyed when the last one dies.
/// </summary>
public sealed class InputEaterHandler
{
    private static InputEaterHandler instance;

    private readonly List<Transform> Parents = new List<Transform>();
    private GameObject prefab;

    public static InputEaterHandler Instance
    {
        get { return instance ?? (instance = new InputEaterHandler()); }
    }

    /// <summary>
    /// The eater now up, or null.
    /// </summary>
    public InputEater Actual { get; private set; }

    /// <summary>
    /// Returns the eater up, creating it when there is none, and puts it just behind parent.
    /// </summary>
    public InputEater RequestInputEaterBgr(Transform parent)
    {
        if (Actual == null)
        {
            if (prefab == null)
                prefab = Resources.Load("InputEater") as GameObject;

            InputEater eater = (Object.Instantiate(prefab) as GameObject).GetComponent<InputEater>();
            eater.OnDestroyed = delegate
            {
                if (Actual == eater)
                {
                    Actual = null;
                    Parents.Clear();
                }
            };
            Actual = eater;
            Parents.Clear();
        }

        Parents.Remove(parent);
        Parents.Add(parent);
        PlaceBehind(parent);
        return Actual;
    }

    /// <summary>
    /// Called when a requester goes away, so the eater is not destroyed with it.
    /// </summary>
    public void ParentDies(Transform parent)
    {
        Parents.Remove(parent);
        Parents.RemoveAll(p => !p);
        if (Actual == null)
            return;

        if (Parents.Count == 0)
        {
            Object.Destroy(Actual.gameObject);
            Actual = null;
        }
        else
        {
            PlaceBehind(Parents[Parents.Count - 1]);
        }
    }

    private void PlaceBehind(Transform parent)
    {
        Actual.transform.parent = parent;
        Actual.transform.localPosition = Vector3.forward;
    }
}
