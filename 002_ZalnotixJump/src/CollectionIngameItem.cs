// Collection piece pickup: a not yet collected piece of the current theme's collection puzzle, added to it when picked.
using System.Collections.Generic;

public sealed class CollectionIngameItem : IngameItemBase
{
    readonly int pieceId;

    public CollectionIngameItem(U3DIngameItem u3dItem) : this(u3dItem, PickPiece())
    {
    }

    CollectionIngameItem(U3DIngameItem u3dItem, int pieceId) : base(u3dItem, pieceId)
    {
        this.pieceId = pieceId;
        ForceDestroy = true;
    }

    /// <summary>
    /// The piece's object id is its collection id; only spawned while the collection has pieces
    /// left.
    /// </summary>
    static int PickPiece()
    {
        List<int> ids = Froggy.CurrentTheme.GetCollectableIds();
        return ids[UnityEngine.Random.Range(0, ids.Count)];
    }

    public override void PickedUp()
    {
        Froggy.CurrentTheme.AddCollectedItemId(pieceId);
        MissionSystem.IncrementProgress(MissionTypes.Collection, 1);

        SoundPlayer.Play("itempick");

        AddPickUpParticle();
        U3DObject.Destroy(ForceDestroy);
    }
}
