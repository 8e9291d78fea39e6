// Feature: one Items.Features type with its value, as a passive item grants it.
using System;
using System.Globalization;
using System.Xml;

public class Feature
{
    public Feature(Items.Features type, float value)
    {
        Type = type;
        Value = value;
    }

    public Items.Features Type { get; set; }
    public float Value { get; set; }

    /// <summary>
    /// T is the Items.Features name, V the value in invariant culture (0 when absent).
    /// </summary>
    public void LoadFromXml(XmlNode node)
    {
        Type = (Items.Features)Enum.Parse(typeof(Items.Features), node.GetAttribute("T", Items.Features.Max.ToString()));
        Value = (float)node.GetAttribute("V", 0d);
    }

    public void SaveToXml(XmlNode node)
    {
        node.AddAttribute("T", Type.ToString());
        if (Value != 0f)
            node.AddAttribute("V", Value.ToString(CultureInfo.InvariantCulture));
    }
}
