/*
 * Logs on Awake how many whole ten-minute blocks lie between 21 minutes ago and now: 21 / 10 gives
 * 2.
 */
using UnityEngine;
using System;

public class WMTest : MonoBehaviour {

	// Use this for initialization
	void Awake () {
	
		var zeroDate		= DateTime.Now.AddMinutes(-21);
		Debug.Log("zeroDate: " + zeroDate);

		var dt				= DateTime.Now;
		Debug.Log("dt: " + dt);

		Debug.Log("w: "+ (int)((dt - zeroDate).TotalMinutes)/10);
	}
	
	void Start () {
	
	}

	void Update () {
	}
}
