/*
 * A passive item that forms one level of an upgrade chain through Next and carries a feature
 * array. LoadFromXml fills TutorialText, Type, IsVisible and the features from attributes TT, PT
 * and V and the child F; SaveAsXml writes the same names. ItemStore links the chains after
 * loading.
 */
using System;
using System.Xml;

public class Passive : Item, IFeatureProvider
{
    private Feature[] features;

    public string TutorialText
    {
        get;
        set;
    }
    public bool IsVisible
    {
        get;
        set;
    }
    public Feature[] Features
    {
        get
        {
            return this.features;
        }
    }
    public PassiveTypes Type
    {
        get;
        set;
    }
    public Passive Next
    {
        get;
        set;
    }
    public override void Buy()
    {
        // Only a visible last level (one with no Next) counts toward the maximize missions. Every
        // purchase still goes through base.Buy.
        if(Next == null && IsVisible)
        switch(Type)
        {
            case PassiveTypes.FroggyUpgrade:
                MissionSystem.IncrementProgress(MissionTypes.MaximizeFroggyUpgrade, 1);
                break;
            case PassiveTypes.PowerUpgrade:
                MissionSystem.IncrementProgress(MissionTypes.MaximizePowerUpgrade, 1);
                break;
        }
        base.Buy();
    }
    public Feature FindFeature(Items.Features type)
    {
        // Returns the first feature of the given type, or null when none matches or no features
        // were loaded.
        if (this.features != null)
        {
            for (int i = 0; i < this.Features.Length; i++)
            {
                if (this.Features[i].Type == type)
                {
                    return this.Features[i];
                }
            }
        }
        return null;
    }
    public override void SaveAsXml(XmlNode node)
    {
        base.SaveAsXml(node);
        // The third argument of each AddAttribute call matches the default that LoadFromXml passes
        // for the same attribute.
        node.AddAttribute<string>("TT", TutorialText, "Empty");
        node.AddAttribute<byte>("PT", (byte)this.Type, 1);
        node.AddAttribute("V", this.IsVisible, true);
        if (this.Features != null && this.Features.Length > 0)
        {
            XmlElement parentNode = node.AddElement("F");
            for (byte i = 0; i < this.Features.Length; i++)
            {
                this.Features[i].SaveToXml(parentNode.AddElement("F"));
            }
        }
    }
    public override void LoadFromXml(XmlNode node)
    {
        base.LoadFromXml(node);
        TutorialText = node.GetAttribute("TT", "Empty");
        Type = (PassiveTypes)node.GetAttribute("PT", 1);
        IsVisible = node.GetAttribute("V", true);
        // Without an F child the features field is left as it was, which is null for a new
        // Passive.
        XmlNode featuresNode = node["F"];
        if (featuresNode != null)
        {
            this.features = new Feature[featuresNode.ChildNodes.Count];
            for (byte i = 0; i < featuresNode.ChildNodes.Count; i++)
            {
                XmlNode featureNode = featuresNode.ChildNodes[i];
                // Each array slot starts null, so a Feature object is created before it reads its
                // node.
                this.Features[i] = new Feature(Items.Features.Max, 0f);
                this.Features[i].LoadFromXml(featureNode);
            }
        }
    }
}
