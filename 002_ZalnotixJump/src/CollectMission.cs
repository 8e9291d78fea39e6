/*
 * A mission that counts only collect events for its one ResourceTypes value, stored by name as the
 * P attribute.
 */
using System.Xml;

public class CollectMission : Mission
{

    public CollectMission()
        : base()
    {
    }

    ResourceTypes Param { get; set; }

    public override void SaveToXml(XmlNode node)
    {
        base.SaveToXml(node);
        node.AddAttribute("P", Param.ToString(), ResourceTypes.Coin.ToString());
    }

    public override void LoadFromXml(XmlNode node)
    {
        base.LoadFromXml(node);
        // A missing P gives Coin, and a name that is not a ResourceTypes member makes Enum.Parse
        // throw.
        Param = (ResourceTypes)System.Enum.Parse(typeof(ResourceTypes), node.GetAttribute("P", ResourceTypes.Coin.ToString()));
    }

    public override void IncrementProgress(ResourceTypes param, int amount)
    {
        if (param == Param)
        {
            base.IncrementProgress(amount);
        }
    }
}
