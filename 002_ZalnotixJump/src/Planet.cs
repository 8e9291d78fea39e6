/*
 * Drives one planet button on the star map. SetStuff lays out a career level and SetChallangeStuff
 * lays out challenge maps 31 and above. Stars and medals can be revealed with timed animations
 * that add particles and sounds. A tap plays a short scale pulse and then reports the planet's id
 * through OnTap, and the static IsAnyPulsing flag lets only one planet pulse at a time.
 */
using UnityEngine;
using System.Collections;

public class Planet : MonoBehaviour
{
	public System.Action<int> OnTap = null;
	public System.Action OnStarsSpawned = null;

	void Awake()
	{
		btn_Bgr.SetInputDelegate(OnBtn_BgrInput);

		//just in case
		pS_MedalCh1.gameObject.SetActive(false);
		pS_MedalCh2.gameObject.SetActive(false);
	}

	void Start()
	{
		pS_Pic.SetUVs(new Rect(0, 0, 1, 1));
	}

	/// <summary>
	/// The oldNo stars are lit at once. When the count has grown, the coroutine lights the new ones
	/// afterwards. If the counts are equal, OnStarsSpawned never fires. newNo must not exceed
	/// aPsStars.Length.
	/// </summary>
	public void SetStars(int oldNo, int newNo)
	{
		
		if (oldNo != newNo)
		{
			StartCoroutine(setStarsCoroutine(oldNo, newNo));
		}
		for (int i = 0; i < oldNo; ++i)
			aPsStars[i].SetState(1);
	}

	/// <summary>
	/// Example with oldNo 1 and newNo 3: star 1 lights at 0.4 s with "Stars_01", star 2 lights at
	/// 0.8 s with "Stars_02", and OnStarsSpawned runs right after, because there is no wait after
	/// the last star.
	/// </summary>
	private IEnumerator setStarsCoroutine(int oldNo, int newNo)
	{
		yield return new WaitForSeconds(0.4f);

		int	starSoundInd = 1;
		for (int i = oldNo; i < newNo; ++i)
		{
			aPsStars[i].SetState(1);
	
			GameObject particle = (GameObject)GameObject.Instantiate(pStarParticle);
			particle.transform.parent = aPsStars[i].transform;
			particle.transform.localPosition = Vector3.zero;
		
			SoundPlayer.Play(new string[] {"Stars_0" + starSoundInd});
			starSoundInd += 1;
	
			if (i < (newNo - 1))
				yield return new WaitForSeconds(0.4f);
		}

		if (OnStarsSpawned != null)
			OnStarsSpawned();
	}

