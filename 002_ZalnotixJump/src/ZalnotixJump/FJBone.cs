/*
 * Builds a tree of bones from nested compact XML. Each bone holds its rest position and rotation,
 * per-animation keyframes, and a map from state id to sprite id. Loading and saving recurse
 * through child bones under a B element; saving leaves out child bones named jumper_r or jumper_l
 * together with their subtrees. ToBonesList flattens the tree depth-first, which FJSkeleton uses
 * to index bones by id. Parent is set only through the constructor, with null for the root.
 */
namespace ZalnotixJump {
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using UnityEngine;

    public sealed class FJBone {
        private FJBone[] bones;

        public FJBone(FJBone parent) {
            this.Parent = parent;
        }

        public Byte Id {
            get;
            private set;
        }

        public String Name {
            get;
            private set;
        }

        public FJBone Parent {
            get;
            private set;
        }

        public Vector3 Position {
            get;
            private set;
        }

        public Single Rotation {
            get;
            private set;
        }

        public FJBone[] Bones {
            get {
                return this.bones;
            }
        }

        public Dictionary<String, KeyFrameData[]> AnimationDatas {
            get;
            private set;
        }

        public Dictionary<Int32, Int32> StateSpriteLink {
            get;
            private set;
        }

        public void LoadOptimizedXml(XmlNode node) {
            // A missing id defaults to 1, not 0.
            this.Id = node.GetAttribute_b("I", 1);
            this.Name = node.GetAttribute("N");
            this.Position = node.GetAttribute("P", Vector3.zero);
            // Rotation is read as a double and narrowed to float.
            this.Rotation = (Single)node.GetAttribute("R", 0d);
            XmlNode bonesNode = node["B"];
            if (bonesNode != null && bonesNode.ChildNodes.Count > 0) {
                // The array is sized to all child nodes, but only children named B are loaded. Any
                // other child leaves its slot null.
                this.bones = new FJBone[bonesNode.ChildNodes.Count];
                for (Byte index = 0; index < this.bones.Length; index++) {
                    XmlNode boneNode = bonesNode.ChildNodes[index];
                    if (boneNode.LocalName == "B") {
                        this.bones[index] = new FJBone(this);
                        this.bones[index].LoadOptimizedXml(boneNode);
                    }
                }
            }
            XmlNode animsNode = node["AD"];
            if (animsNode != null) {
                this.AnimationDatas = new Dictionary<String, KeyFrameData[]>(animsNode.ChildNodes.Count);
                // Every child of AD is read as an animation, whatever its element name. A repeated
                // name replaces the earlier entry.
                foreach (XmlNode animNode in animsNode) {
                    String key = animNode.GetAttribute("N");
                    KeyFrameData[] keyframes = new KeyFrameData[animNode.ChildNodes.Count];
                    for (Int32 i = 0; i < keyframes.Length; i++) {
                        keyframes[i].LoadFromXml(animNode.ChildNodes[i]);
                        // Each keyframe's z is overwritten with the bone's own z, so any depth in
                        // the data is ignored and the keyframes keep the bone's layer.
                        keyframes[i].Position.z = this.Position.z;
                    }
                    this.AnimationDatas[key] = keyframes;
                }
            }
            XmlNode linksNode = node["L"];
            if (linksNode != null) {
                this.StateSpriteLink = new Dictionary<Int32, Int32>(linksNode.ChildNodes.Count);
                foreach (XmlNode linkNode in linksNode) {
                    // A repeated key overwrites the earlier one, so the last link for a state
                    // wins.
                    this.StateSpriteLink[linkNode.GetAttribute("K", 0)] = linkNode.GetAttribute("V", 0);
                }
            }
        }

        public void SaveToXmlOptimized(XmlNode node) {
            node.AddAttribute("I", this.Id, 1);
            node.AddAttribute("N", this.Name);
            node.AddAttribute("P", this.Position, Vector3.zero);
            node.AddAttribute("R", this.Rotation, 0d);
            if (this.bones != null && this.bones.Length > 0) {
                XmlNode parent = node.AddElement("B");
                for (Byte index = 0; index < this.bones.Length; index++) {
                    // The name test is case-insensitive, so Jumper_L is skipped too. A skipped
                    // bone's children are not written either.
                    if (!this.bones[index].Name.ToLower().Equals("jumper_r") && !this.bones[index].Name.ToLower().Equals("jumper_l")) {
                        this.bones[index].SaveToXmlOptimized(parent.AddElement("B"));
                    }
                }
            }
            if (this.AnimationDatas != null && this.AnimationDatas.Count > 0) {
                XmlNode animsNode = node.AddElement("AD");
                foreach (KeyValuePair<String, KeyFrameData[]> pair in this.AnimationDatas) {
                    XmlNode animNode = animsNode.AddElement("A");
                    animNode.AddAttribute("N", pair.Key);
                    foreach (KeyFrameData data in pair.Value) {
                        data.SaveToXml(animNode.AddElement("D"));
                    }
                }
            }
            if (this.StateSpriteLink != null && this.StateSpriteLink.Count > 0) {
                XmlNode linksNode = node.AddElement("L");
                foreach (KeyValuePair<Int32, Int32> link in this.StateSpriteLink) {
                    XmlNode linkNode = linksNode.AddElement("L");
                    linkNode.AddAttribute("K", link.Key);
                    linkNode.AddAttribute("V", link.Value);
                }
            }
        }

        public List<FJBone> ToBonesList() {
            List<FJBone> result = new List<FJBone>();
            this.ToBonesListRec(result);
            return result;
        }

        private void ToBonesListRec(List<FJBone> result) {
            // Pre-order traversal: this bone comes first, then each child's whole subtree in array
            // order.
            result.Add(this);
            if (this.bones != null) {
                for (Byte i = 0; i < this.bones.Length; i++) {
                    this.bones[i].ToBonesListRec(result);
                }
            }
        }

        public void DeleteUnusedAnimations() {
            if (this.AnimationDatas == null) {
                return;
            }
            // Keys are collected first because removing from a Dictionary while enumerating it
            // throws.
            List<String> removeList = null;
            foreach (var kvp in this.AnimationDatas) {
                // An animation with a single keyframe equal to the default is treated as carrying
                // no motion.
                if (kvp.Value.Length == 1 && kvp.Value[0].IsDefault()) {
                    if (removeList == null) {
                        removeList = new List<String>();
                    }
                    removeList.Add(kvp.Key);
                }
            }
            if (removeList != null) {
                for (Byte i = 0; i < removeList.Count; i++) {
                    this.AnimationDatas.Remove(removeList[i]);
                }
            }
        }

        public Int32 GetLink(Int32 stateId) {
            // Returns 0 when there is no link map or no entry for the state, because TryGetValue
            // leaves the out value at its default.
            Int32 spriteId = 0;
            if (this.StateSpriteLink != null) {
                this.StateSpriteLink.TryGetValue(stateId, out spriteId);
            }
            return spriteId;
        }

        public override String ToString() {
            return String.Format("{0}:{1}", this.Id, this.Name);
        }
    }
}
