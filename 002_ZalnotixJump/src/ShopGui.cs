// Shop panel: one LiUpFrogBase row per upgrade chain; a row tap buys the chain's next level.
using System.Collections.Generic;
using UnityEngine;

public class ShopGui : MainMenuPanelCommon
{
    public UIScrollList sL_Upgrades;
    public GameObject pLiUpFrog;

    /// <summary>
    /// Chain heads in list order; a row's list id indexes this list.
    /// </summary>
    private List<Passive> lChains = new List<Passive>();
    private List<LiUpFrogBase> lRows = new List<LiUpFrogBase>();

    private void Start()
    {
        AddChains(PassiveTypes.PowerUpgrade);
        AddChains(PassiveTypes.FroggyUpgrade);

        if (OnCeated != null)
            OnCeated();
    }

    private void AddChains(PassiveTypes type)
    {
        foreach (Passive head in ItemStore.GetPassivesByType(type))
        {
            GameObject go = Instantiate(pLiUpFrog) as GameObject;
            sL_Upgrades.AddItem(go);
            LiUpFrogBase row = go.GetComponent<LiUpFrogBase>();
            row.OnBgrTap = OnRowTap;
            lChains.Add(head);
            lRows.Add(row);
            SetRow(lChains.Count - 1);
        }
    }

    /// <summary>
    /// The level is the count of owned levels; the row shows the next level to buy, or the last one
    /// once the chain is complete.
    /// </summary>
    private void SetRow(int id)
    {
        int lvl = 0;
        Passive shown = lChains[id];
        for (Passive p = lChains[id]; p != null && FroggyItems.HasItem(p.Id); p = p.Next)
        {
            lvl++;
            shown = p.Next ?? p;
        }
        lRows[id].Set(id, shown, lvl);
    }

    private void OnRowTap(int id, Item item, int lvl)
    {
        // A complete chain has nothing left to buy.
        if (FroggyItems.HasItem(item.Id))
            return;

        SoundPlayer.Play(SoundPlayer.eGUISound.tap);
        Froggy.TryToBuyItem(item, () =>
        {
            SoundPlayer.Play(SoundPlayer.eGUISound.buy);
            SetRow(id);
            MenuManager.RunAction<MainMenu>(Screens.MainMenu, m => m.RefreshBadges());
        }, lRows[id].btn_Bgr);
    }
}
