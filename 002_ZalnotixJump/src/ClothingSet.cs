/*
 * Clothing set item whose Mapping holds one cloth id per ClothType slot, with 0 meaning an empty
 * slot. Buy, Wear, TakeOff and HasAttachedCloth each loop over the slots and look every non-zero
 * id up in ItemStore.Cloths. The mapping is saved as attributes M0, M1 and so on after the base
 * item attributes.
 */
using System.Xml;

using UnityEngine;

#region Class implementation

public class ClothingSet : Item
{
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="ClothingSet"/> class.
    /// </summary>
    public ClothingSet()
    {
        // The length is fixed at ClothType.Max, so save and load always handle exactly that many
        // attributes. If Max were 4, they would be M0 to M3.
        Mapping = new int[(int)ClothType.Max];
    }

    #endregion Constructors

    #region Properties

    public int[] Mapping
    {
        get;
        private set;
    }

    public int PriceResource
    {
        get;
        set;
    }

    #endregion Properties

    #region Methods

    public override void Buy()
    {
        // The base purchase runs first, then mission progress rises by one, then each non-empty
        // slot's cloth is added to the owned items.
        base.Buy();

        MissionSystem.IncrementProgress(MissionTypes.BuyCostume, 1);

        for (int i = 0; i < Mapping.Length; i++)
        {
            if (Mapping[i] != 0)
            {
                FroggyItems.AddClothing(ItemStore.Cloths[Mapping[i]]);
            }
        }
    }

    #region ISavable

    public override void SaveAsXml(XmlNode node)
    {
        base.SaveAsXml(node);
        for (int i = 0; i < Mapping.Length; i++)
        {
            node.AddAttribute("M" + i, this.Mapping[i]);
        }
    }

    public override void LoadFromXml(XmlNode node)
    {
        base.LoadFromXml(node);
        for (int i = 0; i < Mapping.Length; i++)
        {
            // A missing attribute reads as 0, which is an empty slot.
            Mapping[i] = node.GetAttribute("M" + i, 0);
        }
    }

    #endregion

    /// <summary>
    /// Wear this instance.
    /// </summary>
    /// <param name="setClothsOnFroggy">If set to <c>true</c> set with cloth.</param>
    public void Wear(bool setClothsOnFroggy = false)
    {
        // Wear defaults setClothsOnFroggy to false while TakeOff defaults it to true. Each cloth
        // is worn with true as the second argument.
        for (int i = 0; i < Mapping.Length; i++)
        {
            var cloth = Mapping[i] != 0 ? ItemStore.Cloths[Mapping[i]] : null;
            if (cloth != null)
            {
                FroggyItems.WearCloth(cloth, true, setClothsOnFroggy);
            }
        }
    }

    /// <summary>
    /// Takes the off.
    /// </summary>
    /// <param name="setClothsOnFroggy">If set to <c>true</c> set with cloth.</param>
    public void TakeOff(bool setClothsOnFroggy = true)
    {
        for (int i = 0; i < Mapping.Length; i++)
        {
            if (Mapping[i] != 0)
            {
                FroggyItems.TakeOffCloth(ItemStore.Cloths[Mapping[i]], setClothsOnFroggy);
            }
        }
    }

    /// <summary>
    /// Has the attached cloth.
    /// </summary>
    /// <returns><c>true</c>, if attached cloth was haved, <c>false</c> otherwise.</returns>
    public bool HasAttachedCloth()
    {
        // Returns on the first attached cloth found. Slots whose id has no entry in Cloths are
        // skipped.
        for (int i = 0, clothId = 0, clothingCount = Mapping.Length; i < clothingCount; i++)
        {
            clothId = Mapping[i];
            if (clothId != 0 && ItemStore.Cloths[clothId] != null && ItemStore.Cloths[clothId].IsAttached)
            {
                return true;
            }
        }

        return false;
    }

    #endregion Methods

    #region Override Methods

    public override string ToString()
    {
        return string.Format("{0} {1}", Id.ToString(), Name);
    }

    #endregion Override Methods
}

#endregion Class implementation
