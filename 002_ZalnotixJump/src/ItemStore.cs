/*
 * Loads the game's item catalogue from the "Items" XML resource the first time the class is used.
 * Passives, consumables, clothing and clothing sets are held in id-keyed dictionaries, and
 * passives and clothing are also grouped by type. Passives form upgrade chains: a passive with a
 * DependsOnId becomes the Next of that passive, and only chain heads are listed by type. The shop
 * counters walk those chains with Froggy.CanBuyItem, and SaveToXml writes the same four sections
 * that LoadFromXml reads.
 */
using System;
using System.Collections.Generic;
using System.Xml;

public static class ItemStore
{
    public static Dictionary<int, Passive> Passives = new Dictionary<int, Passive>();
    /// <summary>
    /// Indexed by the byte value of PassiveTypes, so only types 0 and 1 fit. A slot stays null
    /// until a chain head of that type is loaded.
    /// </summary>
    public static List<Passive>[] PassivesByType = new List<Passive>[2];

    public static Dictionary<int, Consumable> Consumables = new Dictionary<int, Consumable>();

    public static Dictionary<int, Clothing> Cloths = new Dictionary<int, Clothing>();
    /// <summary>
    /// Indexed by the byte value of the clothing Type, with seven slots; each slot's list is
    /// created when its first item arrives.
    /// </summary>
    public static List<Clothing>[] ClothsByType = new List<Clothing>[7];

    public static Dictionary<int, ClothingSet> ClothingSets = new Dictionary<int, ClothingSet>();

    static ItemStore()
    {
        LoadFromXml();
    }

    /// <summary>
    /// Searches the dictionaries in a fixed order: passives, then consumables, then clothing, then
    /// sets. An id present in two of them returns the earlier match, and an unknown id gives null.
    /// </summary>
    public static Item FindItem(int id)
    {
        if (Passives != null && Passives.ContainsKey(id))
            return Passives[id];

        if (Consumables != null && Consumables.ContainsKey(id))
            return Consumables[id];

        if (Cloths != null && Cloths.ContainsKey(id))
            return Cloths[id];

        if (ClothingSets != null && ClothingSets.ContainsKey(id))
            return ClothingSets[id];

        return null;
    }

    public static List<Passive> GetPassivesByType(PassiveTypes type)
    {
        // Only chain heads are in these lists, so visibility is tested on heads alone. A head of
        // this type must have been loaded, since the slot is otherwise null.
        return PassivesByType[(byte)type].FindAll(item => item.IsVisible);
    }

    public static List<Consumable> GetConsumables()
    {
        return new List<Consumable>(Consumables.Values);
    }

    /// <summary>
    /// Counts chains, not levels: each power-upgrade chain the shop lists adds at most one, once any
    /// level in it is affordable.
    /// </summary>
    public static int GetBuyablePowerupsCount()
    {
        List<Passive> powerups = GetPassivesByType(PassiveTypes.PowerUpgrade);
        int buyable = 0;
        for (int i = 0; i < powerups.Count; i++)
        {
            // The break keeps a chain from counting twice.
            for (Passive item = powerups[i]; item != null; item = item.Next)
            {
                if (Froggy.CanBuyItem(item))
                {
                    buyable++;
                    break;
                }
            }
        }
        return buyable;
    }

    /// <summary>
    /// Walks the chains the same way as the power-up count, but over FroggyUpgrade heads. Heads X
    /// (X1→X2) and Y, with X2 and Y affordable, give 2.
    /// </summary>
    public static int GetBuyableFroggyUpgCount()
    {
        List<Passive> powerups = GetPassivesByType(PassiveTypes.FroggyUpgrade);
        int buyable = 0;
        for (int i = 0; i < powerups.Count; i++)
        {
            for (Passive item = powerups[i]; item != null; item = item.Next)
            {
                if (Froggy.CanBuyItem(item))
                {
                    buyable++;
                    break;
                }
            }
        }
        return buyable;
    }

