/*
 * Holds a static creation callback and a per-instance slide-out callback for menu panels.
 */
using System;
using UnityEngine;

public class MainMenuPanelCommon: MonoBehaviour {
	public static Action OnCeated;
	
	public Action OnSlideOut;
}
