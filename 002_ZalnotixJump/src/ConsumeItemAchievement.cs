/*
 * A tiered achievement that counts only events whose item Id equals its PI attribute; progress and
 * tier rewards are handled by Achievement.
 */
using System.Xml;
using UnityEngine;

public sealed class ConsumeItemAchievement : Achievement
{

    public ConsumeItemAchievement()
        : base()
    {
    }

    public int ItemId { get; set; }

    public override void SaveToXml(XmlNode node)
    {
        base.SaveToXml(node);
        node.AddAttribute("PI", ItemId);
    }

    public override void LoadFromXml(XmlNode node)
    {
        base.LoadFromXml(node);
        ItemId = node.GetAttribute("PI", 0);
    }

    public override void IncrementProgress(int param, int amount)
    {
        // Other item Ids leave progress unchanged.
        if (param == ItemId)
        {
            base.IncrementProgress(amount);
        }
    }
}