    public static int GetBuyableClothingSetsCount()
    {
        // Sets are not chained, so each affordable set counts once.
        var clothingSets = new List<ClothingSet>(ClothingSets.Values);
        int buyable = 0;
        for (int i = 0; i < clothingSets.Count; i++)
        {
            if (Froggy.CanBuyItem(clothingSets[i]))
                buyable++;
        }
        return buyable;
    }

    public static void SaveToXml()
    {
        XmlHelper.SaveResource(doc =>
            {
                var itemsNode = doc.AddElement("I");

                var passivesNode = itemsNode.AddElement("P");
                foreach(var i in Passives)
                    i.Value.SaveAsXml(passivesNode.AddElement("I"));

                var consumablesNode = itemsNode.AddElement("CO");
                foreach (var i in Consumables)
                    i.Value.SaveAsXml(consumablesNode.AddElement("I"));

                var clothesNode = itemsNode.AddElement("C");
                foreach (var i in Cloths)
                    i.Value.SaveAsXml(clothesNode.AddElement("I"));

                var setsNode = itemsNode.AddElement("CS");
                foreach (var i in ClothingSets)
                    i.Value.SaveAsXml(setsNode.AddElement("CS"));
                
            }, "Items");
    }

    public static void LoadFromXml()
    {
        // Only these two dictionaries are emptied. Consumables, ClothingSets and the by-type lists
        // keep their entries, so Consumables.Add throws on an id it already holds.
        Passives.Clear();
        Cloths.Clear();
        XmlHelper.LoadResource(doc =>
        {
            XmlNode items = doc["I"];

            XmlNode node = items["P"];
            if (node != null)
                foreach (XmlNode itemNode in node.ChildNodes)
                {
                    Passive item = new Passive();
                    item.LoadFromXml(itemNode);
                    AddPassive(item);
                }

            node = items["CO"];
            if (node != null)
                foreach (XmlNode itemNode in node.ChildNodes)
                {
                    Consumable item = new Consumable();
                    item.LoadFromXml(itemNode);
                    // Add throws on a duplicate consumable id. Sets use the indexer instead, so a
                    // later duplicate set replaces the earlier one.
                    Consumables.Add(item.Id, item);
                    CheckNextId(item.Id);
                }

            node = items["C"];
            if (node != null)
                foreach (XmlNode itemNode in node.ChildNodes)
                {
                    Clothing item = new Clothing();
                    item.LoadFromXml(itemNode);
                    AddCloth(item);
                }

            node = items["CS"];
            if (node != null)
                foreach (XmlNode setNode in node.ChildNodes)
                {
                    ClothingSet item = new ClothingSet();
                    item.LoadFromXml(setNode);
                    AddClothingSet(item);
                }
        }, "Items");
        PostProcessPassives();
    }

    private static void PostProcessPassives()
    {
    }

    /// <summary>
    /// A passive with a DependsOnId must be loaded after the passive it names, or the lookup below
    /// throws KeyNotFoundException.
    /// </summary>
    private static void AddPassive(Passive item)
    {
        Passives.Add(item.Id, item);
        CheckNextId(item.Id);

        if (item.DependsOnId != 0)
        {
            Passive dependsOn = Passives[item.DependsOnId];
            // A parent holds only one Next, so when two passives depend on the same id, the one
            // loaded last stays linked. Dependents never enter PassivesByType.
            dependsOn.Next = item;
        }
        else
        {
            List<Passive> list = PassivesByType[(byte)item.Type];
            if(list == null)
                PassivesByType[(byte)item.Type] = list = new List<Passive>();
            list.Add(item);
        }
    }

    private static void AddCloth(Clothing item)
    {
        List<Clothing> list = ClothsByType[(byte)item.Type];
        if (list == null)
            ClothsByType[(byte)item.Type] = list = new List<Clothing>();
        list.Add(item);

        Cloths.Add(item.Id, item);

        CheckNextId(item.Id);
    }

    private static void AddClothingSet(ClothingSet item)
    {
        ClothingSets[item.Id] = item;
        CheckNextId(item.Id);
    }

    private static void CheckNextId(int id)
    {
    }
}
