/*
 * Shows the word-game panel in one of three states taken from WordGame. These are the word in
 * progress with its gem reward, a finished word awaiting its reward claim, or a rewarded word with
 * a button to buy a new one for coins. Setup picks the state and runs again after each action and
 * on every language change, by way of Localize. With too few coins, buying offers the smallest
 * coin product covering the shortfall through the shared InAppPurchase instance, whose callbacks
 * are replaced on each attempt. If PurchaseProduct returns false for that product, a gem product
 * is offered instead.
 */
using System;


using UnityEngine;


public class DWG : MonoBehaviour
{
    public PackedSprite pS_DWGBgr;
    public SpriteText lbl_Dwg;
    public SpriteText lbl_D;
    public SpriteText lbl_Info;
    public UIButton btn_BuyNew;
    public UIButton btn_ClaimReward;

    /// <summary>
    /// Set in Awake; a later instance replaces it.
    /// </summary>
    public static DWG Instance { get; private set; }

    void Awake()
    {
        btn_BuyNew.SetInputDelegate(OnBtn_BuyNewInput);
        btn_ClaimReward.SetInputDelegate(OnBtn_ClaimRewardInput);

        DWG.Instance = this;

        Localizer.OnLocalsChanged += OnLocalsChanged;
    }

    void Start()
    {
        // Without a Gamelogic instance the labels stay unlocalized and Setup is not run here.
        if (Gamelogic.Instance == null)
            return;

        Localize();
    }
    
    void OnDestroy()
    {
        Localizer.OnLocalsChanged -= OnLocalsChanged;
    }

    private void Localize()
    {
        lbl_D.Text = "DWG".Localize();
        btn_ClaimReward.Text = "CLAIMREWARD".Localize();
        btn_BuyNew.Text = "BUYNEWDWG".Localize();

        Setup();

    }

    public void SetContorlsEnabled(bool isEnabled)
    {
        // Only the buy button follows this; the claim button stays enabled.
        btn_BuyNew.controlIsEnabled = isEnabled;
    }
	
	public void Setup()
    {
        // Order matters: a completed but unrewarded word must show the claim button before the
        // completed-and-rewarded case is checked.
        if (WordGame.IsCompleted && !WordGame.IsRewarded)
        {
            pS_DWGBgr.gameObject.SetActive(false);
            btn_BuyNew.gameObject.SetActive(false);
            btn_ClaimReward.gameObject.SetActive(true);
            lbl_Info.Text = "DWGREWARD".Localize("{0}", ((char)SoundPlayer.eGUISound.gemUI) + WordGame.GetGemRewardCount().ToString());
        }
        else if (WordGame.IsCompleted)
        {
            pS_DWGBgr.gameObject.SetActive(false);
            btn_BuyNew.gameObject.SetActive(true);
            btn_ClaimReward.gameObject.SetActive(false);
            lbl_Info.Text = "PRICE".Localize("{0}", ((char)SoundPlayer.eGUISound.coin) + WordGame.NewWordPrice.Value.ToString());
        }
        else
        {
            pS_DWGBgr.gameObject.SetActive(true);
            btn_BuyNew.gameObject.SetActive(false);
            btn_ClaimReward.gameObject.SetActive(false);
            lbl_Dwg.Text = WordGame.GenerateGUIString();
            lbl_Info.Text = "DWGREWARD".Localize("{0}", ((char)SoundPlayer.eGUISound.gemUI) + WordGame.GetGemRewardCount().ToString());
        }
        
		
	}

