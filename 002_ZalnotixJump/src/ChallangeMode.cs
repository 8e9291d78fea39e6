// ChallangeMode: one challenge mode of a theme, open once its unlocking mission is completed.
using System.Xml;

public class ChallangeMode
{
    /// <summary>
    /// Id in MissionSystem.MissionsById; 0 means the mode is always open.
    /// </summary>
    public int UnlockMission { get; set; }

    public bool IsUnlocked()
    {
        if (UnlockMission == 0)
            return true;

        Mission mission;
        return MissionSystem.MissionsById.TryGetValue(UnlockMission, out mission) && mission.IsCompleted;
    }

    public void LoadFromXml(XmlNode node)
    {
        UnlockMission = node.GetAttribute("UM", 0);
    }
}
