// FroggyItems: what the player owns, wears and has switched on, kept in its own save file.
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using ZalnotixJump;

/// <summary>
/// ClothsOnFroggy is the player's own outfit, one cloth per ClothType slot; what is attached to the
/// character at the moment may differ from it while a set is only shown (dressing room) or an
/// animation wears its own items.
/// </summary>
public static class FroggyItems
{
    /// <summary>
    /// Background states of a consumable button, in the order of the sprite's states.
    /// </summary>
    public enum MachtBgrState { buy, pick, active }

    public static event Action<int> OnHelperDeactivated;

    public static Dictionary<int, int> Consumables = new Dictionary<int, int>();
    public static List<int> ClothingSets = new List<int>();
    public static Clothing[] ClothsOnFroggy = new Clothing[(int)ClothType.Max];

    private static List<int> items = new List<int>();
    private static SumFeature[] features = new SumFeature[(int)Items.Features.Max];
    private static List<int> activeConsumables = new List<int>();
    private static Clothing[] attachedCloths = new Clothing[(int)ClothType.Max];
    private static bool dressing;

    static FroggyItems()
    {
        for (int i = 0; i < features.Length; i++)
        {
            features[i] = new SumFeature((Items.Features)i);
            features[i].Reset();
        }
        Load();
    }

    /// <summary>
    /// The set shown on the character, which is not the equipped one while dressing.
    /// </summary>
    public static ClothingSet CurrentSet { get; private set; }
    public static ClothingSet EquippedSet { get; private set; }
    /// <summary>
    /// Id of the equipped set (0 for none), as loaded and kept up to date since.
    /// </summary>
    public static int LoadedCurrentSet { get; private set; }

    #region Items and features

    public static bool HasItem(int id)
    {
        return items.Contains(id);
    }

    /// <summary>
    /// A consumable adds one to its count; anything else is owned once.
    /// </summary>
    public static void AddItem(Item item)
    {
        if (item is Consumable)
        {
            AddConsumable(item.Id, 1);
            return;
        }

        if (!HasItem(item.Id))
            Own(item);
    }

    public static float GetValue(Items.Features type)
    {
        return features[(int)type].Sum;
    }

    public static bool HasFeature(Items.Features type)
    {
        var providers = features[(int)type].Items;
        return providers != null && providers.Length > 0;
    }

    /// <summary>
    /// A passive that is the next level of an owned one replaces that level's features, so each
    /// level holds its full value, not the step from the level before.
    /// </summary>
    private static void Own(Item item)
    {
        items.Add(item.Id);

        var passive = item as Passive;
        if (passive != null)
        {
            Passive previous;
            if (ItemStore.Passives.TryGetValue(passive.DependsOnId, out previous) && previous.Features != null)
            {
                foreach (var feature in previous.Features)
                    features[(int)feature.Type].RemItem(previous);
            }
            if (passive.Features != null)
            {
                foreach (var feature in passive.Features)
                    features[(int)feature.Type].AddItem(passive, feature);
            }
        }
        else if (item is ClothingSet)
        {
            ClothingSets.Add(item.Id);
        }
    }

    #endregion

    #region Consumables

    /// <summary>
    /// A negative count uses items up.
    /// </summary>
    public static void AddConsumable(int id, int count)
    {
        int current;
        Consumables.TryGetValue(id, out current);
        Consumables[id] = current + count;
    }

    public static bool CanConsume(int id)
    {
        int count;
        return Consumables.TryGetValue(id, out count) && count > 0;
    }

    /// <summary>
    /// Marks an owned consumable for use; the count is left to whoever uses it up.
    /// </summary>
    public static void Activate(int id)
    {
        if (CanConsume(id) && !activeConsumables.Contains(id))
            activeConsumables.Add(id);
    }

    public static void Deactivate(int id)
    {
        if (activeConsumables.Remove(id) && OnHelperDeactivated != null)
            OnHelperDeactivated(id);
    }

    public static bool IsActive(int id)
    {
        return activeConsumables.Contains(id);
    }

    /// <summary>
    /// A used-up consumable's features count from the round's start (add) to its end.
    /// </summary>
    public static void SetRoundFeatures(Consumable item, bool add)
    {
        if (item.Features == null)
            return;

        foreach (var feature in item.Features)
        {
            if (add)
                features[(int)feature.Type].AddItem(item, feature);
            else
                features[(int)feature.Type].RemItem(item);
        }
    }

    #endregion

    #region Clothing

    public static void AddClothing(Clothing cloth)
    {
        if (!HasItem(cloth.Id))
            items.Add(cloth.Id);
    }

    public static void EquipSet(Item set)
    {
        EquippedSet = set as ClothingSet;
        LoadedCurrentSet = set.Id;
        WearSet(set, true);
    }

    public static void UnequipSet(Item set)
    {
        if (EquippedSet != set)
            return;

        EquippedSet = null;
        LoadedCurrentSet = 0;
        TakeOffSet((ClothingSet)set, true);
    }

    /// <summary>
    /// Replaces everything on the character by the set (null leaves it bare). With
    /// setClothsOnFroggy the set becomes the player's outfit; without it, it is only shown.
    /// </summary>
    public static void WearSet(Item set, bool setClothsOnFroggy = true)
    {
        SetClothsToDefault();
        if (setClothsOnFroggy)
            Array.Clear(ClothsOnFroggy, 0, ClothsOnFroggy.Length);

        CurrentSet = set as ClothingSet;
        if (CurrentSet != null)
            CurrentSet.Wear(setClothsOnFroggy);
    }

