/*
 * A mission that counts only events for its own powerup type, saved by name as the P attribute.
 */
using System.Xml;

public class CollectPowerupMission : Mission
{

    public CollectPowerupMission()
        : base()
    {
    }

    public PowerupTypes PowerupType { get; set; }

    public override void SaveToXml(XmlNode node)
    {
        base.SaveToXml(node);
        node.AddAttribute("P", PowerupType.ToString(), PowerupTypes.Rocket.ToString());
    }

    public override void LoadFromXml(XmlNode node)
    {
        base.LoadFromXml(node);
        // Defaults to Rocket when P is absent, and unknown names make Enum.Parse throw.
        PowerupType = (PowerupTypes)System.Enum.Parse(typeof(PowerupTypes), node.GetAttribute("P", PowerupTypes.Rocket.ToString()));
    }

    public override void IncrementProgress(PowerupTypes param, int amount)
    {
        // Events for other powerup types are ignored.
        if (param == PowerupType)
        {
            base.IncrementProgress(amount);
        }
    }
}
