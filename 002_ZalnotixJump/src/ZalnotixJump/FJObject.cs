/*
 * Defines a placeable game object: its states, a lazily resolved skeleton, an optional thumbnail,
 * and sprite-change animations indexed for lookup by frame. States are value types; each is loaded
 * into a local copy before it is added to the list, and the last one flagged as default also
 * becomes DefaultState. Sprite-change animations are read from three nested XML levels (animation
 * name, start frame, entries). Each entry is filed twice, once under its start frame and once
 * under its end frame. BoneSpriteLink pairs a bone id with a sprite id.
 */
namespace ZalnotixJump {
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using UnityEngine;

    public struct BoneSpriteLink {
        public Byte BoneId;
        public Int32 SpriteId;

        public BoneSpriteLink(Byte boneId, Int32 spriteId) {
            this.BoneId = boneId;
            this.SpriteId = spriteId;
        }

        public override String ToString() {
            return String.Format("{0}:{1}", this.BoneId, this.SpriteId);
        }
    }

    /// <summary>
    /// A value type: copies are independent, so a state taken out of States and then changed does
    /// not change the stored one.
    /// </summary>
    public struct FJObjectState {
        public Int32 Id {
            get;
            private set;
        }

        public String Name {
            get;
            private set;
        }

        public Boolean IsDefault {
            get;
            private set;
        }

        public Boolean IsPassable {
            get;
            private set;
        }

        public Boolean RandomAnimIsEnabled {
            get;
            private set;
        }

        public Int32 RandomAnimMinInterval {
            get;
            private set;
        }

        public Int32 RandomAnimMaxInterval {
            get;
            private set;
        }

        public String[] Animations {
            get;
            private set;
        }

        public Boolean MoveBonesBackToDefault {
            get;
            private set;
        }

        public Boolean SwitchStateOnAnimEnd {
            get;
            private set;
        }

        public String TargetState {
            get;
            set;
        }

        /// <summary>
        /// Must be called on a variable, because the struct is mutated in place and its setters are
        /// private. Defaults are Id -1, the name Default State, and a random interval of 1 to 300.
        /// </summary>
        public void LoadOptimizedXml(XmlNode node) {
            this.Id = node.GetAttribute("I", -1);
            this.Name = node.GetAttribute("N", "Default State");
            this.IsDefault = node.GetAttribute("D", false);
            this.IsPassable = node.GetAttribute("P", false);
            this.MoveBonesBackToDefault = node.GetAttribute("MBBTD", false);
            this.SwitchStateOnAnimEnd = node.GetAttribute("SS", false);
            this.TargetState = node.GetAttribute("TS", String.Empty);
            this.RandomAnimIsEnabled = node.GetAttribute("E", false);
            this.RandomAnimMinInterval = node.GetAttribute("MiI", 1);
            this.RandomAnimMaxInterval = node.GetAttribute("MaI", 300);
            // Each child contributes its N attribute as one animation name. With no children,
            // Animations stays null.
            if (node.ChildNodes.Count > 0) {
                this.Animations = new String[node.ChildNodes.Count];
                for (Byte i = 0; i < this.Animations.Length; i++) {
                    this.Animations[i] = node.ChildNodes[i].GetAttribute("N");
                }
            }
        }

        public void SaveToXmlOptimized(XmlNode node) {
            node.AddAttribute("I", this.Id, -1);
            node.AddAttribute("N", this.Name, "Default State");
            node.AddAttribute("D", this.IsDefault, false);
            node.AddAttribute("P", this.IsPassable, false);
            node.AddAttribute("MBBTD", this.MoveBonesBackToDefault, false);
            node.AddAttribute("SS", this.SwitchStateOnAnimEnd, false);
            node.AddAttribute("TS", this.TargetState, String.Empty);
            node.AddAttribute("E", this.RandomAnimIsEnabled, false);
            node.AddAttribute("MiI", this.RandomAnimMinInterval, 1);
            node.AddAttribute("MaI", this.RandomAnimMaxInterval, 300);
            // Each name becomes an A child, which the loader reads back by position.
            if (this.Animations != null && this.Animations.Length > 0) {
                foreach (var anim in this.Animations) {
                    node.AddElement("A").AddAttribute("N", anim, String.Empty);
                }
            }
        }

        public override String ToString() {
            return String.Format("{0}:{1} {2} {3}", this.Id, this.Name, this.MoveBonesBackToDefault, this.TargetState);
        }
    }

    public sealed class FJObject : FJBase {
        /// <summary>
        /// The States getter creates this list on first use, with capacity 1.
        /// </summary>
        public List<FJObjectState> states;

        private FJSkeleton skeleton;

        public Int32 SkeletonId {
            get;
            private set;
        }

