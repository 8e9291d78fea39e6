/*
 * Loads a skeleton from compact XML: a bone tree, a table of its bones indexed by id, named
 * animations and two jump anchor positions. The tree is flattened through FJBone.ToBonesList to
 * fill the id table. Saving stores the largest bone id as MI, so a later load can size that table
 * without scanning the tree.
 */
namespace ZalnotixJump {
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using UnityEngine;

    public sealed class FJSkeleton : FJBase {
        public FJBone RootBone {
            get;
            private set;
        }

        public FJBone[] Bones {
            get;
            private set;
        }

        public Dictionary<String, FJAnimation> Animations {
            get;
            private set;
        }

        public Vector3 JumpPosLeft {
            get;
            private set;
        }

        public Vector3 JumpPosRight {
            get;
            private set;
        }

        public override void LoadOptimizedXml(XmlNode node) {
            base.LoadOptimizedXml(node);

            this.JumpPosLeft = node.GetAttribute("JPL", Vector3.zero);
            this.JumpPosRight = node.GetAttribute("JPR", Vector3.zero);

            var boneNode = node["B"];
            if (boneNode != null) {
                this.RootBone = new FJBone(null);
                this.RootBone.LoadOptimizedXml(boneNode);
                List<FJBone> all = this.RootBone.ToBonesList();
                Int32 maxId = node.GetAttribute("MI", 0);
                // A missing or zero MI falls back to scanning the tree for the largest id.
                if (maxId == 0) {
                    all.ForEach(b => { maxId = b.Id > maxId ? b.Id : maxId; });
                }
                // The array is indexed directly by bone id. For example, ids 1, 2 and 5 give a
                // length-6 array with slots 0, 3 and 4 left null.
                this.Bones = new FJBone[maxId + 1];
                foreach (var bone in all) {
                    this.Bones[bone.Id] = bone;
                }
            }

            var animsNode = node["A"];
            if (animsNode != null) {
                this.Animations = new Dictionary<String, FJAnimation>(animsNode.ChildNodes.Count);
                foreach (XmlNode animNode in animsNode.ChildNodes) {
                    FJAnimation animation = new FJAnimation();
                    animation.LoadOptimizedXml(animNode);
                    // Dictionary.Add throws on a repeated animation name.
                    this.Animations.Add(animation.Name, animation);
                }
            }
        }

        public override void SaveToXmlOptimized(XmlNode node) {
            base.SaveToXmlOptimized(node);

            node.AddAttribute("JPL", this.JumpPosLeft, Vector3.zero);
            node.AddAttribute("JPR", this.JumpPosRight, Vector3.zero);

            if (this.RootBone != null) {
                this.RootBone.SaveToXmlOptimized(node.AddElement("B"));
                // MI is computed from the whole tree held in memory.
                List<FJBone> all = this.RootBone.ToBonesList();
                Int32 maxId = 0;
                all.ForEach(b => { maxId = b.Id > maxId ? b.Id : maxId; });
                node.AddAttribute("MI", maxId, 0);
            }

            if (this.Animations != null && this.Animations.Count > 0) {
                XmlNode animations = node.AddElement("A");
                foreach (FJAnimation animation in this.Animations.Values) {
                    animation.SaveToXmlOptimized(animations.AddElement("A"));
                }
            }
        }

        public override String ToString() {
            return String.Format("{0}:{1}", this.Id, this.Name);
        }
    }
}
