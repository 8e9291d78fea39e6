/*
 * Holds one game theme's fixed definition, which LoadFromXml reads from XML. It also holds the
 * player's progress in that theme, which SaveUserDataToXml writes and MergeUserDataFromXml reads
 * back. LoadFromXml only records particle resource paths per platform type, so LoadResources must
 * run afterwards to load them as ParticleSystem objects. UnloadResources destroys those objects
 * and unloads the theme's asset bundle. Collection progress is a growing array of collected ids
 * for the current collection. Once that array reaches MaxCollectionItems, FinishCurrentCollection
 * moves to the next collection, clears the array and awards gems.
 */
using System;
using System.Collections.Generic;
using System.Xml;

public sealed class Theme
{
	public const byte Max = 5;
	/// <summary>
	/// Number of collected ids that marks a collection complete; it is compared with the collected
	/// array's length, not with the size of the collection definition.
	/// </summary>
	public const byte MaxCollectionItems = 8;

	private int[] missionsToUnlock;

	public Theme()
	{
		Name = string.Empty;
		// Two slots, which LoadFromXml fills in the order of the CH children and GetChallange
		// reads by mode value minus one.
		Challenges = new ChallangeMode[2];
		// Each per-platform array is indexed by the platform type number read in LoadFromXml, so
		// all of them share the length PlatformControllers.Max.
		PlatformObjectMapping = new int[(int)PlatformControllers.Max];
		PlatformJumpSoundMapping = new string[(int)PlatformControllers.Max];
		PermaParticlesMapping = new UnityEngine.ParticleSystem[(int)PlatformControllers.Max];
		PermaParticlePaths = new string[(int)PlatformControllers.Max];
		JumpParticlesMapping = new UnityEngine.ParticleSystem[(int)PlatformControllers.Max];
		JumpParticlePaths = new string[(int)PlatformControllers.Max];
		DestroyParticlesMapping = new UnityEngine.ParticleSystem[(int)PlatformControllers.Max];
		DestroyParticlePaths = new string[(int)PlatformControllers.Max];
		// Three slots by default; LoadFromXml replaces the outer array only when the XML announces
		// more types than it holds.
		AnimDefs = new BackgroundAnimDef[3][];
		BundleName = string.Empty;
		GUIPrefabName = string.Empty;
	}

	public Theme(ThemeIds id) : this()
	{
		Id = id;
	}

	public Theme(ThemeIds id, string name) : this(id)
	{
		Name = name;
	}

	public ThemeIds Id { get; set; }
	public string Name { get; set; }

	public int FroggyObjectId { get; set; }
	public int ResourceObjectId { get; set; }
	public string ResourcePickUpSound { get; set; }
	
	/// <summary>
	/// All collection item ids available per definition
	/// </summary>
	public int[][] CollectionItemIds { get; private set; }
	/// <summary>
	/// Missions required to be completed to unlock this theme
	/// </summary>
	public int[] MissionsToUnlock { get { return this.missionsToUnlock; } }
	public ChallangeMode[] Challenges { get; private set; }
	
	public int[] PlatformObjectMapping { get; set; }
	public string[] PlatformJumpSoundMapping { get; set; }
	
	public UnityEngine.ParticleSystem[] PermaParticlesMapping { get; set; }
	/// <summary>
	/// Private and filled only by LoadFromXml; LoadResources loads each path into
	/// PermaParticlesMapping at the same index.
	/// </summary>
	private string[] PermaParticlePaths { get; set; }
	
	public UnityEngine.ParticleSystem[] JumpParticlesMapping { get; set; }
	private string[] JumpParticlePaths { get; set; }
	
	public UnityEngine.ParticleSystem[] DestroyParticlesMapping { get; set; }
	private string[] DestroyParticlePaths { get; set; }

