/*
 * Base for stored assets that have an integer id and a name. It offers verbose and compact XML
 * readers and a compact writer, which subclasses extend by calling these first.
 */
namespace ZalnotixJump {
    using System;
    using System.Xml;
    using UnityEngine;

    public class FJBase {
        public Int32 Id {
            get;
            protected set;
        }

        public String Name {
            get;
            protected set;
        }

        public virtual void LoadFromXml(XmlNode node) {
            // The verbose form uses the Id and Name keys. A missing id becomes -1.
            this.Id = node.GetAttribute("Id", -1);
            this.Name = node.GetAttribute("Name");
        }

        public virtual void SaveToXmlOptimized(XmlNode node) {
            node.AddAttribute("I", this.Id);
            // Outside debug builds only the id is written, so names do not survive a save and
            // reload there.
            if (Debug.isDebugBuild) {
                node.AddAttribute("N", this.Name);
            }
        }

        public virtual void LoadOptimizedXml(XmlNode node) {
            this.Id = node.GetAttribute("I", -1);
            this.Name = node.GetAttribute("N");
        }

        public override String ToString() {
            return String.Format("{0}:{1}", this.Id, this.Name);
        }
    }
}
