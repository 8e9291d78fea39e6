/*
 * Lists Game Center friends who can be challenged to beat a target score, and sends the challenge.
 * Awake wires the buttons and routes back presses to Close. Start runs Setup, which fills the list
 * from the friends adapter and preselects every listed player. Selection changes keep
 * lSelectedFriends current and show the Challenge button only while that list is non-empty. Close
 * destroys the panel, clears the back handler and raises OnClose.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ChallengeGui : MonoBehaviour {

	public Action OnClose;

	public UIButton btn_Challenge;
	public UIButton btn_Close;
	public SpriteText lbl_Title;
	public SpriteText lbl_Msg;
	public UIScrollList sL_Participants;
	public GameObject pLiChallengePlayerItem;

	/// <summary>
	/// Friends the challenge will go to. It starts with every listed player and holds no
	/// duplicates.
	/// </summary>
	private List<GameCenterFriend> lSelectedFriends;
	/// <summary>
	/// Setup reads this in Start and the send reads it on tap, so SetTargetScore must run before
	/// Start; otherwise Setup uses 0.
	/// </summary>
	private int targetScore;
	private void Awake()
	{
		btn_Challenge.SetInputDelegate(OnBtn_ChallengeInput);
		btn_Close.SetInputDelegate(OnBtn_CloseInput);
		lSelectedFriends = new List<GameCenterFriend>();
		GuiManagerExtra.OnBackPressed = Close;
		// The button stays hidden until Setup finds at least one player.
		btn_Challenge.gameObject.SetActive(false);
	}

	private void Start()
	{
		lbl_Title.Text = "CHALLENGE_FRIENDS".Localize();
		Setup();

		}

	private void OnDestroy()
	{
	}

	public void SetMsg(string lbl)
	{
		lbl_Msg.Text = lbl;
	}

	public void SetTargetScore(int score)
	{
		targetScore = score;
	}

	private void Setup()
	{
		List<GameCenterFriend> players = Froggy.Friends.GCAdapter.GetChallengeablePlayers(targetScore);
		
		if(players == null || players.Count == 0)
		{
			btn_Challenge.gameObject.SetActive(false);
			SetMsg("CHALLENGE_NOMOREFRIENDS".Localize());
			return;
		}
		
		GameObject item;
		LiChallengePlayerItem liPlItem;
		
		foreach (GameCenterFriend gcf in players) 
		{
			item = Instantiate(pLiChallengePlayerItem) as GameObject;
			item.transform.localPosition = Vector3.zero;
			sL_Participants.AddItem(item);
			liPlItem = item.GetComponent<LiChallengePlayerItem>();
			liPlItem.SetData(gcf);
			liPlItem.OnFriendSelectionChange = OnFriendSelectionChange;
			// Every listed player starts out selected.
			lSelectedFriends.Add(gcf);
		}
		
		if(lSelectedFriends.Count > 0)
		{
			btn_Challenge.Text = "CHALLENGE".Localize();
			btn_Challenge.gameObject.SetActive(true);
		}
		else
		{
			SetMsg("CHALLENGE_NOMOREFRIENDS".Localize());
			btn_Challenge.gameObject.SetActive(false);
		}

	}

	private void OnFriendSelectionChange(IFriend friend, bool isSelected)
	{
		if(isSelected)
		{
			// The Contains checks keep the list free of duplicates and make repeated selection
			// events harmless.
			if(!lSelectedFriends.Contains(friend as GameCenterFriend))
				lSelectedFriends.Add(friend as GameCenterFriend);
		}
		else
		{
			if(lSelectedFriends.Contains(friend as GameCenterFriend))
				lSelectedFriends.Remove(friend as GameCenterFriend);
		}

		if(lSelectedFriends.Count == 0)
		{
			btn_Challenge.gameObject.SetActive(false);
			return;
		}

		btn_Challenge.Text = "CHALLENGE".Localize();
		btn_Challenge.gameObject.SetActive(true);
	}

	private void Close()
	{
		// Destroy takes effect at the end of the frame, so the rest of Close still runs.
		Destroy(gameObject);

		GuiManagerExtra.OnBackPressed = null;

		if(OnClose != null)
			OnClose();
	}

	private void OnBtn_ChallengeInput(ref POINTER_INFO ptr)
	{
		if(ptr.evt != POINTER_INFO.INPUT_EVENT.TAP)
			return;

		SoundPlayer.Play(SoundPlayer.eGUISound.tap);

		if(lSelectedFriends.Count == 0)
		{
			Close();
			return;
		}
		// Collects each selected friend's GCId for the adapter call.
		List<string> ids = new List<string>();
		foreach (GameCenterFriend cF in lSelectedFriends) 
		{
			ids.Add(cF.GCId);
		}
		Froggy.Friends.GCAdapter.ChallengeFriends(targetScore, ids.ToArray(), "CHALLENGEMSG".Localize());
		
		Close();
	}
	
	private void OnBtn_CloseInput(ref POINTER_INFO ptr)
	{
		if(ptr.evt != POINTER_INFO.INPUT_EVENT.TAP)
			return;

		SoundPlayer.Play(SoundPlayer.eGUISound.tap);

		Close();
	}
}
