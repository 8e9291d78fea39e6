/*
 * Builds the reward tables for two kinds of mystery box, and grants consumables only once their
 * unlocking mission is done. Each MysteryBoxReward pairs a Chance and an Amount with a Rewarder
 * delegate that changes Froggy's coins, gems or tickets when invoked. Chance values rise along
 * each list. The static MAX_CHANCE is overwritten with the top value by whichever list was
 * generated last, so it must be read after the matching Generate call. The consumable helpers look
 * the item up in ItemStore and its mission in MissionSystem.
 */
using System;
using System.Collections.Generic;

public static class MysteryBox
{
    /// <summary>
    /// Shared by both tables: it holds 70 or 100 after the in-game list and 147 after the super
    /// list.
    /// </summary>
    public static float MAX_CHANCE = 100;

    public static List<MysteryBoxReward> GenerateIngameRewardList()
    {
        List<MysteryBoxReward> list = new List<MysteryBoxReward>();
        list.Add(new MysteryBoxReward(15, MysteryBoxRewardType.Coin, ThemeIds.None, 50, () => Froggy.Coins += 50, linkedObjectId: 4503));
        list.Add(new MysteryBoxReward(27, MysteryBoxRewardType.Coin, ThemeIds.None, 100, () => Froggy.Coins += 100, linkedObjectId: 4503));
        list.Add(new MysteryBoxReward(32, MysteryBoxRewardType.Coin, ThemeIds.None, 200, () => Froggy.Coins += 200, linkedObjectId: 4503));
        list.Add(new MysteryBoxReward(35, MysteryBoxRewardType.Coin, ThemeIds.None, 500, () => Froggy.Coins += 500, linkedObjectId: 4503));
        list.Add(new MysteryBoxReward(55, MysteryBoxRewardType.Gem, ThemeIds.None, 1, () => Froggy.Gems += 1, linkedObjectId: 4506));
        list.Add(new MysteryBoxReward(65, MysteryBoxRewardType.Gem, ThemeIds.None, 2, () => Froggy.Gems += 2, linkedObjectId: 4506));
        list.Add(new MysteryBoxReward(70, MysteryBoxRewardType.Gem, ThemeIds.None, 3, () => Froggy.Gems += 3, linkedObjectId: 4506));
        // Set before the ticket rewards are appended. Without map step 1 the top stays 70; with
        // it, the line below raises it to 100.
        MAX_CHANCE = list[list.Count-1].Chance;

        // Ticket rewards are added only when the stored MapStep is exactly 1.
        if (SecurePlayerPrefs.GetInt("MapStep",0) == 1)
        {
            list.Add(new MysteryBoxReward(85, MysteryBoxRewardType.ChallangeTicket, ThemeIds.None, 1, () => Froggy.ChallangeTickets += 1, linkedObjectId: 4515));
            list.Add(new MysteryBoxReward(95, MysteryBoxRewardType.ChallangeTicket, ThemeIds.None, 2, () => Froggy.ChallangeTickets += 2, linkedObjectId: 4515));
            list.Add(new MysteryBoxReward(100, MysteryBoxRewardType.ChallangeTicket, ThemeIds.None, 3, () => Froggy.ChallangeTickets += 3, linkedObjectId: 4515));
            MAX_CHANCE = 100;
        }

        return list;
    }
    public static List<MysteryBoxReward> GenerateSuperRewardList()
    {
        List<MysteryBoxReward> list = new List<MysteryBoxReward>();
        list.Add(new MysteryBoxReward(10, MysteryBoxRewardType.Coin, ThemeIds.None, 50, () => Froggy.Coins += 50, linkedObjectId: 4503));
        list.Add(new MysteryBoxReward(20, MysteryBoxRewardType.Coin, ThemeIds.None, 100, () => Froggy.Coins += 100, linkedObjectId: 4503));
        list.Add(new MysteryBoxReward(30, MysteryBoxRewardType.Coin, ThemeIds.None, 150, () => Froggy.Coins += 150, linkedObjectId: 4503));
        list.Add(new MysteryBoxReward(45, MysteryBoxRewardType.Coin, ThemeIds.None, 200, () => Froggy.Coins += 200, linkedObjectId: 4503));
        list.Add(new MysteryBoxReward(60, MysteryBoxRewardType.Coin, ThemeIds.None, 250, () => Froggy.Coins += 250, linkedObjectId: 4503));
        list.Add(new MysteryBoxReward(68, MysteryBoxRewardType.Coin, ThemeIds.None, 500, () => Froggy.Coins += 500, linkedObjectId: 4503));
        list.Add(new MysteryBoxReward(72, MysteryBoxRewardType.Coin, ThemeIds.None, 750, () => Froggy.Coins += 750, linkedObjectId: 4503));
        list.Add(new MysteryBoxReward(74, MysteryBoxRewardType.Coin, ThemeIds.None, 1000, () => Froggy.Coins += 1000, linkedObjectId: 4503));
        // Gaps between neighbouring Chance values shrink as payouts grow. From 74 to 74.75 is 0.75
        // for 10000 coins, against 10 from zero for the first 50 coins.
        list.Add(new MysteryBoxReward((float)74.75, MysteryBoxRewardType.Coin, ThemeIds.None, 10000, () => Froggy.Coins += 10000, linkedObjectId: 4503));

        list.Add(new MysteryBoxReward(85, MysteryBoxRewardType.Gem, ThemeIds.None, 1, () => Froggy.Gems += 1, linkedObjectId: 4506));
        list.Add(new MysteryBoxReward(100, MysteryBoxRewardType.Gem, ThemeIds.None, 5, () => Froggy.Gems += 5, linkedObjectId: 4506));
        list.Add(new MysteryBoxReward(115, MysteryBoxRewardType.Gem, ThemeIds.None, 10, () => Froggy.Gems += 10, linkedObjectId: 4506));
        list.Add(new MysteryBoxReward(121, MysteryBoxRewardType.Gem, ThemeIds.None, 20, () => Froggy.Gems += 20, linkedObjectId: 4506));
        list.Add(new MysteryBoxReward(125, MysteryBoxRewardType.Gem, ThemeIds.None, 30, () => Froggy.Gems += 30, linkedObjectId: 4506));
        list.Add(new MysteryBoxReward(128, MysteryBoxRewardType.Gem, ThemeIds.None, 50, () => Froggy.Gems += 50, linkedObjectId: 4506));
        list.Add(new MysteryBoxReward(129, MysteryBoxRewardType.Gem, ThemeIds.None, 100, () => Froggy.Gems += 100, linkedObjectId: 4506));
        // Lies 0.0294 above the 100-gem entry, the smallest gap in the list. Its type is Jackpot,
        // yet its rewarder adds gems.
        list.Add(new MysteryBoxReward((float)129.0294, MysteryBoxRewardType.Jackpot, ThemeIds.None, 5000, () => Froggy.Gems += 5000, linkedObjectId: 4506));

        list.Add(new MysteryBoxReward(137, MysteryBoxRewardType.ChallangeTicket, ThemeIds.None, 1, () => Froggy.ChallangeTickets += 1, linkedObjectId: 4515));
        list.Add(new MysteryBoxReward(143, MysteryBoxRewardType.ChallangeTicket, ThemeIds.None, 2, () => Froggy.ChallangeTickets += 2, linkedObjectId: 4515));
        list.Add(new MysteryBoxReward(147, MysteryBoxRewardType.ChallangeTicket, ThemeIds.None, 3, () => Froggy.ChallangeTickets += 3, linkedObjectId: 4515));
        // Read from the last entry before sorting. Entries are added in rising order, so this is
        // also the maximum, and the sort leaves the order as built.
        MAX_CHANCE = list[list.Count-1].Chance;
        list.Sort((MysteryBoxReward a, MysteryBoxReward b) => a.Chance.Value.CompareTo(b.Chance.Value));
        return list;
    }

