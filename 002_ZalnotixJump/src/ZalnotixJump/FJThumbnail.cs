namespace ZalnotixJump {
    using System;
    using System.Xml;
    using UnityEngine;

    /// <summary>
    /// Thumbnail region in an atlas, with a display size that defaults to 94 by 94.
    /// </summary>
    public sealed class FJThumbnail {

        public FJThumbnail() {
        }

        public FJThumbnail(XmlNode node) {
            LoadOptimizedXml(node);
        }
        
        public Int32 AtlasId {
            get;
            private set;
        }

        public Rect UV {
            get;
            private set;
        }

        public Vector2 Size {
            get;
            private set;
        }

        public void SaveOptimizedXml(XmlNode node) {
            node.AddAttribute("I", AtlasId, 0);
            // Written with y moved to the top edge and the height negated, e.g. (0, 10, 20, 30)
            // becomes (0, 40, 20, -30). Load reads the value back without reversing this.
            node.AddAttribute("UV", new Rect(UV.x, UV.y + UV.height, UV.width, UV.height * -1), new Rect(0f,0f,0f,0f));
            node.AddAttribute("S", Size, new Vector2(94f,94f));
        }

        public void LoadOptimizedXml(XmlNode node) {
            this.AtlasId = node.GetAttribute("I", 0);
            this.UV = node.GetAttribute("UV", new Rect(0f, 0f, 0f, 0f));
            this.Size =node.GetAttribute("S", new Vector2(94f,94f));
        }

        public override String ToString() {
            return String.Format("{0}:{1}", ObjectStore.Atlases[this.AtlasId].ToString(), Size);
        }
    }
}