	/// <summary>
	/// The sprite state and size depend on the level number. 15 and 30 use state 4 at 233x250 with
	/// a rotating animation and no label. 1 to 5 use state 0, 6 to 12 use state 1 (for example, 12
	/// gives 120x120), 13 to 20 use state 2, and the rest use state 3.
	/// </summary>
	public void SetStuff(float picZ, float starsZ, int no, bool isUnlocked)
	{
		id = no;
		aPic.localEulerAngles = new Vector3(0, 0, picZ);
		aStars.localEulerAngles = new Vector3(0, 0, starsZ);

		// The picture frame is kept upright in world space even though its parent anchors are
		// rotated by picZ.
		pS_PicBgr.transform.rotation = Quaternion.identity;

		if (isUnlocked)
		{
			lbl_No.color = Color.white;
		}
		else
		{
			lbl_No.color = new Color( 0.419f, 0.419f, 0.419f);
			// An unlocked planet leaves the button state as it is; only SetUnlocked sets it back
			// to NORMAL.
			btn_Bgr.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
		lbl_No.Text = no.ToString();
		
		if (no == 15 || no == 30)
		{
			pS_Planet.SetState(4);
			pS_Planet.SetSize(233, 250);
			lbl_No.Text = string.Empty;

			pS_Planet.animation[animRotationName].speed = 5;
            // A random starting time gives each special planet a different rotation phase.
            pS_Planet.animation[animRotationName].time = Random.Range(0.0f, pS_Planet.animation[animRotationName].length);
            
			pS_Planet.animation.Play();
		}
		else
		if (no < 6)
		{
			pS_Planet.SetState(0);
			pS_Planet.SetSize(150, 151);
		}
		else
		if (no < 13)
		{
			pS_Planet.SetState(1);
			pS_Planet.SetSize(120, 120);
		}
		else
		if (no < 21)
		{
			pS_Planet.SetState(2);
			pS_Planet.SetSize(144, 144);
		}
		else
		{
			pS_Planet.SetState(3);
			pS_Planet.SetSize(146, 146);
		}
	}

	public void SetChallangeStuff(float picZ, int no, bool isUnlocked)
	{
		id = no;
		
		// Challenge map 31 uses the first medal and planet state 5; any other id uses the second
		// medal and state 6.
		if (id == 31)
		{
			pS_MedalInUse = pS_MedalCh1;
			pS_Planet.SetState(5);
		}
		else
		{
			pS_MedalInUse = pS_MedalCh2;
			pS_Planet.SetState(6);
		}

		pS_Planet.SetSize(146, 146);

		pS_MedalInUse.gameObject.SetActive(true);

		aPic.localEulerAngles = new Vector3(0, 0, picZ);
		aStars.gameObject.SetActive(false);
        pS_PicBgr.transform.rotation = Quaternion.identity;
		
		if (isUnlocked)
		{
			btn_Bgr.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
		else
		{
			pS_MedalInUse.SetState(0);
			btn_Bgr.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
    	lbl_No.Text = string.Empty;
	}

	/// <summary>
	/// A newly completed challenge animates the medal from state 0 to state 1. Otherwise the medal
	/// is set to state 1 at once, but only if SetChallangeStuff already picked one.
	/// </summary>
	public void SetChallengeCompleted(bool isNewlyCompleted)
	{
		if (isNewlyCompleted)
		{
			StartCoroutine(SetMedalCoroutine());
		}
		else
		if (pS_MedalInUse != null)
		{
			pS_MedalInUse.SetState(1);
		}
	}

	private IEnumerator SetMedalCoroutine()
	{
		pS_MedalInUse.SetState(0);
		
		yield return new WaitForSeconds(0.4f);
		
		pS_MedalInUse.SetState(1);
		
		GameObject particle = (GameObject)GameObject.Instantiate(pStarParticle);
		particle.transform.parent = pS_MedalInUse.transform;
		particle.transform.localPosition = Vector3.zero;
		
		SoundPlayer.Play(new string[] {"Stars_0" + 1});
	}


	public void SetUnlocked(bool isUnlocked)
	{
		if (isUnlocked)
		{
			lbl_No.color = Color.white;
			btn_Bgr.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
		else
		{
			lbl_No.color = new Color( 0.419f, 0.419f, 0.419f);
			btn_Bgr.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
		lbl_No.Text = id.ToString();
		
		// Special planets 15 and 30 and challenge planets 31 and 32 never show a number.
		if (id == 15 || id == 30 || id == 31 || id == 32)
		{
			lbl_No.Text = string.Empty;
		}
	}

	public void SetFriendPic(Texture2D friendPic)
	{
		if (friendPic == null)
		{
			friendPic = defaultPic;
		}
		UnityEngine.Debug.Log("SetFriendPic: "+friendPic.width+"x"+friendPic.height);

		pS_PicBgr.gameObject.SetActive(true); pS_Pic.gameObject.SetActive(true);
		// A 76x76 texture is replaced by defaultPic, just as a null texture is.
		if (friendPic.width == 76 && friendPic.height == 76)
		{
			pS_Pic.SetTexture(defaultPic);
		}
		else
		{
			pS_Pic.SetTexture(friendPic);
		}
		pS_Pic.SetUVs(new Rect(0, 0, 1, 1));

	}

	/// <summary>
	/// Shared by every planet, so a tap is ignored while any planet is pulsing or within 0.2 s
	/// after its OnTap.
	/// </summary>
	public static bool IsAnyPulsing = false;
	/// <summary>
	/// Disables the star map's back button, then scales the planet from 1 to 1.2 and back to 1
	/// before calling OnTap.
	/// </summary>
	private IEnumerator Pulse()
	{
		MenuManager.GetMenu<StarMapGui>(Screens.StarMap).btn_Back.SetControlState(UIButton.CONTROL_STATE.DISABLED);

		IsAnyPulsing = true;
		// At a rate of about 6.67 per second, each half of the pulse takes 0.15 s.
		float lenght =  5.0f / 0.75f;
		float actTime = 0.0f;
		float act = 1;
		float start = 1;
		float goal = 1.2f;

		Transform planet = pS_Planet.transform;
		while (true)
		{
			actTime += lenght * Time.deltaTime;
			act = Mathf.Lerp(start, goal, actTime);

			planet.localScale = new Vector3(act, act, 1);
			// Mathf.Lerp clamps t to 1, so act equals goal exactly once actTime reaches 1; at that
			// point the first half reverses and the second half ends the loop.
			if (start < goal && act == goal)
			{
				start = goal; act = start;
				goal = 1.0f;
				actTime = 0.0f;
			}
			else if (start > goal && act == goal)
			{
				break;
			}
			
			yield return 0;
		}

		if (OnTap != null)
			OnTap(this.id);
		
		yield return new WaitForSeconds(0.2f);
		IsAnyPulsing = false;
	}

	private void OnBtn_BgrInput(ref POINTER_INFO ptr)
	{
		// Taps are ignored while a Chartboost impression is on screen.
		if (Chartboost.CBBinding.isImpressionVisible())
			return;
		
		switch (ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.TAP:
				SoundPlayer.Play(SoundPlayer.eGUISound.tap);

				if (IsAnyPulsing == false)
				{
					// Once the star map tutorial is done, if the back-to-endless step is still
					// open and no tickets are left, the tutorial takes the tap instead of the
					// pulse.
					if (TutorialManager.Instance.IsStarMapCompleted && TutorialManager.Instance.IsBackToEndlessCompleted == false && Froggy.ChallangeTickets == 0)
					{
						TutorialManager.Instance.HandleBackToEndless();
					}
					else
					{
						StartCoroutine(Pulse());
					}
				}

				break;
			default:
				break;
		}
	}

	public UIButton btn_Bgr = null;
	//pic
	public PackedSprite pS_Pic = null;
	public PackedSprite pS_PicBgr  = null;
	//stars
	public PackedSprite[] aPsStars;
	//planet
	public PackedSprite pS_Planet = null;
	
	public PackedSprite pS_MedalCh1 = null;
	public PackedSprite pS_MedalCh2 = null;

	public SpriteText lbl_No = null;

	public Transform aPic = null;
	public Transform aStars = null;

	public GameObject pStarParticle = null;

	private int id = 0;
	string animRotationName = "MainPlanetRotation";

	private PackedSprite pS_MedalInUse = null;

	public Texture2D defaultPic;
}