	public int BackgroundDistanceDOF { get; set; }
	public int BackgroundDistanceMain { get; set; }
	public int BackgroundDistancePattern { get; set; }
	public int BackgroundDistanceColor { get; set; }
	public int BackgroundDistanceMax { get; set; }
	public int BackgroundStart { get; set; }
	public int BackgroundMainFinish { get; set; }
	public int BackgroundEnd { get; set; }
	public int HeightLow { get; set; }
	public int HeightMid { get; set; }
	public int HeightHigh { get; set; }
	public int WormHoleDOF { get; set; }
	public int WormHoleMain { get; set; }
	public int WormHoleMainBottom { get; set; }
	public int WormHoleMainTop { get; set; }
	public int WormHolePattern { get; set; }
	public int WormHoleColor { get; set; }
	public int[][] DOFs { get; set; }
	public int[][] Mains { get; set; }
	public int[][] Patterns { get; set; }
	public int[][] Colors { get; set; }
	public int EndScreenColor { get; set; }

	private int[] preloadObjectIds;
	/// <summary>
	/// All objects that need to be preloaded before entering theme scene
	/// </summary>
	public int[] PreloadObjectIds { get{return preloadObjectIds;} }
	
	public string BundleName { get; set; }
	public string GUIPrefabName { get; set; }

	private BackgroundAnimDef[][] animDefs;
	public BackgroundAnimDef[][] AnimDefs { get{return animDefs;} private set{animDefs=value;} }

	public ChallangeModes CurrentMode { get; set; }
	public ProtectedInt Resources { get; set; }

	/// <summary>
	/// Null until the first item is collected and again after FinishCurrentCollection; otherwise it
	/// grows by one element per AddCollectedItemId call.
	/// </summary>
	private int[] collectedCollectionItemIds;
	public int[] CollectedCollectionItemIds { get { return this.collectedCollectionItemIds; } }
	/// <summary>
	/// Index into CollectionItemIds of the collection currently being gathered; it is restored from
	/// user data and advanced cyclically.
	/// </summary>
	public int CurrentCollectionIdx { get; private set; }

	/// <summary>
	/// Maps a mode to its slot by subtracting one, so mode value 1 reads Challenges[0] and value 2
	/// reads Challenges[1].
	/// </summary>
	public ChallangeMode GetChallange(ChallangeModes mode)
	{
		return Challenges[((byte)mode) - 1];
	}

	/// <summary>
	/// Completion is judged by count alone: eight entries in the collected array, whatever their
	/// values.
	/// </summary>
	public bool IsCollectionCompleted()
	{
		return CollectedCollectionItemIds != null && CollectedCollectionItemIds.Length == MaxCollectionItems;
	}

	/// <summary>
	/// Returns the ids of the current collection not yet collected. With nothing collected it
	/// copies the whole definition, and with eight collected it returns an empty list; otherwise it
	/// filters. Example: definition {3,5,7} with collected {5} gives {3,7}.
	/// </summary>
	public List<int> GetCollectableIds()
	{
		if (CollectedCollectionItemIds == null)
		{
			return new List<int>(CollectionItemIds[CurrentCollectionIdx]);
		}
		
		var res = new List<int>(MaxCollectionItems);
		if (CollectedCollectionItemIds.Length == MaxCollectionItems)
		{
			return res;
		}
		
		for (int i = 0; i < CollectionItemIds[CurrentCollectionIdx].Length; ++i)
		{
			// Searches the collected array linearly for each defined id, so the cost grows with
			// both lengths.
			if (Array.FindIndex(CollectedCollectionItemIds, (id) => id == CollectionItemIds[CurrentCollectionIdx][i]) == -1)
			{
				res.Add(CollectionItemIds[CurrentCollectionIdx][i]);
			}
		}

		return res;
	}

	/// <summary>
	/// Appends id by resizing the array one element larger on each call, with no check for
	/// duplicates. When the eighth id arrives, the array is sorted and an analytics event is sent
	/// with the current theme's name.
	/// </summary>
	public void AddCollectedItemId(int id)
	{
		if (CollectedCollectionItemIds == null)
		{
			this.collectedCollectionItemIds = new int[1];
		}
		else
		{
			Array.Resize(ref this.collectedCollectionItemIds, CollectedCollectionItemIds.Length + 1);
		}

		CollectedCollectionItemIds[CollectedCollectionItemIds.Length - 1] = id;

		if (CollectedCollectionItemIds.Length == MaxCollectionItems)
		{
			Array.Sort(CollectedCollectionItemIds);
			GA_Froggy.TrackEvent(GA_Froggy.Category.Puzzle, GA_Froggy.Action.HaveAll, Froggy.CurrentTheme.Name);
		}
	}

