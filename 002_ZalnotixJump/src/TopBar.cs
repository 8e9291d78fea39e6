/*
 * Top bar showing coins, gems and challenge tickets with icons, plus a countdown to the next free
 * ticket. Awake fills the labels from the current totals and subscribes to their change events.
 * Start builds and places the three icons. The update tick drives the timer and is registered only
 * while the bar is enabled. Animations slide the bar in and out, and animIn can also take one
 * ticket with a minus flash. Instance points at the last bar whose Awake ran.
 */
using UnityEngine;
using System.Collections;
using System;

public class TopBar : MonoBehaviour, IUpdateable
{
	private static TopBar instance;
	
	public UIButton btn_GetGems;
	
	public SpriteText lbl_Coins;
	public SpriteText lbl_Gems;
	public SpriteText lbl_Tickets;
	public SpriteText lbl_Timer;
	public SpriteText lbl_Minus;
	
	public Transform aTicket;
	
	public FJObjectImpl coinObj;
	public FJObjectImpl gemObj;
	public FJObjectImpl ticketObj;
	
	
	private Vector3 origPos;
	
	public Action OnDecTicketFinished;
	
	void IUpdateable.Update (float currentTime, float dTime) {
	
		var nextTicketGivingTime = ItemSpawnManager.NextChallengeTicketGivingTime;
		
		// MinValue means no ticket time is set. A value at or below zero is due, so
		// ItemSpawnManager is asked to check it.
		if ( nextTicketGivingTime != TimeSpan.MinValue && nextTicketGivingTime <= TimeSpan.Zero )
		{
			ItemSpawnManager.CheckChallengeTicketTime();
		}
		
      	if (nextTicketGivingTime == TimeSpan.MinValue || nextTicketGivingTime <= TimeSpan.Zero)
        {
            // The comparison avoids writing the same empty text every frame.
            if (lbl_Timer.Text != string.Empty)
            {
				
                lbl_Timer.Text = string.Empty;
			}
        }
        else
        {
            // Adding a second rounds up to the next whole second: 4:59.4 left becomes 5:00.4 and
            // shows "5:00", and 7 s left shows "0:07". Only the Minutes component is shown, so
            // hours do not appear.
            nextTicketGivingTime += TimeSpan.FromSeconds(1);
            lbl_Timer.Text = string.Format("{0:#0}:{1:D2}",
                                                          nextTicketGivingTime.Minutes,
                                                          nextTicketGivingTime.Seconds);
        }
	}
	
	public static TopBar Instance
	{
		get{return instance;}
	}
	
	private void Awake()
	{
		instance = this;
		
		btn_GetGems.SetInputDelegate(OnBtn_GetGemsInput);
		
		// Labels are filled from the current totals before subscribing, so they are correct before
		// any change event arrives.
		SetCoinsLbl(Froggy.Coins.Value);
		SetGemsLbl(Froggy.Gems.Value);
		SetTicketsLbl(Froggy.ChallangeTickets.Value);
		
		Froggy.OnCoinsChanged += SetCoinsLbl;
		Froggy.OnGemsChanged += SetGemsLbl;
		Froggy.OnChallangeTicketsChanged += SetTicketsLbl;
		
		
	}


