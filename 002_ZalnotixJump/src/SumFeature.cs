/*
 * Keeps a running total of one feature type over the providers added to it, starting from that
 * type's entry in Items.FeatureDefaults, or 0 if none. AddItem and Recalculate report the total to
 * MissionSystem as FeatureValue progress.
 */
using System;

public class SumFeature
{
    private IFeatureProvider[] items;

    public SumFeature(Items.Features type)
    {
        this.Type = type;
        this.SetDefault();
    }

    public Items.Features Type
    {
        get;
        private set;
    }

    public ProtectedFloat Sum
    {
        get;
        private set;
    }

    public IFeatureProvider[] Items
    {
        get
        {
            return this.items;
        }
    }

    public void AddItem(IFeatureProvider item, Feature feature)
    {
        // Grows the array by one on each call without checking for duplicates, so a provider added
        // twice counts twice.
        if(this.items == null)
            items = new IFeatureProvider[1];
        else
            Array.Resize(ref this.items, this.items.Length + 1);
        this.items[this.items.Length-1] = item;
        this.Sum += feature.Value;
        MissionSystem.SetProgress(MissionTypes.FeatureValue, Type, (int)(float)this.Sum);
    }

    public void RemItem(IFeatureProvider item)
    {
        if(this.items == null || this.items.Length == 0)
            return;
        int index = Array.IndexOf(this.items, item);
        if(index == -1)
            return;
        // Subtracts the provider's current feature value, which may differ from the value given to
        // AddItem. The last element is moved into the gap, so order is not kept.
        Feature feature = item.FindFeature(this.Type);
        this.Sum -= feature.Value;
        this.items[index] = this.items[this.items.Length - 1];
        Array.Resize(ref this.items, this.items.Length - 1);
    }

    public void Recalculate()
    {
        // With no items this does nothing, and Sum keeps its value.
        if (this.items != null && this.items.Length > 0)
        {
            this.SetDefault();
            foreach (var item in items)
            {
                this.Sum += item.FindFeature(this.Type).Value;
            }
            // The cast drops the fraction: a Sum of 2.9 reports 2.
            MissionSystem.SetProgress(MissionTypes.FeatureValue, Type, (int)(float)this.Sum);
        }
    }

    public void Reset()
    {
        this.SetDefault();
        this.items = null;
    }

    private void SetDefault()
    {
        ProtectedFloat defaultValue;
        // global:: is needed because inside this class the name Items would bind to the Items
        // property, not the type.
        if(!global::Items.FeatureDefaults.TryGetValue(Type, out defaultValue))
            defaultValue = 0f;
        this.Sum = defaultValue;
    }
}
