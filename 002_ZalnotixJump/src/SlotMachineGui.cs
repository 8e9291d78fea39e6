/*
 * Runs a slot-machine reward screen. A scroll list of reward slots spins all the time. The player
 * drags a lever knob down to roll, and a random chance picks the winning slot, which is moved into
 * the list and scrolled into view. When that scroll snaps, the reward is granted and win effects
 * play. SpinUp then either restarts the continuous spin or closes the screen once the free rolls
 * run out. In paid mode (isBigWin) each roll costs gems and the back button is shown; otherwise a
 * count of free rolls from SetRollsLeft applies. Start reads isBigWin and rollsLeft, so SetMode
 * and SetRollsLeft must run before Start to affect it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SlotMachineGui : MonoBehaviour
{
	public Action OnClose;

	/// <summary>
	/// Invoked once in Start to fill the slot list. Awake and SetMode both point it at SetupList.
	/// </summary>
	private SlotMachineGui.dOnSetupList OnSetupList;

	public UIButton btn_Back;

	public UIButton btn_LeverKnob;

	public UIButton btn_ShowItemList;

	public PackedSprite pS_FancyTop;

	public PackedSprite pS_SimpleTop;

	public PackedSprite pS_Jackpot;

	public PackedSprite pS_MachineryBgr;

	public PackedSprite pS_Frame;

	public PackedSprite pS_LeverBgr;

	public SpriteText lbl_Info;

	public UIScrollList sL_Slot;

	public UIScrollList sL_ItemList;

	public GameObject animated;

	public GameObject pLiMSlot;

	public GameObject pLiFirstMSlot;

	public GameObject pLiListItemElement;

	public GameObject aLights;

	public GameObject aMachine;

	public GameObject aItemList;

	public Transform aInputEater;

	public GameObject[] aShiniesL;

	public GameObject[] aShiniesR;

	public ParticleSystem particle_fireworks;

	public GameObject aFancyLetters;

	/// <summary>
	/// True for paid mode, where each roll costs ROLLPRICE gems and the back button stays visible.
	/// False for free mode, where rollsLeft limits the rolls.
	/// </summary>
	private bool isBigWin;

	/// <summary>
	/// Overwritten in Awake with the knob's starting y. bottomY becomes its mirror, so a knob at y
	/// 115 gives a drag floor of -115.
	/// </summary>
	private float topY = 115f;

	private float bottomY = -115f;

	private int goalItemListId;

	private string lightAnimBlink = "SlotMachineLights";

	private string lightAnimRoll = "SlotMachineLights2";

	private string animIn = "SlotMachine_in";

	private string animOut = "SlotMachine_out";

	/// <summary>
	/// Gems deducted for each paid roll, also shown in the info label and the analytics label.
	/// </summary>
	private static int ROLLPRICE = 10;

	/// <summary>
	/// Only meaningful in free mode. It drops by one after each won snap, and SpinUp closes the
	/// screen when it reaches 0.
	/// </summary>
	private int rollsLeft;

	/// <summary>
	/// Set by HandleRoll and cleared by the snap handler after the reward is granted. While it is
	/// null, snap events are ignored.
	/// </summary>
	private IUIListObject wonItem;

	/// <summary>
	/// Vertical drag offset of the knob, clamped to the range from bottomY - originalPos.y up to 0,
	/// so the knob only moves down.
	/// </summary>
	private float deltaY;

	private Vector3 originalPos;

	private Transform leverTrans;

	private List<MysteryBoxReward> lRewards;

	private InputEater ie;

	/// <summary>
	/// Set when the intro animation ends; ContiniousSpin waits for it before starting the looping
	/// spin sound.
	/// </summary>
	private bool animInFinished;

	private Vector3 LocalPos
	{
		get
		{
			return this.leverTrans.localPosition;
		}
		set
		{
			this.leverTrans.localPosition = value;
		}
	}

	/// <summary>
	/// Input and snap callbacks are bound here, before Start, so the scroll list's snap events
	/// already reach this object.
	/// </summary>
	private void Awake()
	{
		this.OnSetupList = new SlotMachineGui.dOnSetupList(this.SetupList);
		this.btn_Back.SetInputDelegate(new EZInputDelegate(this.OnBtn_BackInput));
		this.btn_ShowItemList.SetInputDelegate(new EZInputDelegate(this.OnBtn_ShowItemListInput));
		this.btn_LeverKnob.SetInputDelegate(new EZInputDelegate(this.OnBtn_LeverKnobInput));
		this.sL_Slot.AddItemSnapFinishedDelegate(new UIScrollList.ItemSnapFinishedDelegate(this.OnSl_SlotItemSnapFinished));
		// The backdrop starts fully transparent; AnimIn fades it in only when it is active.
		this.ie = InputEaterHandler.Instance.RequestInputEaterBgr(this.aInputEater);
		this.ie.SetColor(new Color(0f, 0f, 0f, 0f));
		// The first light's color is used as a template with alpha set to zero, and every child
		// light gets that color, so all lights start invisible.
		Color color = this.aLights.transform.GetChild(0).renderer.material.color;
		color.a = 0f;
		for (int i = 0; i < this.aLights.transform.childCount; i++)
		{
			this.aLights.transform.GetChild(i).renderer.material.color = color;
		}
		// originalPos is the knob's rest position, used by LeverBack and as the base for drag
		// offsets.
		this.originalPos = this.btn_LeverKnob.transform.localPosition;
		this.leverTrans = this.btn_LeverKnob.transform;
		this.topY = this.btn_LeverKnob.transform.localPosition.y;
		this.bottomY = -this.topY;
	}

	private void Start()
	{
		this.SetGui();
		// Free mode disables the back key; paid mode lets it play the exit animation.
		if (!this.isBigWin)
		{
			if (this.rollsLeft == 0)
			{
				Debug.LogError("SLOTMACHINE ROLLS LEFT 0 AT START?!");
			}
			GuiManagerExtra.OnBackPressed = new Action(GuiManagerExtra.DoNothing);
		}
		else
		{
			GuiManagerExtra.OnBackPressed = new Action(this.AnimOut);
		}
		// Builds the two-column "win these" list from its own reward list call. Rows = ceil(count
		// / 2); the left cell of row i gets reward i and the right cell gets i + rows. Example: 5
		// rewards make 3 rows, pairing 0/3, 1/4, and 2 alone.
		List<MysteryBoxReward> rewards = MysteryBox.GenerateSuperRewardList();
		if (rewards != null && rewards.Count != 0)
		{
			LiItemListElement row = null;
			int rowCount = Mathf.CeilToInt(rewards.Count / 2f);
			for (int i = 0; i < rowCount; i++)
			{
				GameObject go = UnityEngine.Object.Instantiate(this.pLiListItemElement) as GameObject;
				this.sL_ItemList.AddItem(go);
				row = go.GetComponent<LiItemListElement>();
				if (i < rewards.Count)
				{
					// The label is "x" plus Amount when Data is null, otherwise Data's localized
					// text.
					row.SetL(rewards[i].LinkedObjectId, (rewards[i].Data == null) ? ("x" + rewards[i].Amount) : rewards[i].Data.ToString().Localize());
					if (i + rowCount < rewards.Count)
					{
						row.SetR(rewards[i + rowCount].LinkedObjectId, (rewards[i + rowCount].Data == null) ? ("x" + rewards[i + rowCount].Amount) : rewards[i + rowCount].Data.ToString().Localize());
					}
				}
			}
		}
		this.aItemList.SetActive(false);
		this.btn_ShowItemList.Text = "WINTHESE".Localize();
		// Trigger1 ends the exit and Trigger2 marks the end of the intro, so both are wired before
		// any animation plays.
		this.animated.GetComponent<AnimTrigger>().OnAnimTrigger1 = new Action(this.OnAnimOutFinished);
		this.animated.GetComponent<AnimTrigger>().OnAnimTrigger2 = new Action(this.OnAnimInFinished);
		// aShiniesR must have at least as many entries as aShiniesL. Clip names come from the
		// index: entry 0 plays "Shine1anim".
		for (int j = 0; j < this.aShiniesL.Length; j++)
		{
			this.aShiniesL[j].animation["Shine" + (j + 1) + "anim"].speed = 2f;
			this.aShiniesL[j].animation.Play();
			this.aShiniesR[j].animation["Shine" + (j + 1) + "anim"].speed = 2f;
			this.aShiniesR[j].animation.Play();
		}
		// The list is filled, jumped to item 1 with no scroll time, then spun. The coroutine is
		// started by name so that HandleRoll can stop it by name.
		this.OnSetupList();
		this.sL_Slot.ScrollToItem(1, 0f);
		base.StartCoroutine("ContiniousSpin");
	}

	/// <summary>
	/// Stops the looping spin sound and releases the back-key handler when the screen goes away.
	/// </summary>
	private void OnDestroy()
	{
		SoundPlayer.Stop("slot_spin");
		GuiManagerExtra.OnBackPressed = null;
	}

	private void OnAnimInFinished()
	{
		this.animInFinished = true;
	}

	public void OnAnimOutFinished()
	{
		if (this.OnClose != null)
		{
			this.OnClose();
		}
		UnityEngine.Object.Destroy(base.gameObject);
	}

	/// <summary>
	/// With noWaitNeeded, the intro clip jumps to 2.7 s and the intro counts as finished at once,
	/// so the spin sound starts without waiting for the trigger.
	/// </summary>
	public void AnimIn(bool noWaitNeeded)
	{
		if (noWaitNeeded)
		{
			this.animated.animation[this.animIn].time = 2.7f;
			this.OnAnimInFinished();
		}
		if (this.aInputEater.gameObject.activeSelf && this.ie != null)
		{
			this.ie.FadeIn(0.85f, 0.5f);
		}
		this.animated.animation.Play(this.animIn);
	}

	/// <summary>
	/// The exit finishes in OnAnimOutFinished, which the animation's trigger calls; that runs
	/// OnClose and destroys the object.
	/// </summary>
	public void AnimOut()
	{
		GuiManagerExtra.OnBackPressed = null;
		if (this.aInputEater.gameObject.activeSelf && this.ie != null)
		{
			this.ie.FadeOut(0.2f);
		}
		this.animated.animation.Play(this.animOut);
	}

	/// <summary>
	/// Eases the knob from its release position back to originalPos at 4 units of progress per
	/// second, so it takes about 0.25 s. Clamping progress to 1 makes Lerp land exactly on
	/// originalPos, so the y check ends the loop.
	/// </summary>
	private IEnumerator LeverBack()
	{
		float progress = 0f;
		Vector3 startPos = this.btn_LeverKnob.transform.localPosition;
		Transform trans = this.btn_LeverKnob.transform;
		while (true)
		{
			progress += Time.deltaTime * 4f;
			progress = Mathf.Min(progress, 1f);
			if (trans.localPosition.y >= this.originalPos.y)
			{
				break;
			}
			trans.localPosition = Vector3.Lerp(startPos, this.originalPos, progress);
			yield return 0;
		}
	}

	/// <summary>
	/// Stores the free-roll count and shows it. It must run before Start, which logs an error when
	/// the count is 0 in free mode.
	/// </summary>
	public void SetRollsLeft(int left)
	{
		this.rollsLeft = left;
		this.lbl_Info.Text = "ROLLSLEFT".LocalizeFormatted(new string[]
		{
			left.ToString()
		});
	}

	/// <summary>
	/// Free mode shows the simple top. Paid mode shows the fancy top, and the grey and white Color
	/// values are concatenated into the info text around the special character and the price.
	/// </summary>
	public void SetGui()
	{
		if (!this.isBigWin)
		{
			this.pS_FancyTop.gameObject.SetActive(false);
			this.pS_SimpleTop.gameObject.SetActive(true);
		}
		else
		{
			Color color = new Color(0.70980394f, 0.70980394f, 0.70980394f, 1f);
			this.lbl_Info.Text = color + "ROLLINFO".LocalizeFormatted(new string[]
			{
				Color.white + '\u0085'.ToString() + color + SlotMachineGui.ROLLPRICE
			});
			this.pS_FancyTop.gameObject.SetActive(true);
			this.pS_SimpleTop.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Free mode hides the back button and the input-eater backdrop, so AnimIn and AnimOut skip the
	/// backdrop fade.
	/// </summary>
	public void SetMode(bool isBWin)
	{
		this.isBigWin = isBWin;
		this.OnSetupList = new SlotMachineGui.dOnSetupList(this.SetupList);
		if (!isBWin)
		{
			this.btn_Back.gameObject.SetActive(false);
			this.aInputEater.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Appends a slot with no reward set.
	/// </summary>
	private void AddSlot()
	{
		GameObject go = UnityEngine.Object.Instantiate(this.pLiMSlot) as GameObject;
		this.sL_Slot.AddItem(go);
	}

	/// <summary>
	/// When the list is null or empty, only an error is logged and the slot list stays empty.
	/// </summary>
	private void SetupList()
	{
		this.lRewards = MysteryBox.GenerateSuperRewardList();
		if (this.lRewards == null || this.lRewards.Count == 0)
		{
			Debug.LogError("NO REWARDS SET FOR THE SLOT MACHINE TO USE");
		}
		else
		{
			this.MakeList();
		}
	}

	/// <summary>
	/// Same as SetupList, but draws from the in-game reward list.
	/// </summary>
	private void SetupIngameList()
	{
		this.lRewards = MysteryBox.GenerateIngameRewardList();
		if (this.lRewards == null || this.lRewards.Count == 0)
		{
			Debug.LogError("NO REWARDS SET FOR THE SLOT MACHINE TO USE");
		}
		else
		{
			this.MakeList();
		}
	}

	/// <summary>
	/// Shuffles the rewards and appends one slot for each, numbered on from the current list size.
	/// An empty list with 4 rewards gives slots 0 to 3.
	/// </summary>
	private void MakeList()
	{
		this.lRewards.Shuffle<MysteryBoxReward>();
		int count = this.sL_Slot.Count;
		foreach (MysteryBoxReward reward in this.lRewards)
		{
			GameObject go = UnityEngine.Object.Instantiate(this.pLiMSlot) as GameObject;
			LiSMachineSlot slot = go.GetComponent<LiSMachineSlot>();
			slot.Set(reward, count);
			this.sL_Slot.AddItem(go);
			count++;
		}
	}

	/// <summary>
	/// Queues 2 to 4 light clips (the integer Range excludes 5), each chosen as blink or roll with
	/// equal odds. A roll clip gets a speed of 1.2 to 2 and half the time plays backward from its
	/// end. CompleteOthers makes the clips play one after another.
	/// </summary>
	private void PlayWonAnims()
	{
		int clipCount = UnityEngine.Random.Range(2, 5);
		for (int i = 0; i < clipCount; i++)
		{
			string clip = (UnityEngine.Random.Range(0, 2) != 0) ? this.lightAnimRoll : this.lightAnimBlink;
			float speed = 1f;
			float startTime = 0f;
			if (clip == this.lightAnimRoll)
			{
				speed = UnityEngine.Random.Range(1.2f, 2f);
				// Starting 0.001 s before the clip's end, together with a negative speed, plays
				// the clip in reverse from its end.
				startTime = ((UnityEngine.Random.Range(0, 2) != 0) ? (this.aLights.animation[this.lightAnimRoll].length - 0.001f) : 0f);
				if (startTime > 0f)
				{
					speed *= -1f;
				}
			}
			AnimationState animationState = this.aLights.animation.PlayQueued(clip, QueueMode.CompleteOthers);
			animationState.speed = speed;
			animationState.time = startTime;
		}
		this.aFancyLetters.animation.Play();
	}

	/// <summary>
	/// Picks the slot with the smallest reward Chance that is strictly above the rolled value.
	/// Because of &lt;=, equal chances resolve to the last such slot. Example: chances 10, 40, 100
	/// and a roll of 25 give the 40 slot. A roll at or above every chance returns null.
	/// </summary>
	private IUIListObject GetWonItem(float wonItemsChance)
	{
		IUIListObject result = null;
		IUIListObject listItem = null;
		LiSMachineSlot slot = null;
		float lowestChance = MysteryBox.MAX_CHANCE;
		for (int i = 0; i < this.sL_Slot.Count; i++)
		{
			listItem = this.sL_Slot.GetItem(i);
			slot = listItem.gameObject.GetComponent<LiSMachineSlot>();
			if (wonItemsChance < slot.reward.Chance && slot.reward.Chance <= lowestChance)
			{
				result = listItem;
				lowestChance = slot.reward.Chance;
			}
		}
		return result;
	}

	/// <summary>
	/// Blocks the back key and silences the spin before the result is chosen, so the exit can't
	/// start mid-roll.
	/// </summary>
	private void Roll()
	{
		GuiManagerExtra.OnBackPressed = new Action(GuiManagerExtra.DoNothing);
		SoundPlayer.Stop("slot_spin");
		this.HandleRoll();
	}

	private void HandleRoll()
	{
		float chance = UnityEngine.Random.Range(0f, MysteryBox.MAX_CHANCE);
		this.wonItem = this.GetWonItem(chance);
		Debug.Log("Generated chance: " + chance);
		if (this.wonItem == null)
		{
			Debug.LogError("NULL A NYEREMENY?! RABLAS");
		}
		else
		{
			// The label shows the count minus one straight away; rollsLeft itself drops only when
			// the snap finishes.
			if (!this.isBigWin)
			{
				this.lbl_Info.Text = "ROLLSLEFT".LocalizeFormatted(new string[]
				{
					(this.rollsLeft - 1).ToString()
				});
			}
			LiSMachineSlot slot = this.wonItem.gameObject.GetComponent<LiSMachineSlot>();
			if (slot.reward.Type == MysteryBoxRewardType.Jackpot)
			{
				// A jackpot increments the stored jackpot count, submits that count as a
				// leaderboard score and sends analytics events.
				int jackpotCount = SecurePlayerPrefs.GetInt("JACKPOT", 0) + 1;
				SecurePlayerPrefs.SetInt("JACKPOT", jackpotCount);
				PlayGameServices.submitScore(PublisherInfo.JACKPOT_ID, jackpotCount);
				FroggyAnalitics.CustomEvent(FroggyAnalitics.CustomEvents.ce_jackpot_isle);
				GA_Froggy.TrackEvent(GA_Froggy.Category.Slotmachine, GA_Froggy.Action.Jackpot, "Won", 1L);
			}
			if (this.isBigWin)
			{
				FroggyAnalitics.CustomEvent(FroggyAnalitics.CustomEvents.ce_slotmachine);
			}
			GA_Froggy.TrackEvent(GA_Froggy.Category.Slotmachine, GA_Froggy.Action.Spin, (!this.isBigWin) ? "Free" : (SlotMachineGui.ROLLPRICE + " Gems"), 1L);
			if (slot.reward.Type == MysteryBoxRewardType.Gem || slot.reward.Type == MysteryBoxRewardType.Jackpot)
			{
				GA_Froggy.TrackEvent(GA_Froggy.Category.Slotmachine, GA_Froggy.Action.Gems, "Won", slot.reward.Amount.Value);
			}
			// The lever stays disabled until SpinUp re-enables it.
			this.btn_LeverKnob.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			if (this.isBigWin)
			{
				// The gem check happens earlier, in the lever release handler, or a purchase
				// precedes this call.
				Froggy.Gems = Froggy.Gems - SlotMachineGui.ROLLPRICE;
			}
			MissionSystem.IncrementProgress(MissionTypes.SuperMysteryBox, 1);
			SecurePlayerPrefs.SetInt("SMRolls", SecurePlayerPrefs.GetInt("SMRolls", 0) + 1);
			// Stops both spin coroutines, moves the won slot to index 5 and scrolls to it over 1
			// s. The snap at the end triggers OnSl_SlotItemSnapFinished.
			base.StopCoroutine("SpinUp");
			base.StopCoroutine("ContiniousSpin");
			this.sL_Slot.RemoveItem(this.wonItem, false);
			this.sL_Slot.InsertItem(this.wonItem, 5);
			this.sL_Slot.ScrollToItem(this.wonItem, 1f);
		}
	}

	/// <summary>
	/// Every ~0.033 s the list advances by a quarter of one item's share (step = 1 / count). When
	/// item 0's GameObject is inactive, it moves to the end and the position goes back one step, so
	/// the list loops. Example: 20 slots give step 0.05, and each item takes four ticks.
	/// </summary>
	private IEnumerator ContiniousSpin()
	{
		float pos = 0f;
		float step = 1f / this.sL_Slot.Count;
		bool playingSpinSound = false;
		while (true)
		{
			if (this.animInFinished && !playingSpinSound)
			{
				playingSpinSound = true;
				SoundPlayer.Play("slot_spin", true);
			}
			pos = this.sL_Slot.ScrollPosition;
			IUIListObject firstItem = this.sL_Slot.GetItem(0);
			if (!firstItem.gameObject.activeSelf)
			{
				this.sL_Slot.RemoveItem(0, false);
				this.sL_Slot.AddItem(firstItem.gameObject);
				pos -= step;
			}
			this.sL_Slot.ScrollPosition = pos + step * 0.25f;
			yield return new WaitForSeconds(0.0333f);
		}
	}

	/// <summary>
	/// Plays fireworks, waits 1 s, then closes the screen if free rolls are used up. Otherwise it
	/// re-enables the lever, resets scrolling to half a step and accelerates by 1% each frame from
	/// 0.02 to 0.15 of a step (about 203 frames) before handing over to ContiniousSpin.
	/// </summary>
	private IEnumerator SpinUp()
	{
		this.particle_fireworks.Play();
		yield return new WaitForSeconds(1f);
		if (!this.isBigWin && this.rollsLeft == 0)
		{
			this.AnimOut();
		}
		else
		{
			float pos = 0f;
			float step = 1f / this.sL_Slot.Count;
			float speedMultiplier = 0.02f;
			this.btn_LeverKnob.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			this.sL_Slot.ScrollPosition = step / 2f;
			while (true)
			{
				pos = this.sL_Slot.ScrollPosition;
				IUIListObject firstItem = this.sL_Slot.GetItem(0);
				if (!firstItem.gameObject.activeSelf)
				{
					this.sL_Slot.RemoveItem(0, false);
					this.sL_Slot.AddItem(firstItem.gameObject);
					pos -= step;
				}
				this.sL_Slot.ScrollPosition = pos + step * speedMultiplier;
				speedMultiplier *= 1.01f;
				if (speedMultiplier >= 0.15f)
				{
					break;
				}
				yield return 0;
			}
			base.StartCoroutine("ContiniousSpin");
		}
		yield break;
	}

	/// <summary>
	/// Acts only when a roll is pending, so snaps from other scrolling are ignored.
	/// </summary>
	private void OnSl_SlotItemSnapFinished(IUIListObject item)
	{
		if (this.wonItem != null)
		{
			this.btn_Back.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			LiSMachineSlot slot = this.wonItem.gameObject.GetComponent<LiSMachineSlot>();
			slot.reward.Rewarder();
			slot.WonIt();
			switch (slot.reward.Type)
			{
			case MysteryBoxRewardType.Coin:
				SoundPlayer.Play(SoundPlayer.eGUISound.winCoins);
				break;
			case MysteryBoxRewardType.Gem:
			case MysteryBoxRewardType.Jackpot:
				SoundPlayer.Play(SoundPlayer.eGUISound.winGems);
				break;
			case MysteryBoxRewardType.ChallangeTicket:
				SoundPlayer.Play(SoundPlayer.eGUISound.winTickets);
				break;
			}
			this.PlayWonAnims();
			// At zero free rolls the lever stays disabled, and SpinUp, started next, sees zero and
			// plays the exit.
			if (!this.isBigWin)
			{
				this.rollsLeft--;
				if (this.rollsLeft <= 0)
				{
					this.btn_LeverKnob.SetControlState(UIButton.CONTROL_STATE.DISABLED);
				}
			}
			else
			{
				GuiManagerExtra.OnBackPressed = new Action(this.AnimOut);
			}
			base.StartCoroutine("SpinUp");
			this.wonItem = null;
		}
	}

	private void OnBtn_BackInput(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
			SoundPlayer.Play(SoundPlayer.eGUISound.tap);
			this.AnimOut();
			break;
		}
	}

	/// <summary>
	/// While the item list shows, the machine is moved 10000 units left rather than deactivated,
	/// and the button text switches between the two labels.
	/// </summary>
	private void OnBtn_ShowItemListInput(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
			SoundPlayer.Play(SoundPlayer.eGUISound.tap);
			this.aItemList.SetActive(!this.aItemList.activeSelf);
			if (this.aItemList.activeSelf)
			{
				this.aMachine.transform.localPosition = new Vector3(-10000f, 0f, 0f);
			}
			else
			{
				this.aMachine.transform.localPosition = Vector3.zero;
			}
			this.btn_ShowItemList.Text = ((!this.aItemList.activeSelf) ? "WINTHESE".Localize() : "SHOWMACHINE".Localize());
			break;
		}
	}

	/// <summary>
	/// PRESS resets the offset, DRAG moves the knob down with the pointer, and RELEASE rolls if the
	/// knob went far enough. The knob springs back after every release.
	/// </summary>
	private void OnBtn_LeverKnobInput(ref POINTER_INFO ptr)
	{
		POINTER_INFO.INPUT_EVENT evt = ptr.evt;
		if (evt != POINTER_INFO.INPUT_EVENT.NO_CHANGE && evt != POINTER_INFO.INPUT_EVENT.MOVE)
		{
			string text;
			switch (evt)
			{
			case POINTER_INFO.INPUT_EVENT.PRESS:
				this.deltaY = 0f;
				break;
			case POINTER_INFO.INPUT_EVENT.DRAG:
			{
				// The offset is the world-space y difference between the current and original
				// pointer positions through the orthographic camera. With originalPos.y 115 and
				// bottomY -115, a -300 drag clamps to -230, putting the knob at -115.
				this.deltaY = GuiManagerExtra.ortoCam.ScreenToWorldPoint(ptr.devicePos).y - GuiManagerExtra.ortoCam.ScreenToWorldPoint(ptr.origPos).y;
				if (this.deltaY > 0f)
				{
					this.deltaY = 0f;
				}
				else if (this.originalPos.y + this.deltaY < this.bottomY)
				{
					this.deltaY = this.bottomY - this.originalPos.y;
				}
				this.LocalPos = new Vector3(0f, this.originalPos.y + this.deltaY, -0.1f);
				break;
			}
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
			{
				Vector3 localPosition = this.btn_LeverKnob.transform.localPosition;
				// The roll threshold is 90% of bottomY, e.g. -103.5 when bottomY is -115.
				if (localPosition.y < this.bottomY * 0.9f)
				{
					SoundPlayer.Play(new string[]
					{
						"slot_pull"
					});
					// When gems are short, the smallest gem product covering the shortfall is
					// offered, e.g. 4 gems owned means 6 are needed. If no product is found, only
					// the pull sound and the lever return happen.
					if (this.isBigWin && Froggy.Gems.Value < SlotMachineGui.ROLLPRICE)
					{
						InAppProduct product;
						product = InAppPurchase.Instance.GetSmallestProduct(SlotMachineGui.ROLLPRICE - Froggy.Gems.Value, eRewardType.Gem);
						text = "BUYSMALLESTPRODUCT".LocalizeFormatted(new string[]
						{
							'\u0085'.ToString(),
							(SlotMachineGui.ROLLPRICE - Froggy.Gems.Value).ToString()
						});
						if (product != null)
						{
							// These handlers are set on the shared purchase instance and replace
							// any earlier ones. Cancel and failure only show an info popup;
							// success re-enables the lever and rolls once its popup closes.
							InAppPurchase.Instance.OnPurchaseCancelled = new InAppPurchase.dOnPurchaseCancelled(delegate
							{
								PopupManager.Instance.ThrowInfoPopup("NOPURCHASE".Localize(), false, delegate
								{
									PopupManager.Instance.ClosePopup();
								}, null);
							});
							InAppPurchase.Instance.OnPurchaseFailed = new InAppPurchase.dOnPurchaseFailed(delegate
							{
								PopupManager.Instance.ThrowInfoPopup("NOPURCHASE".Localize(), false, delegate
								{
									PopupManager.Instance.ClosePopup();
								}, null);
							});
							InAppPurchase.Instance.OnPurchaseSuccessful = new InAppPurchase.dOnPurchaseSuccessful(delegate(InAppProduct dummy)
							{
								PopupManager.Instance.ThrowInfoPopup("PURCHASESUCCESFUL".Localize(), true, delegate
								{
									PopupManager.Instance.ClosePopup();
									this.btn_LeverKnob.SetControlState(UIButton.CONTROL_STATE.NORMAL);
									this.Roll();
								}, null);
							});
							// Confirming starts the purchase; all three callbacks restore the back
							// key to AnimOut.
							PopupManager.Instance.ThrowBuyPopup(product, text, delegate
							{
								PopupManager.Instance.ClosePopup();
								InAppPurchase.Instance.PurchaseProduct(product);
								GuiManagerExtra.OnBackPressed = new Action(this.AnimOut);
							}, delegate
							{
								GuiManagerExtra.OnBackPressed = new Action(this.AnimOut);
							}, delegate
							{
								GuiManagerExtra.OnBackPressed = new Action(this.AnimOut);
							});
						}
					}
					else
					{
						this.Roll();
					}
				}
				base.StartCoroutine(this.LeverBack());
				break;
			}
			}
		}
	}

	/// <summary>
	/// Signature for OnSetupList.
	/// </summary>
	private delegate void dOnSetupList();
}
