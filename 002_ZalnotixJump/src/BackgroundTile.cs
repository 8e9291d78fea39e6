// BackgroundTile: one pooled background row tile of BackgroundManager (its layer, height band, object or sprite, and the top of its row).
using UnityEngine;

public class BackgroundTile
{
    public BackgroundManager.eBGlayer layer;
    public BackgroundManager.eHeight height;
    public FJObjectImpl obj;
    public FJSpriteImpl sprite;
    public float topY;

    public BackgroundTile(BackgroundManager.eBGlayer layer, BackgroundManager.eHeight height, FJObjectImpl obj, float topY)
    {
        this.layer = layer;
        this.height = height;
        this.obj = obj;
        this.topY = topY;
    }

    public BackgroundTile(BackgroundManager.eBGlayer layer, BackgroundManager.eHeight height, FJSpriteImpl sprite, float topY)
    {
        this.layer = layer;
        this.height = height;
        this.sprite = sprite;
        this.topY = topY;
    }

    /// <summary>
    /// An object tile shrinks to nothing (placing it sets its scale again); a sprite tile keeps its
    /// prescale and only stops animating.
    /// </summary>
    public void Hide()
    {
        if (obj != null)
            obj.SkeletonImpl.Root.Trans.localScale = Vector3.zero;

        if (sprite != null)
            sprite.Disable();
    }
}
