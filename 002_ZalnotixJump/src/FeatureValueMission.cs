/*
 * A mission bound to one Items.Features value, stored as P, that accepts both increments and
 * absolute SetProgress values for that feature only.
 */
using System.Xml;
using UnityEngine;

public class FeatureValueMission : Mission
{

    public FeatureValueMission()
        : base()
    {
    }

    public Items.Features Feature { get; set; }

    public override void SaveToXml(XmlNode node)
    {
        base.SaveToXml(node);
        node.AddAttribute("P", Feature.ToString(), Items.Features.Max.ToString());
    }

    public override void LoadFromXml(XmlNode node)
    {
        base.LoadFromXml(node);
        Feature = (Items.Features)System.Enum.Parse(typeof(Items.Features), node.GetAttribute("P", Items.Features.Max.ToString()));
    }

    public override void IncrementProgress(Items.Features param, int amount)
    {
        if (param == Feature)
        {
            base.IncrementProgress(amount);
        }
    }

    public override void SetProgress(Items.Features param, int amount)
    {
        if (param == Feature)
        {
            // Goes through Mission.SetProgress, so a value counts only when it exceeds current
            // progress: setting 40 and then 30 keeps 40 if Goal allows it.
            base.SetProgress(amount);
        }
    }
}
