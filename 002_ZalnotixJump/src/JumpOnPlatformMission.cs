/*
 * A mission that counts only jumps on its own platform type, stored by name as P and defaulting to
 * Normal.
 */
using System.Xml;

public class JumpOnPlatformMission : Mission
{
    public JumpOnPlatformMission()
        : base()
    {
    }

    public PlatformControllers PlatformType { get; set; }

    public override void SaveToXml(XmlNode node)
    {
        base.SaveToXml(node);
        node.AddAttribute("P", PlatformType.ToString(), PlatformControllers.Normal.ToString());
    }

    public override void LoadFromXml(XmlNode node)
    {
        base.LoadFromXml(node);
        PlatformType = (PlatformControllers)System.Enum.Parse(typeof(PlatformControllers), node.GetAttribute("P", PlatformControllers.Normal.ToString()));
    }

    public override void IncrementProgress(PlatformControllers param, int amount)
    {
        // Jumps on other platform types reach this mission through MissionSystem but are ignored
        // here.
        if (param == PlatformType)
        {
            base.IncrementProgress(amount);
        }
    }
}
