/*
 * Keeps one persistent LocalNotifications component. It schedules or cancels the device
 * notifications for the end of the weekly tournament and the weekly mission, with localized text.
 */
using UnityEngine;
using System;


public class LocalNotifications : MonoBehaviour {

	private const int commonNotifCount = 11;

	private static LocalNotifications instance;
	private string myNotifID;



	public static void Init() {

		// The GameObject is created only once and kept across scene loads; Instance calls Init on
		// first use.
		if(instance == null) {
			
			var go = new GameObject("LocalNotfications");
			instance = go.AddComponent<LocalNotifications>();
			DontDestroyOnLoad(go);
		}
	}

	public static LocalNotifications Instance {
		get {
			if(instance == null) {
				Init();
				
			}
			return instance;
		}
	}

	//weekly

	public void SetWeeklyTournamentEndTime(DateTime? dt)
	{
		Schedule(commonNotifCount, dt, "NOTIF_WEEKLYTOURNAMENT_END");
	}

	public void SetWeeklyMissionEndTime(DateTime? dt)
	{
		Schedule(commonNotifCount + 1, dt, "NOTIF_WEEKLYMISSION_END");
	}

	// The weekly ones come after the common notifications' ids; a new end time replaces the old one.
	private void Schedule(int id, DateTime? dt, string key)
	{
		if (dt.HasValue)
			DeviceNotifications.Schedule(id, dt.Value, key.Localize());
		else
			DeviceNotifications.Cancel(id);
	}
	
	

}
