/*
 * Drives the end-of-run results screen: it lays out the panels for the current mode, counts the
 * run's distance score, coins, gems and tickets up from zero, animates the gem rush bar, and
 * routes the player onward to the main menu, the star map or a restart. Before the count-up can
 * start, SetPart must store each total and SetGemRushBar the bar's old and new values; an
 * animation trigger set in Start then launches AnimScores. The back button does nothing until the
 * counting finishes, and it is switched to DoNothing again while transitions run. In-app purchase
 * callbacks and the static IsFromEndscreen flag are shared with other screens, so each handler
 * sets them just before use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

public class EndgameScreen : MonoBehaviour
{
	public UIButton btn_Next;
	public UIButton btn_CF;
	public UIButton btn_2xGem;
	public UIButton btn_2Coin;
	public UIButton btn_FillBar;
	public UIButton btn_BackToMap;
	public UIButton btn_Restart;

	public PackedSprite pS_2xGem;
	public PackedSprite pS_2xCoin;

	public UIProgressBar pB_ShadowGemRush;
	public UIProgressBar pB_GemRush;

	public SpriteText lbl_Dist;
	public SpriteText lbl_Rank;
	public SpriteText lbl_DistScore;
	public SpriteText lbl_Coin;
	public SpriteText lbl_CoinScore;
	public SpriteText lbl_Gem;
	public SpriteText lbl_GemScore;
	public SpriteText lbl_Ticket;
	public SpriteText lbl_TicketScore;
	public SpriteText lbl_Time;

	public SpriteText lbl_TimeScore;

	public SpriteText lbl_ScoreInfo;

	public SpriteText lbl_HeaderText;
	public SpriteText lbl_GemRushTapToOpen;

	// Career stars desc
	public PackedSprite pS_Star1;
	public SpriteText lbl_Desc1;
	public PackedSprite pS_Star2;
	public SpriteText lbl_Desc2;
	public PackedSprite pS_Star3;
	public SpriteText lbl_Desc3;
	
	//Challenge mode
	public PackedSprite pS_Medal1;
	public PackedSprite pS_Medal2;
	public SpriteText lbl_ChDesc;
	private PackedSprite pS_UsedMedal;

	// star icons
	public PackedSprite pS_Icon1;
	public PackedSprite pS_Icon2;
	public PackedSprite pS_Icon3;

	public GameObject aDist;
	public GameObject aCoins;
	public GameObject aGems;
	public GameObject aTickets;
	public GameObject aTime;

	public GameObject aGemRush;
	public Transform aGemRushFill;

	public GameObject animated;
	public GameObject hsAnimated;

	public GameObject aTL;
	public GameObject aBM;
	public GameObject aM;
	public GameObject aMR;
	public GameObject aTM;
	public GameObject pCF;

	public GameObject pGemRushFill;
	public ParticleSystem particle_GemShine;
	public ParticleSystem particle_GemFall;
	public ParticleSystem particle_GemShineAlso;
	public ParticleSystem particle_GemShineFelso;
	public ParticleSystem particle_GRBFull;

	public GameObject pStarsParticle;

	public GameObject pTopBar;
	public Transform aTopBar;

	public Material scoretext;
	public Material scoretextGold;

	/// <summary>
	/// Static guard that makes HandleNext start the transition to the main menu only once;
	/// KillResults clears it for the next results screen.
	/// </summary>
	public static bool IsFromEndscreen = false;

	/// <summary>
	/// Name of the animation clip used in place of animName whenever Awake finds the theme is not
	/// in Endless mode.
	/// </summary>
	private string animCareer = "Challenge vege";
	private string animName = "endscreen anim2";
	public bool isFallen;

	public GemRushFill gemRushFill;

	/// <summary>
	/// Icon objects parented under the coin, gem, ticket and distance labels in Start and destroyed
	/// in OnDestroy.
	/// </summary>
	private FJObjectImpl coinObj;
	private FJObjectImpl gemObj;
	private FJObjectImpl ticketObj;
	private FJObjectImpl distObj;

	/// <summary>
	/// Totals stored by SetPart and counted up from zero by AnimScores.
	/// </summary>
	private int score;
	private int gems;
	private int tickets;
	private int coins;

	/// <summary>
	/// Bar fractions already mapped into the 0.052–0.94 range by SetGemRushBar; AnimScores lerps
	/// the bars from old to new.
	/// </summary>
	private float gemRushOldVal;
	private float gemRushNewVal;
	/// <summary>
	/// Vertical offset the gem rush bar moved by in Start, so the other panels can be moved by the
	/// same amount.
	/// </summary>
	private float rushYDiff;

	private void Awake()
	{
		SoundPlayer.PreCacheSound("results_01");
		SoundPlayer.PreCacheSound("score_dist_calc");
		SoundPlayer.PreCacheSound("score_coin_calc");
		SoundPlayer.PreCacheSound("score_gem_calc");
		SoundPlayer.PreCacheSound("heart");

		// Each button routes to its own handler; every handler reacts only to TAP events.
		btn_Next.SetInputDelegate(OnBtn_NextInput);
		btn_CF.SetInputDelegate(OnBtn_CFInput);
		btn_2xGem.SetInputDelegate(OnBtn_2xGemInput);
		btn_2Coin.SetInputDelegate(OnBtn_2CoinInput);
		btn_FillBar.SetInputDelegate(OnBtn_FillBarInput);
		btn_BackToMap.SetInputDelegate(OnBtn_BackToMapInput);
		btn_Restart.SetInputDelegate(OnBtn_RestartInput);

		// The back button is disabled until AnimScores finishes counting and picks the real back
		// action.
		GuiManagerExtra.OnBackPressed = GuiManagerExtra.DoNothing;

		if (Froggy.CurrentTheme.CurrentMode != ChallangeModes.Endless)
		{
			animName = animCareer;
		}
	}

	/// <summary>
	/// Localizes the labels, anchors the panels, attaches the icon objects and then adjusts the
	/// layout for the current mode. Career layout is applied before the double-coin and double-gem
	/// checks, so the badges copy the buttons' final positions; Challenge2 runs afterwards and
	/// hides those buttons and badges again.
	/// </summary>
	private void Start()
	{
		lbl_Dist.Text = "DISTANCE".Localize();
		lbl_Coin.Text = "COLLECTED_COINS".Localize();
		lbl_Gem.Text = "COLLECTED_GEM".Localize();
		lbl_Ticket.Text = "COLLECTED_TICKET".Localize();
		lbl_Time.Text = "TIME".Localize();
		// Falls back to "0s" when no Gamelogic instance exists.
		lbl_TimeScore.Text = Gamelogic.Instance != null? Gamelogic.Instance.totalTime.ToString()+ "s" : "0s";
		lbl_GemRushTapToOpen.Text = "TTO".Localize();

		positionThis();

		// Add Coin Gui
		coinObj = new FJObjectImpl(829);
		coinObj.SetState("gui");
		GuiManagerExtra.MoveToLayer(coinObj.SkeletonImpl.Root.U3DObject.transform, LayerMask.NameToLayer("EZGuiImmune"));
		coinObj.SkeletonImpl.Root.U3DObject.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
		coinObj.SkeletonImpl.Root.U3DObject.transform.parent = lbl_Coin.transform;
		coinObj.SkeletonImpl.Root.U3DObject.transform.localPosition = new Vector3(-43f, -19f, 0);

		// Add Gem Gui
		gemObj = new FJObjectImpl(832);
		GuiManagerExtra.MoveToLayer(gemObj.SkeletonImpl.Root.U3DObject.transform, LayerMask.NameToLayer("EZGuiImmune"));
		gemObj.SkeletonImpl.Root.U3DObject.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
		gemObj.SkeletonImpl.Root.U3DObject.transform.parent = lbl_Gem.transform;
		gemObj.SkeletonImpl.Root.U3DObject.transform.localPosition = new Vector3(-43f, -17f, 0); 

		// Add Dist Gui
		distObj = new FJObjectImpl(4960);
		GuiManagerExtra.MoveToLayer(distObj.SkeletonImpl.Root.U3DObject.transform, LayerMask.NameToLayer("EZGuiImmune"));
		distObj.SkeletonImpl.Root.U3DObject.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
		distObj.SkeletonImpl.Root.U3DObject.transform.parent = lbl_Dist.transform;
		distObj.SkeletonImpl.Root.U3DObject.transform.localPosition = new Vector3(-48f, -32f, 0);  	   	

		// Add ticket Gui
		ticketObj = new FJObjectImpl(5199);
		GuiManagerExtra.MoveToLayer(ticketObj.SkeletonImpl.Root.U3DObject.transform, LayerMask.NameToLayer("EZGuiImmune"));
		ticketObj.SkeletonImpl.Root.U3DObject.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
		ticketObj.SkeletonImpl.Root.U3DObject.transform.parent = lbl_Ticket.transform;
		ticketObj.SkeletonImpl.Root.U3DObject.transform.localPosition = new Vector3(-43f, -19f, 0);  	   	

		// rushYDiff is the new y minus the old y. For example, if the bar's old y is 100 and
		// MainMenu.GemRushLocalPos has y 140, the difference is 40 and each element below moves up
		// by 40.
		rushYDiff = pB_GemRush.transform.localPosition.y;
		pB_GemRush.transform.localPosition = MainMenu.GemRushLocalPos;
		rushYDiff = pB_GemRush.transform.localPosition.y - rushYDiff;

		// Subtracting Vector3.down is the same as adding Vector3.up, so the fill anchor moves the
		// same way as the others.
		aGemRushFill.localPosition -= Vector3.down * rushYDiff;
		btn_2Coin.transform.localPosition += Vector3.up * rushYDiff;
		btn_2xGem.transform.localPosition += Vector3.up * rushYDiff;
		aCoins.transform.localPosition += Vector3.up * rushYDiff;
		aDist.transform.localPosition += Vector3.up * rushYDiff;
		aGems.transform.localPosition += Vector3.up * rushYDiff;
		lbl_HeaderText.transform.localPosition += Vector3.up * rushYDiff;
		aTickets.transform.localPosition += Vector3.up * rushYDiff;

		// Started by name, so the StopCoroutine("AnimScores") call in StopSounds can stop it; a
		// coroutine started from an IEnumerator could not be stopped by name.
		animated.GetComponent<AnimTrigger>().OnAnimTrigger1 = () => { StartCoroutine("AnimScores"); };

		if (Froggy.CurrentTheme.CurrentMode == ChallangeModes.Career)
		{
			SetCareerMode();
		}

		if (FroggyItems.HasFeature(Items.Features.DoubleCoins))
		{
			btn_2Coin.gameObject.SetActive(false);
			pS_2xCoin.transform.localPosition = btn_2Coin.transform.localPosition; 
			pS_2xCoin.gameObject.SetActive(true);
		}

		if (FroggyItems.HasFeature(Items.Features.DoubleGems))
		{
			btn_2xGem.gameObject.SetActive(false);
			pS_2xGem.transform.localPosition = btn_2xGem.transform.localPosition; 
			pS_2xGem.gameObject.SetActive(true);
		}

		if (Froggy.CurrentTheme.CurrentMode == ChallangeModes.Challange2)
		{
			SetChallengeMode();
		}

		// The challenge-friends button is always hidden here, and Next is centred horizontally in
		// its place.
		btn_CF.gameObject.SetActive(false);
		Vector3 temp = btn_Next.gameObject.transform.localPosition;
		btn_Next.gameObject.transform.localPosition = new Vector3(0,temp.y,temp.z);
	}

	/// <summary>
	/// Resets the shared back handler and stops looping count sounds, then destroys the four icon
	/// objects created in Start.
	/// </summary>
	private void OnDestroy()
	{
		GuiManagerExtra.OnBackPressed = null;
		StopSounds();

		coinObj.Destroy(true);
		gemObj.Destroy(true);
		ticketObj.Destroy(true);
		distObj.Destroy(true);

		// Delete the TopBar self-triggers
		TopBar.Instance.OnDecTicketFinished = null;
	}

	/// <summary>
	/// Shows or hides the gem rush bar and slides the other panels sideways by half the bar's
	/// height to fill or make room. The early return stops repeated calls from shifting the layout
	/// twice. For example, with a height of 60, hiding the bar shifts every element 30 units right
	/// and showing it shifts them back 30 left.
	/// </summary>
	public void IsWithGemrush(bool isRushVisible)
	{
		if (aGemRush.activeSelf == isRushVisible)
			return;
		aGemRush.SetActive(isRushVisible);

		// so far is set if gemrush is hidden
		Vector3 amount = Vector3.right * (pB_GemRush.height * 0.5f);
		if (isRushVisible)
			amount = Vector3.left * (pB_GemRush.height * 0.5f);

		btn_2Coin.transform.localPosition += amount;
		btn_2xGem.transform.localPosition += amount;
		aCoins.transform.localPosition += amount;
		aDist.transform.localPosition += amount;
		aGems.transform.localPosition += amount;
		aTickets.transform.localPosition += amount;
		lbl_HeaderText.transform.localPosition += amount;

		pS_Star1.transform.localPosition += amount;
		pS_Star2.transform.localPosition += amount;
		pS_Star3.transform.localPosition += amount;
		pS_Medal1.transform.localPosition += amount;
		pS_Medal2.transform.localPosition += amount;
		lbl_ChDesc.transform.localPosition += amount;
	}

	/// <summary>
	/// Career layout: the distance and ticket rows are replaced by time, the three goal stars and
	/// the map and restart buttons. The coin and gem rows are pinned at fixed positions, the goal
	/// texts are filled in, and each star is lit at once, lit later or left dark.
	/// </summary>
	public void SetCareerMode()
	{
		aDist.SetActive(false);
		aTickets.SetActive(false);
		aTime.SetActive(true);

		btn_CF.gameObject.SetActive(false);
		btn_Next.gameObject.SetActive(false);
		lbl_HeaderText.gameObject.SetActive(false);
		pS_Star1.gameObject.SetActive(true);
		pS_Star2.gameObject.SetActive(true);
		pS_Star3.gameObject.SetActive(true);
		btn_BackToMap.gameObject.SetActive(true);
		btn_Restart.gameObject.SetActive(true);

		Vector3 temp = btn_2Coin.transform.localPosition;
		temp.y = -135f;
		temp.x = 130f;
		btn_2Coin.transform.localPosition = temp;

		lbl_Coin.Color = Color.white;
		lbl_CoinScore.Color = Color.white;

		temp = lbl_Coin.transform.localPosition;
		temp.x = -110f;
		lbl_Coin.transform.localPosition = temp;

		temp = aCoins.transform.localPosition;
		temp.y = -135f;
		aCoins.transform.localPosition = temp;

		temp = btn_2xGem.transform.localPosition;
		temp.y = -205f;
		temp.x = 130f;
		btn_2xGem.transform.localPosition = temp;

		lbl_Gem.Color = Color.white;
		lbl_GemScore.Color = Color.white;

		temp = lbl_Gem.transform.localPosition;
		temp.x = -110f;
		lbl_Gem.transform.localPosition = temp;

		temp = aGems.transform.localPosition;
		temp.y = -205f;
		aGems.transform.localPosition = temp;		

		int goalParam = Gamelogic.Instance.CurrentMapGoals.firstGoalParam;
		string goalString = Career.GetGoalString(Gamelogic.Instance.CurrentMapGoals.firstGoal);

		// A positive parameter is formatted into the goal text; zero or below uses the plain
		// localized text.
		if (goalParam > 0)
		{
			lbl_Desc1.Text = goalString.LocalizeFormatted(goalParam.ToString());
		}
		else
			lbl_Desc1.Text = goalString.Localize();

		goalParam = Gamelogic.Instance.CurrentMapGoals.secondGoalParam;
		goalString = Career.GetGoalString(Gamelogic.Instance.CurrentMapGoals.secondGoal);

		if (goalParam > 0)
		{
			// The second goal text also receives the run's collected coin count before the goal
			// parameter.
			lbl_Desc2.Text = goalString.LocalizeFormatted(Gamelogic.Instance.collectedCoinCount, goalParam.ToString());
		}
		else
			lbl_Desc2.Text = goalString.Localize();

		goalParam = Gamelogic.Instance.CurrentMapGoals.thirdGoalParam;
		goalString = Career.GetGoalString(Gamelogic.Instance.CurrentMapGoals.thirdGoal);

		if (goalParam > 0)
		{
			lbl_Desc3.Text = goalString.LocalizeFormatted(goalParam.ToString());
		}
		else
			lbl_Desc3.Text = goalString.Localize();

		List<PackedSprite> stars = new List<PackedSprite>();

		// Stars earned on an earlier run are lit at once; stars earned on this run are collected
		// so showStarParticles can light them one after another with an effect; all others are set
		// to the dark state 0.
		if (Gamelogic.Instance.CurrentMapGoals.isFirstGoalCompletedEarlier)
		{
			pS_Star1.SetState(1);
		}
		else if (Gamelogic.Instance.CurrentMapGoals.isFirstGoalCompletedNow)
		{
			stars.Add(pS_Star1);
		}
		else
			pS_Star1.SetState(0);

		if (Gamelogic.Instance.CurrentMapGoals.isSecondGoalCompletedEarlier)
		{
			pS_Star2.SetState(1);
		}
		else if (Gamelogic.Instance.CurrentMapGoals.isSecondGoalCompletedNow)
		{
			stars.Add(pS_Star2);
		}
		else
			pS_Star2.SetState(0);

		if (Gamelogic.Instance.CurrentMapGoals.isThirdGoalCompletedEarlier)
		{
			pS_Star3.SetState(1);
		}
		else if (Gamelogic.Instance.CurrentMapGoals.isThirdGoalCompletedNow)
		{
			stars.Add(pS_Star3);
		}
		else
			pS_Star3.SetState(0);

		if (stars.Count != 0)
		{
			StartCoroutine(showStarParticles(stars));
		}

		// goal icons
		Career.SetGoalIcon(Gamelogic.Instance.CurrentMapGoals.firstGoal, pS_Icon1);
		Career.SetGoalIcon(Gamelogic.Instance.CurrentMapGoals.secondGoal, pS_Icon2);
		Career.SetGoalIcon(Gamelogic.Instance.CurrentMapGoals.thirdGoal, pS_Icon3);
	}
	
	/// <summary>
	/// Challenge layout: all score rows and both purchase options are hidden. One medal shows the
	/// state of the first goal, and the gem rush bar is hidden through IsWithGemrush, which also
	/// shifts the remaining panels.
	/// </summary>
	private void SetChallengeMode()
	{
		aCoins.SetActive(false);
		aGems.SetActive(false);
		aDist.SetActive(false);
		aTime.SetActive(false);
		aTickets.SetActive(false);
		
		btn_2Coin.gameObject.SetActive(false);
		btn_2xGem.gameObject.SetActive(false);
		
		pS_2xCoin.gameObject.SetActive(false);
		pS_2xGem.gameObject.SetActive(false);
		
		// Map id 31 uses the first medal sprite and every other map uses the second.
		if(LiStarMap.SELECTEDMAPID == 31)
		{	
			pS_UsedMedal = pS_Medal1;
		}else{
			pS_UsedMedal = pS_Medal2;
		}
		
		pS_UsedMedal.gameObject.SetActive(true);
		lbl_ChDesc.gameObject.SetActive(true);
		lbl_ChDesc.Text = "CHALLENGE_DESC".Localize();
		
		if(Gamelogic.Instance.CurrentMapGoals.isFirstGoalCompletedEarlier){
			pS_UsedMedal.SetState(1);
		}else if(Gamelogic.Instance.CurrentMapGoals.isFirstGoalCompletedNow){
			// First completion in this run lights the medal after a delay with particles; an
			// earlier completion lights it at once.
			StartCoroutine(ShowMedalAtFirstCompletion());
		}else{
			pS_UsedMedal.SetState(0);
		}

		btn_BackToMap.gameObject.SetActive(true);
		btn_Restart.gameObject.SetActive(true);

		btn_CF.gameObject.SetActive(false);
		btn_Next.gameObject.SetActive(false);
		lbl_HeaderText.gameObject.SetActive(false);

		IsWithGemrush(false);
	}

	private IEnumerator ShowMedalAtFirstCompletion()
	{
		yield return new WaitForSeconds(2.5f);
		
		pS_UsedMedal.SetState(1);
		
		GameObject go = Instantiate(pStarsParticle) as GameObject;
		go.transform.parent = pS_UsedMedal.transform;
		go.transform.localPosition = Vector3.zero;
		
		SoundPlayer.Play("Stars_0" + 1);
	}

	/// <summary>
	/// Waits 2.5 s for the intro animation, then lights each newly earned star one second apart.
	/// Each star gets its own particle instance and a sound chosen by its index in the list.
	/// </summary>
	private IEnumerator showStarParticles(List<PackedSprite> stars)
	{
		yield return new WaitForSeconds(2.5f);

		for (int i = 0; i < stars.Count; i++)
		{
			stars[i].SetState(1);

			GameObject go = Instantiate(pStarsParticle) as GameObject;
			go.transform.parent = stars[i].transform;
			go.transform.localPosition = Vector3.zero;

			SoundPlayer.Play("Stars_0" + i);
		
			yield return new WaitForSeconds(1.0f);
		}
	}

	/// <summary>
	/// Localizes the key and switches the text material, gold for a high score.
	/// </summary>
	private void SetHeaderText(string msg, bool highScore = false)
	{
		lbl_HeaderText.Text = Localizer.Localize(msg);

		if (highScore)
			lbl_HeaderText.renderer.material = scoretextGold;
		else
			lbl_HeaderText.renderer.material = scoretext;
	}

	private IEnumerator PlaySound(SoundPlayer.eGUISound sound, float delay)
	{
		yield return new WaitForSeconds(delay);
		SoundPlayer.Play(sound);
	}

	/// <summary>
	/// Stops the score count-up as well as the looping count sounds, so no counter keeps running
	/// after leaving the screen.
	/// </summary>
	public void StopSounds()
	{
		StopCoroutine("AnimScores");
		SoundPlayer.Stop("score_dist_calc");
		SoundPlayer.Stop("score_coin_calc");
		SoundPlayer.Stop("score_gem_calc");
		SoundPlayer.Stop("heart");
	}

	/// <summary>
	/// Counts the distance score, coins, gems and tickets up in that order, one per-frame loop
	/// each, then animates the gem rush bar and may show an interstitial. Each loop sets its label
	/// to Lerp(0, total, progress / animTime) and ends once progress reaches animTime. Looping
	/// count sounds play only when the total is positive and its row is active.
	/// </summary>
	public IEnumerator AnimScores()
	{
		// Longer runs count for longer, between 1 and 3 seconds: 50000 gives 2 s, 100000 is capped
		// at 3 s, and 0 gets the minimum 1 s.
		float animTime = Mathf.Clamp(this.score / 25000f, 1f, 3f);
		float progress = 0f;

		if (score > 0 && aDist.activeSelf)
		{
			SoundPlayer.Play("score_dist_calc", true);
		}

		while (true)
		{
			progress += Time.deltaTime;

			lbl_DistScore.Text = ((int)Mathf.Lerp(0, score, progress / animTime)).ToString();

			if (progress >= animTime)
				break;
			yield return 0;
		}

		if (score > 0 && aDist.activeSelf)
		{
			SoundPlayer.Stop("score_dist_calc");
		}

		// Counting is done, so the back button now leads on: Next for Endless runs, the star map
		// otherwise.
		if (Gamelogic.Instance.track  == ChallangeModes.Endless)
			GuiManagerExtra.OnBackPressed = HandleNext;
		else
			GuiManagerExtra.OnBackPressed = BackToMap;

		if (Froggy.CurrentTheme.CurrentMode == ChallangeModes.Endless)
		{
			hsAnimated.animation.Play();
			lbl_HeaderText.transform.localScale = Vector3.one;
			lbl_Rank.transform.localScale = Vector3.zero;

			SoundPlayer.Play("results_01");
			
			yield return new WaitForSeconds(0.5f);
		}

		// 50 coins count in 0.5 s and 100 or more in 1 s. With 0 coins animTime is 0, so progress
		// / animTime is infinite, Lerp clamps it and the loop ends after one frame showing 0.
		animTime = Mathf.Min(coins / 100f, 1f);
		progress = 0f;

		if (coins > 0 && aCoins.activeSelf)
		{
			SoundPlayer.Play("score_coin_calc", true);
		}

		while (true)
		{
			progress += Time.deltaTime;

			lbl_CoinScore.Text = ((int)Mathf.Lerp(0, coins, progress / animTime)).ToString();

			if (progress >= animTime)
				break;
			yield return 0;
		}

		if (coins > 0 && aCoins.activeSelf)
		{
			SoundPlayer.Stop("score_coin_calc");
			SoundPlayer.Play("pick_coin_01");
			
			yield return new WaitForSeconds(0.2f);
		}

		// Gems count in gems / 7 seconds, capped at 1 s; 3 gems take about 0.43 s.
		animTime = Mathf.Min(gems / 7f, 1f);
		progress = 0f;

		if (gems > 0 && aGems.activeSelf)
		{
			SoundPlayer.Play("score_gem_calc", true);
		}

		while (true)
		{
			progress += Time.deltaTime;

			lbl_GemScore.Text = ((int)Mathf.Lerp(0, gems, progress / animTime)).ToString();

			if (progress >= animTime)
				break;
			yield return 0;
		}

		if (gems > 0 && aGems.activeSelf)
		{
			SoundPlayer.Stop("score_gem_calc");
			SoundPlayer.Play("pick_gem");

			yield return new WaitForSeconds(0.3f);
		}

		// Tickets count in tickets / 5 seconds, capped at 1 s.
		animTime = Mathf.Min(tickets / 5f, 1f);
		progress = 0f;

		if (tickets > 0 && aTickets.activeSelf)
		{
			SoundPlayer.Play("heart");
		}

		while (true)
		{
			progress += Time.deltaTime;

			lbl_TicketScore.Text = ((int)Mathf.Lerp(0, tickets, progress / animTime)).ToString();

			if (progress >= animTime)
				break;
			yield return 0;
		}

		if (tickets > 0 && aTickets.activeSelf)
		{
			SoundPlayer.Stop("heart");
			SoundPlayer.Play("Stars_01");

			yield return new WaitForSeconds(0.3f);
		}

		// Gem Rush animation
		animTime = 0.5f;
		progress = 0f;

		// Both bars restart from the old value. The shadow bar and its shine lead, and the main
		// bar catches up after a one-second pause.
		pB_GemRush.Value = gemRushOldVal;
		pB_ShadowGemRush.Value = gemRushOldVal;
		Vector3 pos = particle_GemShineAlso.transform.localPosition;

		particle_GemShineFelso.loop = true;
		particle_GemShineFelso.Play();

		// Divides the gravity modifier by the ratio of the project gravity to -9.81. If
		// Physics.gravity.y were -19.62 the ratio is 2 and the modifier is halved, keeping the
		// fall speed the same.
		particle_GemFall.gravityModifier /= Physics.gravity.y / -9.81f;
		particle_GemFall.loop = true;
		particle_GemFall.Play();

		bool isStopped = false;

		yield return new WaitForSeconds(0.3f);
		SoundPlayer.Play("results_gem_falling");

		while (true) 
		{
			progress += Time.deltaTime;

			pB_ShadowGemRush.Value = Mathf.Lerp(gemRushOldVal, gemRushNewVal, progress / animTime);
			particle_GemShineAlso.transform.localPosition = new Vector3(pB_ShadowGemRush.width * pB_ShadowGemRush.Value, pos.y, pos.z);

			// add the same shine
			Vector3 shinePos = particle_GemShineAlso.transform.localPosition;
			particle_GemShine.transform.localPosition = new Vector3(shinePos.x / 2 + 12, shinePos.y, shinePos.z);
			particle_GemShine.transform.localScale = new Vector3(1, 1, pB_ShadowGemRush.Value);

			// The falling and lower shine effects are told to stop a quarter of the way through,
			// about 0.125 s, so they do not last the whole fill.
			if (!isStopped && progress >= animTime / 4)
			{
				isStopped = true;
				particle_GemShineFelso.loop = false;
				particle_GemShineFelso.Stop();

				particle_GemFall.loop = false;
				particle_GemFall.Stop();
			}

			if (progress >= animTime)
				break;
			yield return 0;
		}

		yield return new WaitForSeconds(1.0f);

		animTime = 0.5f;
		progress = 0f;

		while (true) 
		{
			progress += Time.deltaTime;

			pB_GemRush.Value = Mathf.Lerp(gemRushOldVal, gemRushNewVal, progress / animTime);

			if (progress >= animTime)
				break;
			yield return 0;
		}

		// The interstitial is shown only when no tutorial step is open after this check.
		// lastInterstitial records which results location was used.
		TutorialManager.Instance.CheckForStep();

		yield return new WaitForSeconds(1.0f);
		if (!TutorialManager.Instance.isTutUp)
		{	
			Chartboost.CBBinding.showInterstitial(
				Gamelogic.Instance.track == ChallangeModes.Endless ?
				PublisherInfo.chartboostEndlessResults :
				PublisherInfo.chartboostSagaResults);
			CBEventListener.lastInterstitial = Gamelogic.Instance.track == ChallangeModes.Endless ?
				PublisherInfo.chartboostEndlessResults :
				PublisherInfo.chartboostSagaResults;
				
		}
			
	}

	/// <summary>
	/// Plays the intro clip. Skipping ahead to 1.8 s also brings the results sound forward by 1.8 s
	/// (2.4 − 1.8 = 0.6), so it stays at the same point in the clip.
	/// </summary>
	public void StartAnimIn(bool noWaitNeeded)
	{
		if (noWaitNeeded)
			animated.animation[animName].time = 1.8f;

		animated.animation.Play(animName);
		StartCoroutine(PlaySound(SoundPlayer.eGUISound.results, noWaitNeeded ? 0.6f : 2.4f));
	}

	/// <summary>
	/// Stores one total for AnimScores and resets its label to "0". Only the distance part sets the
	/// header and rank and counts mission progress, so it should be passed once per result.
	/// </summary>
	public void SetPart(eHighScorePart which, bool isHighScore, int data, int rank)
	{
		switch(which)
		{
			case eHighScorePart.distance:
			{
				if (isHighScore)
				{
					lbl_Rank.Text = "RANK".Localize() + ": " + rank;
					SetHeaderText("HIGHSCORE", true);
				}
				else
				{
					// Random.Range with int bounds excludes the upper bound, so any of the ten
					// header keys can be chosen.
					SetHeaderText(aHeaderTexts[Random.Range(0, aHeaderTexts.Length)]);
					lbl_Rank.Text = "RANKSOFAR".Localize()+ ": " + rank;
					// The rank label is hidden by zero scale rather than by deactivation.
					lbl_Rank.transform.localScale = Vector3.zero;
				}
			
				lbl_DistScore.Text = "0";
				score = data;

				// missions
				MissionSystem.IncrementProgress(MissionTypes.Play, 1);
				MissionSystem.IncrementProgress(MissionTypes.PlayOnTheme, Froggy.CurrentTheme.Id, 1);
			} break;
			case eHighScorePart.coin:
			{
				lbl_CoinScore.Text = "0";
				coins = data;
			} break;
			case eHighScorePart.gem:
			{
				lbl_GemScore.Text = "0";
				gems = data;
			} break;
			case eHighScorePart.ticket:
			{
				lbl_TicketScore.Text = "0";
				tickets = data;
			} break;
		}
	}

	/// <summary>
	/// Localization keys for the header shown when the run is not a high score.
	/// </summary>
	private string[] aHeaderTexts = {
			"RESULTMSG1",
			"RESULTMSG2",
			"RESULTMSG3",
			"RESULTMSG4",
			"RESULTMSG5",
			"RESULTMSG6",
			"RESULTMSG7",
			"RESULTMSG8",
			"RESULTMSG9",
			"RESULTMSG10"
		};

	/// <summary>
	/// Maps the 0–1 fill fractions into 0.052–0.94 of the bar; for example, 0.5 becomes 0.052 +
	/// 0.888 × 0.5 = 0.496. The old value is shown at once and the shine effects are placed at its
	/// end. The full-bar effect plays only when the new raw value is exactly 1.
	/// </summary>
	public void SetGemRushBar(float oldVal, float newVal)
	{
		gemRushOldVal = Mathf.Lerp(0.052f, 0.94f, oldVal);
		gemRushNewVal = Mathf.Lerp(0.052f, 0.94f, newVal);
		pB_GemRush.Value = gemRushOldVal;

		Vector3 pos = particle_GemShineAlso.transform.localPosition;
		particle_GemShineAlso.transform.localPosition = new Vector3(pB_GemRush.width * pB_GemRush.Value, pos.y, pos.z);

		// add the same shine
		Vector3 shinePos = particle_GemShineAlso.transform.localPosition;
		// The second shine sits halfway along the filled part plus 12 units, and its z scale
		// follows the fill value.
		particle_GemShine.transform.localPosition = new Vector3(shinePos.x / 2 + 12, shinePos.y, shinePos.z);
		particle_GemShine.transform.localScale = new Vector3(1, 1, pB_GemRush.Value);

		if (newVal == 1)
			particle_GRBFull.Play();
	}

	// I/O (responses)
	private void HandleNext() // Next button
	{
		StopSounds();

		if (IsFromEndscreen)
			return;

		IsFromEndscreen = true;
		GuiManagerExtra.OnBackPressed = GuiManagerExtra.DoNothing;

		MenuManager.Instance.MenuMask = Screens.MainMenu | Screens.EndgameScreen;
		MenuManager.GetMenu<MainMenu>(Screens.MainMenu).transform.localPosition += Vector3.up * (GuiManagerExtra.ortoCam.orthographicSize * 2);
		MenuManager.Instance.StartTransiting();
	}

	public static void InitRestart()
	{
		Gamelogic.Instance.Restart(0f);
	}

	public static void KillResults()
	{
		IsFromEndscreen = false;
	}

	/// <summary>
	/// A null friend hides the panel. A negative scoreToShow means the player beat the friend and
	/// shows its absolute value; zero or positive uses the beaten-by text. The bracketed colour
	/// tags make the numbers and the name orange within dark text.
	/// </summary>
	public void SetExtraScoreInfo(IFriend other, int scoreToShow)
	{
		if (other == null)
		{
			aTL.SetActive(false);
			return;
		}

		aTL.SetActive(true);

		if (scoreToShow < 0)
		{
				
			lbl_ScoreInfo.Text = "[#000000AA]" + "BEATHIMBY".LocalizeFormatted("[#FF9600]" + (-scoreToShow).ToString() + "[#000000AA]", "[#FF9600]" + other.DisplayName.ToUpper() + "[#000000AA]");
		}
		else
		{

			lbl_ScoreInfo.Text = "[#000000AA]" + "BEATENBYHIMBY".LocalizeFormatted("[#FF9600]"+ scoreToShow.ToString() + "[#000000AA]", "[#FF9600]" + other.DisplayName.ToUpper() + "[#000000AA]");
		}
	}
	
	// GemRush animation
	private IEnumerator GemRushAnimIn()
	{
		btn_FillBar.SetControlState(UIButton.CONTROL_STATE.DISABLED);

		if (InputEaterHandler.Instance.Actual == null)
		{
			var ie = InputEaterHandler.Instance.RequestInputEaterBgr(aGemRush.transform);
			ie.SetColor(new Color(0, 0, 0, 0));
			ie.FadeIn(0.85f, 0.3f);
		}

		lbl_GemRushTapToOpen.gameObject.SetActive(false);

		float origX = aGemRush.transform.localPosition.x;
		float progress = 0;
		float progressMultiplier = 4;
		Transform gemRushTransform = aGemRush.transform;

		// positionThis puts aM at x 0 and aMR at the half screen width, so animDist is that half
		// width plus the fill anchor's x offset.
		float animDist = Mathf.Abs(aM.transform.localPosition.x - aMR.transform.localPosition.x) + aGemRushFill.localPosition.x;
		float[] aGoals = { -22 - animDist, 3 - animDist, 0 - animDist};

		int actGoal = 0;
		float goalX = origX;
		goalX = aGoals[actGoal];

		gemRushFill.pS_YellowBgr.gameObject.SetActive(true);

		while(true)
		{
			progress += Time.deltaTime * progressMultiplier;

			gemRushTransform.localPosition = new Vector3(Mathf.Lerp(origX, goalX, progress), gemRushTransform.localPosition.y, gemRushTransform.localPosition.z);

			if (gemRushTransform.localPosition.x != aGoals[actGoal])
				yield return 0;
			else if (actGoal < aGoals.Length - 1)
			{
				origX = gemRushTransform.localPosition.x;
				progress = 0;
				progressMultiplier += 2;

				actGoal++;
				goalX = aGoals[actGoal];
			}
			else
				break;
		}

		// While the panel is open, the back button closes it.
		GuiManagerExtra.OnBackPressed = gemRushFill.Close;
	}
	/// <summary>
	/// Fades the input eater out and slides the panel back to the origin in about 0.25 s. Only
	/// after it arrives are the fill bar button and the mode's back action restored.
	/// </summary>
	private IEnumerator GemRushAnimOut()
	{
		GuiManagerExtra.OnBackPressed = GuiManagerExtra.DoNothing;

		if (InputEaterHandler.Instance.Actual != null)
		{
			InputEaterHandler.Instance.Actual.FadeOut(0.2f);
		}

		lbl_GemRushTapToOpen.gameObject.SetActive(true);

		Vector3 origPos = aGemRush.transform.localPosition;
		Vector3 goalPos = Vector3.zero;
		float progress = 0;
		Transform whichTransform = aGemRush.transform;

		while(true)
		{
			progress += Time.deltaTime * 4;
			
			whichTransform.localPosition = Vector3.Lerp(origPos, goalPos, progress);
			
			if (whichTransform.localPosition.x != goalPos.x)
				yield return 0;
			else
				break;
		}

		gemRushFill.pS_YellowBgr.gameObject.SetActive(false);
		
		btn_FillBar.SetControlState(UIButton.CONTROL_STATE.NORMAL);

		if (Gamelogic.Instance.track  == ChallangeModes.Endless)
			GuiManagerExtra.OnBackPressed = HandleNext;
		else
			GuiManagerExtra.OnBackPressed = BackToMap;
	}

	private void disableButtons()
	{
		btn_2Coin.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		btn_2xGem.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		btn_BackToMap.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		btn_CF.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		btn_FillBar.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		btn_Next.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		btn_Restart.SetControlState(UIButton.CONTROL_STATE.DISABLED);
	}

	/// <summary>
	/// Disables all buttons, puts TopBar back under this screen's anchor and restarts the game. The
	/// delayed player start runs as a coroutine on Gamelogic, because coroutines on this object
	/// stop when Destroy runs on the last line.
	/// </summary>
	private void Restart()
	{
		disableButtons();
		StopSounds();
		GuiManagerExtra.OnBackPressed = null;

		TopBar.Instance.transform.parent = aTopBar.transform;
		TopBar.Instance.transform.localPosition = Vector3.zero;

		TopBar.Instance.gameObject.SetActive(true);

		MenuManager.Instance.MenuMask = Screens.MainMenu;
		Gamelogic.Instance.Restart(0f);
		MenuManager.RunAction<MainMenu>(Screens.MainMenu, m => m.SetCareerMode(true));
		Gamelogic.Instance.StartCoroutine(Gamelogic.Instance.StartFroggyDelayd(3));
		
		Destroy(gameObject);
	}
	
	// popups
	private void StarPurchaseFailCancel()
	{
		PopupManager.Instance.ThrowInfoPopup("NOPURCHASE".Localize(), false, () =>
			{ PopupManager.Instance.ClosePopup(); btn_Restart.SetControlState(UIButton.CONTROL_STATE.NORMAL); }, null
		);
	}

	private void Gem2xFailCancel()
	{
		PopupManager.Instance.ThrowInfoPopup("NOPURCHASE".Localize(), false, () =>
			{ PopupManager.Instance.ClosePopup(); btn_2xGem.SetControlState(UIButton.CONTROL_STATE.NORMAL); }, null
		);
	}

	private void Coin2xFailCancel()
	{
		PopupManager.Instance.ThrowInfoPopup("NOPURCHASE".Localize(), false, () =>
			{ PopupManager.Instance.ClosePopup(); btn_2Coin.SetControlState(UIButton.CONTROL_STATE.NORMAL); }, null
		);
	}

	/// <summary>
	/// Offers the smallest ticket product; a successful purchase restarts at once. Nothing happens
	/// if no such product exists.
	/// </summary>
	private void BuyMoreStars()
	{
		string text = "BUYMINSTARS".Localize();
		var ip = InAppPurchase.Instance.GetSmallestProduct(1, eRewardType.Ticket);

		if (ip != null)
			PopupManager.Instance.BuyProduct(ip, text, 
				() => { btn_Restart.SetControlState(UIButton.CONTROL_STATE.NORMAL); Restart(); }, 
				() => { btn_Restart.SetControlState(UIButton.CONTROL_STATE.NORMAL); },
				() => { btn_Restart.SetControlState(UIButton.CONTROL_STATE.NORMAL); }
				);
	}

	private void OnBtn_NextInput(ref POINTER_INFO ptr)
	{

		// Taps are ignored while an interstitial is on screen; most other handlers below do the
		// same.
		if (Chartboost.CBBinding.isImpressionVisible()) return;

		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			disableButtons();
			btn_Next.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			StartCoroutine(PlaySound(SoundPlayer.eGUISound.slide, 0.5f));
			SoundPlayer.Play(SoundPlayer.eGUISound.tap);
			HandleNext();
		}
	}

	private void OnBtn_CFInput(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			SoundPlayer.Play(SoundPlayer.eGUISound.tap);

			// iOS below 7 gets the in-game challenge popup, and this screen moves 10000 units left
			// off screen until the popup closes. Later versions use the Game Center challenge with
			// the current score.
			if (GfxSettings.IOSVersion < 7)
			{
				GameObject challengePopup = Instantiate(pCF) as GameObject;
				challengePopup.transform.parent = transform.parent;
				challengePopup.transform.localPosition = new Vector3(0, 0, 20);
				

				transform.localPosition += Vector3.left * 10000f;
				ChallengeGui cg = challengePopup.GetComponent<ChallengeGui>();
				// Adding Vector3.left × -10000 moves the screen back right by the same amount.
				cg.OnClose = delegate { transform.localPosition += Vector3.left * -10000f; GuiManagerExtra.OnBackPressed = HandleNext; };
			}
			else
			{
				Froggy.Friends.GCAdapter.ChallengeFriends(score, Froggy.Friends.GCAdapter.GetChallengeablePlayerIDs(score), "CHALLENGEMSG".Localize());
			}
		}
	}

	private void OnBtn_2xGemInput(ref POINTER_INFO ptr)
	{
		if (Chartboost.CBBinding.isImpressionVisible()) return;

		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			SoundPlayer.Play(SoundPlayer.eGUISound.tap);

			// The purchase callbacks live on the shared InAppPurchase instance, so they are set
			// just before each purchase and replace any handlers set earlier. On success, the
			// button is swapped for the 2x badge at the same position.
			InAppPurchase.Instance.OnPurchaseFailed = Gem2xFailCancel;
			InAppPurchase.Instance.OnPurchaseCancelled = Gem2xFailCancel;
			InAppPurchase.Instance.OnPurchaseSuccessful = delegate(InAppProduct product)
			{

				PopupManager.Instance.ThrowInfoPopup("PURCHASESUCCESFUL".Localize(), true, () =>
					{ 
						PopupManager.Instance.ClosePopup();
						btn_2xGem.gameObject.SetActive(false);
						pS_2xGem.transform.localPosition = btn_2xGem.transform.localPosition; 
						pS_2xGem.gameObject.SetActive(true);
					}, null
				);
			};

			InAppProduct smproduct = InAppPurchase.Instance.GetSmallestProduct(1, eRewardType.Gem2x);
			InAppPurchase.Instance.PurchaseProduct(smproduct);
		}
	}

	private void OnBtn_2CoinInput(ref POINTER_INFO ptr)
	{
		if (Chartboost.CBBinding.isImpressionVisible()) return;

		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			SoundPlayer.Play(SoundPlayer.eGUISound.tap);

			InAppPurchase.Instance.OnPurchaseFailed = Coin2xFailCancel;
			InAppPurchase.Instance.OnPurchaseCancelled = Coin2xFailCancel;
			InAppPurchase.Instance.OnPurchaseSuccessful = delegate(InAppProduct product)
			{
				PopupManager.Instance.ThrowInfoPopup("PURCHASESUCCESFUL".Localize(), true, () =>
					{ 
						PopupManager.Instance.ClosePopup();
						btn_2Coin.gameObject.SetActive(false);
						pS_2xCoin.transform.localPosition = btn_2Coin.transform.localPosition; 
						pS_2xCoin.gameObject.SetActive(true);
					}, null
				);
			};

			InAppProduct smproduct = InAppPurchase.Instance.GetSmallestProduct(1, eRewardType.Coin2x);
			InAppPurchase.Instance.PurchaseProduct(smproduct);
		}
	}
	
	private void OnBtn_FillBarInput(ref POINTER_INFO ptr)
	{
		if (Chartboost.CBBinding.isImpressionVisible()) return;

		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			SoundPlayer.Play(SoundPlayer.eGUISound.slide);

			// The fill panel is created once on first tap and reused. Its OnClose runs
			// GemRushAnimOut.
			if (gemRushFill == null)
			{
				GameObject go = Instantiate(pGemRushFill) as GameObject;
				go.transform.parent = aGemRushFill;
				go.transform.localPosition = Vector3.zero;

				gemRushFill = go.GetComponent<GemRushFill>();
				gemRushFill.OnClose = delegate {StartCoroutine(GemRushAnimOut());};
			} 
			gemRushFill.gameObject.SetActive(true);
			gemRushFill.SetInfo();

			//restore
			aGemRush.transform.localPosition = Vector3.back*11;
			StartCoroutine(GemRushAnimIn());
			
			FroggyAnalitics.CustomEvent(FroggyAnalitics.CustomEvents.CL_GemRushIn);
		}
	}

	private void OnBtn_BackToMapInput(ref POINTER_INFO ptr)
	{
		if (Chartboost.CBBinding.isImpressionVisible()) return;

		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			StopSounds();
			SoundPlayer.Play(SoundPlayer.eGUISound.tap);

			BackToMap();
		}
	}
	/// <summary>
	/// Leaves for the star map by changing the menu mask; the back button stays inert so the exit
	/// cannot be triggered twice.
	/// </summary>
	public void BackToMap()
	{
		GuiManagerExtra.OnBackPressed = GuiManagerExtra.DoNothing;
		MenuManager.Instance.MenuMask = Screens.StarMap;

		if (AchievementPlatform.CelebEffectPlayer)
			AchievementPlatform.CelebEffectPlayer.Stop();
	}

	private void OnBtn_RestartInput(ref POINTER_INFO ptr)
	{
		if (Chartboost.CBBinding.isImpressionVisible()) return;

		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			SoundPlayer.Play(SoundPlayer.eGUISound.tap);

			// A restart uses up nothing here but needs at least one ticket; otherwise a ticket
			// purchase is offered.
			if (Froggy.ChallangeTickets > 0)
				Restart();
			else
				BuyMoreStars();
		}
	}
	// end of IO

	#region gui, screen change, resolution handling

	public void OnLayoutChanged()
	{
		positionThis();
	}
	
	/// <summary>
	/// Anchors the panels to screen edges using the orthographic camera's half extents. For
	/// example, with size 320 on a 1136×640 screen, yc is 320 and xc is 320 × 1.775 = 568. aTL goes
	/// top-left, aTM top-centre, aMR middle-right and aBM bottom-centre. Without a camera all of
	/// them sit at the origin.
	/// </summary>
	private void positionThis()
	{
		float xc = 0;
		float yc = 0;
		
		if (GuiManagerExtra.ortoCam != null)
		{
			yc = GuiManagerExtra.ortoCam.orthographicSize;
			xc = GuiManagerExtra.ortoCam.orthographicSize * ((float)UnityEngine.Screen.width / UnityEngine.Screen.height);
		}
		
		aBM.gameObject.transform.localPosition = new Vector3(0, -yc, aBM.transform.localPosition.z);
		aM.gameObject.transform.localPosition = new Vector3(0, 0, aM.transform.localPosition.z);
		aMR.gameObject.transform.localPosition = new Vector3(xc, 0, aMR.transform.localPosition.z);
		aTL.gameObject.transform.localPosition = new Vector3(-xc, yc, aTL.transform.localPosition.z);
		aTM.gameObject.transform.localPosition = new Vector3(0, yc, aTM.transform.localPosition.z);
	}
	
	#endregion	
}
