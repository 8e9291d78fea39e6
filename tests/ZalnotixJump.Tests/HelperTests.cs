using System.Reflection;
using UnityEngine;
using Xunit;

// Helpers bought in the shop take effect in the round; the collections puzzle. Owned helpers and the theme's pieces
// live in process-wide statics, so each test puts them back.
public class HelperTests : Game
{
    // A head start switched on in the shop rides a rocket up to the theme's low height and is used up.
    [Fact]
    public void HeadStartCarriesTheFrogUpAndIsUsedUp()
    {
        Host();
        FroggyItems.AddConsumable(117, 2);
        try
        {
            Host("tap MainMenu.btn_Shop", "wait 1.5", "tap ConsumableActivator[0].btn_Cons", "tap MainMenu.btn_CloseLeft", "wait 1",
                 "tap MainMenu.btn_Start", "wait 1");
            Assert.True(Froggy.Rocket);
            Assert.Equal(1, FroggyItems.Consumables[117]);
            Assert.False(FroggyItems.IsActive(117));
            Assert.True(RunUntil(() => !Froggy.Rocket, 4));
            Assert.True(Gamelogic.Instance.FroggyMaxHeight >= Froggy.CurrentTheme.HeightLow);
        }
        finally { FroggyItems.AddConsumable(117, -FroggyItems.Consumables[117]); }
    }

    // The auto rocket fires by itself at the first fall of the round; the next fall is a fall.
    [Fact]
    public void AutoRocketSavesAFallingFrogOnce()
    {
        Host();
        FroggyItems.AddConsumable(119, 1);
        FroggyItems.Activate(119);
        Host("tap MainMenu.btn_Start", "wait 0.5");
        Assert.Equal(0, FroggyItems.Consumables[119]);

        Froggy.Position = Froggy.Position + Vector3.down * 3000;
        Host("wait 0.5");
        Assert.False(Froggy.Died);
        Assert.True(Froggy.Rocket);
        Assert.True(Froggy.Velocity.y > 0);

        Assert.True(RunUntil(() => !Froggy.Rocket, 4));
        Froggy.Position = Froggy.Position + Vector3.down * 3000;
        Host("wait 0.5");
        Assert.True(Froggy.Died);
    }

    // A piece picked up in a round shows in the collections panel the main menu opens.
    [Fact]
    public void CollectionsPanelOpensAndShowsACollectedPiece()
    {
        Host("tap MainMenu.btn_Start", "wait 0.5");
        try
        {
            U3DIngameItem.Create(IngameItemTypes.CollectionItem).Trans.position = Froggy.ItemCollider.transform.position + Froggy.ItemCollider.center;
            Host("wait 0.2");
            Assert.Single(Froggy.CurrentTheme.CollectedCollectionItemIds);

            Gamelogic.Instance.Restart();
            string seen = Host("wait 1", "tap MainMenu.btn_Collections", "wait 1", "look");
            Assert.Contains("lbl_RightTitle: Collections", seen);
            Assert.Contains("lbl_Desc: Gather the pieces", seen);
            // The collection's eight grey pieces behind, the collected one and the empty slot.
            Assert.Equal(10, Object.FindObjectsOfType(typeof(PuzzleElement)).Length);
        }
        finally { typeof(Theme).GetField("collectedCollectionItemIds", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Froggy.CurrentTheme, null); }
    }
}
