// BackgroundObjectLoader: builds queued FJ objects a few per frame, reports each one, then reports completion.
using System;
using System.Collections.Generic;

/// <summary>
/// Building starts on the frame after construction, so handlers and extra ids added right after
/// it are in time. An object whose ObjectLoaded handler answers true stays with the loader and is
/// parked in FJObjectPool for reuse; false hands it to the handler.
/// </summary>
public sealed class BackgroundObjectLoader : IUpdateable
{
    private const int ObjectsPerFrame = 2;

    private readonly Queue<int> Ids = new Queue<int>();

    public event Func<FJObjectImpl, bool> ObjectLoaded;
    public event Action Completed;

    public bool RegisteredForUpdate { get; set; }

    public BackgroundObjectLoader(int froggyObjectId, int startPlatformObjectId, int normalPlatformObjectId)
    {
        Add(new int[] { froggyObjectId, startPlatformObjectId, normalPlatformObjectId });
        UpdateManager.Register(this);
    }

    public void Add(int[] objectIds)
    {
        foreach (int id in objectIds)
            Ids.Enqueue(id);
    }

    public void Update(float currentTime, float dTime)
    {
        // An id is taken off the queue before building, so an id that fails to build is skipped
        // and the rest still load.
        for (int i = 0; i < ObjectsPerFrame && Ids.Count > 0; i++)
        {
            FJObjectImpl obj = new FJObjectImpl(Ids.Dequeue());
            if (ObjectLoaded == null || ObjectLoaded(obj))
                FJObjectPool.Push(obj);
        }

        if (Ids.Count == 0)
        {
            UpdateManager.Unregister(this);
            if (Completed != null)
                Completed();
        }
    }
}