	/// <summary>
	/// Does nothing until the collection is complete. It then advances the index and wraps: with
	/// three collections, index 2 becomes 3 % 3 = 0. The collected array is reset to null and 20
	/// gems are added.
	/// </summary>
	public void FinishCurrentCollection()
	{
		if (!IsCollectionCompleted())
		{
			return;
		}
		this.CurrentCollectionIdx = ++this.CurrentCollectionIdx % CollectionItemIds.Length;
		this.collectedCollectionItemIds = null;
		Froggy.Gems += 20;
	}

	public bool IsUnlocked() 
	{
		return true;
	}

	/// <summary>
	/// Reads the definition from node's attributes and child elements. A missing attribute yields
	/// the given default, and a missing child element leaves the related member as it was.
	/// </summary>
	public void LoadFromXml(XmlNode node)
	{
		// The theme id is read as a byte with default 1; ThemeStore uses it as the theme's slot
		// index.
		Id = (ThemeIds)node.GetAttribute_b("I", 1);
		Name = node.GetAttribute("N", string.Empty);
		FroggyObjectId = node.GetAttribute("FOI", 0);
		ResourceObjectId = node.GetAttribute("ROI", 0);
		ResourcePickUpSound = node.GetAttribute("RPUS", string.Empty);
		BackgroundDistanceDOF = node.GetAttribute("BDD", 0);
		BackgroundDistanceMain = node.GetAttribute("BDM", 0);
		BackgroundDistancePattern = node.GetAttribute("BDP", 0);
		BackgroundDistanceColor = node.GetAttribute("BDC", 0);
		BackgroundDistanceMax = node.GetAttribute("BDMM", 0);
		BackgroundStart = node.GetAttribute("BS", 0);
		BackgroundMainFinish = node.GetAttribute("BMF", 0);
		BackgroundEnd = node.GetAttribute("BE", 0);
		HeightLow = node.GetAttribute("HL", 0);
		HeightMid = node.GetAttribute("HM", 0);
		HeightHigh = node.GetAttribute("HH", 0);
		WormHoleDOF = node.GetAttribute("WD", 0);
		WormHoleMain = node.GetAttribute("WM", 0);
		WormHoleMainBottom = node.GetAttribute("WMB", 0);
		WormHoleMainTop = node.GetAttribute("WMT", 0);
		WormHolePattern = node.GetAttribute("WP", 0);
		WormHoleColor = node.GetAttribute("WC", 0);
		BundleName = node.GetAttribute("BN", string.Empty);
		GUIPrefabName = node.GetAttribute("GPN", string.Empty);
		EndScreenColor = node.GetAttribute("ESC", 0);
		
		// Each CH child becomes the next Challenges entry, and that array holds two, so CH is
		// expected to have at most two children.
		var modes = node["CH"];
		if (modes != null)
		{
			int i = 0;
			foreach (XmlNode modeNode in modes)
			{
				ChallangeMode mode = new ChallangeMode();
				mode.LoadFromXml(modeNode);
				Challenges[i++] = mode;
			}
		}
		
		var collectionItemNode = node["CII"];
		if (collectionItemNode != null)
		{
			// C gives the number of collections. Child i supplies collection i, with its own C
			// item count and attributes I0, I1 and onward.
			var collectionCount = collectionItemNode.GetAttribute("C", 0);
			this.CollectionItemIds = new int[collectionCount][];
			
			for (int i = 0; i < collectionCount; ++i)
			{
				var collectionNode = collectionItemNode.ChildNodes[i];
				var itemCount = collectionNode.GetAttribute("C", 0);
				
				CollectionItemIds[i] = new int[itemCount];
				for (int j = 0; j < itemCount; ++j)
				{
					CollectionItemIds[i][j] = collectionNode.GetAttribute("I" + j, 0);
				}
			}
		}
		
		var missionsToUnlockNode = node["UM"];
		if (missionsToUnlockNode != null)
		{
			this.missionsToUnlock = new int[missionsToUnlockNode.ChildNodes.Count];
			for (int i = 0; i < this.missionsToUnlock.Length; ++i)
			{
				MissionsToUnlock[i] = missionsToUnlockNode.ChildNodes[i].GetAttribute("I", 0);
			}
		}
		
		var platformMapping = node["OM"];
		if (platformMapping != null)
		{
			foreach (XmlNode mapping in platformMapping.ChildNodes)
			{
				// N selects the platform type, and so the index into all five per-platform arrays;
				// types not listed keep 0 or null entries.
				var type = mapping.GetAttribute_b("N", 0);
				PlatformObjectMapping[type] = mapping.GetAttribute("O", 0);
				PlatformJumpSoundMapping[type] = mapping.GetAttribute("JS", string.Empty);
				PermaParticlePaths[type] = mapping.GetAttribute("P", string.Empty);
				JumpParticlePaths[type] = mapping.GetAttribute("J", string.Empty);
				DestroyParticlePaths[type] = mapping.GetAttribute("D", string.Empty);
			}
		}

		XmlElement DOFsNode = node["Ds"];
		XmlNode groupNode = DOFsNode;
		// Each group gets five rows only when its element exists; otherwise DOFs, Mains, Patterns
		// or Colors stay as they were.
		if (DOFsNode != null) LoadRows(groupNode, DOFs = new int[5][]);
		groupNode = node["Ms"];
		if (groupNode != null) LoadRows(groupNode, Mains = new int[5][]);
		groupNode = node["Ps"];
		if (groupNode != null) LoadRows(groupNode, Patterns = new int[5][]);
		groupNode = node["Cs"];
		if (groupNode != null) LoadRows(groupNode, Colors = new int[5][]);
		
		var preloadNode = node["PN"];
		if (preloadNode != null)
		{
			// C gives the count, and attributes N0 to N(C-1) give the object ids.
			var count = preloadNode.GetAttribute("C", 0);
			this.preloadObjectIds = new int[count];
			for (int i = 0; i < count; ++i)
			{
				this.preloadObjectIds[i] = preloadNode.GetAttribute("N" + i, 0);
			}
		}

		var animDefsNode = node["AD"];
		if (animDefsNode != null)
		{
			var count = animDefsNode.GetAttribute("C", 0);
			// The existing array is kept when it already has room for count types, so slots not
			// named in this XML keep their earlier contents.
			if (AnimDefs == null || AnimDefs.Length < count)
			{
				AnimDefs = new BackgroundAnimDef[count][];
			}
			for (int i = 0; i < count; ++i)
			{
				var typeNode = animDefsNode.ChildNodes[i];
				var cnt = typeNode.GetAttribute("C", 0);
				if (cnt > 0)
				{
					var idx = typeNode.GetAttribute("I", 0);
					AnimDefs[idx] = new BackgroundAnimDef[cnt];
					for (int j = 0; j < cnt; ++j)
					{
						var defNode = typeNode.ChildNodes[j];
						if (defNode != null)
						{
							AnimDefs[idx][j] = new BackgroundAnimDef();
							AnimDefs[idx][j].LoadFromXml(defNode);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Fills up to five rows from node's child elements N0 to N4, and an absent child leaves its
	/// row null. Each row has a C count and attributes from N0 on; for example, C=2, N0=4, N1=9
	/// gives {4, 9}.
	/// </summary>
	void LoadRows(System.Xml.XmlNode node, int[][] rows)
	{
		for (int i = 0; i < 5; ++i)
		{
			var rowNode = node["N" + i];
			if (rowNode != null)
			{
				int count = rowNode.GetAttribute("C", 0);
				rows[i] = new int[count];
				for (int j = 0; j < count; ++j)
				{
					rows[i][j] = rowNode.GetAttribute("N" + j, 0);
				}
			}
		}
	}

	/// <summary>
	/// Writes only player progress: id, current mode, resources and collection index. When any
	/// collected ids exist, it also writes them as a CCII child with a C count and attributes I0,
	/// I1 and onward.
	/// </summary>
	public void SaveUserDataToXml(XmlNode node)
	{
		node.AddAttribute("Id", (byte)Id, 1);
		node.AddAttribute("CM", (byte)CurrentMode, 0);
		node.AddAttribute("R", Resources, 0);
		node.AddAttribute("CCI", CurrentCollectionIdx, 0);

		if (CollectedCollectionItemIds != null && CollectedCollectionItemIds.Length > 0)
		{
			XmlNode ccii = node.AddElement("CCII");
			
			ccii.AddAttribute("C", CollectedCollectionItemIds.Length, 0);
			for (int i = 0; i < CollectedCollectionItemIds.Length; ++i)
			{
				ccii.AddAttribute("I" + i, CollectedCollectionItemIds[i], 0);
			}
		}
	}

	/// <summary>
	/// Reverses SaveUserDataToXml except for Id, which the caller uses to pick this theme.
	/// Collected ids are sorted after reading, and when CCII is absent or has a count of 0 the
	/// previous collected array stays.
	/// </summary>
	public void MergeUserDataFromXml(XmlNode node)
	{
		CurrentMode = (ChallangeModes)node.GetAttribute("CM", 0);
		Resources = node.GetAttribute("R", 0);
		CurrentCollectionIdx = node.GetAttribute("CCI", 0);
		
		var collectedNode = node["CCII"];
		if (collectedNode != null)
		{
			var count = collectedNode.GetAttribute("C", 0);
			if (count > 0)
			{
				this.collectedCollectionItemIds = new int[count];
				for (int i = 0; i < count; ++i)
				{
					this.collectedCollectionItemIds[i] = collectedNode.GetAttribute("I" + i, 0);
				}
				Array.Sort(CollectedCollectionItemIds);
			}
		}
	}

	/// <summary>
	/// Must follow LoadFromXml, which supplies the paths; each type's ParticleSystem is loaded from
	/// Unity Resources into the matching mapping slot.
	/// </summary>
	public void LoadResources()
	{
		LoadParticles(PermaParticlePaths, PermaParticlesMapping);
		LoadParticles(JumpParticlePaths, JumpParticlesMapping);
		LoadParticles(DestroyParticlePaths, DestroyParticlesMapping);
	}

	/// <summary>
	/// Destroys the loaded particle systems, then unloads the named bundle through
	/// ObjectStore.BundleLoader when BundleName is not empty.
	/// </summary>
	public void UnloadResources()
	{
		UnloadParticles(PermaParticlesMapping);
		UnloadParticles(JumpParticlesMapping);
		UnloadParticles(DestroyParticlesMapping);
		
		if (!string.IsNullOrEmpty(BundleName))
		{
			ObjectStore.BundleLoader.Unload(BundleName);
		}
	}

	/// <summary>
	/// paths and particles are parallel arrays; the loop runs over paths, so particles must be at
	/// least as long.
	/// </summary>
	void LoadParticles(string[] paths, UnityEngine.ParticleSystem[] particles)
	{
		for (int i = 0; i < paths.Length; ++i)
		{
			// An empty path, or a null one from an unlisted platform type, skips loading.
			particles[i] = string.IsNullOrEmpty(paths[i]) ? null : UnityEngine.Resources.Load(paths[i], typeof(UnityEngine.ParticleSystem)) as UnityEngine.ParticleSystem;
		}
	}

	void UnloadParticles(UnityEngine.ParticleSystem[] particles)
	{
		if (particles != null)
		{
			foreach (var p in particles)
			{
				if (p != null)
				{
					UnityEngine.Object.Destroy(p);
				}
			}
		}
	}
}
