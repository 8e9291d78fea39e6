/*
 * Runs the in-game HUD as a singleton MonoBehaviour. It places nine anchors around the
 * orthographic view, draws the score as digit sprites, shows coins, gems, rockets, shields, the
 * progress bar, the time-trial clock and the save-me button, and drives the letter, gem and debris
 * indicators. Awake registers with UpdateManager and subscribes to coin and locale events, and
 * OnDestroy undoes this. Static Set*Pos methods gather candidate positions during the frame into
 * shared static fields. LateUpdate then uses them for indicator placement, sounds and particles,
 * and resets them to zero, which marks "no candidate".
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Awake assigns Instance, and until then the static setters return at once.
/// </summary>
public class IngameHud : MonoBehaviour, IUpdateable
{
	/// <summary>
	/// Holds the HUD that ran Awake last; the static setters test it with Unity's object truth
	/// check, so a destroyed HUD counts as absent.
	/// </summary>
	public static IngameHud Instance {
		get;
		private set;
	}

	/// <summary>
	/// Each position is an anchor's local position plus a child's local position. SetRockets and
	/// SetShields move RocketsPos and ShieldsPos to the last filled slot.
	/// </summary>
	public Vector3 CoinsPos { get; private set; }
	public Vector3 GemsPos { get; private set; }
	public Vector3 RocketsPos { get; private set; }
	public Vector3 ShieldsPos { get; private set; }
	public Vector3 WordsPos { get; private set; }

	public delegate void dOnPause();
	/// <summary>
	/// Invoked by a pause tap; while it is null a tap only plays the tap sound.
	/// </summary>
	public dOnPause OnPause;

	/// <summary>
	/// positionThis puts these nine anchors on the corners, the edge midpoints and the centre of
	/// the orthographic view.
	/// </summary>
	public GameObject aBM, aBL, aBR;
	public GameObject aM, aML, aMR;
	public GameObject aTM, aTL, aTR;

	public Transform aScore;

	public SpriteText lbl_WG;
	public SpriteText lbl_Coins;
	public SpriteText lbl_Gems;
	public SpriteText lbl_Time;
	public SpriteText lbl_Sec;

	public PackedSprite pS_GemIndicator;
	public PackedSprite pS_LetterIndicator;
	public PackedSprite pS_PuzzleIndicator;
	public PackedSprite pS_BestMarker;
	public PackedSprite pS_Knob;
	public PackedSprite pS_Flip;
	public PackedSprite pS_TimeBgr;

	public Transform aRockets;
	public PackedSprite[] aPS_Rockets;
	public PackedSprite[] aPS_RocketLocks;
	public PackedSprite[] aPS_RocketBgrs;
	public Transform aShields;
	public PackedSprite[] aPS_Shields;
	public PackedSprite[] aPS_ShieldLocks;
	public PackedSprite[] aPS_ShieldBgrs;

	public UIProgressBar pB_Progress;
	public UIButton btn_Pause;
	public UIButton btn_SaveMe;
	public SpriteText lbl_SaveMe;

	public FriendRecord friendRecord;
	public GameObject CPMarkerLine;
	public GameObject timeTrial;
	public GameObject skillChallenge;

	public GameObject pScoreChar;
	public GameObject pPs_DangerIndicator;
	public GameObject pSlotMachine;

	public GameObject pPs_SMTL;

	public ParticleSystem rocketShineEmitter;
	public ParticleSystem shieldShineEmitter;
	public ParticleSystem gem_indicatorParticles;
	public ParticleSystem letter_indicatorParticles;
	public ParticleSystem gombpukkanas;

	public ParticleSystem dwg_Complete;

	public UIButton btn_InstantWin;
	public UIButton btn_WordComplete;

	public const float DebrisIndicatorTreshold = 400f;		//this the default treshold

	/// <summary>
	/// Every indicator sits at this local y; x -10000 parks one off-screen.
	/// </summary>
	public const float IndicatorYTreshold = -100f;
	private List<GameObject> lTimeLeftMarkers;
	/// <summary>
	/// Digit sprites, where index 0 is the rightmost digit because digit a sits at x = -a times
	/// maxWidth.
	/// </summary>
	private List<SpriteText> lScore;
	/// <summary>
	/// Baseline for SetCoins, so the label shows coins gained since this value rather than the
	/// total.
	/// </summary>
	private float coinsAtStart;
	/// <summary>
	/// Last whole second shown. Zero means the clock has not been shown yet, so the next positive
	/// time runs the first-appearance layout in SetTime.
	/// </summary>
	private int prevTime;
	/// <summary>
	/// Together with prevRocets, this lets SetShields and SetRockets tell whether a count rose
	/// since the last call, which triggers the shine.
	/// </summary>
	private int prevShields;
	private int prevRocets;
	private FJObjectImpl distObj;

	/// <summary>
	/// Per-frame candidates written by the static setters and cleared at the end of LateUpdate;
	/// Vector3.zero means none was found this frame.
	/// </summary>
	private static Vector3 gemPos;
	private static Vector3 letterPos;
	private static Vector3 debrisPos;

	/// <summary>
	/// Captured in Awake before SetToMode, SetTime or TimeOut move the labels, and used to restore
	/// or re-derive the label layout.
	/// </summary>
	private Vector3 origCoinLblPos;
	private Vector3 origGemLblPos;
	private Vector3 origTimeTrialPos;

	/// <summary>
	/// Seconds left before the gem label hides again, counted down in IUpdateable.Update.
	/// </summary>
	private float hideGemsDelta;
	private bool gemsChanged = false;

	private Transform gemIndicator;
	private Transform letterIndicator;
	private Transform puzzleIndicator;

	/// <summary>
	/// NOTE:	created for top distance indicator, this camera is
	///			shaking much less then the actual camera, so the
	///			indicator looks more natural with this one.
	/// </summary>
	private static Transform cameraTrans;

	bool IUpdateable.RegisteredForUpdate { get; set; }
	/// <summary>
	/// Called by UpdateManager after Awake registers this object. It hides the gem label once the 2
	/// s timer set by SetGems runs out; a new SetGems call during the countdown starts it over.
	/// </summary>
	void IUpdateable.Update(float currentTime, float dTime)
	{
		if (this.gemsChanged)
		{
			this.hideGemsDelta -= dTime;
			if (this.hideGemsDelta < 0f)
			{
				this.lbl_Gems.gameObject.SetActive(false);
				this.gemsChanged = false;
			}
		}
	}

	/// <summary>
	/// Instance is set first, so static setters called later in the frame already see a HUD.
	/// </summary>
	private void Awake()
	{
		Instance = this;

		UpdateManager.Register( this );
		btn_Pause.SetInputDelegate(OnBtn_PauseInput);
		btn_SaveMe.SetInputDelegate(OnBtn_SaveMeInput);
		btn_InstantWin.SetInputDelegate(OnBtn_InstantWinInput);
		btn_WordComplete.SetInputDelegate(OnBtn_WordCompleteInput);

		gemIndicator = pS_GemIndicator.transform;
		letterIndicator = pS_LetterIndicator.transform;
		puzzleIndicator = pS_PuzzleIndicator.transform;

		// Example: 120 coins here and 150 later make SetCoins show 30.
		coinsAtStart = Froggy.Coins.Value;
		Froggy.OnCoinsChanged += SetCoins;

		lScore = new List<SpriteText>();

		origCoinLblPos = lbl_Coins.transform.localPosition;
		origGemLblPos = lbl_Gems.transform.localPosition;
		origTimeTrialPos = timeTrial.transform.localPosition;

		Localizer.OnLocalsChanged += OnLocalsChanged;
	}

	/// <summary>
	/// The Pos values are summed before positionThis moves the anchors, so they use the anchors'
	/// local positions from before the screen layout.
	/// </summary>
	private void Start()
	{
		CoinsPos	= aTR.transform.localPosition	+ lbl_Coins.transform.localPosition;
		GemsPos		= aTR.transform.localPosition	+ lbl_Gems.transform.localPosition;
		RocketsPos	= aTL.transform.localPosition	+ aPS_RocketBgrs[0].transform.localPosition;
		ShieldsPos	= aTR.transform.localPosition	+ aPS_ShieldBgrs[0].transform.localPosition;
		WordsPos	= aBM.transform.localPosition	- lbl_WG.transform.localPosition;	//lbl_WG.transform.localPosition y is negative number


		// Builds a skeleton object beside the score, moves it to the layer named "EZGuiImmune",
		// scales it to 40%, parents it to aScore and offsets it by fractions of its first sprite's
		// size. OnDestroy destroys it.
		distObj = new FJObjectImpl(4960);
		GuiManagerExtra.MoveToLayer(distObj.SkeletonImpl.Root.U3DObject.transform, LayerMask.NameToLayer("EZGuiImmune"));
		distObj.SkeletonImpl.Root.U3DObject.transform.localScale   = new Vector3(0.4f, 0.4f, 1f);
		distObj.SkeletonImpl.Root.U3DObject.transform.parent = this.aScore;
		Vector2 scale = distObj.GetFirstBoneWithSprite().Sprite.LinkedSprite.Size;
		distObj.SkeletonImpl.Root.U3DObject.transform.localPosition = new Vector3(scale.x / 5.1666f, scale.y / -1.94f, 0f);

		positionThis();
		Localize();
	}

	/// <summary>
	/// Each frame the puzzle indicator is parked off-screen. The gem and letter indicators take the
	/// x of this frame's candidate or park at -10000, and then all three candidates, debris too, go
	/// back to zero. Setters must therefore run before LateUpdate every frame for an indicator to
	/// stay visible.
	/// </summary>
	private void LateUpdate()
	{
		//lateupdate is the best place for handling indicators and particles

		puzzleIndicator.localPosition = new Vector3(-10000f, IndicatorYTreshold, 0f);

		// The indicator sound plays only while a candidate exists and the game state is Ingame,
		// and it stops in every other case.
		if (gemPos != Vector3.zero && Gamelogic.Instance.GameState == eGameState.Ingame)
		{
			this.GemIndicatorSound.Start();
		}
		else
		{
			this.GemIndicatorSound.Stop();
		}
		gemIndicator.localPosition = new Vector3(gemPos != Vector3.zero ? gemPos.x : -10000f, IndicatorYTreshold, 0f);


		if (letterPos != Vector3.zero  && Gamelogic.Instance.GameState == eGameState.Ingame)
		{
			this.LetterIndicatorSound.Start();
		}
		else
		{
			this.LetterIndicatorSound.Stop();
		}
		letterIndicator.localPosition = new Vector3(letterPos != Vector3.zero ? letterPos.x : -10000f, IndicatorYTreshold, 0f);


		// Particles are toggled only on a change, checked through isPlaying, so Play is not
		// restarted every frame; unlike the sounds, they ignore the game state.
		if (letterPos != Vector3.zero  && letter_indicatorParticles.isPlaying == false)
		{
			letter_indicatorParticles.Play();
		}
		else if (letterPos == Vector3.zero && letter_indicatorParticles.isPlaying == true )
		{
			letter_indicatorParticles.Stop();
		}

		if (gemPos != Vector3.zero  && gem_indicatorParticles.isPlaying == false)
		{
			gem_indicatorParticles.Play();
		}
		else if (gemPos == Vector3.zero && gem_indicatorParticles.isPlaying == true )
		{
			gem_indicatorParticles.Stop();
		}

		//reset
		gemPos = letterPos = debrisPos = Vector3.zero;
	}

	/// <summary>
	/// Undoes the subscriptions and registration made in Awake, clears the shared back-button
	/// handler and destroys the skeleton built in Start.
	/// </summary>
	private void OnDestroy()
	{
		Localizer.OnLocalsChanged -= this.OnLocalsChanged;
		Froggy.OnCoinsChanged -= SetCoins;

		UpdateManager.Unregister( this );
		GuiManagerExtra.OnBackPressed = null;

		distObj.Destroy(true);
	}

	private void Localize ()
	{
		this.lbl_SaveMe.Text = "SAVE_ME".Localize ();
	}

	/// <summary>
	/// Hides the rocket and shield rows and the word label while in a wormhole and shows them again
	/// on leaving.
	/// </summary>
	public void SetIsInWormHole (bool isInWH)
	{
		this.aRockets.gameObject.SetActive (!isInWH);
		this.aShields.gameObject.SetActive (!isInWH);
		this.lbl_WG.gameObject.SetActive (!isInWH);
	}
	/// <summary>
	/// First sets a shared baseline: save-me, debug buttons, labels and word label hidden, rockets
	/// and shields shown. It then adjusts per Gamelogic.Instance.track. A track with no case keeps
	/// the baseline.
	/// </summary>
	public void SetToMode ()
	{
		btn_SaveMe.gameObject.SetActive( false );
		prevTime = 0;	// a time trial's first second shows its clock again (SetTime)
		aRockets.gameObject.SetActive(true);
		aShields.gameObject.SetActive(true);
		this.lbl_WG.gameObject.SetActive(false);
		btn_InstantWin.gameObject.SetActive(false);
		btn_WordComplete.gameObject.SetActive(false);
		lbl_Coins.gameObject.SetActive(false);
		lbl_Gems.gameObject.SetActive(false);
		
		switch (Gamelogic.Instance.track)
		{
			case ChallangeModes.Endless:
				timeTrial.SetActive(false);
				skillChallenge.SetActive(false);
				this.lbl_WG.gameObject.SetActive(true);
				lbl_Coins.transform.localPosition = origCoinLblPos;
				lbl_Gems.transform.localPosition = origGemLblPos;
				aRockets.gameObject.SetActive(true);
				aShields.gameObject.SetActive(true);
				//Score is lower on the screen in endless mode
				aScore.localPosition = new Vector3(-30,0,0);
				break;
			// Rocket or shield rows show only when the map holds at least one of that item.
			case ChallangeModes.Challange2:
				timeTrial.SetActive(false);
				skillChallenge.SetActive(true);
				if (Gamelogic.Instance.GetRocketCountOnMap() == 0)
				{
					aRockets.gameObject.SetActive(false);
				}
				if (Gamelogic.Instance.GetShieldCountOnMap() == 0)
				{
					aShields.gameObject.SetActive(false);
				}
				//Score is lower on the screen without the timebar
				aScore.localPosition = new Vector3(-30,0,0);
				break;
			case ChallangeModes.Career:
				timeTrial.SetActive(true);
				timeTrial.transform.localPosition = origTimeTrialPos;
				skillChallenge.SetActive(false);
				this.lbl_WG.gameObject.SetActive(false);
				lbl_Coins.transform.localPosition = origCoinLblPos;
				lbl_Gems.transform.localPosition = origGemLblPos;

				// Moves the coin label into the gem label's slot and the gem label one spacing
				// lower. Example: coins at y -40 and gems at y -80 give diffY 40, so coins go to
				// -80 and gems to -120.
				float diffY = lbl_Coins.transform.localPosition.y - lbl_Gems.transform.localPosition.y;
				lbl_Coins.transform.localPosition = lbl_Gems.transform.localPosition;
				lbl_Gems.transform.localPosition += Vector3.down * diffY;
				if (Gamelogic.Instance.GetRocketCountOnMap() == 0)
				{
					aRockets.gameObject.SetActive(false);
				}
				if (Gamelogic.Instance.GetShieldCountOnMap() == 0)
				{
					aShields.gameObject.SetActive(false);
				}

				//Score is higher in Career mode due to timebar
				aScore.localPosition = new Vector3(-30 - pS_TimeBgr.width * pS_TimeBgr.transform.localScale.x,0,0);
				
				prevTime = 0;
				lbl_Sec.Text = prevTime.ToString();
				SetTime(0f);
				break;
		}
	}

	/// <summary>
	/// The first count slots of each kind are unlocked: lock hidden, background grey and opaque.
	/// The rest show the lock, and the lock and background are half transparent. Counts must not
	/// exceed the array lengths. Zeroing prevRocets and prevShields makes the next positive count
	/// shine.
	/// </summary>
	public void SetConsumableCount(int rocketCount, int shieldCount)
	{
		prevRocets = 0;
		prevShields = 0;

		for (int i = 0; i < rocketCount; ++i)
		{
			aPS_RocketBgrs[i].GetComponent<Renderer>().material.color = new Color(0.5f, 0.5f, 0.5f, 1);
			aPS_RocketLocks[i].gameObject.SetActive(false);
			aPS_RocketBgrs[i].GetComponent<Renderer>().material.color = new Color(0.5f, 0.5f, 0.5f, 1);
		}
		for (int i = rocketCount; i < aPS_RocketLocks.Length; ++i)
		{
			aPS_RocketLocks[i].gameObject.SetActive(true);
			Material rocketMaterial = aPS_RocketLocks[i].GetComponent<Renderer>().material;
			Color ghostColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
			aPS_RocketBgrs[i].GetComponent<Renderer>().material.color = ghostColor;
			rocketMaterial.color = ghostColor;
		}

		for (int i = 0; i < shieldCount; ++i)
		{
			aPS_ShieldLocks[i].GetComponent<Renderer>().material.color = new Color(0.5f, 0.5f, 0.5f, 1);
			aPS_ShieldLocks[i].gameObject.SetActive(false);
			aPS_ShieldBgrs[i].GetComponent<Renderer>().material.color = new Color(0.5f, 0.5f, 0.5f, 1);
		}
		for (int i = shieldCount; i < aPS_ShieldLocks.Length; ++i)
		{
			aPS_ShieldLocks[i].gameObject.SetActive(true);
			Material shieldMaterial = aPS_ShieldLocks[i].GetComponent<Renderer>().material;
			Color ghostColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
			aPS_ShieldBgrs[i].GetComponent<Renderer>().material.color = ghostColor;
			shieldMaterial.color = ghostColor;
		}
	}

	public void SetSkillRecord(float record)
	{
		if (record > 0f)
		{
			// Scaled by the bar's width, as the progress knob is; a record of 0 or less leaves
			// the marker where it was.
			pS_BestMarker.transform.localPosition = new Vector3(this.pB_Progress.width * record, 0f, -0.01f);
		}
	}
	/// <summary>
	/// The bar follows progress both ways, but the knob only moves forward. Example: width 200 and
	/// progress 0.3 put the knob at x 60, and a later 0.2 leaves it at 60.
	/// </summary>
	public void SetProgress(float progress)
	{
		pB_Progress.Value = progress;
		if( pS_Knob.transform.localPosition.x < pB_Progress.width*progress)
		{
			pS_Knob.transform.localPosition = new Vector3(pB_Progress.width*progress, 0f,-0.02f);
		}
	}

	public void DWGCompleted () 
	{
		this.dwg_Complete.Play ();
	}

	/// <summary>
	/// The word stays visible until the word game is both completed and rewarded, and then the
	/// label is cleared.
	/// </summary>
	public void SetWordGame (string wg)
	{
		if (!WordGame.IsCompleted || (WordGame.IsCompleted && !WordGame.IsRewarded))
		{
			lbl_WG.Text = wg;
		}
		else
		{
			lbl_WG.Text = string.Empty;
		}
	}
	/// <summary>
	/// Shows the first actShields icons and hides the rest. When the count rose since the last
	/// call, the shine emitter is moved under the newest slot's background, keeping its local
	/// offset, and played. ShieldsPos follows the last filled slot, or slot 0 when empty.
	/// actShields must be within the array length.
	/// </summary>
	public void SetShields(int actShields)
	{
		for (int a = 0; a < actShields; a++)
		{
			aPS_Shields[a].gameObject.SetActive(true);
		}

		if (prevShields < actShields)
		{
			Vector3 localPosition = shieldShineEmitter.transform.localPosition;

			shieldShineEmitter.transform.parent = aPS_ShieldBgrs[actShields - 1].transform;
			shieldShineEmitter.transform.localPosition = localPosition;

			shieldShineEmitter.Play();
		}

		prevShields = actShields;

		for (int a = actShields; a < aPS_Shields.Length; a++)
		{
			aPS_Shields[a].gameObject.SetActive(false);
		}

		ShieldsPos	= aTR.transform.localPosition	+ aPS_ShieldBgrs[actShields > 0 ? actShields-1 : 0].transform.localPosition;
	}
	/// <summary>
	/// Works like SetShields, except the shine can be suppressed with shine false; prevRocets is
	/// updated either way.
	/// </summary>
	public void SetRockets(int actRockets, bool shine = true)
	{
		for (int a = 0; a < actRockets; a++)
		{
			aPS_Rockets[a].gameObject.SetActive (true);
		}

		if (shine && prevRocets < actRockets)
		{
			Vector3 localPosition = rocketShineEmitter.transform.localPosition;

			rocketShineEmitter.transform.parent = aPS_RocketBgrs[actRockets - 1].transform;
			rocketShineEmitter.transform.localPosition = localPosition;

			rocketShineEmitter.Play();
		}

		prevRocets = actRockets;

		for (int a = actRockets; a < aPS_Rockets.Length; a++)
		{
			aPS_Rockets[a].gameObject.SetActive (false);
		}

		RocketsPos	= aTL.transform.localPosition	+ aPS_RocketBgrs[actRockets > 0 ? actRockets-1 : 0].transform.localPosition;
	}

	public void SetFriendRecordData(IFriend friend, string name, int height)
	{
		friendRecord.SetData(friend, name, height);
	}

	public void SetFriendRecordPos(Vector3 pos)
	{
		friendRecord.transform.position = pos;
	}

	public void SetCPMarkerPos(Vector3 pos)
	{
		CPMarkerLine.transform.position = pos;
	}

	public void SetPuzzleIndicatorPos(Vector3 pos)
	{
		this.puzzleIndicator.position = pos;
	}

	public void SetScoreVisiblity(bool isVisible)
	{
		aScore.gameObject.SetActive (isVisible);
	}

	/// <summary>
	/// Reports the score to MissionSystem first. It then grows or shrinks the digit list to the
	/// number's length, destroying the highest indexes, which are the leftmost digits. The final
	/// loop pairs list index t-1 with character g. Example: 305 gives lScore[2] = "3", lScore[1] =
	/// "0" and lScore[0] = "5".
	/// </summary>
	public void SetScore(int score)
	{
		MissionSystem.SetProgress (MissionTypes.ReachHeight, score);
		MissionSystem.SetProgress (MissionTypes.ReachHeightOnTheme, Froggy.CurrentTheme.Id, score);

		string str = score.ToString();

		if (str.Length > lScore.Count)
		{
			//more than before
			for (int a = lScore.Count; a < str.Length; a++)
			{
				GameObject digitObj = Instantiate( pScoreChar ) as GameObject;
				digitObj.transform.parent = aScore;
				SpriteText spr = digitObj.GetComponent<SpriteText>();
				spr.dynamicLength = true;
				digitObj.transform.localPosition = new Vector3(-1 * a * spr.maxWidth,0,0);
				lScore.Add( spr );
			}
		}
		else if (lScore.Count > str.Length)
		{
			//less than before
			while (lScore.Count > str.Length)
			{
				Destroy( lScore[lScore.Count-1].gameObject );
				lScore.RemoveAt(lScore.Count-1);
			}
		}

		int t = lScore.Count;
		int g = 0;
		while (t > 0)
		{
			if (lScore[t-1].Text.Equals(str[g]) == false)
			{
				lScore[t-1].Text = str[g].ToString() ;
			}

			t--;
			g++;
		}
	}

	/// <summary>
	/// Resets the baseline to the current total, so the label starts at 0.
	/// </summary>
	public void SetCoinsAtStart(int totalCoins)
	{
		coinsAtStart = totalCoins;
		SetCoins(totalCoins);
	}	

	/// <summary>
	/// Subscribed to Froggy.OnCoinsChanged in Awake. The label shows the total minus coinsAtStart
	/// after a fixed prefix character.
	/// </summary>
	public void SetCoins(int totalCoins)
	{
		this.lbl_Coins.gameObject.SetActive(true);
		lbl_Coins.Text = '\u0084' + (totalCoins - coinsAtStart).ToString();
	}

	public void SetGemsAtStart(int totalGems)
	{
		SetGems(totalGems);
	}

	/// <summary>
	/// Each call shows the label and restarts the 2 s hide timer.
	/// </summary>
	public void SetGems(int gems)
	{
		this.lbl_Gems.gameObject.SetActive(true);
		this.lbl_Gems.Text = '\u0085' + gems.ToString();

		this.gemsChanged = true;
		this.hideGemsDelta = 2f;
	}

	/// <summary>
	/// The new indicator is parented to aTM and parked off-screen at the shared indicator y. The
	/// caller keeps the returned transform and must move it to show it.
	/// </summary>
	public Transform AddDangerIndicator()
	{
		GameObject indicatorObj = Instantiate(pPs_DangerIndicator) as GameObject;
		indicatorObj.transform.parent = this.aTM.transform;
		indicatorObj.transform.localPosition = new Vector3(-10000,IndicatorYTreshold,0);
		indicatorObj.GetComponent<PackedSprite>().GetComponent<Renderer>().material.color = new Color(0.5f,0.5f,0.5f,1f);
		return indicatorObj.transform;
	}

	/// <summary>
	/// Forward time is floored and backward time is ceiled. Example: 4.2 shows 4 forward and 5
	/// backward. The first positive time after prevTime 0 shows the time trial, shifts coins into
	/// the gem slot and gems one spacing down, and raises the score. Negative seconds return after
	/// that layout step. A second change resets the flip sprite, and reaching 0 shows "00" and
	/// starts TimeOut.
	/// </summary>
	public void SetTime(float time, bool forward = true)
	{
		if (0 == this.prevTime && time > 0)
		{
			//first appearance
			this.timeTrial.SetActive(true);
			timeTrial.transform.localPosition = origTimeTrialPos;
			
			var heightDiff = origCoinLblPos.y - origGemLblPos.y;
			lbl_Coins.transform.localPosition = origGemLblPos;
			lbl_Gems.transform.localPosition = origGemLblPos + Vector3.down * heightDiff;

			//Score is higher in Career mode due to timebar
			aScore.localPosition = new Vector3(-30 - pS_TimeBgr.width * pS_TimeBgr.transform.localScale.x,0,0);
		}

		int t = forward ? Mathf.FloorToInt(time) : Mathf.CeilToInt(time);
		if ( t < 0) { return; };
		if (t != this.prevTime)
		{
			if (0 == t)
			{
				lbl_Sec.Text = "00";
				this.StartCoroutine(TimeOut());
			}
			else
			{
				this.lbl_Sec.Text = t.ToString("00");
			}
			pS_Flip.SetState(0);
			this.prevTime = t;
		}
	}

	/// <summary>
	/// Over about 0.25 s (actTime grows at four times deltaTime and Lerp clamps at 1), it slides
	/// the time trial right by the bar width. The score stays 30 plus width to its left. Example:
	/// start x 0 and width 100 end the score at -30, the x used without a timebar. Afterwards the
	/// labels return to their original slots.
	/// </summary>
	private IEnumerator TimeOut()
	{
		float actTime = 0f;

		Transform tt = timeTrial.transform;
		Vector3 pos = tt.localPosition;
		float startX = pos.x;
		float goalX = startX + pS_TimeBgr.width;
		float actX = startX;

		float diffX = 30f + pS_TimeBgr.width;

		Vector3 scorePos = aScore.transform.localPosition;

		while (true)
		{
			actTime += Time.deltaTime*4f;
			actX = Mathf.Lerp(startX, goalX, actTime);
			pos.x = actX;
			tt.localPosition = pos;

			scorePos.x = actX - diffX;
			aScore.transform.localPosition = scorePos;

			if (actX == goalX)
			{
				break;
			}
			yield return 0;
		}

		lbl_Coins.transform.localPosition = origCoinLblPos;
		lbl_Gems.transform.localPosition = origGemLblPos;
	}

	/// <summary>
	/// Instantiates the slot machine under the orthographic camera's parent at z 20. Its close
	/// handler calls OnClose only when one was given.
	/// </summary>
	public void ShowSlotMachine(int rolls, Action OnClose = null)
	{
		GameObject slotMachineGui = Instantiate( pSlotMachine ) as GameObject;
		slotMachineGui.transform.parent = GuiManagerExtra.ortoCam.transform.parent;
		slotMachineGui.transform.localPosition = new Vector3( 0, 0, 20 );
      
		SlotMachineGui gui = slotMachineGui.GetComponent<SlotMachineGui>();
		gui.SetMode(false);
		gui.SetRollsLeft(rolls);
		gui.AnimIn(false);
		gui.OnClose = () => { if (OnClose != null) { OnClose (); } };
	}
	/// <summary>
	/// The price is stored in the button's Data and read back on tap. The button and the burst
	/// particles move under the orthographic camera's parent, 120 units above the bottom of the
	/// view.
	/// </summary>
	public void ShowSaveMe(int price)
	{
		saveMeVisible = true;
		this.btn_SaveMe.Text = '\u0085' + price.ToString();
		btn_SaveMe.Data = price;
		
		this.btn_SaveMe.transform.parent = GuiManagerExtra.ortoCam.transform.parent;
		btn_SaveMe.transform.localPosition = new Vector3(0,-GuiManagerExtra.ortoCam.orthographicSize + 120, 20);
		btn_SaveMe.gameObject.SetActive(true);

		gombpukkanas.transform.parent = GuiManagerExtra.ortoCam.transform.parent;
		gombpukkanas.transform.localPosition = new Vector3(0,-GuiManagerExtra.ortoCam.orthographicSize + 120, 20);
	}

	/// <summary>
	/// Lets HideSaveMe act only once per ShowSaveMe.
	/// </summary>
	private bool saveMeVisible = false;

	/// <summary>
	/// Plays one of two sounds depending on whether save-me was used, then plays the burst at the
	/// button's spot and hides the button. It does nothing when the button is not shown.
	/// </summary>
	public void HideSaveMe(bool used)
	{
		if (saveMeVisible)
		{
			saveMeVisible = false;
			if (used)
			{
				SoundPlayer.Play("save_me_button_02");
			}
			else
			{
				SoundPlayer.Play("save_me_button_01");
			}
			this.gombpukkanas.Play();
			btn_SaveMe.gameObject.SetActive( false );
		}
	}

	/// <summary>
	/// Registered for both failed and cancelled purchases. It closes the popup, resets the button
	/// and restores the time scale that the save-me tap set to 0.
	/// </summary>
	private void SaveMeFailCancel()
	{
		PopupManager.Instance.ThrowInfoPopup("NOPURCHASE".Localize(),
		                                     false, 
		                                     ()=>{ PopupManager.Instance.ClosePopup(); 
												   btn_SaveMe.SetControlState( UIButton.CONTROL_STATE.NORMAL );
												   Time.timeScale = 1;
				});
	}

	/// <summary>
	/// Only a tap counts. Ending the item session and setting the sleep timeout happen only when an
	/// OnPause listener exists.
	/// </summary>
	private void OnBtn_PauseInput(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP :
			{
				SoundPlayer.Play( SoundPlayer.eGUISound.tap );
				
				if (OnPause != null)
				{
					OnPause();
					ItemSpawnManager.EndSession ();

					UpdateManager.SetScreenSleepTimeout (60);
				}
				
			}
			break;
		}
	}
	
	/// <summary>
	/// Taps are ignored on the end-game screen. With enough gems, SaveFroggy runs with the stored
	/// price. Otherwise time stops and the smallest gem product covering the shortfall is looked
	/// up. Example: price 10 with 4 gems asks for 6. When a product is found, the purchase
	/// callbacks are set, and a success popup resumes time and saves with the original price. The
	/// last callback given to the buy popup also resets the time scale to 1.
	/// </summary>
	private void OnBtn_SaveMeInput(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP :
			    if (MenuManager.Instance.MenuMask == Screens.EndgameScreen) return;
				int price = (int)this.btn_SaveMe.Data;
				ProtectedInt gems = Froggy.Gems;
				if (gems.Value < price)
				{
					//Froggy didn't have enough gems
					Time.timeScale = 0;
					InAppProduct prod = InAppPurchase.Instance.GetSmallestProduct(price - Froggy.Gems.Value, eRewardType.Gem);
					string text = "BUYSMALLESTPRODUCT".LocalizeFormatted('\u0085'.ToString(), (price - Froggy.Gems.Value).ToString());
					if (prod != null)
					{
						InAppPurchase.Instance.OnPurchaseFailed = new InAppPurchase.dOnPurchaseFailed(SaveMeFailCancel);
						InAppPurchase.Instance.OnPurchaseCancelled = new InAppPurchase.dOnPurchaseCancelled(SaveMeFailCancel);
						InAppPurchase.Instance.OnPurchaseSuccessful = (product) => { PopupManager.Instance.ThrowInfoPopup("PURCHASESUCCESFUL".Localize(),
						                                                                                                 true,
						                                                                                                 () => {	PopupManager.Instance.ClosePopup(); 
																													     				btn_SaveMe.SetControlState( UIButton.CONTROL_STATE.NORMAL );
																													     				Time.timeScale = 1;
																													     				Gamelogic.Instance.SaveFroggy(price);}
																													     ); };
						PopupManager.Instance.ThrowBuyPopup(prod,
						                                    text,
						                                    () =>
						                                    {
							PopupManager.Instance.ClosePopup();
							InAppPurchase.Instance.PurchaseProduct(prod);
						},
						                                    null,
						                                    ()=>{Time.timeScale = 1;});
					}
				}
				else
				{
					Gamelogic.Instance.SaveFroggy((int)btn_SaveMe.Data);
				}
			break;
		}
	}
	/// <summary>
	/// Stops Froggy and marks the first goal as done. The star animation runs only if that goal was
	/// not completed earlier. The EndMap coroutine is started on Gamelogic, so it runs on that
	/// object.
	/// </summary>
	private void OnBtn_InstantWinInput(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP :
				Froggy.UseGravity = false;
				Froggy.Velocity = Vector3.zero;
				if (Gamelogic.Instance.CurrentMapGoals != null)
				{
					Gamelogic.Instance.CurrentMapGoals.isFirstGoalCompletedNow = true;	//Let's say We got it
					if (!Gamelogic.Instance.CurrentMapGoals.isFirstGoalCompletedEarlier)
					{
						Gamelogic.Instance.ReachStar(Gamelogic.CurrentMap, 1);	//This will turn on ReachStar animation and arrow glowing
					}
				}
				Gamelogic.Instance.StartCoroutine(Gamelogic.Instance.EndMap(true));
			break;
		}
	}

	/// <summary>
	/// Completes the word game and hides its own button.
	/// </summary>
	private void OnBtn_WordCompleteInput(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP :
			WordGame.Complete();
			btn_WordComplete.gameObject.SetActive(false);
			break;
		}
	}

	public void OnLocalsChanged (Localizer.Locals language)
	{
		this.Localize ();
	}

	public void OnLayoutChanged()
	{
		this.positionThis();
	}

	/// <summary>
	/// halfHeight is the orthographic size and halfWidth scales it by the screen aspect. Example:
	/// size 480 on a 1920x1080 screen gives halfWidth 853.3. Without an orthographic camera every
	/// anchor collapses to 0. Each anchor keeps its z.
	/// </summary>
	private void positionThis ()
	{
		float halfWidth = 0f, halfHeight = 0f;
		if (GuiManagerExtra.ortoCam != null)
		{
			halfHeight = GuiManagerExtra.ortoCam.orthographicSize;
			halfWidth = GuiManagerExtra.ortoCam.orthographicSize * ((float)Screen.width / Screen.height);
		}

		this.aBL.gameObject.transform.localPosition = new Vector3(-halfWidth, -halfHeight, this.aBL.transform.localPosition.z);
		this.aBM.gameObject.transform.localPosition = new Vector3( 0f,	   -halfHeight, this.aBM.transform.localPosition.z);
		this.aBR.gameObject.transform.localPosition = new Vector3( halfWidth, -halfHeight, this.aBR.transform.localPosition.z);

		this.aML.gameObject.transform.localPosition = new Vector3(-halfWidth, 0f, this.aML.transform.localPosition.z);
		this.aM.gameObject.transform.localPosition = new Vector3( 0f,	   0f, this.aM.transform.localPosition.z);
		this.aMR.gameObject.transform.localPosition = new Vector3( halfWidth, 0f, this.aMR.transform.localPosition.z);

		this.aTL.gameObject.transform.localPosition = new Vector3(-halfWidth, halfHeight, this.aTL.transform.localPosition.z);
		this.aTM.gameObject.transform.localPosition = new Vector3( 0f,	   halfHeight, this.aTM.transform.localPosition.z);
		this.aTR.gameObject.transform.localPosition = new Vector3( halfWidth, halfHeight, this.aTR.transform.localPosition.z);
	}

	/// <summary>
	/// The lower bound sits half the orthographic size above the camera. The upper bound adds size
	/// times mul plus another half size. Example: size 500, camera y 1000 and mul 2 give min 1250
	/// and max 2500. With useVelocity, a y velocity of 1667 adds twice the range, 2000, for 4500.
	/// The camera transform is cached from Camera.main on first use.
	/// </summary>
	public static Tuple<float,float> GetIndicatorMinMax(float mul, bool useVelocity)
	{
		if (cameraTrans == null) { cameraTrans = Camera.main.transform;}

		//Top of the current screen
		float min = Camera.main.orthographicSize * 0.5f + cameraTrans.position.y;
		float range = Camera.main.orthographicSize * mul;

		//Maximal position
		float max = min + range + Camera.main.orthographicSize * 0.5f;

		if (useVelocity)
		{
			max += range * (Froggy.Velocity.y / 1667f + 1);
		}

		return new Tuple<float,float>(min, max);
	}

	/// <summary>
	/// Among positions inside the window, it keeps the one with the smallest y this frame. The
	/// window uses the letter-indicator item value and widens by velocity while Froggy has a rocket
	/// or balloon.
	/// </summary>
	public static void SetLetterPos(Vector3 pos)
	{
		if (!Instance) {return;}
		var pair = GetIndicatorMinMax(FroggyItems.GetValue(Items.Features.LetterIndicator), Froggy.Rocket || Froggy.Balloon);
		//Letter has the highest priority -> have to set as high as possible. No Y limit.
		if (letterPos == Vector3.zero || letterPos.y > pos.y) 
		{
			if (pos.y >= pair.Item1 && pos.y <= pair.Item2)
			{
				letterPos = pos;
			}
		}
	}

	/// <summary>
	/// Uses the same selection as SetLetterPos but with the gem-indicator item value; the gem and
	/// letter candidates are chosen independently.
	/// </summary>
	public static void SetGemPos(Vector3 pos)
	{
		if (!Instance) {return;}
		var pair = GetIndicatorMinMax(FroggyItems.GetValue(Items.Features.GemIndicator), Froggy.Rocket || Froggy.Balloon);
		//Gem has lower priority -> set as high as possible, where the height is lower than the letter's
		if (gemPos == Vector3.zero || gemPos.y > pos.y) 
		{
			if (pos.y >= pair.Item1 && pos.y <= pair.Item2)
			{
				gemPos = pos;
			}
		}
	}

	/// <summary>
	/// These accessors read and write the shared candidates directly, without the Instance or range
	/// checks of the setters.
	/// </summary>
	public static Vector3 GemPosition 
	{
		get	{ return gemPos; }
		set	{ gemPos = value; }
	}

	public static Vector3 LetterPosition
	{
		get { return letterPos; }
		set	{ letterPos = value; }
	}

	public static Vector3 DebrisPosition
	{
		get { return debrisPos; }
		set { debrisPos = value; }
	}

	/// <summary>
	/// Only the first call per frame takes effect, storing the x with y and z at 0.
	/// </summary>
	public static void SetDebrisPos(float posX)
	{
		if (!Instance) {return;}
		if (debrisPos == Vector3.zero)
		{
			debrisPos = new Vector3(posX,0,0);
		}
	}

	/// <summary>
	/// The window starts at the top edge of the view, the camera y plus the orthographic size, and
	/// extends a theme height above it, using the wormhole height while in a wormhole. The lowest
	/// position in the window wins.
	/// </summary>
	public static void SetDebrisPos(Vector3 pos)
	{
		if (!Instance) {return;}
		if (cameraTrans == null) { cameraTrans = Camera.main.transform;}

		float min = Camera.main.orthographicSize * 1f + cameraTrans.position.y;
		var maxHeight = Gamelogic.IsInWormhole ? ThemeStore.Shared.DebrisIndicatorWormholeHeight : ThemeStore.Shared.DebrisIndicatorHeight;
		float max = Camera.main.orthographicSize + cameraTrans.position.y + maxHeight;

		//Closest has highest priority 
		if (debrisPos == Vector3.zero || debrisPos.y > pos.y) 
		{
			if (pos.y >= min && pos.y <= max)
			{
				debrisPos = pos;
			}
		}
	}



	/// <summary>
	/// Together with GemIndicatorSound, started or stopped every LateUpdate depending on whether a
	/// candidate exists during Ingame.
	/// </summary>
	public IndicatorSoundPlayer LetterIndicatorSound;
	public IndicatorSoundPlayer GemIndicatorSound;
}
