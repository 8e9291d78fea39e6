/*
 * Describes one sprite swap on a bone: which bone, which sprite, an end index and a cloth state,
 * filled from the constructor or from compact XML attributes. OriginalSpriteId is the only value
 * that can be set from outside.
 */
using System;
using System.Xml;
using UnityEngine;

public sealed class FJSpriteChangeAnim {
	public FJSpriteChangeAnim() {}
	public FJSpriteChangeAnim(byte boneId, int spriteId, byte endIdx, string clothState) {
		BoneId = boneId;
		SpriteId = spriteId;
		EndIdx = endIdx;
		ClothState = clothState;
	}

	public byte BoneId {
		get;
		private set;
	}

	public int SpriteId {
		get;
		private set;
	}

	public int OriginalSpriteId {
		get;
		set;
	}

	public byte EndIdx {
		get;
		private set;
	}

	public string ClothState {
		get;
		private set;
	}

	/// <summary>
	/// Missing attributes default to 0, or to an empty string for ClothState.
	/// </summary>
	public void LoadFromOptimizedXml(XmlNode node) {
		BoneId = node.GetAttribute_b("B", 0);
		SpriteId = node.GetAttribute("S", 0);
		EndIdx = node.GetAttribute_b("E", 0);
		ClothState = node.GetAttribute("C", string.Empty);
	}

	public override string ToString() {
		return String.Format("Bone: {0} Sprite: {1} Orig. Sprite: {2} End: {3} ClothState: {4}", BoneId, SpriteId, OriginalSpriteId, EndIdx, ClothState);
	}
}
