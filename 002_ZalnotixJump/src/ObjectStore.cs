/*
 * Global catalogue of the loaded definitions (objects, atlases, skeletons and sprites), each keyed
 * by its Id. The static constructor creates the dictionaries and loaders and loads the definitions
 * from the resource named by OptimizedFileName, so the first access to any member, such as reading
 * Skeletons, triggers the load. Each child of the document's first node is built by
 * FactoryLoadOptimized from its tag and filed by AddToStoreOptimized under the same tag.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using ZalnotixJump;

public static class ObjectStore {
	public const string OptimizedXmlPath = "Assets/Resources/";
	public const string OptimizedFileName = "Froggy";
	public const string VersionXmlFile = "BundleV";

	public static Dictionary<int, FJObject> Objects;
	public static Dictionary<int, FJAtlas> Atlases;
	public static Dictionary<int, FJSkeleton> Skeletons;
	public static Dictionary<int, FJSprite> Sprites;
	public static AssetBundleLoader BundleLoader;
	public static BundleResourceLoader ResourceLoader;

	static ObjectStore() {
		Objects = new Dictionary<int, FJObject>();
		Atlases = new Dictionary<int, FJAtlas>();
		Skeletons = new Dictionary<int, FJSkeleton>();
		Sprites = new Dictionary<int, FJSprite>();
		BundleLoader = new AssetBundleLoader();
		ResourceLoader = new BundleResourceLoader();
		LoadFromXmlOptimized();
	}

	public static void LoadFromXmlOptimized() {
		XmlHelper.LoadResource(doc => {
			foreach (XmlNode node in doc.FirstChild.ChildNodes) {
				AddToStoreOptimized(node.LocalName, FactoryLoadOptimized(node));
			}
		}, OptimizedFileName);
		Debug.Log(String.Format("Objects: {0}\nAtlases: {1}\nSkeletons: {2}\nSprites: {3}", Objects.Count.ToString(), Atlases.Count.ToString(), Skeletons.Count.ToString(), Sprites.Count.ToString()));
	}

	/// <summary>
	/// Throws ArgumentException for any tag other than O, A, Sp or Sk.
	/// </summary>
	private static FJBase FactoryLoadOptimized(XmlNode node) {
		FJBase ret = null;

		// elements should be in sequential order:O-A-Sp-Sk
		switch (node.LocalName) {
		case "O":
			ret = new FJObject();
			break;
		case "A":
			ret = new FJAtlas();
			break;
		case "Sp":
			ret = new FJSprite();
			break;
		case "Sk":
			ret = new FJSkeleton();
			break;
		default:
			throw new ArgumentException(String.Format("{0} is not a valid name.", node.LocalName));
		}
		ret.LoadOptimizedXml(node);
		return ret;
	}

	/// <summary>
	/// The as-casts always succeed, since the factory built the matching type for the same tag;
	/// Dictionary.Add throws on a repeated Id.
	/// </summary>
	private static void AddToStoreOptimized(string name, FJBase obj) {
		switch (name) {
		case "O":
			Objects.Add(obj.Id, obj as FJObject);
			break;
		case "A":
			Atlases.Add(obj.Id, obj as FJAtlas);
			break;
		case "Sp":
			Sprites.Add(obj.Id, obj as FJSprite);
			break;
		case "Sk":
			Skeletons.Add(obj.Id, obj as FJSkeleton);
			break;
		default:
			throw new ArgumentException(String.Format("{0} is not a valid name.", name));
		}
	}

	/// <summary>
	/// Only empties the catalogue and nothing reloads it here; LoadFromXmlOptimized fills it again.
	/// </summary>
	public static void Clear(bool clearBundles) {
		Objects.Clear();
		Atlases.Clear();
		Skeletons.Clear();
		Sprites.Clear();

		if (clearBundles) {
			BundleLoader.Clear();
		}
	}
}
