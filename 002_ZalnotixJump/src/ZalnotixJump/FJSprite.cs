/*
 * Describes an animated sprite: its atlas id, pivot, size, timing and one UV rectangle per frame,
 * loaded from and saved to compact XML. The atlas is looked up in ObjectStore.Atlases on first
 * access and then cached. GetUV hands out frame rectangles by index.
 */
namespace ZalnotixJump {
    using System;
    using System.Xml;
    using UnityEngine;

    public sealed class FJSprite : FJBase {
        private FJAtlas atlas;

        public Int32 AtlasId {
            get;
            private set;
        }

        public Vector2 Pivot {
            get;
            private set;
        }

        public Byte Delay {
            get;
            private set;
        }

        public Byte Fps {
            get;
            private set;
        }

        public Boolean Loop {
            get;
            private set;
        }

        public Boolean RandomVariation {
            get;
            private set;
        }

        public Vector2 Size {
            get;
            private set;
        }

        public Single OneFrame {
            get;
            private set;
        }

        public FJAtlas Atlas {
            get {
                if (this.atlas == null) {
                    // Resolved once by AtlasId and then cached. ToString goes through this getter,
                    // so printing a sprite performs the lookup.
                    this.atlas = ObjectStore.Atlases[this.AtlasId];
                }
                return this.atlas;
            }
        }

        public Rect[] UVs {
            get;
            private set;
        }

        public override void LoadOptimizedXml(XmlNode node) {
            base.LoadOptimizedXml(node);

            this.AtlasId = node.GetAttribute("AI", 0);
            this.Pivot = node.GetAttribute("P", Vector2.zero);
            this.Delay = node.GetAttribute_b("D", 0);
            this.Fps = node.GetAttribute_b("Fps", 15);
            this.Loop = node.GetAttribute("L", false);
            this.RandomVariation = node.GetAttribute("R", false);
            this.Size = node.GetAttribute("S", Vector2.zero);
            // Seconds per frame, as in FJAnimation: Fps 15 gives about 0.0667, and Fps 0 gives
            // infinity.
            this.OneFrame = 1000f / this.Fps / 1000f;

            // One UV per child node, in document order, read from its U attribute with a
            // zero-rectangle default. With no children, UVs stays null.
            if (node.ChildNodes.Count > 0) {
                this.UVs = new Rect[node.ChildNodes.Count];
                Rect defRect = new Rect(0f, 0f, 0f, 0f);
                for (Int32 i = 0; i < this.UVs.Length; i++) {
                    XmlNode frame = node.ChildNodes[i];
                    this.UVs[i] = frame.GetAttribute("U", defRect);
                }
            }
        }

        /// <summary>
        /// Each frame UV is written as a child node, the form LoadOptimizedXml reads back.
        /// </summary>
        public override void SaveToXmlOptimized(XmlNode node) {
            base.SaveToXmlOptimized(node);

            node.AddAttribute("AI", this.AtlasId, 0);
            node.AddAttribute("P", this.Pivot, Vector2.zero);
            node.AddAttribute("D", this.Delay, 0);
            node.AddAttribute("Fps", this.Fps, 15);
            node.AddAttribute("L", this.Loop, false);
            node.AddAttribute("R", this.RandomVariation, false);
            node.AddAttribute("S", this.Size, Vector2.zero);
            // A null UVs writes no frame children, which reads back as null.
            if (this.UVs != null) {
                foreach (Rect uv in this.UVs) {
                    node.AddElement("F").AddAttribute("U", uv, new Rect(0f, 0f, 0f, 0f));
                }
            }
        }

        public Rect GetUV(Int32 frameIdx) {
            // There is no bounds check: frameIdx must lie in 0..UVs.Length-1, and a sprite with no
            // frames has a null UVs.
            return this.UVs[frameIdx];
        }

        public override String ToString() {
            return String.Format("{0}:{1} - Atlas: {2}", this.Id.ToString(), this.Name, this.Atlas.ToString());
        }
    }
}
