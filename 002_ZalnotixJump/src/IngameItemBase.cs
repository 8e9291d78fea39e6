// IngameItemBase: the pickup behind a U3DIngameItem, with its linked object and what picking it up credits.
public abstract class IngameItemBase
{
    protected readonly U3DIngameItem U3DObject;
    readonly int layer;

    /// <summary>
    /// The linked object hangs under the item's transform; the item's own layer is kept for after
    /// the pickup flight.
    /// </summary>
    protected IngameItemBase(U3DIngameItem u3dItem, int linkedObjectId)
    {
        U3DObject = u3dItem;
        layer = u3dItem.gameObject.layer;
        LinkedObject = new FJObjectImpl(linkedObjectId);
        LinkedObject.SkeletonImpl.Root.Trans.parent = u3dItem.transform;
    }

    public FJObjectImpl LinkedObject { get; private set; }
    public bool Picked { get; set; }

    /// <summary>
    /// Items that must not be pooled (their look belongs to one pickup) are destroyed for real.
    /// </summary>
    public bool ForceDestroy { get; protected set; }

    public abstract void PickedUp();

    public int GetLayer()
    {
        return layer;
    }

    protected void AddPickUpParticle()
    {
        if (U3DObject.ParentPlatform)
            U3DObject.ParentPlatform.AddPickedUpParticle();
    }

    protected void AddNoPickUpParticle()
    {
        if (U3DObject.ParentPlatform)
            U3DObject.ParentPlatform.AddNoPickedUpParticle();
    }
}