    private void OnBtn_BuyNewInput(ref POINTER_INFO ptr)
    {
        switch (ptr.evt)
        {
            case POINTER_INFO.INPUT_EVENT.TAP:
                if (Froggy.Coins < WordGame.NewWordPrice)
                {
                    SoundPlayer.Play(SoundPlayer.eGUISound.tap);
                    // Looks for the smallest coin product covering the shortfall: a price of 500
                    // with 320 coins asks for at least 180. When none is found the tap only plays
                    // its sound.
                    InAppProduct prod = InAppPurchase.Instance.GetSmallestProduct(WordGame.NewWordPrice.Value - Froggy.Coins.Value, eRewardType.Coin);
                    string desc = "BUYSMALLESTPRODUCT".LocalizeFormatted(((char)SoundPlayer.eGUISound.coin).ToString(),
                                                                         ((WordGame.NewWordPrice.Value) - Froggy.Coins.Value).ToString());
                    if (prod != null)
                    {
                        // These handlers replace any set earlier on the shared instance; cancel
                        // and failure both return the buy button to its normal state.
                        InAppPurchase.Instance.OnPurchaseCancelled = () =>
                            {
                                PopupManager.Instance.ThrowInfoPopup("NOPURCHASE".Localize(), false, () =>
                                {
                                    PopupManager.Instance.ClosePopup();
                                    btn_BuyNew.SetControlState(UIButton.CONTROL_STATE.NORMAL);
                                });
                            };
                        InAppPurchase.Instance.OnPurchaseFailed = () =>
                            {
                                PopupManager.Instance.ThrowInfoPopup("NOPURCHASE".Localize(), false, () =>
                                {
                                    PopupManager.Instance.ClosePopup();
                                    btn_BuyNew.SetControlState(UIButton.CONTROL_STATE.NORMAL);
                                });
                            };
                        // A successful coin purchase buys the word right after its popup closes.
                        InAppPurchase.Instance.OnPurchaseSuccessful = (InAppProduct product) =>
                            {
                                PopupManager.Instance.ThrowInfoPopup("PURCHASESUCCESFUL".Localize(), true, () =>
                                {
                                    PopupManager.Instance.ClosePopup();
                                    btn_BuyNew.SetControlState(UIButton.CONTROL_STATE.NORMAL);
                                    SoundPlayer.Play(SoundPlayer.eGUISound.buy);
                                    WordGame.BuyNewWord();
                                    Setup();
                                });
                            };
                        PopupManager.Instance.ThrowBuyPopup(prod, desc, () =>
                            {
                                PopupManager.Instance.ClosePopup();
                                // A false return leads to the gem route: prod's gem price selects
                                // the gem product, and the text shows the gem shortfall.
                                if (!InAppPurchase.Instance.PurchaseProduct(prod))
                                {
                                    InAppProduct prod2 = InAppPurchase.Instance.GetSmallestProduct(prod.GemPrice.Value, eRewardType.Gem);

                                    desc = "BUYSMALLESTPRODUCT".LocalizeFormatted(((char)SoundPlayer.eGUISound.gemUI).ToString(),
                                                                                  ((Int32)((prod.GemPrice.Value) - Froggy.Gems.Value)).ToString());
                                    // After the gem product is bought, prod is purchased again and
                                    // the word is bought only if that succeeds. The cancel and
                                    // failure handlers from the coin attempt stay in place.
                                    InAppPurchase.Instance.OnPurchaseSuccessful = (InAppProduct product) =>
                                        {
                                            PopupManager.Instance.ThrowInfoPopup("PURCHASESUCCESFUL".Localize(), true, () =>
                                            {
                                                PopupManager.Instance.ClosePopup();
                                                btn_BuyNew.SetControlState(UIButton.CONTROL_STATE.NORMAL);
                                                if (InAppPurchase.Instance.PurchaseProduct(prod))
                                                {
                                                    SoundPlayer.Play(SoundPlayer.eGUISound.buy);
                                                    WordGame.BuyNewWord();
                                                    Setup();
                                                }
                                            });
                                        };
                                    PopupManager.Instance.ThrowBuyPopup(prod2, desc, () =>
                                    {
                                        PopupManager.Instance.ClosePopup();
                                        InAppPurchase.Instance.PurchaseProduct(prod2);
                                    });
                                }
                            },
                            null);
                    }
                }
                else
                {
                    // With enough coins the word is bought at once, with no confirmation popup.
                    SoundPlayer.Play(SoundPlayer.eGUISound.buy);
                    WordGame.BuyNewWord();
                    Setup();
                }

                break;
        }
    }

    private void OnBtn_ClaimRewardInput(ref POINTER_INFO ptr)
    {
        switch (ptr.evt)
        {
            case POINTER_INFO.INPUT_EVENT.TAP:
                SoundPlayer.Play(SoundPlayer.eGUISound.winGems);
                // Setup redraws the panel for whatever state WordGame reports after the claim.
                WordGame.ClaimReward();
                Setup();
                break;
        }
    }

    public void OnLocalsChanged(Localizer.Locals language)
    {
        // Localize also calls Setup, so a language change redraws the whole state.
        Localize();
    }
}
