using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using UnityEngine;
using Xunit;

// Shop, clothing and the coin/gem/ticket packs, opened from the main menu as a player does. Owned items live in
// process-wide statics, so each test uses items no other test buys.
public class ShopTests : Game
{
    // The store fills its static product table once and the popup manager keeps its prefabs, as the game makes
    // both once per run; here each test's clean engine makes them anew.
    public ShopTests()
    {
        const BindingFlags statics = BindingFlags.NonPublic | BindingFlags.Static;
        ((System.Collections.IDictionary)typeof(InAppPurchase).GetField("productIDs", statics).GetValue(null)).Clear();
        typeof(PopupManager).GetField("instance", statics).SetValue(null, null);
    }

    // Job 8: with no coins a shop row offers the smallest coin pack; the consumables bar switches on an owned helper.
    [Fact]
    public void ShopOffersTheSmallestPackAndTheBarActivatesOwnedHelpers()
    {
        Host();
        Froggy.Coins = 0;
        FroggyItems.AddConsumable(121, 1);
        try
        {
            string seen = Host("tap MainMenu.btn_Shop", "wait 0.5", "tap LiUpFrogBase.btn_Bgr", "wait 0.5", "look");
            Assert.Contains("screen BuyPopup", seen);
            Assert.Contains("lbl_ProdName: 5000 coins", seen);

            seen = Host("tap BuyPopup.btn_Close", "wait 0.5", "tap ConsumableActivator.btn_Cons", "wait 0.5", "look");
            Assert.True(FroggyItems.IsActive(121));
            Assert.Contains("lbl_Info: 1X", seen);
        }
        finally { FroggyItems.Deactivate(121); FroggyItems.AddConsumable(121, -1); }
    }

    // Issue 12: a shop row's buy button with enough coins buys the chain's next level and the row shows it.
    [Fact]
    public void ShopRowBuysTheNextLevelWithEnoughCoins()
    {
        Host("tap MainMenu.btn_Shop", "wait 0.5");
        Froggy.Coins = 5000;
        var rows = UnityEngine.Object.FindObjectsOfType(typeof(LiUpFrogBase));
        var row = (LiUpFrogBase)rows[rows.Length - 1];
        Item item = row.Item;
        int lvl = row.Lvl;

        Host("tap LiUpFrogBase.btn_Bgr", "wait 0.5");
        Assert.True(FroggyItems.HasItem(item.Id));
        Assert.Equal(5000 - (int)item.PriceCoins, (int)Froggy.Coins);
        Assert.Equal(lvl + 1, row.Lvl);
    }

    // Job 9: the clothes panel buys the shown set and the character wears it; unequipping and closing takes it off.
    [Fact]
    public void ClothesPanelBuysWearsAndTakesOffASet()
    {
        Host();
        Froggy.Gems = 50;
        var head = Froggy.FroggyObj.SkeletonImpl.GetBoneById(35).Sprite.SpriteMesh;
        string seen = Host("tap MainMenu.btn_Dresses", "wait 0.5", "look", "tap ClothingGui.btn_Buy", "wait 0.5", "look");
        Assert.Contains("lbl_ItemName: Explorer", seen);
        Assert.Contains("[btn_EquipEunequip]: Unequip", seen);
        Assert.Equal(40, (int)Froggy.Gems);
        Assert.Same(ItemStore.ClothingSets[400], FroggyItems.EquippedSet);
        Assert.True(ItemStore.Cloths[300].IsAttached);
        Assert.False(head.activeSelf);

        seen = Host("tap ClothingGui.btn_EquipEunequip", "wait 0.5", "look", "tap MainMenu.btn_CloseLeft", "wait 0.5");
        Assert.Contains("[btn_EquipEunequip]: Equip", seen);
        Assert.Null(FroggyItems.EquippedSet);
        Assert.False(ItemStore.Cloths[300].IsAttached);
        Assert.True(head.activeSelf);
        Assert.DoesNotContain("lbl_Clothing", Host("look")); // the only set the gems paid for is bought: its badge goes
    }

    // Issue 9: buying a passive takes its price and raises its feature, a second buy is refused, the save holds it;
    // wearing a set fills the character's slots and taking it off gives the frog its own parts back.
    [Fact]
    public void PassiveBoughtOnceSavedAndSetWornThenTakenOff()
    {
        Host();
        Froggy.Coins = 1000;
        Passive balloon = ItemStore.Passives[10];
        float before = FroggyItems.GetValue(Items.Features.BalloonUpgrade);
        int bought = 0;
        Froggy.TryToBuyItem(balloon, () => bought++);
        Froggy.TryToBuyItem(balloon, () => bought++);
        Assert.Equal(1, bought);
        Assert.Equal(900, (int)Froggy.Coins);
        Assert.True(FroggyItems.HasItem(10));
        Assert.True(FroggyItems.GetValue(Items.Features.BalloonUpgrade) > before);

        Froggy.Save();
        var saved = new List<int>();
        XmlHelper.Load(doc => { foreach (XmlNode n in doc["FI"].ChildNodes) saved.Add(n.GetAttribute("I", 0)); }, "FroggyItems");
        Assert.Contains(10, saved);

        ClothingSet set = ItemStore.ClothingSets[401];
        Clothing legs = ItemStore.Cloths[303];
        var thigh = Froggy.FroggyObj.SkeletonImpl.GetBoneById(4).Sprite.SpriteMesh;
        FroggyItems.EquipSet(set);
        Assert.Same(legs, FroggyItems.ClothsOnFroggy[(int)ClothType.Legs]);
        Assert.True(legs.IsAttached);
        Assert.False(thigh.activeSelf);
        FroggyItems.UnequipSet(set);
        Assert.Null(FroggyItems.ClothsOnFroggy[(int)ClothType.Legs]);
        Assert.False(legs.IsAttached);
        Assert.True(thigh.activeSelf);
    }

