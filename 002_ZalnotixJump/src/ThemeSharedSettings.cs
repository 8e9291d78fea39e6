/*
 * Holds settings common to all themes, read once from XML. These are debris speeds and heights,
 * blink time, item and magnet particles, per-rocket object ids, particles and sounds, and a list
 * of texts. Unlike Theme, it loads particle paths from Unity Resources at once while reading.
 */
using System.Xml;
using UnityEngine;
using System.Collections.Generic;

public class ThemeSharedSettings
{
	/// <summary>
	/// Sizes every per-rocket array, and so sets how many rocket indices LoadFromXml reads.
	/// </summary>
	private const byte MaxRocket = 6; // RocketType.Max
	
	public ThemeSharedSettings()
	{
		RocketObjectMapping = new int[MaxRocket];
		RocketWorkingParticleBone = string.Empty;
		RocketDestroyingParticleBone = string.Empty;
		RocketWorkingParticles = new ParticleSystem[MaxRocket];
		RocketDestroyingParticles = new ParticleSystem[MaxRocket];
		RocketStartSound = new string[MaxRocket];
		RocketWorkingSounds = new string[MaxRocket];
		RocketEndSounds = new string[MaxRocket];
		FunnyTexts = new List<string>();
	}

	#region Global Settings
	public bool DisableCaches { get; set; }
	public int DebrisNormalFallSpeed { get; set; }
	public int DebrisWormHoleFallSpeed { get; set; }
	public int DebrisIndicatorHeight { get; set; }
	public int DebrisIndicatorWormholeHeight { get; set; }
	public float BlinkTime { get; set; }
	
	public ParticleSystem ItemPickUpParticle { get; set; }
	public ParticleSystem ItemNoPickUpParticle { get; set; }
	public ParticleSystem MagnetPowerupParticle { get; set; }
	
	public int[] RocketObjectMapping { get; set; }
	public string RocketWorkingParticleBone { get; set; }
	public string RocketDestroyingParticleBone { get; set; }
	public ParticleSystem[] RocketWorkingParticles { get; set; }
	public ParticleSystem[] RocketDestroyingParticles { get; set; }
	public string[] RocketStartSound { get; set; }
	public string[] RocketWorkingSounds { get; set; }
	public string[] RocketEndSounds { get; set; }

	public List<string> FunnyTexts { get; set; }
	#endregion

	#region Global Edit-Only Settings
	public bool ShowRocketObjectMapping { get; set; } // Runtime - not saved
	public bool ShowUncategorised { get; set; } // Runtime - not saved
	public bool ShowFunnyTexts { get; set; } // Runtime - not saved
	#endregion
	
	/// <summary>
	/// Each attribute has a default used when it is absent, such as -200 for both fall speeds and 2
	/// for BlinkTime, which is read as a double and narrowed to float.
	/// </summary>
	public void LoadFromXml(XmlNode node)
	{
		DebrisNormalFallSpeed = node.GetAttribute("DNFS", -200);
		DebrisWormHoleFallSpeed = node.GetAttribute("DWFS", -200);
		DebrisIndicatorHeight = node.GetAttribute("DIH", 2000);
		DebrisIndicatorWormholeHeight = node.GetAttribute("DIWH", 4000);
		BlinkTime = (float)node.GetAttribute("BT", 2d);
		
		string res = node.GetAttribute("IPPP");
		// The three single particles are assigned only when a path is given, so a missing
		// attribute keeps any earlier value.
		if (!string.IsNullOrEmpty(res))
		{
			ItemPickUpParticle = Resources.Load(res, typeof(ParticleSystem)) as ParticleSystem;
		}
		
		res = node.GetAttribute("INPPP");
		if (!string.IsNullOrEmpty(res))
		{
			ItemNoPickUpParticle = Resources.Load(res, typeof(ParticleSystem)) as ParticleSystem;
		}
		
		res = node.GetAttribute("MPPP");
		if (!string.IsNullOrEmpty(res))
		{
			MagnetPowerupParticle = Resources.Load(res, typeof(ParticleSystem)) as ParticleSystem;
		}
		
		RocketWorkingParticleBone = node.GetAttribute("RWPB1", string.Empty);
		RocketDestroyingParticleBone = node.GetAttribute("RWPB2", string.Empty);
		
		// Attribute names append the rocket index to a prefix; for rocket 2 they are ROM2, RPM12,
		// RPM22, S2, W2 and E2. An empty particle path stores null.
		for (int i = 0; i < RocketObjectMapping.Length; ++i)
		{
			RocketObjectMapping[i] = node.GetAttribute("ROM" + i, 0);
			
			res = node.GetAttribute("RPM1" + i, string.Empty);
			RocketWorkingParticles[i] = (string.IsNullOrEmpty(res)) ? null : Resources.Load(res, typeof(ParticleSystem)) as ParticleSystem;
			
			res = node.GetAttribute("RPM2" + i, string.Empty);
			RocketDestroyingParticles[i] = (string.IsNullOrEmpty(res)) ? null : Resources.Load(res, typeof(ParticleSystem)) as ParticleSystem;
			
			RocketStartSound[i] = node.GetAttribute("S" + i, string.Empty);
			RocketWorkingSounds[i] = node.GetAttribute("W" + i, string.Empty);
			RocketEndSounds[i] = node.GetAttribute("E" + i, string.Empty);
		}
		
		var txtNode = node["LFT"];
		// The list is cleared only when LFT exists. It then gets C entries from attributes T0, T1
		// and onward, and a missing one is added as an empty string.
		if (txtNode != null)
		{
			var count = txtNode.GetAttribute("C", 0);
			FunnyTexts.Clear();
			if (count > 0)
			{
				for (int i = 0; i < count; ++i)
				{
					FunnyTexts.Add(txtNode.GetAttribute("T" + i.ToString(), string.Empty));
				}
			}
		}
	}
}
