// Consumable: a shop item bought in any number and used up, locked until its mission is completed.
using System.Xml;

public class Consumable : Item
{
    /// <summary>
    /// 0 means the item is never locked.
    /// </summary>
    public int MissionId { get; set; }

    public override void LoadFromXml(XmlNode node)
    {
        base.LoadFromXml(node);
        MissionId = node.GetAttribute("MI", 0);
    }

    public override void SaveAsXml(XmlNode node)
    {
        base.SaveAsXml(node);
        node.AddAttribute("MI", MissionId, 0);
    }
}
