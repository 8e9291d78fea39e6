/*
 * A tutorial bubble with a title, a description, a frog picture and an optional OK button.
 * PopupManager creates it and calls SetData, which fills the texts, hides or shows OK, and picks
 * the frog's sprite state and layout from the tutorial value. SetArrow can add an arrow under
 * another transform; the arrow is kept so that OnDestroy removes it together with the popup.
 */
using UnityEngine;

public class TutorialPopup : PopupCommon
{
	/// <summary>
	/// Its string form is prepended to the description text in SetData.
	/// </summary>
	public static Color DESC_COLOR = new Color(0.29803923f, 0.29803923f, 0.34117648f, 1f);

	public UIButton btn_Ok;

	public SpriteText lbl_Desc;

	public SpriteText lbl_Title;

	public PackedSprite pS_TutFrog;

	public GameObject PpS_Arrow;

	private GameObject arrow;

	private void Awake()
	{
		btn_Ok.SetInputDelegate(OnBtn_OkInput);
	}

	private void Start()
	{
		btn_Ok.Text = "OK".Localize();
	}

	private void OnDestroy()
	{
		Object.Destroy(arrow);
	}

	public void SetData(TutorialManager.eTutorials which, string title, string desc, bool isOkVisible)
	{
		lbl_Title.Text = title;
		lbl_Title.SetMaxLineLength(350f, 32f, 40f);
		lbl_Desc.Text = DESC_COLOR + desc;
		if (!isOkVisible)
		{
			// Without an OK button, the description moves down by half the button height into the
			// freed space.
			lbl_Desc.transform.localPosition += Vector3.down * (btn_Ok.height / 2f);
		}
		btn_Ok.gameObject.SetActive(isOkVisible);
		// The tutorial enum value is used directly as the sprite state index.
		pS_TutFrog.SetState((int)which);
		// Each case overrides only the transform parts it sets, and the rest keep prefab values.
		// Tutorial values without a case keep the prefab layout entirely.
		switch (which)
		{
		case TutorialManager.eTutorials.gemrush:
		{
			Vector3 localPosition = pS_TutFrog.transform.localPosition;
			localPosition.x = -159f;
			localPosition.y = -16f;
			pS_TutFrog.transform.localPosition = localPosition;
			pS_TutFrog.SetSize(153f, 172f);
			break;
		}
		case TutorialManager.eTutorials.jurney:
		{
			Vector3 localEulerAngles = pS_TutFrog.transform.localEulerAngles;
			localEulerAngles.z = 23f;
			pS_TutFrog.transform.localEulerAngles = localEulerAngles;
			pS_TutFrog.SetSize(251f, 150f);
			break;
		}
		case TutorialManager.eTutorials.lives:
		{
			Vector3 localScale = pS_TutFrog.transform.localScale;
			localScale.x = 1.1f;
			localScale.y = 1.1f;
			pS_TutFrog.transform.localScale = localScale;
			Vector3 localPosition = pS_TutFrog.transform.localPosition;
			localPosition.x = -177f;
			localPosition.y = -43f;
			pS_TutFrog.transform.localPosition = localPosition;
			pS_TutFrog.SetSize(232f, 112f);
			break;
		}
		case TutorialManager.eTutorials.shop:
		{
			Vector3 localScale = pS_TutFrog.transform.localScale;
			localScale.x = 1.1f;
			localScale.y = 1.1f;
			pS_TutFrog.transform.localScale = localScale;
			Vector3 localEulerAngles = pS_TutFrog.transform.localEulerAngles;
			localEulerAngles.z = 13f;
			pS_TutFrog.transform.localEulerAngles = localEulerAngles;
			Vector3 localPosition = pS_TutFrog.transform.localPosition;
			localPosition.x = -181f;
			localPosition.y = -28f;
			pS_TutFrog.transform.localPosition = localPosition;
			pS_TutFrog.SetSize(205f, 166f);
			break;
		}
		case TutorialManager.eTutorials.weekly:
		{
			Vector3 localEulerAngles = pS_TutFrog.transform.localEulerAngles;
			localEulerAngles.z = 7.3f;
			pS_TutFrog.transform.localEulerAngles = localEulerAngles;
			Vector3 localPosition = pS_TutFrog.transform.localPosition;
			localPosition.x = -177f;
			localPosition.y = -37f;
			pS_TutFrog.transform.localPosition = localPosition;
			pS_TutFrog.SetSize(255f, 140f);
			break;
		}
		case TutorialManager.eTutorials.worldgame:
		{
			Vector3 localPosition = pS_TutFrog.transform.localPosition;
			localPosition.x = -185f;
			localPosition.y = -66f;
			pS_TutFrog.transform.localPosition = localPosition;
			pS_TutFrog.SetSize(231f, 181f);
			break;
		}
		}
	}

	/// <summary>
	/// Only the last arrow is remembered; an earlier one from a repeated call would not be
	/// destroyed with the popup.
	/// </summary>
	public GameObject SetArrow(Transform parent, Vector3 localPos, Vector3 localScale, float zRot)
	{
		GameObject newArrow = Object.Instantiate(PpS_Arrow) as GameObject;
		newArrow.transform.parent = parent;
		newArrow.transform.localPosition = localPos;
		newArrow.transform.localScale = localScale;
		newArrow.transform.localEulerAngles = new Vector3(0f, 0f, zRot);
		arrow = newArrow;
		return newArrow;
	}

	private void OnBtn_OkInput(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
		// Only a TAP fires OnOk; other pointer events are ignored.
		case POINTER_INFO.INPUT_EVENT.TAP:
			SoundPlayer.Play(SoundPlayer.eGUISound.tap);
			if (OnOk != null)
			{
				OnOk();
			}
			break;
		}
	}
}