	private void Start()
	{
		coinObj = new FJObjectImpl(829);
		
		coinObj.SetState("gui");

		GuiManagerExtra.MoveToLayer(coinObj.SkeletonImpl.Root.U3DObject.transform,LayerMask.NameToLayer("EZGuiImmune"));
		coinObj.SkeletonImpl.Root.U3DObject.transform.localScale = new Vector3(0.7f,0.7f,1);
		
		coinObj.SkeletonImpl.Root.U3DObject.transform.parent = lbl_Coins.transform;
		
		var size = coinObj.GetFirstBoneWithSprite().Sprite.LinkedSprite.Size;
		// The coin icon sits left of and below the label centre by a share of its sprite size; a
		// 44 × 44 sprite gives (-20, -11).
		coinObj.SkeletonImpl.Root.U3DObject.transform.localPosition = new Vector3(-size.x/2.2f,-size.y/4,0);
		
		
		ticketObj = new FJObjectImpl(5199);
		
		GuiManagerExtra.MoveToLayer(ticketObj.SkeletonImpl.Root.U3DObject.transform,LayerMask.NameToLayer("EZGuiImmune"));
		ticketObj.SkeletonImpl.Root.U3DObject.transform.localScale = new Vector3(0.7f,0.7f,1);
		
		ticketObj.SkeletonImpl.Root.U3DObject.transform.parent = aTicket;
		
	
		size = ticketObj.GetFirstBoneWithSprite().Sprite.LinkedSprite.Size;
		ticketObj.SkeletonImpl.Root.U3DObject.transform.localPosition = new Vector3(0,-16.9624f,0);
		
		
		
		gemObj = new FJObjectImpl(832);
		
		GuiManagerExtra.MoveToLayer(gemObj.SkeletonImpl.Root.U3DObject.transform,LayerMask.NameToLayer("EZGuiImmune"));
		gemObj.SkeletonImpl.Root.U3DObject.transform.localScale = new Vector3(0.7f,0.7f,1);
		
		gemObj.SkeletonImpl.Root.U3DObject.transform.parent = lbl_Gems.transform;
	
	
		size = gemObj.GetFirstBoneWithSprite().Sprite.LinkedSprite.Size;
		gemObj.SkeletonImpl.Root.U3DObject.transform.localPosition = new Vector3(-size.x/2.49f,-size.y/3.8460f,0);
		
		// This is the ticket-visible layout, which ShowTickets(true) also restores.
		lbl_Gems.transform.localPosition = new Vector3(150f,-2f,-0.1f);
		lbl_Coins.transform.localPosition = new Vector3(-50f,-2f,-0.1f);
		lbl_Tickets.transform.localPosition = new Vector3(-230f,-2f,-0.1f);
		
		lbl_Timer.transform.localPosition = new Vector3(-195f,-4.5f,-0.1f);
		
		// Captured after layout; ToBackground and ToForeground change only its z, to 90 or 0.
		origPos = transform.localPosition;
	}
	
	private void OnDestroy()
	{
		// Undoes Awake's subscriptions, so the change events stop calling into this destroyed bar.
		Froggy.OnCoinsChanged -= SetCoinsLbl;
		Froggy.OnGemsChanged -= SetGemsLbl;
		Froggy.OnChallangeTicketsChanged -= SetTicketsLbl;
		
		UpdateManager.Unregister(this);
		
		coinObj.Destroy();
		gemObj.Destroy();
		ticketObj.Destroy();
	}
	
	void OnEnable()
	{
		UpdateManager.Register(this);
	}
	
	void OnDisable()
	{
		UpdateManager.Unregister(this);
	}
	
	
	public void ToBackground()
	{
		origPos.z = 90f;
		transform.localPosition = origPos;
	}
	
	public void ToForeground()
	{
		origPos.z = 0f;
		transform.localPosition = origPos;
	}
	
	
	public void SetCoinsLbl(int totalCoins)
	{
		lbl_Coins.Text = totalCoins.ToString();
		// Outside gameplay, a coin change also refreshes the main menu badges; ticket changes do
		// not.
		if (Gamelogic.Instance.GameState != eGameState.Ingame)
		{
			MenuManager.RunAction<MainMenu>(Screens.MainMenu, (m) => { m.RefreshBadges(); });
		}
	}
	
	public void SetGemsLbl(int totalGems)
	{
		lbl_Gems.Text = totalGems.ToString();
		
		if (Gamelogic.Instance.GameState != eGameState.Ingame)
		{
			MenuManager.RunAction<MainMenu>(Screens.MainMenu, (m) => { m.RefreshBadges(); });
		}
	}
	
	public void SetTicketsLbl(int totalTickets)
	{
		lbl_Tickets.Text = totalTickets.ToString();
	}

	
#region "Animations"
	
