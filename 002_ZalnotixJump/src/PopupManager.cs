/*
 * A lazily created singleton loads every popup prefab from Resources once and tracks the current
 * popup in actualPopup. Each Throw method first calls ClosePopup, then instantiates its prefab
 * under the orthographic GUI camera (or a given parent), wires the PopupCommon callbacks, and
 * casts to the concrete popup type to fill in its content. BuyProduct chains buy popups,
 * InAppPurchase callbacks and info popups into one purchase flow. The loading indicator is kept in
 * its own field, separate from popup tracking.
 */
using System;
using UnityEngine;

public class PopupManager
{
	private static PopupManager instance;

	private PopupCommon actualPopup;

	private GameObject loadingIndicator;

	private GameObject pBuyPopup;

	private GameObject pInfoPopup;

	private GameObject pLoadingIndicator;

	private GameObject pTutorialPopup;

	private GameObject pWaitPopup;

	private GameObject pExitPopup;

	public static PopupManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new PopupManager();
			}
			return instance;
		}
	}

	public bool IsPopupUp
	{
		get
		{
			return actualPopup != null;
		}
	}

	public Type PopupType
	{
		get
		{
			if (actualPopup == null)
			{
				return null;
			}
			return actualPopup.GetType();
		}
	}

	/// <summary>
	/// A missing prefab throws. The first Instance access then fails and instance stays null, so
	/// the next access loads again.
	/// </summary>
	private PopupManager()
	{
		pBuyPopup = Resources.Load("BuyPopup") as GameObject;
		if (pBuyPopup == null)
		{
			throw new NullReferenceException("BuyPopup == null");
		}
		pInfoPopup = Resources.Load("InfoPopup") as GameObject;
		if (pInfoPopup == null)
		{
			throw new NullReferenceException("InfoPopup == null");
		}
		pLoadingIndicator = Resources.Load("pS_LoadingIndicator") as GameObject;
		if (pLoadingIndicator == null)
		{
			throw new NullReferenceException("pS_LoadingIndicator == null");
		}
		pTutorialPopup = Resources.Load("TutorialPopup") as GameObject;
		if (pTutorialPopup == null)
		{
			throw new NullReferenceException("TutorialPopup == null");
		}
		pWaitPopup = Resources.Load("WaitPopup") as GameObject;
		if (pWaitPopup == null)
		{
			throw new NullReferenceException("WaitPopup == null");
		}
		pExitPopup = Resources.Load("ExitPopup") as GameObject;
		if (pExitPopup == null)
		{
			throw new NullReferenceException("ExitPopup == null");
		}
	}

	public void ThrowBuyPopup(InAppProduct product, string desc, Action OnOk, Action OnClose = null, Action OnX = null)
	{
		ClosePopup();
		GameObject popup = UnityEngine.Object.Instantiate(pBuyPopup) as GameObject;
		popup.transform.parent = GuiManagerExtra.ortoCam.transform;
		popup.transform.localPosition = new Vector3(0f, 0f, 3f);
		actualPopup = popup.GetComponent<PopupCommon>();
		if (OnClose == null)
		{
			// With no caller OnClose, the popup's close path calls ClosePopup directly. ClosePopup
			// recognises this delegate and does not invoke it again.
			actualPopup.OnClose = ClosePopup;
		}
		else
		{
			// The wrapper clears OnClose before calling ClosePopup, so ClosePopup finds it null
			// and does not run the wrapper a second time.
			actualPopup.OnClose = delegate
			{
				OnClose();
				actualPopup.OnClose = null;
				ClosePopup();
			};
		}
		if (OnX != null)
		{
			actualPopup.OnX = OnX;
		}
		// The prefab must carry a BuyPopup component, or the cast on the next line gives null.
		actualPopup.OnOk = OnOk;
		(actualPopup as BuyPopup).SetData(product, desc);
	}

	public void BuyProduct(InAppProduct prod, string desc, Action OnSuccess, Action OnFailed, Action OnCancel)
	{
		// A null product cancels at once and shows nothing.
		if (prod == null)
		{
			if (OnCancel != null)
			{
				OnCancel();
			}
			return;
		}
		// These three assignments replace any purchase callbacks set earlier. Each one shows an
		// info popup whose OK closes it and then runs the matching caller callback.
		InAppPurchase.Instance.OnPurchaseCancelled = delegate
		{
			Instance.ThrowInfoPopup("NOPURCHASE".Localize(), false, delegate
			{
				Instance.ClosePopup();
				if (OnCancel != null)
				{
					OnCancel();
				}
			});
		};
		InAppPurchase.Instance.OnPurchaseFailed = delegate
		{
			Instance.ThrowInfoPopup("NOPURCHASE".Localize(), false, delegate
			{
				Instance.ClosePopup();
				if (OnFailed != null)
				{
					OnFailed();
				}
			});
		};
		InAppPurchase.Instance.OnPurchaseSuccessful = delegate(InAppProduct product)
		{
			Instance.ThrowInfoPopup("PURCHASESUCCESFUL".Localize(), true, delegate
			{
				Instance.ClosePopup();
				if (OnSuccess != null)
				{
					OnSuccess();
				}
			});
		};
		Instance.ThrowBuyPopup(prod, desc, delegate
		{
			Instance.ClosePopup();
			// If PurchaseProduct returns false for a gem-priced product, the shortfall picks a gem
			// pack. Example: price 50 and 20 gems owned gives 30, so the smallest gem product for
			// 30 is offered in a second buy popup.
			if (!InAppPurchase.Instance.PurchaseProduct(prod) && prod.CurrencyType == eCurrencyType.Gem)
			{
				InAppProduct prod2 = InAppPurchase.Instance.GetSmallestProduct(prod.GemPrice.Value - Froggy.Gems.Value, eRewardType.Gem);
				desc = "BUYSMALLESTPRODUCT".LocalizeFormatted('\u0085'.ToString(), (prod.GemPrice.Value - Froggy.Gems.Value).ToString());
				InAppPurchase.Instance.OnPurchaseSuccessful = delegate(InAppProduct product)
				{
					Instance.ThrowInfoPopup("PURCHASESUCCESFUL".Localize(), true, delegate
					{
						// After the gem pack succeeds, OK re-arms the success callback for the
						// final step and then retries the original purchase.
						InAppPurchase.Instance.OnPurchaseSuccessful = delegate
						{
							Instance.ClosePopup();
							if (OnSuccess != null)
							{
								OnSuccess();
							}
						};
						Instance.ClosePopup();
						InAppPurchase.Instance.PurchaseProduct(prod);
					});
				};
				// OnCancel is passed as both the close and X callback of the second buy popup.
				Instance.ThrowBuyPopup(prod2, desc, delegate
				{
					Instance.ClosePopup();
					InAppPurchase.Instance.PurchaseProduct(prod2);
				}, OnCancel, OnCancel);
			}
		}, null, null);
	}

	/// <summary>
	/// A null okCaption falls back to "OK". This popup sets no OnClose, so ClosePopup only destroys
	/// it.
	/// </summary>
	public void ThrowInfoPopup(string info, bool isSuccess, Action OnOk, string okCaption = null)
	{
		ClosePopup();
		GameObject popup = UnityEngine.Object.Instantiate(pInfoPopup) as GameObject;
		popup.transform.parent = GuiManagerExtra.ortoCam.transform;
		popup.transform.localPosition = new Vector3(0f, 0f, 3f);
		actualPopup = popup.GetComponent<PopupCommon>();
		actualPopup.OnOk = OnOk;
		(actualPopup as InfoPopup).SetInfo(info, isSuccess);
		(actualPopup as InfoPopup).SetBtnLbl((okCaption != null) ? okCaption : "OK");
	}

	/// <summary>
	/// A null parent puts the popup under the GUI camera. The arrow is created only when
	/// arrowParent is given, and it is parented there rather than to the popup. Returns the arrow,
	/// or null when there is none.
	/// </summary>
	public GameObject ThrowTutorialPopup(TutorialManager.eTutorials which, Transform parent, Vector3 pos, Action OnOk, string title, string desc, Transform arrowParent, Vector3 arrowLPos, Vector3 arrowLScale, float zRot)
	{
		ClosePopup();
		GameObject popup = UnityEngine.Object.Instantiate(pTutorialPopup) as GameObject;
		if (parent == null)
		{
			popup.transform.parent = GuiManagerExtra.ortoCam.transform;
		}
		else
		{
			popup.transform.parent = parent;
		}
		popup.transform.localPosition = pos;
		actualPopup = popup.GetComponent<TutorialPopup>();
		actualPopup.OnOk = OnOk;
		(actualPopup as TutorialPopup).SetData(which, title, desc, OnOk != null);
		// The weekly tutorial centres the title horizontally; the others offset it by 70 on x.
		if (which == TutorialManager.eTutorials.weekly)
		{
			(actualPopup as TutorialPopup).lbl_Title.transform.localPosition = new Vector3(0f, 75f, -0.2f);
		}
		else
		{
			(actualPopup as TutorialPopup).lbl_Title.transform.localPosition = new Vector3(70f, 75f, -0.2f);
		}
		GameObject result = null;
		if (arrowParent != null)
		{
			result = (actualPopup as TutorialPopup).SetArrow(arrowParent, arrowLPos, arrowLScale, zRot);
		}
		return result;
	}

	/// <summary>
	/// Same as above without an arrow; the arrow arguments are ignored because arrowParent is null.
	/// </summary>
	public void ThrowTutorialPopup(TutorialManager.eTutorials which, Transform parent, Vector3 pos, Action OnOk, string title, string desc)
	{
		ThrowTutorialPopup(which, parent, pos, OnOk, title, desc, null, Vector3.zero, Vector3.one, 0f);
	}

	public void ThrowWaitPopup(float lifetime)
	{
		ClosePopup();
		GameObject popup = UnityEngine.Object.Instantiate(pWaitPopup) as GameObject;
		popup.transform.parent = GuiManagerExtra.ortoCam.transform;
		popup.transform.localPosition = new Vector3(0f, 0f, 3f);
		actualPopup = popup.GetComponent<PopupCommon>();
		(actualPopup as WaitPopup).Set(lifetime);
	}

	public void ThrowExitPopup(Action OnOk, Action OnCancel)
	{
		ClosePopup();
		GameObject popup = UnityEngine.Object.Instantiate(pExitPopup) as GameObject;
		popup.transform.parent = GuiManagerExtra.ortoCam.transform;
		popup.transform.localPosition = new Vector3(0f, 0f, 3f);
		actualPopup = popup.GetComponent<PopupCommon>();
		actualPopup.OnOk = OnOk;
		// Since OnClose is OnCancel, any ClosePopup on this popup runs OnCancel, including a
		// ClosePopup called from OnOk.
		actualPopup.OnClose = OnCancel;
		(actualPopup as ExitPopup).SetInfo("EXIT_title", "EXIT_desc");
		(actualPopup as ExitPopup).SetBtnLbl("YES", "NO");
	}

	/// <summary>
	/// actualPopup is never set to null here. After the deferred Destroy takes effect, Unity's
	/// overloaded null comparison makes it read as null, and IsPopupUp relies on that.
	/// </summary>
	public void ClosePopup()
	{
		if (!(actualPopup == null))
		{
			// The second test compares delegates by target and method, so an OnClose that is just
			// ClosePopup is skipped to avoid recursion.
			if (actualPopup.OnClose != null && actualPopup.OnClose != new Action(ClosePopup))
			{
				actualPopup.OnClose();
			}
			if (actualPopup != null)
			{
				UnityEngine.Object.Destroy(actualPopup.gameObject);
			}
		}
	}

	public void ShowLoadingIndicator(Vector3? localPos = default(Vector3?), Transform parent = null)
	{
		// Only one indicator exists at a time; a previous one is removed immediately rather than
		// at end of frame.
		if (loadingIndicator != null)
		{
			UnityEngine.Object.DestroyImmediate(loadingIndicator);
		}
		loadingIndicator = (UnityEngine.Object.Instantiate(pLoadingIndicator) as GameObject);
		if (parent != null)
		{
			loadingIndicator.transform.parent = parent;
		}
		else
		{
			loadingIndicator.transform.parent = GuiManagerExtra.ortoCam.transform;
		}
		if (localPos.HasValue)
		{
			loadingIndicator.transform.localPosition = localPos.Value;
		}
		else
		{
			// The default sits at half the camera's orthographic size on y. Example: size 320
			// gives y 160, in front at z 2.
			loadingIndicator.transform.localPosition = new Vector3(0f, GuiManagerExtra.ortoCam.orthographicSize / 2f, 2f);
		}
		// Stop before Play restarts the animation from its beginning.
		loadingIndicator.animation.Stop();
		loadingIndicator.animation.Play();
	}

	public void HideLoadingIndicator()
	{
		if (loadingIndicator != null)
		{
			// The field keeps its reference, but Unity's null comparison treats the destroyed
			// object as null, so a repeat call does nothing.
			UnityEngine.Object.DestroyImmediate(loadingIndicator);
		}
	}
}
