/*
 * Holds a thumbnail's atlas id, UV rectangle and display size, read from and written to compact
 * XML with matching keys and defaults.
 */
namespace ZalnotixJump {
    using System;
    using System.Xml;
    using UnityEngine;

    public sealed class FJThumbnail {

        /// <summary>
        /// Leaves Size at Vector2.zero, unlike the 94 by 94 default used when loading.
        /// </summary>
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
            // Written as it is held, the form LoadOptimizedXml reads back.
            node.AddAttribute("UV", UV, new Rect(0f,0f,0f,0f));
            node.AddAttribute("S", Size, new Vector2(94f,94f));
        }

        public void LoadOptimizedXml(XmlNode node) {
            this.AtlasId = node.GetAttribute("I", 0);
            this.UV = node.GetAttribute("UV", new Rect(0f, 0f, 0f, 0f));
            this.Size =node.GetAttribute("S", new Vector2(94f,94f));
        }

        public override String ToString() {
            // Looks the atlas up in ObjectStore.Atlases on every call, without caching it.
            return String.Format("{0}:{1}", ObjectStore.Atlases[this.AtlasId].ToString(), Size);
        }
    }
}
