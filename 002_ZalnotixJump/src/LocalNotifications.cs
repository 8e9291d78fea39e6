using UnityEngine;
using System;


/// <summary>
/// Lazily created singleton that survives scene loads.
/// </summary>
public class LocalNotifications : MonoBehaviour {

	private const int commonNotifCount = 11;

	private static LocalNotifications ln;
	private string myNotifID;



	public static void Init() {

		// Init does nothing on repeat calls, so only one object is ever created.
		if(ln == null) {
			
			var lN = new GameObject("LocalNotfications");
			ln = lN.AddComponent<LocalNotifications>();
			DontDestroyOnLoad(lN);
		}
	}

	public static LocalNotifications Instance {
		get {
			if(ln == null) {
				Init();
				
			}
			return ln;
		}
	}

	//weekly

	public void SetWeeklyTournamentEndTime(DateTime? dt)
	{

	}

	public void SetWeeklyMissionEndTime(DateTime? dt)
	{

	}
	
	

}
