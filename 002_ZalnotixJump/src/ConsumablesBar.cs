/*
 * Lays out one ConsumableActivator per store consumable and decides what a tap on any of them
 * does. Awake fills the anchors in the order ItemStore.Consumables enumerates its keys. A tap
 * toggles a consumable that can be consumed, or otherwise opens the purchase popup. Either way,
 * the tapped button's own refresh callback updates it.
 */
using System;
using System.Collections.Generic;


using UnityEngine;


public class ConsumablesBar : MonoBehaviour
{
    public Transform[] anchors;

    public GameObject pConsActivator;

    public SpriteText lbl_Cons;
    
    public SimplePopup simplePopup;

    private List<ConsumableActivator> lActivators;

    void Awake()
    {
        lActivators = new List<ConsumableActivator>();

        GameObject go;
        ConsumableActivator activator;
        int i = 0;
        foreach (int id in ItemStore.Consumables.Keys)
        {
            // Consumables beyond the anchor count get no button; four anchors and six consumables
            // leave the last two out.
            if (i < anchors.Length)
            {
                go = Instantiate(pConsActivator) as GameObject;
                go.transform.parent = anchors[i];
                go.transform.localPosition = Vector3.zero;
                activator = go.GetComponent<ConsumableActivator>();
                activator.Set(ItemStore.Consumables[id]);
                activator.OnConstap = OnActivated;
                lActivators.Add(activator);
                i++;
            }
        }
    }

    void Start()
    {
    }

    public void SetContorlsEnabled(bool isEnabled)
    {
        foreach(ConsumableActivator activator in lActivators)
        {
            activator.btn_Cons.controlIsEnabled = isEnabled;
        }
    }

    public void RefreshInfos()
    {
        foreach(ConsumableActivator activator in lActivators)
        {
            activator.SetStateInfos();
        }
    }

    /// <summary>
    /// The callback belongs to the tapped activator, so only that button is refreshed.
    /// </summary>
    void OnActivated(int consId, Action SetStateInfos)
    {
        if (FroggyItems.CanConsume(consId))
        {
            if (FroggyItems.IsActive(consId))
            {
                FroggyItems.Deactivate(consId);
            }
            else
            {
                FroggyItems.Activate(consId);
            }
            
            SetStateInfos();
        }
        else
        {
            // Assigned before Set so the popup holds this button's refresh callback as its
            // OnBought handler.
            simplePopup.OnBought = SetStateInfos;
            simplePopup.Set(ItemStore.Consumables[consId]);
        }
    }
}
