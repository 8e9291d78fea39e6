// Theme resource pickup: one unit of the current theme's resource, with the theme's own object and pickup sound.
public sealed class ThemeResourceIngameItem : IngameItemBase
{
    public ThemeResourceIngameItem(U3DIngameItem u3dItem) : base(u3dItem, Froggy.CurrentTheme.ResourceObjectId)
    {
    }

    public override void PickedUp()
    {
        Froggy.AddThemeResource(Froggy.CurrentTheme.Id, 1);
        MissionSystem.IncrementProgress(MissionTypes.CollectThemeResource, Froggy.CurrentTheme.Id, 1);
        MissionSystem.IncrementProgress(MissionTypes.Collect, ResourceTypes.ThemeResource, 1);

        if (!string.IsNullOrEmpty(Froggy.CurrentTheme.ResourcePickUpSound))
            SoundPlayer.Play(Froggy.CurrentTheme.ResourcePickUpSound);

        AddPickUpParticle();
        U3DObject.Destroy();
    }
}
