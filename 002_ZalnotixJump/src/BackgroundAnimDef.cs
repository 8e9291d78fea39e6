// BackgroundAnimDef: one animated background element of a theme, given by the objects it uses.
using System.Xml;

public class BackgroundAnimDef
{
    public int[] ObjectIds { get; private set; }

    /// <summary>
    /// C is the object count, I0.. the object ids.
    /// </summary>
    public void LoadFromXml(XmlNode node)
    {
        var count = node.GetAttribute("C", 0);
        ObjectIds = new int[count];
        for (int i = 0; i < count; ++i)
        {
            ObjectIds[i] = node.GetAttribute("I" + i, 0);
        }
    }
}
