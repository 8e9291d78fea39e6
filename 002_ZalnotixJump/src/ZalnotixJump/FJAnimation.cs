/*
 * Holds one named skeletal animation's playback settings and reads them from, and writes them to,
 * compact XML attributes. LoadOptimizedXml and SaveToXmlOptimized use the same short keys and the
 * same defaults, so a key or default changed in one must be changed in the other for data to
 * survive a save and reload. Item ids are flattened into a count attribute plus one numbered
 * attribute per id.
 */
namespace ZalnotixJump {
    using System;
    using System.Xml;
    using UnityEngine;

    public sealed class FJAnimation {
        public string Name {
            get;
            private set;
        }

        public Byte Frames {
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

        public Byte MinLoop {
            get;
            private set;
        }

        public Byte MaxLoop {
            get;
            private set;
        }

        public Byte SubLoopStartFrame {
            get;
            private set;
        }

        public Byte SubLoopEndFrame {
            get;
            private set;
        }

        public Int16 SubLoopCount {
            get;
            private set;
        }

        public String SoundName {
            get;
            private set;
        }

        public Int16 MarkerPos {
            get;
            private set;
        }

        public Single OneFrame {
            get;
            private set;
        }

        public Single Scale {
            get;
            set;
        }

        public Int32[] ItemIds {
            get;
            private set;
        }

        public void LoadOptimizedXml(XmlNode node) {
            this.Name = node.GetAttribute("N");
            this.Frames = node.GetAttribute_b("F", 30);
            this.Fps = node.GetAttribute_b("Fps", 15);
            this.Loop = node.GetAttribute("L", true);
            this.MinLoop = node.GetAttribute_b("MinL", 0);
            this.MaxLoop = node.GetAttribute_b("MaxL", 0);
            this.SubLoopStartFrame = node.GetAttribute_b("SLS", 0);
            this.SubLoopEndFrame = node.GetAttribute_b("SLE", 0);
            // SLC and MP are read as Int32 and narrowed to Int16 by the cast. A MarkerPos of -1 is
            // the default when no marker is given.
            this.SubLoopCount = (Int16)node.GetAttribute("SLC", 1);
            this.SoundName = node.GetAttribute("SN", String.Empty);
            this.MarkerPos = (Int16)node.GetAttribute("MP", -1);
            // Seconds per frame: with the default Fps of 15 this is 1000/15/1000 ≈ 0.0667. An Fps
            // of 0 gives float infinity rather than an exception.
            this.OneFrame = 1000f / this.Fps / 1000f;
            // Scale is not stored in XML, so every load resets it to 1 and only the public setter
            // changes it afterwards.
            this.Scale = 1f;
            // Ids are stored as IIC = count followed by II0, II1, and so on. For the ids 4, 9 and
            // 12 the node holds IIC=3, II0=4, II1=9 and II2=12. With a count of 0, ItemIds is not
            // assigned and stays null on a fresh instance.
            Int32 count = node.GetAttribute("IIC", 0);
            if (count > 0) {
                this.ItemIds = new Int32[count];
                for (Int32 i = 0; i < count; i++) {
                    this.ItemIds[i] = node.GetAttribute("II" + i, 0);
                }
            }
        }

        public void SaveToXmlOptimized(XmlNode node) {
            node.AddAttribute("N", this.Name);
            node.AddAttribute("F", this.Frames, 30);
            node.AddAttribute("Fps", this.Fps, 15);
            node.AddAttribute("L", this.Loop, true);
            node.AddAttribute("MinL", this.MinLoop, 0);
            node.AddAttribute("MaxL", this.MaxLoop, 0);
            node.AddAttribute("SLS", this.SubLoopStartFrame, 0);
            node.AddAttribute("SLE", this.SubLoopEndFrame, 0);
            node.AddAttribute("SLC", this.SubLoopCount, 1);
            node.AddAttribute("SN", this.SoundName, String.Empty);
            node.AddAttribute("MP", this.MarkerPos, -1);
            // A null array and an empty array both write nothing, which reads back as a null
            // ItemIds.
            if (this.ItemIds != null && this.ItemIds.Length > 0) {
                node.AddAttribute("IIC", this.ItemIds.Length, 0);
                for (Int32 i = 0; i < this.ItemIds.Length; i++) {
                    node.AddAttribute("II" + i, this.ItemIds[i], 0);
                }
            }
        }

        public override String ToString() {
            return this.Name;
        }
    }
}