    // Job 10: a gem pack through billing fails unpaid and gives nothing; coin and ticket packs are paid in gems;
    // restoring finds nothing bought.
    [Fact]
    public void PacksFromTheMainMenu()
    {
        Host();
        Froggy.Gems = 2000;
        int coins = Froggy.Coins, tickets = Froggy.ChallangeTickets;
        string seen = Host("tap MainMenu.btn_Gem", "wait 0.5", "tap IAPField.btn_Buy", "wait 0.5", "tap BuyPopup.btn_GetIt", "wait 0.5", "look");
        Assert.Contains("lbl_Info: The purchase did not go through", seen);
        Assert.Equal(2000, (int)Froggy.Gems);

        seen = Host("tap InfoPopup.btn_Ok", "wait 0.5", "tap MainMenu.btn_Coin", "wait 0.5", "tap IAPField.btn_Buy", "wait 0.5",
            "tap BuyPopup.btn_GetIt", "wait 0.5", "look");
        Assert.Contains("lbl_Info: Thank you for your purchase!", seen);
        Assert.Equal(coins + 100000, (int)Froggy.Coins);
        Assert.Equal(500, (int)Froggy.Gems);

        Host("tap InfoPopup.btn_Ok", "wait 0.5", "tap MainMenu.btn_Ticket", "wait 0.5", "tap IAPField.btn_Buy", "wait 0.5",
            "tap BuyPopup.btn_GetIt", "wait 0.5", "tap InfoPopup.btn_Ok", "wait 0.5");
        Assert.Equal(tickets + 120, (int)Froggy.ChallangeTickets);
        Assert.Equal(200, (int)Froggy.Gems);

        seen = Host("tap MainMenu.btn_CloseLeft", "wait 0.5", "tap MainMenu.btn_Options", "wait 0.5", "tap OptionsGui.btn_Restore", "wait 0.5", "look");
        Assert.Equal(200, (int)Froggy.Gems);
        Assert.DoesNotContain("screen InfoPopup", seen);
    }

    // Issue 6: a gem pack bought through InAppPurchase fails unpaid and credits nothing; the test's own allowance
    // makes the next one succeed and credit its gems.
    [Fact]
    public void GemPackIsCreditedOnlyWhenPaid()
    {
        Host();
        Froggy.Gems = 0;
        Assert.True(RunUntil(InAppPurchase.CheckStoreInited, 3f));
        InAppProduct pack = InAppPurchase.Instance.GetSmallestProduct(1, eRewardType.Gem);
        bool ok = false, failed = false;
        InAppPurchase.Instance.OnPurchaseSuccessful = p => ok = true;
        InAppPurchase.Instance.OnPurchaseFailed = () => failed = true;

        Assert.True(InAppPurchase.Instance.PurchaseProduct(pack));
        Assert.True(RunUntil(() => ok || failed, 2f));
        Assert.False(ok);
        Assert.Equal(0, (int)Froggy.Gems);

        failed = false;
        GoogleIAB.AllowOnePurchaseForTest();
        InAppPurchase.Instance.PurchaseProduct(pack);
        Assert.True(RunUntil(() => ok || failed, 2f));
        Assert.True(ok);
        Assert.Equal(150, (int)Froggy.Gems);
    }

    // Issue 12: the language screen switches Localizer, and labels re-read in the new language.
    [Fact]
    public void LanguageScreenSwitchesTheLabels()
    {
        Host("tap MainMenu.btn_Options", "wait 0.5", "tap OptionsGui.btn_Languages", "wait 0.5");
        var gui = (LanguagesGUI)UnityEngine.Object.FindObjectsOfType(typeof(LanguagesGUI))[0];
        UIButton german = Array.Find(gui.GetComponentsInChildren<UIButton>(), b => b.Text == "DEUTSCH");
        try
        {
            UIManager.instance.Tap(german);
            string seen = Host("wait 0.5", "look");
            Assert.Equal(Localizer.Locals.German, Localizer.Current);
            Assert.Contains("lbl_Title: Sprache", seen);
            seen = Host("tap LanguagesGUI.btn_Close", "wait 0.5", "look");
            Assert.Contains(": Optionen", seen);
        }
        finally { Localizer.Current = Localizer.Locals.English; }
    }

    // Issue 12: an info popup shows its text and closes on its button.
    [Fact]
    public void InfoPopupShowsItsTextAndClosesOnItsButton()
    {
        Host();
        PopupManager.Instance.ThrowInfoPopup("NEEDNET".Localize(), false, () => PopupManager.Instance.ClosePopup());
        string seen = Host("wait 0.5", "look");
        Assert.Contains("screen InfoPopup", seen);
        Assert.Contains("lbl_Info: " + "NEEDNET".Localize(), seen);
        seen = Host("tap InfoPopup.btn_Ok", "wait 0.5", "look");
        Assert.DoesNotContain("screen InfoPopup", seen);
    }
}
