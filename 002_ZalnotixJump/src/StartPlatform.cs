// StartPlatform: the platform the character stands on in the menu; it gives the start jump during a round and shows the slot machine and free gem props in free play.
public class StartPlatform : NormalPlatform
{
    const string SlotMachineBone = "slotmachine";
    const string FreeGemBone = "freegem";

    public StartPlatform() : base(PlatformControllers.Start)
    {
    }

    protected override JumpModes Mode
    {
        get { return JumpModes.Start; }
    }

    /// <summary>
    /// In the menu the character stands on it without bouncing.
    /// </summary>
    protected override void Landed(PlatformBase platform)
    {
        if (Gamelogic.Instance.GameState == eGameState.Ingame)
            base.Landed(platform);
    }

    public static void AddSlotMachine(PlatformBase platform)
    {
        ShowProp(platform, SlotMachineBone, true);
    }

    public static void RemoveSlotMachine(PlatformBase platform)
    {
        ShowProp(platform, SlotMachineBone, false);
    }

    public static void AddFreeGem(PlatformBase platform)
    {
        ShowProp(platform, FreeGemBone, true);
    }

    public static void RemoveFreeGem(PlatformBase platform)
    {
        ShowProp(platform, FreeGemBone, false);
    }

    /// <summary>
    /// The props are bones of the start platform's object; an object without such a bone has
    /// nothing to show.
    /// </summary>
    static void ShowProp(PlatformBase platform, string boneName, bool show)
    {
        FJBoneImpl bone = platform.LinkedObject.SkeletonImpl.GetBoneByName(boneName);

        if (bone != null && bone.U3DObject)
            bone.U3DObject.SetActive(show);
    }
}
