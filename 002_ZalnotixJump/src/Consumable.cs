// Consumable: a shop item bought in any number and used up, locked until its mission is completed.
using System;
using System.Xml;

/// <summary>
/// Its features (an "F" element, as a passive's) count for the round that uses it up.
/// </summary>
public class Consumable : Item, IFeatureProvider
{
    /// <summary>
    /// 0 means the item is never locked.
    /// </summary>
    public int MissionId { get; set; }

    public Feature[] Features { get; private set; }

    public Feature FindFeature(Items.Features type)
    {
        return Features == null ? null : Array.Find(Features, f => f.Type == type);
    }

    public override void LoadFromXml(XmlNode node)
    {
        base.LoadFromXml(node);
        MissionId = node.GetAttribute("MI", 0);
        XmlNode features = node["F"];
        if (features != null)
        {
            Features = new Feature[features.ChildNodes.Count];
            for (int i = 0; i < Features.Length; i++)
            {
                Features[i] = new Feature(Items.Features.Max, 0f);
                Features[i].LoadFromXml(features.ChildNodes[i]);
            }
        }
    }

    public override void SaveAsXml(XmlNode node)
    {
        base.SaveAsXml(node);
        node.AddAttribute("MI", MissionId, 0);
    }
}
