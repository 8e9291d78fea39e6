/*
 * Holds one level segment: its vertical bounds, three goals with parameters, and a list of
 * PlatformData. Load reads the XML resource "Segments/<folder>/<name>" through XmlHelper, sets the
 * segment fields from the root "Segment" element, then hands each child node to LoadFromXml. Save
 * goes the other way, writing one "platform" element per entry through SaveToXml. BuildPattern
 * turns the loaded data into scene objects under a "Patterns" GameObject, and Clear destroys them.
 * BuildPattern must run before AddPlatform, because AddPlatform parents each clone under root.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml;

public class Pattern
{
    /// <summary>
    /// Integer division on save drops the remainder, so only even positions survive a round trip:
    /// posx 7 is written as 3 and read back as 6.
    /// </summary>
    public const int PATTERN_SIZE = 2;
    public string name;

	private int Id;
    public List<PlatformData> platforms;
    public int start;
    public int end;
    public float miny;
    public float maxy;

    /// <summary>
    /// Stays null until BuildPattern creates it.
    /// </summary>
    public GameObject root;
    /// <summary>
    /// Holds the clones made by AddPlatform, which Clear destroys and empties.
    /// </summary>
    public List<GameObject> platformObjects = new List<GameObject>();
	
	/// <summary>
	/// Has no initializer, so it starts as the enum's default value, whereas Load falls back to
	/// ReachTheTop.
	/// </summary>
	public eGoals firstGoal;
	public int firstGoalParam = 0;
	public eGoals secondGoal = eGoals.CollectAllCoins;
	public int secondGoalParam = 0;
	public eGoals thirdGoal = eGoals.TimeLimit;
	public int thirdGoalParam = 0;

    public Pattern( string name )
    {
        this.name = name;
        platforms = new List<PlatformData>();
    }

    /// <summary>
    /// count is not used, so the list starts empty and name stays null until the caller sets it, as
    /// Load does.
    /// </summary>
    public Pattern(int count)
    {
        platforms = new List<PlatformData>();
    }

    /// <summary>
    /// The third argument of each AddAttribute call matches the fallback that LoadFromXml passes
    /// for that attribute, so the two methods stay in step.
    /// </summary>
    public void SaveToXml(XmlNode node, PlatformData pd)
    {
        node.AddAttribute("type", (byte)pd.type);
        // Positions are stored divided by PATTERN_SIZE, which LoadFromXml multiplies back.
        node.AddAttribute("posx", pd.posx / PATTERN_SIZE);
        node.AddAttribute("posy", pd.posy / PATTERN_SIZE);
		node.AddAttribute("moveable", pd.moveable, false);
        node.AddAttribute("checkpoint", pd.checkpoint, false);
        // Speeds and start direction are written only for moveable platforms.
        if (pd.moveable)
        {
            node.AddAttribute("startDir", pd.startDir, 0);
            node.AddAttribute("minSpeed", pd.minSpeed);
            node.AddAttribute("maxSpeed", pd.maxSpeed);
        }

        node.AddAttribute("coin", pd.hasCoin, false);
        node.AddAttribute("itemSlot", pd.hasItemSlot, false);
        node.AddAttribute("itemType", pd.itemType.ToString(), IngameItemTypes.Max.ToString());
        node.AddAttribute("blinkTime", pd.blinkTime, 0f);
    }

    /// <summary>
    /// Builds one PlatformData from the attributes of node and appends it. It returns false and
    /// appends nothing when the platform is a near-duplicate.
    /// </summary>
    public bool LoadFromXml(XmlNode node)
    {
        PlatformData pData = new PlatformData();
        // The type is saved as a byte, so it is cast back through byte into the enum.
        pData.type = (PlatformControllers)(byte)node.GetAttribute("type", 0);
        pData.posx = node.GetAttribute("posx", 0)*PATTERN_SIZE;
        pData.posy = node.GetAttribute("posy", 0) * PATTERN_SIZE;
		pData.moveable = node.GetAttribute("moveable", false);
        pData.checkpoint = node.GetAttribute("checkpoint", false);

		// Read even for non-moveable platforms, which never have it written and so get 0.
		pData.startDir = node.GetAttribute("startDir", 0);
        if (pData.moveable)
        {
            // Both speeds are clamped to 50..500, so a stored 20 becomes 50 and 800 becomes 500.
            // When absent they default to 50 and 100. Non-moveable platforms keep 0.
            pData.minSpeed = Mathf.Clamp(node.GetAttribute("minSpeed", 50), 50f, 500f);
            pData.maxSpeed = Mathf.Clamp(node.GetAttribute("maxSpeed", 100), 50f, 500f);
        }

        pData.hasCoin = node.GetAttribute("coin", false);
        pData.hasItemSlot = node.GetAttribute("itemSlot", false);
        // Enum.Parse throws if the stored name is not a member of IngameItemTypes.
        pData.itemType = (IngameItemTypes)Enum.Parse(typeof(IngameItemTypes), node.GetAttribute("itemType", IngameItemTypes.Max.ToString()));
        pData.blinkTime = (float)node.GetAttribute("blinkTime", 0d);

        //Security check
        if (platforms.Count > 0)
        {
            // A platform within 5 units of the previous one on both axes is dropped and reported
            // as a duplicate. This check runs once a previous platform is held.
            if (Mathf.Abs(pData.posx - platforms[platforms.Count-1].posx) < 5 && Mathf.Abs(pData.posy - platforms[platforms.Count - 1].posy) < 5)
            {
                //this is dup platform
                return false;
            }
        }
        platforms.Add(pData);
        return true;
    }

    /// <summary>
    /// Returns null when the resource has no "Segment" root element.
    /// </summary>
    public static Pattern Load(string folder, string patternName)
    {
        Pattern pattern = null;

        XmlHelper.LoadResource((XmlDocument doc) => {
            XmlNode node = doc["Segment"];

            if (node != null) {
                pattern = new Pattern(node.ChildNodes.Count);

                pattern.name = patternName;
                pattern.start = node.GetAttribute( "start", 0 );
                pattern.end = node.GetAttribute( "end", 0 );
                pattern.miny = node.GetAttribute( "miny", 0 );
                pattern.maxy = node.GetAttribute( "maxy", 0 );
				pattern.firstGoal = (eGoals)Enum.Parse( typeof( eGoals ), node.GetAttribute( "goal1", eGoals.ReachTheTop.ToString() ) );
				pattern.firstGoalParam = node.GetAttribute("goal1P", 0);
				pattern.secondGoal = (eGoals)Enum.Parse( typeof( eGoals ), node.GetAttribute( "goal2", eGoals.CollectAllCoins.ToString() ) );
				pattern.secondGoalParam = node.GetAttribute("goal2P", 0);
				pattern.thirdGoal = (eGoals)Enum.Parse( typeof( eGoals ), node.GetAttribute( "goal3", eGoals.TimeLimit.ToString() ) );
				pattern.thirdGoalParam = node.GetAttribute("goal3P", 0);

                // The warning reports i+1, the 1-based position of the rejected child.
                for (int i = 0; i < node.ChildNodes.Count; ++i) {
                    if (pattern.LoadFromXml(node.ChildNodes[i]) == false) {
                        Debug.LogWarning("Duplicaded platform! Segments/" + folder + "/" + patternName + " " + (i + 1));
                    }
                }
			}
        }, "Segments/" + folder + "/" + patternName);

        return pattern;
    }
   
    /// <summary>
    /// Returns false only for a null pattern. Otherwise it returns true without checking the result
    /// of XmlHelper.SaveResource.
    /// </summary>
    public static bool Save(Pattern pattern, string filePath)
    {
        if( pattern == null )
        {
            Debug.LogError("Save NULL pattern!");
            return false;
        }

        XmlHelper.SaveResource( (XmlDocument doc) => {
            XmlNode patternNode = doc.AddElement("Segment");

            patternNode.AddAttribute("start", pattern.start, 0);
            patternNode.AddAttribute("end", pattern.end, 0);
            patternNode.AddAttribute("miny", pattern.miny, 0f);
            patternNode.AddAttribute("maxy", pattern.maxy, 0f);
			patternNode.AddAttribute("goal1", pattern.firstGoal.ToString(), eGoals.ReachTheTop.ToString() );
			patternNode.AddAttribute("goal1P", pattern.firstGoalParam, 0 );
			patternNode.AddAttribute("goal2", pattern.secondGoal.ToString(), eGoals.CollectAllCoins.ToString() );
			patternNode.AddAttribute("goal2P", pattern.secondGoalParam, 0 );
			patternNode.AddAttribute("goal3", pattern.thirdGoal.ToString(), eGoals.TimeLimit.ToString() );
			patternNode.AddAttribute("goal3P", pattern.thirdGoalParam, 0 );

            Debug.Log(String.Format("Saving {0}. ({1} platforms)", filePath, pattern.platforms.Count));
            for (int i = 0; i < pattern.platforms.Count; ++i) {
                XmlNode platformNode = patternNode.AddElement( "platform" );
                pattern.SaveToXml( platformNode, pattern.platforms[i]);
            }

        }, filePath);

        return true;
    }

    public void BuildPattern()
    {
        root = new GameObject(name);
		// GameObject.Find returns null when no "Patterns" object exists, and reading transform on
		// it then throws.
		root.transform.parent = GameObject.Find("Patterns").transform;

        Debug.Log("BuildPattern");

        // Calling this again makes a new root without destroying the old clones.
        foreach (PlatformData pd in platforms)
        {
            AddPlatform(pd);
        }
    }

    public void AddPlatform(PlatformData platformData)
    {
        // Looks up the prefab for this platform type, then clones it.
        PlatformBase p = PatternEditor.PlatformTypes.GetPlatform(platformData.type);

        p = GameObject.Instantiate(p) as PlatformBase;
        // Links the data back to its scene instance.
        platformData.linkedPlatform = p;

        p.Trans.position = new Vector3(platformData.posx, platformData.posy, 0f);
        p.Trans.parent = root.transform;
        platformObjects.Add(p.gameObject);
    }
    public void RemovePlatform(PlatformBase platformBase)
    {
    }

    /// <summary>
    /// Uses DestroyImmediate, which also works in edit mode. root and each data's linkedPlatform
    /// are left as they are.
    /// </summary>
    public void Clear()
    {
        for (int i = 0; i < platformObjects.Count; ++i)
        {
            GameObject.DestroyImmediate(platformObjects[i]);
        }
        platformObjects.Clear();
    }

    public void MovePlatform()
    {

    }

    public void OnDrawGizmos()
    {
        // Draws the named icon at the world origin.
        Gizmos.DrawIcon(Vector3.zero, "Light Gizmo.tiff", true);
    }
}
