/*
 * Keeps one live manager that instantiates menu screen prefabs as its children and places them
 * according to a flags mask of Screens. Assigning MenuMask reruns the visibility pass, which
 * shows, parks or destroys each screen. The static GetMenu and RunAction methods look up live
 * screens for other code. StartTransiting, TeleportCamera and EndTransiting play the camera and
 * screen animations that lead from the end-game screen back to the main menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MenuManager : MonoBehaviour
{
	private static MenuManager instance = null;
	public static MenuManager Instance {
		get {
			return instance;
		}
	}


	/// <summary>
	/// Shown screens sit at BASEPOS, and screens that are kept alive are parked far away at
	/// HIDEPOS.
	/// </summary>
	private static Vector3 BASEPOS = new Vector3(0, 0, 100);
	private static Vector3 HIDEPOS = new Vector3(-10000, 0, 0);


	// public fields
	//--------------
	public GameObject pIngameHud;
	public GameObject pMainMenu;
	public GameObject pEndgameScreen;
	public GameObject pPauseScreen;
	public GameObject pStarMapScreen;
	public Camera IngameCam;
	public Camera OrtoCam;


	/// <summary>
	/// Both dictionaries are keyed by the int value of a single Screens flag: prefabs in one, live
	/// instances in the other.
	/// </summary>
	private Dictionary<int, GameObject> dMenuPrefabs;
	private Dictionary<int, GameObject> dMenus;
	private Screens menuMask;
	public Screens MenuMask {
		get { return menuMask; }
		// Every assignment, including compound ones like &=, rebuilds the screens at once.
		set {
			menuMask = value;
			SetVisibilites();
		}
	}

	
	//==============================================================================

	
	void Awake() {
		// GetMenu returns null until this runs.
		instance = this;
		
		dMenuPrefabs = new Dictionary<int, GameObject>();
		dMenuPrefabs.Add((int)Screens.IngameHUD, pIngameHud);
		dMenuPrefabs.Add((int)Screens.MainMenu, pMainMenu);
		dMenuPrefabs.Add((int)Screens.EndgameScreen, pEndgameScreen);
		dMenuPrefabs.Add((int)Screens.PauseScreen, pPauseScreen);
		dMenuPrefabs.Add((int)Screens.StarMap, pStarMapScreen);
		
		dMenus = new Dictionary<int, GameObject>();
	}

	void Start() {
		//create the always-alive screens:
		if (!dMenus.ContainsKey((int)Screens.IngameHUD)) {
			var go = Instantiate(pIngameHud) as GameObject;
			go.transform.parent = gameObject.transform;
			go.transform.localPosition = HIDEPOS;
			dMenus.Add((int)Screens.IngameHUD, go);
		}
	}
	
	void OnDestroy() {
		dMenus.Clear();
	}

	
	//==============================================================================

	
	private void SetVisibilites() {
		foreach (int key in dMenuPrefabs.Keys) {
			GameObject go;
			if (dMenus.TryGetValue(key, out go)) {
				// With a mask of MainMenu|PauseScreen, MainMenu moves to BASEPOS, PauseScreen is
				// instantiated, the HUD is parked and a live EndgameScreen is destroyed.
				if ((menuMask & (Screens)key) != Screens.Empty) {
					go.transform.localPosition = BASEPOS;
				}
				else if (key == (int)Screens.IngameHUD || key == (int)Screens.MainMenu) {
					go.transform.localPosition = HIDEPOS;
				}
				else {
					Destroy(go);
					dMenus.Remove(key);
				}
			}
			else {
				GameObject prefab;
				if (((menuMask & (Screens)key) != Screens.Empty) && dMenuPrefabs.TryGetValue(key, out prefab)) {
					var menu = Instantiate(prefab) as GameObject;
					menu.transform.parent = gameObject.transform;
					menu.transform.localPosition = BASEPOS;
					dMenus.Add(key, menu);
				}
			}
		}
	}
	
	
	//==============================================================================


	public static T GetMenu<T>(Screens witch) where T : MonoBehaviour {
		GameObject menu;
		// Returns null if there is no manager, the screen is not live, or the component is absent.
		if (instance != null && instance.dMenus != null && instance.dMenus.TryGetValue((int)witch, out menu)) {
			return menu.GetComponent<T>();
		}
		return null;
	}
	public static T RunAction<T>(Screens witch, Action<T> action) where T : MonoBehaviour {
		var menu = GetMenu<T>(witch);
		// The Unity null check skips destroyed objects. The menu is returned either way.
		if (menu) {
			action(menu);
		}
		return menu;
	}




public void StartTransiting() {
	Froggy.Position = Vector3.down * 10000.0f;
	IngameCam.animation.Play();
	var e = GetMenu<EndgameScreen>(Screens.EndgameScreen);
	e.animation.Play();
	// An animation event normally triggers the teleport. SafetyTeleport runs it after 0.7 s if the
	// event never fires.
	IngameCam.GetComponent<AnimTrigger>().OnAnimTrigger1 = () => TeleportCamera(e);
	StartCoroutine(SafetyTeleport(e));
}
public void TeleportCamera(EndgameScreen e) {
	var host = GetMenu<MainMenu>(Screens.MainMenu);
	host.animation.Play();
	e.aTL.SetActive(false);
	EndgameScreen.InitRestart();
	e.animation.Stop();
}
IEnumerator SafetyTeleport(EndgameScreen e) {
	yield return new WaitForSeconds(0.7f);
	// TeleportCamera deactivates aTL, so if aTL is still active the teleport has not run yet, and
	// it does not run twice.
	if (e != null && e.aTL != null && e.aTL.activeSelf) {
		TeleportCamera(e);
	}
}
public void EndTransiting() {
	EndgameScreen.KillResults();
	// Clearing this bit through the setter destroys the end-game screen instance.
	Instance.MenuMask &= ~Screens.EndgameScreen;
	IngameCam.animation.Stop();
	// orthographicSize is half the view height, so this height puts the view's bottom edge at y =
	// 0.
	IngameCam.transform.localPosition = new Vector3(0, IngameCam.orthographicSize, -1000);
	OrtoCam.transform.localPosition = Vector3.zero;
	GetMenu<MainMenu>(Screens.MainMenu).StartPlatformDependantStuff();
}
}
