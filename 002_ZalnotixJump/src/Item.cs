/*
 * Holds one purchasable item's identity, text keys, prices and prerequisite, and reads and writes
 * them as attributes of an XML node. LoadFromXml and SaveAsXml use the same short attribute names
 * (Id, Name, Desc, LOI, TI, PC, PG, PTR, D), so a node written by one can be read back by the
 * other. Buy and HasDependency then act on the loaded values.
 */
using UnityEngine;
using System.Xml;
using Items;

    public class Item
    {
        public int              Id {get;set;}
        public string           Name {get;set;}
        public string           Description {get;set;}
        public int              LinkedObjectId {get;set;}
        public ThemeIds         ThemeId {get;set;}
        public ProtectedInt     PriceCoins {get;set;}
        public ProtectedInt     PriceGems {get;set;}
        public ProtectedInt     PriceThemeResource {get;set;}
        public int              DependsOnId {get;set;}

        public string           LocalizedName
        {
            get
            {
                return Name.Localize();
            }
        }

        public virtual string   LocalizedDesc
        {
            get
            {
                return Description.Localize();
            }
        }

        /// <summary>
        /// Subtracts both the coin and gem prices from the player's balances. The theme resource
        /// price is charged only when the item belongs to a theme, that is, when ThemeId is not
        /// None.
        /// </summary>
        public virtual void Buy()
        {
            Froggy.Coins = Froggy.Coins - PriceCoins;
            Froggy.Gems = Froggy.Gems - PriceGems;

            if (ThemeId != ThemeIds.None)
                Froggy.SubThemeResource(ThemeId, (int)PriceThemeResource);
        }

        /// <summary>
        /// An item with DependsOnId 0 has no prerequisite and always passes. Otherwise it passes
        /// only while the item with that id is owned.
        /// </summary>
        public virtual bool HasDependency()
        {
            if (DependsOnId == 0)
                return true;

            return FroggyItems.HasItem(DependsOnId);
        }

        public virtual void LoadFromXml(XmlNode node)
        {
            Id = node.GetAttribute("Id", 0);
            Name = node.GetAttribute("Name");
            Description = node.GetAttribute("Desc");
            LinkedObjectId = node.GetAttribute("LOI", 0);
            // The theme id is read as a byte and written back as a byte in SaveAsXml, so ThemeIds
            // values have to fit in 0 to 255 to survive a round trip.
            ThemeId = (ThemeIds) node.GetAttribute_b("TI", 0);
            PriceCoins = node.GetAttribute("PC", 0);
            PriceGems = node.GetAttribute("PG", 0);
            PriceThemeResource = node.GetAttribute("PTR", 0);
            DependsOnId = node.GetAttribute("D", 0);
        }

        public virtual void SaveAsXml(XmlNode node)
        {
            // Each call passes the same fallback value that LoadFromXml uses for that attribute:
            // 0, a byte 0, or 0d for the prices. This keeps the two methods symmetric.
            node.AddAttribute( "Id", Id, 0);
            node.AddAttribute( "Name", Name);
            node.AddAttribute( "Desc", Description);
            node.AddAttribute( "LOI", LinkedObjectId, 0);
            node.AddAttribute( "TI", (byte)ThemeId, (byte)0);
            node.AddAttribute( "PC", (int)PriceCoins, 0d);
            node.AddAttribute( "PG", (int)PriceGems, 0d);
            node.AddAttribute( "PTR", (int)PriceThemeResource, 0d);
            node.AddAttribute( "D", DependsOnId, 0);
        }
    }