        public List<FJObjectState> States {
            get {
                if (this.states == null) {
                    this.states = new List<FJObjectState>(1);
                }
                return this.states;
            }
        }

        public FJObjectState DefaultState {
            get;
            private set;
        }

        public FJThumbnail Thumbnail {
            get;
            private set;
        }

        public FJSkeleton Skeleton {
            get {
                if (this.skeleton == null) {
                    // Resolved once from ObjectStore.Skeletons by SkeletonId and then cached, so a
                    // later change to the store entry is not picked up.
                    this.skeleton = ObjectStore.Skeletons[this.SkeletonId];
                }
                return this.skeleton;
            }
        }

        public Dictionary<String, Dictionary<Byte, List<FJSpriteChangeAnim>>> StartSpriteAnims {
            get;
            private set;
        }

        public Dictionary<String, Dictionary<Byte, List<FJSpriteChangeAnim>>> EndSpriteAnims {
            get;
            private set;
        }

        private Dictionary<Int32, BoneSpriteLink[]> stateLinks;

        /// <summary>
        /// Files one animation in two maps: StartSpriteAnims[name][startIdx] and
        /// EndSpriteAnims[name][anim.EndIdx]. For the name jump, start 3 and EndIdx 7, the same
        /// instance lands in StartSpriteAnims["jump"][3] and EndSpriteAnims["jump"][7]. Outer maps
        /// and lists are created on first use.
        /// </summary>
        private void AddSpriteAnim(String animName, Byte startIdx, FJSpriteChangeAnim anim) {
            //--Start
            if (this.StartSpriteAnims == null) {
                this.StartSpriteAnims = new Dictionary<String, Dictionary<Byte, List<FJSpriteChangeAnim>>>();
            }
            Dictionary<Byte, List<FJSpriteChangeAnim>> startAnimStates;
            if (!this.StartSpriteAnims.TryGetValue(animName, out startAnimStates)) {
                this.StartSpriteAnims.Add(animName, startAnimStates = new Dictionary<Byte, List<FJSpriteChangeAnim>>());
            }
            List<FJSpriteChangeAnim> anims;
            if (!startAnimStates.TryGetValue(startIdx, out anims)) {
                startAnimStates.Add(startIdx, anims = new List<FJSpriteChangeAnim>());
            }
            anims.Add(anim);
            //--End
            if (this.EndSpriteAnims == null) {
                this.EndSpriteAnims = new Dictionary<String, Dictionary<Byte, List<FJSpriteChangeAnim>>>();
            }
            // startAnimStates and anims are reused here for the end-index map.
            if (!this.EndSpriteAnims.TryGetValue(animName, out startAnimStates)) {
                this.EndSpriteAnims.Add(animName, startAnimStates = new Dictionary<Byte, List<FJSpriteChangeAnim>>());
            }
            if (!startAnimStates.TryGetValue(anim.EndIdx, out anims)) {
                startAnimStates.Add(anim.EndIdx, anims = new List<FJSpriteChangeAnim>());
            }
            anims.Add(anim);                
        }

        public override void LoadOptimizedXml(XmlNode node) {
            base.LoadOptimizedXml(node);

            XmlNode thumbNailNode = node["THBNL"];
            if(thumbNailNode != null) {
                this.Thumbnail = new FJThumbnail(thumbNailNode);
            }
            
            // With no SkI attribute the id is 0, which the Skeleton getter then looks up.
            this.SkeletonId = node.GetAttribute("SkI", 0);

            var statesNode = node["S"];
            if (statesNode != null) {
                // States are appended, so loading twice into one object duplicates them.
                foreach (XmlNode stateNode in statesNode) {
                    FJObjectState state = new FJObjectState();
                    state.LoadOptimizedXml(stateNode);
                    this.States.Add(state);
                    // If several states are flagged default, the last one wins. If none is,
                    // DefaultState stays the zeroed struct with Id 0 and a null name.
                    if (state.IsDefault) {
                        this.DefaultState = state;
                    }
                }
            }

            var spriteAnimationsNode = node["SA"];
            if (spriteAnimationsNode != null) {
                foreach (XmlNode spriteAnimationNode in spriteAnimationsNode.ChildNodes) {
                    String animName = spriteAnimationNode.GetAttribute("N");
                    foreach (XmlNode startAnimationsNode in spriteAnimationNode.ChildNodes) {
                        Byte startIdx = startAnimationsNode.GetAttribute_b("I", 0);
                        foreach (XmlNode animNode in startAnimationsNode.ChildNodes) {
                            FJSpriteChangeAnim anim = new FJSpriteChangeAnim();
                            anim.LoadFromOptimizedXml(animNode);
                            this.AddSpriteAnim(animName, startIdx, anim);
                        }
                    }
                }
            }
        }

        public override String ToString() {
            return String.Format("{0}:{1}", this.Id, this.Name);
        }
    }
}
