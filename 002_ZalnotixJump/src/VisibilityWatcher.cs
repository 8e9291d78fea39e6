// VisibilityWatcher: reports its renderer becoming visible or invisible to its Target.
using UnityEngine;

public class VisibilityWatcher : MonoBehaviour
{
    public IWatcher Target;

    /// <summary>
    /// When set, the watcher removes itself after reporting that it became invisible.
    /// </summary>
    public bool AutoDestroy;

    void OnBecameVisible()
    {
        Target.OnVisible(this);
    }

    void OnBecameInvisible()
    {
        Target.OnInvisible(this);

        if (AutoDestroy)
            Destroy(this);
    }
}
