/*
 * Shows one in-app product offer (price on the buy button, title, product name, info text and
 * picture) and passes button taps to the callbacks inherited from PopupCommon. PopupManager
 * instantiates it and then calls SetData. After Start, the device back action is redirected to
 * Close, and the previous handler is kept so that Close and OnDestroy can put it back. The product
 * picture comes from an atlas. It is applied at once if the atlas is loaded, otherwise through the
 * atlas OnLoaded event. That subscription is removed in OnLoaded and in OnDestroy.
 */
using System;
using UnityEngine;
using ZalnotixJump;

public class BuyPopup : PopupCommon
{
	public UIButton btn_GetIt;

	public UIButton btn_Close;

	public SpriteText lbl_Title;

	public SpriteText lbl_Info;

	public SpriteText lbl_ProdName;

	public PackedSprite pS_ItemPic;

	/// <summary>
	/// Set by SetPic from the product's IconId. A value of 0 or less means no picture, so OnDestroy
	/// then has no atlas subscription to remove.
	/// </summary>
	private int linkedObjectID;

	/// <summary>
	/// The back handler that was active before Start replaced it; Close and OnDestroy restore it.
	/// </summary>
	private Action lastBackAction;

	private void Awake()
	{
		btn_GetIt.SetInputDelegate(OnBtn_GetItInput);
		btn_Close.SetInputDelegate(OnBtn_CloseInput);
	}

	private void Start()
	{
		// The swap runs through UpdateManager.StartNewCoroutine instead of inline, so
		// lastBackAction stays null until that delegate has run.
		UpdateManager.StartNewCoroutine(delegate
		{
			lastBackAction = GuiManagerExtra.OnBackPressed;
			GuiManagerExtra.OnBackPressed = Close;
		}, -1f);
	}

	private void OnDestroy()
	{
		if (linkedObjectID > 0)
		{
			FJObject linkedObject = ObjectStore.Objects[linkedObjectID];
			if (linkedObject.Thumbnail != null)
			{
				ObjectStore.Atlases[linkedObject.Thumbnail.AtlasId].OnLoaded -= OnLoaded;
			}
		}
		// Releases the input eater that SetData requested for the picture's parent.
		InputEaterHandler.Instance.ParentDies(pS_ItemPic.transform.parent);
		// Only while this popup's handler is still set; after Close it may be another popup's.
		if (GuiManagerExtra.OnBackPressed == (Action)Close)
		{
			GuiManagerExtra.OnBackPressed = lastBackAction;
		}
	}

	public void SetData(InAppProduct product, string info)
	{
		lbl_Info.Text = info;
		// A null product shows only the info text and a disabled buy button. No title, name,
		// picture or input eater is set.
		if (product == null)
		{
			btn_GetIt.controlIsEnabled = false;
			return;
		}
		btn_GetIt.Text = "BTN_BUYPRODUCT".LocalizeFormatted(product.FormattedPrice);
		lbl_ProdName.Text = product.Title;
		SetPic(product.IconId);
		// Checked before the request, so only a newly created backdrop fades in from fully
		// transparent. An eater that already exists keeps its current look.
		bool alreadyHasEater = InputEaterHandler.Instance.Actual != null;
		InputEater inputEater = InputEaterHandler.Instance.RequestInputEaterBgr(pS_ItemPic.transform.parent);
		if (!alreadyHasEater)
		{
			inputEater.SetColor(new Color(0f, 0f, 0f, 0f));
			inputEater.FadeIn(0.85f, 0.15f);
		}
		// Reward types not listed here keep the prefab's title text.
		switch (product.Type)
		{
		case eRewardType.Gem:
			lbl_Title.Text = "GET_GEMS".Localize();
			break;
		case eRewardType.Coin:
			lbl_Title.Text = "GET_COINS".Localize();
			break;
		case eRewardType.Ticket:
			lbl_Title.Text = "GET_LIVES".Localize();
			break;
		}
	}

	private void SetPic(int linkedObjectID)
	{
		this.linkedObjectID = linkedObjectID;
		if (linkedObjectID > 0)
		{
			FJObject linkedObject = ObjectStore.Objects[linkedObjectID];
			if (linkedObject.Thumbnail != null && null != ObjectStore.Atlases[linkedObject.Thumbnail.AtlasId].Material)
			{
				if (ObjectStore.Atlases[linkedObject.Thumbnail.AtlasId].IsLoaded)
				{
					OnLoaded(ObjectStore.Atlases[linkedObject.Thumbnail.AtlasId]);
				}
				else
				{
					ObjectStore.Atlases[linkedObject.Thumbnail.AtlasId].OnLoaded += OnLoaded;
				}
			}
		}
	}

	private void OnLoaded(FJAtlas atlas)
	{
		// Unsubscribing first makes this run once per load event. When SetPic calls it directly
		// there is no subscription yet, and the removal has no effect.
		atlas.OnLoaded -= OnLoaded;
		FJObject linkedObject = ObjectStore.Objects[linkedObjectID];
		pS_ItemPic.SetMaterial(atlas.Material);
		pS_ItemPic.SetUVs(linkedObject.Thumbnail.UV);
	}

	private void OnBtn_GetItInput(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
			SoundPlayer.Play(SoundPlayer.eGUISound.tap);
			if (OnOk != null)
			{
				OnOk();
			}
			break;
		}
	}

	private void OnBtn_CloseInput(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
			SoundPlayer.Play(SoundPlayer.eGUISound.tap);
			Close();
			break;
		}
	}

	private void Close()
	{
		// Restores the back handler first, then fires OnX, then OnClose. Under PopupManager,
		// OnClose leads to ClosePopup, which destroys this popup.
		GuiManagerExtra.OnBackPressed = lastBackAction;
		if (OnX != null)
		{
			OnX();
		}
		if (OnClose != null)
		{
			OnClose();
		}
	}
}
