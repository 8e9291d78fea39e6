/*
 * A coin shop panel that fills a scroll list with one IAPField per coin pack from InAppPurchase.
 * The list is rebuilt after a Coin2x purchase.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class IAPCoin : MainMenuPanelCommon
{
	public UIScrollList sL_Products;
	
	public GameObject pIAPField;

	void Awake()
	{
		Set(InAppPurchase.Instance.GetCoinPacks());
	}

	void Start()
	{
		if (OnCeated != null)
			OnCeated();
	}

	void OnDestroy()
	{
	}

	public void OnPurchaseSuccessful(InAppProduct product)
	{
		if (product.Type == eRewardType.Coin2x)
			Set(InAppPurchase.Instance.GetCoinPacks());
	}

	public void Set(List<InAppProduct> lProducts)
	{
		// The list is emptied first, so a null product list leaves it empty.
		sL_Products.ClearList(true);

		if (lProducts != null)
		{
			GameObject go;
			IAPField iapField;
			
			foreach (var item in lProducts)
			{
				go = Instantiate(pIAPField) as GameObject;
				sL_Products.AddItem(go);
				
				iapField = go.GetComponent<IAPField>();
				iapField.gameObject.SetActive(true);
				// Each field reports purchases back to OnPurchaseSuccessful.
				iapField.SetData(item, OnPurchaseSuccessful);
			}
		}
		
		// The list scrolls back to the top only when it has items.
		if(sL_Products.Count > 0)
			sL_Products.ScrollPosition = 0;
	}
}
