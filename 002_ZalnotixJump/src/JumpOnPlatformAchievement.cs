/*
 * A tiered achievement that counts jumps on one platform type, read from the P attribute with
 * Normal as the default.
 */
using System.Xml;

public sealed class JumpOnPlatformAchievement : Achievement
{

    public JumpOnPlatformAchievement()
        : base()
    {
    }

    public PlatformControllers PlatformType { get; set; }

    public override void LoadFromXml(XmlNode node)
    {
        base.LoadFromXml(node);
        PlatformType = (PlatformControllers)System.Enum.Parse(typeof(PlatformControllers), node.GetAttribute("P", PlatformControllers.Normal.ToString()));
    }

    public override void IncrementProgress(PlatformControllers param, int amount)
    {
        if (param == PlatformType)
        {
            base.IncrementProgress(amount);
        }
    }

    /// <summary>
    /// Empty, so completing a tier here refreshes no badge, unlocks nothing on Play Games and sends
    /// no analytics event.
    /// </summary>
    protected override void OnCompleted()
    {

    }

}
