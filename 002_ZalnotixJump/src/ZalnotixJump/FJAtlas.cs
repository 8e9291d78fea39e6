/*
 * Describes a texture atlas and lazily builds a Unity material for it from textures in Resources.
 * A static quality setting is read once from PlayerPrefs and kept together with a derived prefix
 * string, which is used in names and logs. Reading Material creates or refreshes the material
 * whenever the material or its main texture is gone, and each such load raises OnLoaded. The atlas
 * metadata itself round-trips through compact XML on top of the base id and name.
 */
namespace ZalnotixJump {
    using System;
    using System.Xml;
    using UnityEngine;

    public sealed class FJAtlas : FJBase {
        private static TextureQuality quality;

        public event Action<FJAtlas> OnLoaded;

        private Material material;

        static FJAtlas() {
            // The stored int is narrowed to a byte before the enum cast. An absent key gives 0.
            Quality = (TextureQuality)(Byte)PlayerPrefs.GetInt("TextureQuality", 0);
        }

        public static String QualityPrefix {
            get;
            private set;
        }

        public static TextureQuality Quality {
            get {
                return quality;
            }
            set {
                // Keeps QualityPrefix in step with the value; for example, an enum value named
                // High gives "High_".
                quality = value;
                QualityPrefix = value.ToString() + "_";
            }
        }

        public String Path {
            get;
            private set;
        }

        public String AssetName {
            get;
            private set;
        }

        public String AssetBundleName {
            get;
            set;
        }

        public Material Material {
            get {
                // Unity's overloaded truth test treats a destroyed object as false. A destroyed
                // material or an unloaded texture therefore triggers a reload on the next read.
                if (!this.material || !this.material.mainTexture) {
                    this.CreateMaterial();
                }
                return this.material;
            }
        }

        public Boolean HasAlpha {
            get;
            private set;
        }

        public Boolean IsLoaded {
            get {
                // Inspects only the field and never calls the Material getter, so it has no
                // loading side effect. With HasAlpha set, it also needs the _AlphaTex slot to be
                // filled.
                return 
                    this.material &&
                    this.material.mainTexture &&
                    (!this.HasAlpha || this.material.GetTexture("_AlphaTex"));
            }
        }

        public override void LoadOptimizedXml(XmlNode node) {
            base.LoadOptimizedXml(node);
            this.Path = node.GetAttribute("P");
            this.AssetName = node.GetAttribute("A");
            this.AssetBundleName = node.GetAttribute("AB", String.Empty);
            this.HasAlpha = node.GetAttribute("HA", false);
        }

        public override void SaveToXmlOptimized(XmlNode node) {
            base.SaveToXmlOptimized(node);
            node.AddAttribute("P", this.Path);
            node.AddAttribute("A", this.AssetName);
            node.AddAttribute("AB", this.AssetBundleName, String.Empty);
            node.AddAttribute("HA", this.HasAlpha, false);
        }

        private void CreateMaterial() {
            // An existing material is reused and only its textures are reloaded. The shader choice
            // is fixed by HasAlpha when the material is first created.
            if (this.material == null) {
                this.material = new Material(this.HasAlpha ? Shader.Find("Custom/RGB+R") : Shader.Find("Mobile/Unlit (Supports Lightmap)"));
                if (Debug.isDebugBuild) {
                    this.material.name = "material_" + this.Id + "_" + this.AssetName;
                }
                this.material.color = Color.white;
            }

            // These four atlases load the High quality texture regardless of settings; the rest
            // follow GfxSettings.TextureQualityRGB. The resource path is
            // Atlases/<bundle>/<quality>_<asset>.
            if (this.AssetName == "ingame_items" || this.AssetName == "clothes" || this.AssetName == "froggy" || this.AssetName == "iconatlas"){
                this.material.mainTexture = Resources.Load(String.Format("Atlases/{0}/{1}_{2}", this.AssetBundleName, TextureQuality.High, this.AssetName), typeof(Texture2D)) as Texture2D;
            } else {
                this.material.mainTexture = Resources.Load(string.Format("Atlases/{0}/{1}_{2}", this.AssetBundleName, GfxSettings.TextureQualityRGB, this.AssetName), typeof(Texture2D)) as Texture2D;
            }
            // A missing texture is only logged. The method carries on and still raises OnLoaded.
            if (!this.material.mainTexture) {
                Debug.LogError("Can't find main texture: `Atlases/" + this.AssetBundleName + "/" + QualityPrefix + this.AssetName + "`");
            }

            if (this.HasAlpha) {
                Texture2D alphaTexture = null;

                // The alpha mask is a separate texture, named with a _Red suffix and loaded at
                // GfxSettings.TextureQualityAlpha quality.
                alphaTexture = Resources.Load("Atlases/" + this.AssetBundleName + "/" + GfxSettings.TextureQualityAlpha + "_" + this.AssetName + "_Red", typeof(Texture2D)) as Texture2D;

                this.material.SetTexture("_AlphaTex", alphaTexture);
                if (!this.material.GetTexture("_AlphaTex")) {
                    Debug.LogError("Can't find _AlphaTex texture: `Atlases/" + this.AssetBundleName + "/" + QualityPrefix + this.AssetName + "_Alpha`");
                }
            }

            // Raised after every load pass, including a retry from the Material getter, so
            // handlers can run more than once for one atlas.
            if (this.OnLoaded != null) {
                this.OnLoaded(this);
            }
        }

        public override String ToString() {
            return String.Format("{0}:{1} - {2} - {3}", this.Id, this.Name, this.IsLoaded ? "Loaded" : "Not Loaded", QualityPrefix);
        }
    }
}
