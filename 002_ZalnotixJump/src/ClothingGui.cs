/*
 * Runs the wardrobe panel where the frog tries on, buys and equips clothing sets. Awake starts
 * dressing and moves the frog's skeleton root under aFrog on a GUI-immune layer, saving its old
 * parent and position. EndDressing puts the root back and restores its layers; it runs when the
 * base raises OnSlideOut or when the panel is destroyed. Selecting or snapping a list item sets
 * currentSet, and SetGui then shows buy or equip controls and previews that set on the frog.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using ZalnotixJump;

public class ClothingGui : MainMenuPanelCommon {
	
	public UIButton btn_Buy;
	public UIButton btn_EquipEunequip;
	public SpriteText lbl_ItemName;
	public SpriteText lbl_Price;
	public SpriteText lbl_Desc;
	public SpriteText lbl_UpgDesc;
	public UIScrollList sL_Clothes;
	/// <summary>
	/// Saved in Awake so that EndDressing can return the frog's root to where it was.
	/// </summary>
	private Transform frogParent;
	private Vector3 frogPos;
	public Transform aFrog;
	public GameObject pLiCloth;

	private LiCloth currentSet;
	private void Awake()
	{
		btn_Buy.SetInputDelegate(OnBtn_BuyInput);
		FroggyItems.BeginDressing();
		// The parent and position are saved before the root is moved under aFrog.
		frogParent = Froggy.FroggyObj.SkeletonImpl.Root.Trans.parent;
		frogPos = Froggy.FroggyObj.SkeletonImpl.Root.Trans.localPosition;
		Froggy.FroggyObj.SkeletonImpl.Root.Trans.parent = aFrog;
		Froggy.FroggyObj.SkeletonImpl.Root.Trans.localPosition = Vector3.zero;
		GuiManagerExtra.MoveToLayer(Froggy.FroggyObj.SkeletonImpl.Root.U3DObject.transform, 
		                            LayerMask.NameToLayer("EZGuiImmune"));
		
		Froggy.SetState("oltoztetes_idle");

		sL_Clothes.AddInputDelegate(OnSl_ClothesInput);
		sL_Clothes.AddItemSnapFinishedDelegate(OnSl_ClothesItemSnapFinished);
		
	}
	
	private void Start () 
	{
		btn_EquipEunequip.Text = "BTN_EQUIP".Localize();
		SetSets();

		if(OnCeated != null)
			OnCeated();

		endDressing = false;

		// Subscribing here makes EndDressing run when the base class raises OnSlideOut.
		base.OnSlideOut += OnSlideOut;
	}

	private bool endDressing;

	private void OnDestroy()
	{
		Debug.LogWarning("ClothingGui.OnDestroy()");

		// This call goes to this class's OnSlideOut method, so EndDressing also runs on destroy
		// whenever the base delegate is set.
		if(base.OnSlideOut != null)
			OnSlideOut();

		base.OnSlideOut -= OnSlideOut;
	}
	private void OnLoaded(FJAtlas atlas)
	{
		atlas.OnLoaded -= OnLoaded;
	}
	
	/// <summary>
	/// Rebuilds the list in ItemStore order, giving each item its index as listId, then scrolls to
	/// and selects the set currently worn.
	/// </summary>
	private void SetSets()
	{
		List<ClothingSet> clothSets = new List<ClothingSet>(ItemStore.ClothingSets.Values);
		
		sL_Clothes.ClearList(true);
		
		GameObject item;
		LiCloth lc;
		int count = 0;
		// Stays 0, the first item used below, when the worn set is not among the store sets.
		int current = 0;
		
		foreach (ClothingSet cs in clothSets) 
		{
			item = Instantiate(pLiCloth) as GameObject;
			item.transform.localPosition = Vector3.zero;
			sL_Clothes.AddItem(item);
			lc = item.GetComponent<LiCloth>();
			lc.Set(count, cs);
			lc.OnClothSelected = OnSetSelected;
			
			if(FroggyItems.CurrentSet == cs)
			{
				current = count;
				currentSet = lc;
			}

			count ++;
		}
		
		// If the worn set is not among the store sets, the first list item becomes current.
		if(currentSet == null)
			currentSet = (sL_Clothes.GetItem(0)).gameObject.GetComponent<LiCloth>();

		sL_Clothes.ScrollToItem(current, 0);
		sL_Clothes.SetSelectedItem(current);
		
		SetGui();
	}

	private void SetGui()
	{
		// Skipped after EndDressing, so no set is previewed over the restored outfit.
		if(currentSet == null || endDressing)
			return;

		currentSet.SetSelectedState(true);

		lbl_Desc.Text = currentSet.cSet.Description.Localize();
		lbl_ItemName.Text = currentSet.cSet.Name.Localize();

		// Owned sets get Equip, or Unequip when the set is the equipped one; sets not owned get
		// the Buy button.
		if(FroggyItems.ClothingSets != null && FroggyItems.ClothingSets.Contains(currentSet.cSet.Id))
		{
			btn_Buy.gameObject.SetActive(false);
			btn_EquipEunequip.gameObject.SetActive(true);

			if(FroggyItems.EquippedSet != null && FroggyItems.EquippedSet.Id == currentSet.cSet.Id)
			{
				btn_EquipEunequip.SetInputDelegate(On_UnequipInput);
				btn_EquipEunequip.Text = "BTN_UNEQUIP".Localize();
			}
			else
			{
				btn_EquipEunequip.SetInputDelegate(On_EquipInput);
				btn_EquipEunequip.Text = "BTN_EQUIP".Localize();
			}
		}
		else
		{
			btn_EquipEunequip.gameObject.SetActive(false);
			btn_Buy.gameObject.SetActive(true);

			// The buy label shows the first nonzero price: coins, then gems, otherwise the theme
			// resource amount followed by the theme's character. For example, 0 coins and 5 gems
			// shows the gem prefix followed by 5.
			if(currentSet.cSet.PriceCoins > 0)
			{
				btn_Buy.Text = "\u0084" + currentSet.cSet.PriceCoins.ToString();
			}
			else if(currentSet.cSet.PriceGems > 0)
			{
				btn_Buy.Text = "\u0085" + currentSet.cSet.PriceGems.ToString();
			} 
			else 
			{
				char themeCh = MainMenu.GetThemeResourceChar(currentSet.cSet.ThemeId);
				btn_Buy.Text = currentSet.cSet.PriceThemeResource.ToString() + themeCh;
			}
		}

		// Previews the chosen set on the frog without equipping it.
		FroggyItems.WearSet(currentSet.cSet, false);
	}
	
	private void OnSetSelected(LiCloth clothSet)
	{
		LiCloth lc;
		for (int i = 0; i < sL_Clothes.Count; i++)
		{
			lc = (sL_Clothes.GetItem(i)).gameObject.GetComponent<LiCloth>();
			lc.SetSelectedState(false);
		}
		
		if(currentSet != null)
			currentSet.SetSelectedState(false);
		
		sL_Clothes.ScrollToItem(clothSet.listId, 0.33f);
		sL_Clothes.SetSelectedItem(clothSet.listId);
		
		currentSet = clothSet;
		
		SetGui();	
	}
	
	private void OnBtn_BuyInput(ref POINTER_INFO ptr)
	{
		if(ptr.evt != POINTER_INFO.INPUT_EVENT.TAP)
			return;
		
		SoundPlayer.Play(SoundPlayer.eGUISound.tap);

			// The callback passed to TryToBuyItem equips the set, refreshes the controls, plays
			// the new-outfit state and tracks the sale. The tracking label drops "SET_" from the
			// name, so SET_X becomes X.
			Froggy.TryToBuyItem(currentSet.cSet, ()=>
			                    {
				FroggyItems.EquipSet(currentSet.cSet);
				SetGui();
				Froggy.SetState("oltoztetes_ujruha");
				GA_Froggy.TrackEvent(GA_Froggy.Category.Clothing, 
				                     GA_Froggy.Action.Buy, 
				                     currentSet.cSet.Name.Replace("SET_", string.Empty), 
				                     1);
				
				// Gem-priced sets log the gem price; every other set logs its coin price.
				if(currentSet.cSet.PriceGems > 0)
					FroggyAnalitics.CustomEvent(FroggyAnalitics.CustomEvents.BuyForGem, FroggyAnalitics.ParamType.Type_Int, currentSet.cSet.PriceGems);
				else
					FroggyAnalitics.CustomEvent(FroggyAnalitics.CustomEvents.BuyForCoin, FroggyAnalitics.ParamType.Type_Int, currentSet.cSet.PriceCoins);
			}, null);

	}
	
	private void On_EquipInput(ref POINTER_INFO ptr)
	{
		if(ptr.evt != POINTER_INFO.INPUT_EVENT.TAP)
			return;
		
		SoundPlayer.Play(SoundPlayer.eGUISound.tap);

		FroggyItems.EquipSet(currentSet.cSet);
		
		SetGui();
	}
	
	private void On_UnequipInput(ref POINTER_INFO ptr)
	{
		if(ptr.evt != POINTER_INFO.INPUT_EVENT.TAP)
			return;
		
		SoundPlayer.Play(SoundPlayer.eGUISound.tap);

		FroggyItems.UnequipSet(currentSet.cSet);
		
		SetGui();
	}
	
	private void OnSl_ClothesInput(ref POINTER_INFO ptr)
	{
		if(ptr.evt != POINTER_INFO.INPUT_EVENT.TAP)
			return;
		
		SoundPlayer.Play(SoundPlayer.eGUISound.tap);

		sL_Clothes.ScrollToItem(sL_Clothes.SnappedItem.Index, 0.33f);
	}
	
	private void OnSl_ClothesItemSnapped(IUIListObject item)
	{
		if(currentSet != null)
			currentSet.SetSelectedState(false);
	}
	
	private void OnSl_ClothesItemSnapFinished(IUIListObject item)
	{
		// The snapped item becomes currentSet and is previewed, and every item first loses its
		// highlight.
		for (int i = 0; i < sL_Clothes.Count; i++)
		{
			LiCloth lc = (sL_Clothes.GetItem(i)).gameObject.GetComponent<LiCloth>();
			lc.SetSelectedState(false);
			if(item.Index == i)
			{
				currentSet = lc;
			}
		}
		sL_Clothes.SetSelectedItem(item.Index);
		SetGui();
	}

	private void OnSlideOut()
	{
		EndDressing();
	}
	
	public void EndDressing()
	{
		endDressing = true;
		FroggyItems.EndDressing();
		// If a different set was being previewed, the equipped set is worn again.
		if(FroggyItems.EquippedSet != FroggyItems.CurrentSet)
		{
			FroggyItems.WearSet(FroggyItems.EquippedSet, false);
		}
		
		// Skips the restore when the root object no longer exists.
		if(Froggy.FroggyObj.SkeletonImpl.Root.U3DObject)
		{
			Froggy.FroggyObj.SkeletonImpl.Root.Trans.parent = frogParent;
			Froggy.FroggyObj.SkeletonImpl.Root.Trans.localPosition = frogPos;
			GuiManagerExtra.MoveToLayer(Froggy.FroggyObj.SkeletonImpl.Root.U3DObject.transform, 
			                            LayerMask.NameToLayer("Froggy"));
			
			// Moves the item collider and every rigidbody under the first bone with a sprite back
			// to their game layers.
			Froggy.ItemCollider.gameObject.layer = LayerMask.NameToLayer("FroggyItemCollider");
			Rigidbody[] rbs =  Froggy.FroggyObj.SkeletonImpl.GetFirstBoneWithSprite().U3DObject.GetComponentsInChildren<Rigidbody>();
			foreach (Rigidbody rb in rbs) {
				rb.gameObject.layer = LayerMask.NameToLayer("Ragdoll");	
			}
			
			Froggy.SetState("menu");
		}
	}
}
