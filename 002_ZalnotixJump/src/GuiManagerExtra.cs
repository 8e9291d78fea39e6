/*
 * A per-frame input and screen watcher, registered with UpdateManager. It owns the static
 * OnBackPressed handler that popups and panels swap in and out. Escape calls that handler, or,
 * when no handler is set, opens the exit popup on the main menu in endless mode. The Menu key
 * opens options only while no handler is set. When the screen size changes, it sends
 * OnLayoutChanged to its children.
 */
using UnityEngine;
using System;
using Chartboost;

public class GuiManagerExtra : MonoBehaviour, IUpdateable
{
	public static float DEFAULT_ORTO_SIZE = 480;
	
	private int lastScreenWidth = 0;
	private int lastScreenHeight = 0;
	
	/// <summary>
	/// Found in Awake; HowToPlay reads it in its own Awake without a null check.
	/// </summary>
	public static Camera ortoCam;
	
	#region IUpdateable implementation

	void IUpdateable.Update (float currentTime, float dTime)
	{
		// Escape is ignored while CBBinding.onBackPressed() returns true or a tutorial is up.
		if (Input.GetKeyDown(KeyCode.Escape)
		    && !CBBinding.onBackPressed()
		    && !TutorialManager.Instance.isTutUp)
		{
			if (OnBackPressed != null)
				OnBackPressed();
			
			else if (MenuManager.Instance.MenuMask == Screens.MainMenu
				&& Gamelogic.Instance.track == ChallangeModes.Endless)
			{
				// The flag is raised before the popup opens; the second callback lowers it again.
				ExitPopupShown = true;
				PopupManager.Instance.ThrowExitPopup(() => Application.Quit(), () => ExitPopupShown = false);
			}
		}

		if (Input.GetKeyDown(KeyCode.Menu)
			&& !TutorialManager.Instance.isTutUp
			&& OnBackPressed == null
			&& MenuManager.Instance.MenuMask == Screens.MainMenu
			&& !CBBinding.isImpressionVisible())
		{
			var menu = MenuManager.GetMenu<MainMenu>(Screens.MainMenu);
			menu.ShowOptionsMenu();
		}

		// The stored size starts at 0, so the first update always broadcasts once.
		if (Screen.width != lastScreenWidth
			|| Screen.height != lastScreenHeight)
		{
			lastScreenWidth = Screen.width;
			lastScreenHeight = Screen.height;
			BroadcastMessage("OnLayoutChanged", SendMessageOptions.DontRequireReceiver);
		}
	}

	public bool RegisteredForUpdate {
		get;
		set;
	}
	#endregion

	public void Awake()
	{
		Input.multiTouchEnabled = false;
		ortoCam = GameObject.Find("_OrtoCam").camera;
		UpdateManager.Register(this);
	}
	
	private void OnDestroy()
	{
		UpdateManager.Unregister(this);
	}

	/// <summary>
	/// Sets the layer on root and, recursively, on every descendant.
	/// </summary>
	public static void MoveToLayer(Transform root, int layer)
	{
		root.gameObject.layer = layer;
		foreach (Transform child in root)
		{
			MoveToLayer(child, layer);
		}
	}

	#region Back Handling
	private static Action onBackPressed;
	public static Action OnBackPressed
	{
		get
		{
			return onBackPressed;
		}
		set
		{
			onBackPressed = value;
		}
	}

	/// <summary>
	/// A non-null no-op handler: Escape then does nothing, and the Menu key check also fails
	/// because OnBackPressed is not null.
	/// </summary>
	public static void DoNothing()
	{}

	public static bool ExitPopupShown { get; private set; }
	#endregion
}
