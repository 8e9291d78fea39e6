/*
 * Holds one bone keyframe (frame, position, rotation, ease, scale) and reads or writes it as XML
 * attributes, with 0, the zero vector, 1 and the one vector as defaults.
 */
using System;
using System.Xml;
using UnityEngine;

public struct KeyFrameData {
	public short Frame;
	public Vector3 Position;
	public double Rotation;
	public double Ease;
	public Vector2 Scale;

	/// <summary>
	/// True when every value except Frame equals the defaults used by LoadFromXml.
	/// </summary>
	public bool IsDefault() {
		return Position == Vector3.zero && Rotation == 0 && Ease == 1 && Scale == Vector2.one;
	}

	public void LoadFromXml(XmlNode node) {
		Frame = node.GetAttribute_b("F", 0);
		Vector3 pos = node.GetAttribute("P", Vector3.zero);
		// X is mirrored when loading, and SaveToXml mirrors it back.
		Position = new Vector3(pos.x * -1f, pos.y, pos.z);
		Rotation = node.GetAttribute("R", 0d);
		Ease = node.GetAttribute("E", 1d);
		Scale = node.GetAttribute("S", Vector2.one);
	}

	public void SaveToXml(XmlNode node) {
		node.AddAttribute("F", Frame, 0);
		// Mirrors X again, so saving a loaded keyframe writes the stored X back unchanged.
		node.AddAttribute("P", new Vector3(Position.x * -1f, Position.y, Position.z), Vector3.zero);
		node.AddAttribute("R", Rotation, 0d);
		node.AddAttribute("E", Ease, 1d);
		node.AddAttribute("S", Scale, Vector2.one);
	}

	public override string ToString() {
		return String.Format("Frame: {0} Pos: {1} Rot: {2} Ease: {3} Scale: {4} Default: {5}", Frame, Position, Rotation, Ease, Scale, IsDefault());
	}
}