    public static bool AddConsumable(ConsumableMapping item, int count = 1)
    {
        int id = (int)item;
        // An id missing from ItemStore.Consumables, or a mission id missing from MissionsById,
        // throws KeyNotFoundException.
        int missionId = ItemStore.Consumables[id].MissionId;
        // A MissionId of 0 means no unlock is needed. Otherwise the consumable is granted only
        // once that mission is completed, and the return value tells whether it was granted.
        if (missionId == 0)
        {
            FroggyItems.AddConsumable(id, count);
            return true;
        }
        else
        {
            var mission = MissionSystem.MissionsById[missionId];
            if (mission.IsCompleted)
            {
                FroggyItems.AddConsumable(id, count);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Applies the same unlock test as AddConsumable without granting anything.
    /// </summary>
    public static bool CanAddConsumable(ConsumableMapping item, int count = 1)
    {
        int id = (int)item;
        int missionId = ItemStore.Consumables[id].MissionId;
        if (missionId == 0)
        {
            return true;
        }
        else
        {
            var mission = MissionSystem.MissionsById[missionId];
            if (mission.IsCompleted)
            {
                return true;
            }
        }
        return false;
    }

    public static MysteryBoxReward AddConsumable(float chance, ConsumableMapping item, int count, MysteryBoxRewardType typeIfItem, int lockedCoins, int lockedGems, int LOId)
    {
        // A still-locked consumable is replaced by a coin reward of lockedCoins, or by a gem
        // reward of lockedGems if lockedCoins is 0. With both at 0 it throws. For example,
        // lockedCoins 0 and lockedGems 3 yield a 3-gem reward.
        if (!CanAddConsumable(item, count))
        {
            if (lockedCoins != 0)
                return new MysteryBoxReward(chance, MysteryBoxRewardType.Coin, ThemeIds.None, lockedCoins, () =>
                {
                    Froggy.Coins += lockedCoins;
                }, linkedObjectId: 4503);
            if (lockedGems != 0)
                return new MysteryBoxReward(chance, MysteryBoxRewardType.Gem, ThemeIds.None, lockedGems, () =>
                {
                    Froggy.Gems += lockedGems;
                }, linkedObjectId: 4506);
            else
                throw new ArgumentException("No coin or gem reward for consumable!");
        }
        // The unlock check runs again when Rewarder is invoked, and its result is discarded there.
        return new MysteryBoxReward(chance, typeIfItem, ThemeIds.None, count, () =>
        {
            MysteryBox.AddConsumable(item, count);
        }, LOId);
    }

    /// <summary>
    /// Only two themes have an id; every other theme gives -1.
    /// </summary>
    public static int GetThemeResourceLOId(ThemeIds themeId)
    {
        switch (themeId)
        {
            case ThemeIds.Jurassic:
                return 4512;
            case ThemeIds.Megapolis:
                return 4499;
        }
        return -1;
    }
}

/// <summary>
/// One table entry. Chance and Amount are stored through ProtectedFloat and ProtectedInt, Rewarder
/// applies the reward, and Data stays null unless the seven-argument constructor is used.
/// </summary>
public sealed class MysteryBoxReward
{
    public ProtectedFloat Chance;
    public ProtectedInt Amount;
    public MysteryBoxRewardType Type;
    public ThemeIds Theme;
    public Action Rewarder;
    public int LinkedObjectId;
    public object Data;
    public MysteryBoxReward(float chance, MysteryBoxRewardType type, ThemeIds theme, int amount, Action action, int linkedObjectId)
        : this(chance, type, theme, amount, action, linkedObjectId, null) { }
    public MysteryBoxReward(float chance, MysteryBoxRewardType type, ThemeIds theme, int amount, Action action, int linkedObjectId, object data)
    {
        Chance = chance;
        Amount = amount;
        Type = type;
        Theme = theme;
        Rewarder = action;
        LinkedObjectId = linkedObjectId;
        Data = data;
    }
}
