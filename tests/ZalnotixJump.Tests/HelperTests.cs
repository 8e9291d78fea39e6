using System.Reflection;
using UnityEngine;
using Xunit;

// Helpers bought in the shop take effect in the round; the collections puzzle. Owned helpers and the theme's pieces
// live in process-wide statics, so each test puts them back.
public class HelperTests : Game
{
    // A head start switched on in the shop rides a rocket up to the theme's low height, steered or not, and is used up.
    [Fact]
    public void HeadStartCarriesTheFrogUpAndIsUsedUp()
    {
        Host();
        FroggyItems.AddConsumable(117, 2);
        try
        {
            Host("tap MainMenu.btn_Shop", "wait 1.5", "tap ConsumableActivator[0].btn_Cons", "tap MainMenu.btn_CloseLeft", "wait 1",
                 "tap MainMenu.btn_Start", "right", "wait 0.2", "none", "wait 0.8");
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

    // A full collection is a puzzle: a tile next to the gap slides into it; the solved puzzle pays once and starts the next collection.
    [Fact]
    public void FullCollectionsPuzzleSlidesItsTilesAndPaysOnceSolved()
    {
        Host("key Escape");
        Theme theme = Froggy.CurrentTheme;
        try
        {
            foreach (int id in theme.GetCollectableIds()) theme.AddCollectedItemId(id); // as the pickups of rounds do
            string seen = Host("tap MainMenu.btn_Collections", "wait 1", "look");
            Assert.Contains("lbl_Desc: Solve the puzzle", seen);
            var gui = Object.FindObjectsOfType(typeof(CollectionsGui))[0];
            var tiles = (System.Collections.Generic.List<PuzzleElement>)typeof(CollectionsGui).GetField("lPuzzleElements", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(gui);
            // Each shuffle, the first and the reset button's, can be slid back: an even number of tile pairs out of order.
            for (int shuffle = 0; shuffle < 20; shuffle++)
            {
                int[] ids = tiles.FindAll(t => !t.IsEmpty).ConvertAll(t => t.Id).ToArray();
                int inversions = 0;
                for (int i = 0; i < ids.Length; i++)
                    for (int j = i + 1; j < ids.Length; j++)
                        if (ids[i] > ids[j]) inversions++;
                Assert.Equal(0, inversions % 2);
                Host("tap CollectionsGui.btn_Reset");
            }
            int gap = tiles.FindIndex(t => t.IsEmpty), next = gap % 3 == 0 ? gap + 1 : gap - 1;
            PuzzleElement tile = tiles[next];
            Vector3 from = tile.transform.localPosition;
            UIManager.instance.Drag(tile.btn_Pic, new Vector3(next < gap ? 100 : -100, 0, 0));
            Assert.True(Mathf.Abs(tile.transform.localPosition.x - from.x) > 100);
            Assert.Same(tile, tiles[gap]);

            // Solved but for the last tile, which the gap left of it lets slide home.
            tiles.Sort((a, b) => a.Id.CompareTo(b.Id));
            tiles.Reverse(7, 2);
            typeof(CollectionsGui).GetMethod("SetNeighboors", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(gui, null);
            int gems = Froggy.Gems, collection = theme.CurrentCollectionIdx;
            UIManager.instance.Drag(tiles[8].btn_Pic, new Vector3(-100, 0, 0));
            seen = Host("tap InfoPopup.btn_Ok", "wait 1", "look");
            Assert.Equal(gems + 20, (int)Froggy.Gems);
            Assert.Equal((collection + 1) % theme.CollectionItemIds.Length, theme.CurrentCollectionIdx);
            Assert.Contains("lbl_Desc: Gather the pieces", seen);
            Assert.DoesNotContain("screen InfoPopup", seen);
        }
        finally
        {
            typeof(Theme).GetField("collectedCollectionItemIds", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(theme, null);
            typeof(Theme).GetProperty("CurrentCollectionIdx").SetValue(theme, 0);
        }
    }
}