    /// <summary>
    /// With setClothsOnFroggy the set's slots of the outfit are emptied; without it the outfit's
    /// own cloths come back where the set's were.
    /// </summary>
    public static void TakeOffSet(ClothingSet set, bool setClothsOnFroggy = true)
    {
        set.TakeOff(setClothsOnFroggy);
        if (CurrentSet == set)
            CurrentSet = null;
    }

    /// <summary>
    /// Attaches the cloth in place of whatever is attached in its slot; setClothsOnFroggy also
    /// makes it the outfit's cloth for that slot, refresh shows it for the current state at once.
    /// Only the outfit changes while there is no character.
    /// </summary>
    public static void WearCloth(Clothing cloth, bool refresh, bool setClothsOnFroggy)
    {
        int slot = (int)cloth.Type;
        if (setClothsOnFroggy)
            ClothsOnFroggy[slot] = cloth;

        if (Froggy.FroggyObj == null)
            return;

        if (attachedCloths[slot] != null && attachedCloths[slot] != cloth)
            attachedCloths[slot].RemoveFromFroggy();
        attachedCloths[slot] = cloth;
        cloth.AttachToFroggy();

        if (dressing)
            cloth.SetLayer(LayerMask.NameToLayer("EZGuiImmune"));
        if (refresh)
            cloth.Refresh(Froggy.FroggyObj.CurrentState, -1);
    }

    /// <summary>
    /// Detaches the cloth. With setClothsOnFroggy its slot of the outfit is emptied if it held
    /// it; otherwise a different outfit cloth of that slot is put back on.
    /// </summary>
    public static void TakeOffCloth(Clothing cloth, bool setClothsOnFroggy)
    {
        int slot = (int)cloth.Type;
        cloth.RemoveFromFroggy();
        if (attachedCloths[slot] == cloth)
            attachedCloths[slot] = null;

        if (ClothsOnFroggy[slot] == cloth)
        {
            if (setClothsOnFroggy)
                ClothsOnFroggy[slot] = null;
        }
        else if (ClothsOnFroggy[slot] != null)
        {
            WearCloth(ClothsOnFroggy[slot], true, false);
        }
    }

    /// <summary>
    /// Puts the outfit on the character, as after it is made.
    /// </summary>
    public static void WearCloths()
    {
        for (int i = 0; i < ClothsOnFroggy.Length; i++)
        {
            if (ClothsOnFroggy[i] != null)
                WearCloth(ClothsOnFroggy[i], true, false);
        }
        CurrentSet = EquippedSet;
    }

    /// <summary>
    /// Detaches every cloth, leaving the character's own look; the outfit is kept.
    /// </summary>
    public static void SetClothsToDefault()
    {
        for (int i = 0; i < attachedCloths.Length; i++)
        {
            if (attachedCloths[i] != null)
                attachedCloths[i].RemoveFromFroggy();
            attachedCloths[i] = null;
        }
        CurrentSet = null;
    }

    public static void RefreshCloths(FJObjectState state)
    {
        foreach (var cloth in attachedCloths)
        {
            if (cloth != null)
                cloth.Refresh(state, -1);
        }
    }

    public static void SetStates(string stateName)
    {
        foreach (var cloth in attachedCloths)
        {
            if (cloth != null)
                cloth.SetState(stateName);
        }
    }

    public static void SetDefaultStates(string stateName)
    {
        foreach (var cloth in attachedCloths)
        {
            if (cloth != null)
                cloth.SetDefaultState(stateName);
        }
    }

    /// <summary>
    /// While dressing, cloths put on join the layer the dressing room draws the character on.
    /// </summary>
    public static void BeginDressing()
    {
        dressing = true;
    }

    public static void EndDressing()
    {
        dressing = false;
    }

    #endregion

    #region Save & Load

    /// <summary>
    /// Owned ids in the order they were got (so a chain's levels load in order), consumable
    /// counts and the equipped set; the outfit is that set's cloths.
    /// </summary>
    public static void Save()
    {
        XmlHelper.Save(doc =>
        {
            var node = doc.AddElement("FI");
            node.AddAttribute("ES", LoadedCurrentSet, 0);
            foreach (var id in items)
                node.AddElement("I").AddAttribute("I", id);
            foreach (var pair in Consumables)
            {
                var cons = node.AddElement("C");
                cons.AddAttribute("I", pair.Key);
                cons.AddAttribute("N", pair.Value);
            }
        }, "FroggyItems");
    }

    private static void Load()
    {
        XmlHelper.Load(doc =>
        {
            XmlNode node = doc["FI"];
            foreach (XmlNode child in node.ChildNodes)
            {
                var id = child.GetAttribute("I", 0);
                if (child.Name == "C")
                {
                    Consumables[id] = child.GetAttribute("N", 0);
                    continue;
                }
                // Ids no longer in the store are dropped.
                var item = ItemStore.FindItem(id);
                if (item != null && !HasItem(id))
                    Own(item);
            }

            ClothingSet set;
            if (ItemStore.ClothingSets.TryGetValue(node.GetAttribute("ES", 0), out set))
            {
                EquippedSet = set;
                LoadedCurrentSet = set.Id;
                for (int i = 0; i < set.Mapping.Length; i++)
                {
                    if (set.Mapping[i] != 0)
                    {
                        var cloth = ItemStore.Cloths[set.Mapping[i]];
                        ClothsOnFroggy[(int)cloth.Type] = cloth;
                    }
                }
            }
        }, "FroggyItems");
    }

    #endregion
}