	public void animOut()
	{
		if (animation != null)
		{
			animation.Rewind("TopBarAnimOut");
			animation.Play("TopBarAnimOut");
		}
	}
	
	public void animedOut()
	{
		// Deactivating the bar also unregisters the timer update through OnDisable.
		gameObject.SetActive(false);
	}
	
	public void show()
	{
		
		// Resets the position to zero without updating origPos. It then asks ItemSpawnManager to
		// settle a ticket that is due.
		transform.localPosition = Vector3.zero;
		gameObject.SetActive(true);
		ItemSpawnManager.CheckChallengeTicketTime();
	}
	
	public void animIn(bool decTiket)
	{
		Debug.Log("TopBar.AnimIn");
		
		StartCoroutine(AnimIn(decTiket));
	}
	
	/// <summary>
	/// Timeline when decTicket is true: at 0.25 s the minus appears and the slide-in stops. One
	/// frame later HeartDec starts, and at about 0.5 s one ticket is taken. At about 1.6 s the
	/// minus hides and OnDecTicketFinished fires. Unity stops the coroutine if the bar is
	/// deactivated first.
	/// </summary>
	private IEnumerator AnimIn(bool decTicket)
	{
		animation.Rewind("TopBarAnimIn");
		animation.Play("TopBarAnimIn");
		
		if (decTicket)
		{
			yield return new WaitForSeconds(0.25f);
			
			lbl_Minus.gameObject.SetActive(true);
			
			
			animation.Stop("TopBarAnimIn");
			yield return null;
			animation.Rewind("HeartDec");
			animation.Play("HeartDec");
			
			yield return new WaitForSeconds(0.25f);
			
			Froggy.ChallangeTickets -= 1;
			
			yield return new WaitForSeconds(1.1f);
			
			lbl_Minus.gameObject.SetActive(false);
			
			if (OnDecTicketFinished != null)
				OnDecTicketFinished();
		}
		
		yield return null;
	}
	
	#endregion
	
	#region "Misc"
	public void ShowTickets(bool isVisible)
	{
		lbl_Tickets.gameObject.SetActive(isVisible);
		// ticketObj is assigned in Start, so this check covers calls made before that.
		if (ticketObj != null)
			ticketObj.SkeletonImpl.Root.U3DObject.SetActive(isVisible);
		lbl_Timer.gameObject.SetActive(isVisible);
		
		
		// Without tickets, gems and coins move to x = 100 and x = -150 to close the gap.
		if (!isVisible)
		{
			lbl_Gems.transform.localPosition = new Vector3(100f,-2f,-0.1f);
			lbl_Coins.transform.localPosition = new Vector3(-150f,-2f,-0.1f);
		}
		else
		{
			lbl_Gems.transform.localPosition = new Vector3(150f,-2f,-0.1f);
			lbl_Coins.transform.localPosition = new Vector3(-50f,-2f,-0.1f);
			lbl_Tickets.transform.localPosition = new Vector3(-230f,-2f,-0.1f);
			lbl_Timer.transform.localPosition = new Vector3(-195f,-4.5f,-0.1f);
		}
		
	}
	#endregion
	
#region "InputHandling"
	private void OnBtn_GetGemsInput(ref POINTER_INFO ptr)
	{
		// Taps are ignored while the exit popup or a Chartboost impression is showing. An accepted
		// tap opens the gem section of the shop on the main menu.
		if (GuiManagerExtra.ExitPopupShown)
			return;
		
		if (Chartboost.CBBinding.isImpressionVisible())
			return;
		
		if (ptr.evt != POINTER_INFO.INPUT_EVENT.TAP)
			return;
		
		SoundPlayer.Play(SoundPlayer.eGUISound.popup);
		
		MenuManager.RunAction<MainMenu>(Screens.MainMenu, m => m.SetupIAP(IAPGui.eSections.gems));
	}

    public bool RegisteredForUpdate{get;set;}
	#endregion
}
