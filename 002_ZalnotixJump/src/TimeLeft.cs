/*
 * Counts down to an end time on day, hour and minute labels, and refreshes through UpdateManager
 * about once a minute. SetEndTime stores the target, registers for updates and forces a refresh on
 * the next tick. Each refresh restarts a digit's animation when that digit drops or becomes
 * nonzero.
 */
using UnityEngine;
using System;

public class TimeLeft : MonoBehaviour, IUpdateable {
	public SpriteText lbl_Day;
	public SpriteText lbl_Hour;
	public SpriteText lbl_Min;
	
	public PackedSprite pS_TimerAnimD;
	public PackedSprite pS_TimerAnimH;
	public PackedSprite pS_TimerAnimM;
	
	TimeSpan oldSpan;
	float elapsedSecs;
	
	DateTime endTime;
	
	void IUpdateable.Update (float currentTime, float dTime) {
		elapsedSecs += dTime;
		
		// Labels refresh only after more than 60 seconds of accumulated dTime.
		if (elapsedSecs > 60)
		{
			TimeSpan span;
			
			if (DateTime.UtcNow < endTime)
			{
				span = (endTime - DateTime.UtcNow);
				// Adding a minute rounds the shown time up: with 2 h 14 min 30 s left the labels
				// show 02:15, and with 40 s left the minutes show 01 instead of 00.
				span = span.Add(TimeSpan.FromMinutes(1));
			}
			else
				span = TimeSpan.Zero;
			
			// Days are clamped to 0–7. Hours and minutes are components of the span, not totals.
			lbl_Day.Text = Mathf.Clamp(span.Days,0,7).ToString("00");
			lbl_Hour.Text = span.Hours.ToString("00");
			
			lbl_Min.Text = span.Minutes.ToString("00");
			
			// oldSpan starts at zero, so on the first refresh every nonzero component is animated.
			if ((oldSpan.Days > span.Days) || (oldSpan.Days == 0 && span.Days > 0))
			{
				if (pS_TimerAnimD != null && pS_TimerAnimD.gameObject != null && pS_TimerAnimD.gameObject.activeSelf)
					pS_TimerAnimD.SetState(0);
			}
			if ((oldSpan.Hours > span.Hours) || (oldSpan.Hours == 0 && span.Hours > 0))
			{
				if (pS_TimerAnimH != null && pS_TimerAnimH.gameObject != null && pS_TimerAnimH.gameObject.activeSelf)
					pS_TimerAnimH.SetState(0);
			}
			if ((oldSpan.Minutes > span.Minutes) || (oldSpan.Minutes == 0 && span.Minutes > 0))
			{
				if (pS_TimerAnimM != null && pS_TimerAnimM.gameObject != null && pS_TimerAnimM.gameObject.activeSelf)
					pS_TimerAnimM.SetState(0);
			}
			
			oldSpan = span;
			elapsedSecs = 0;
		}
	}
	
	private void OnDestroy()
	{
		UpdateManager.Unregister(this);
	}
	
	public bool RegisteredForUpdate
	{
		get;
		set;
	}
	
	public void SetVisible(bool visible)
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).gameObject.SetActive(visible);
		}
	}
	
	public void SetEndTime(DateTime endTime)
	{
		// Above the 60-second threshold, so the next update refreshes at once.
		elapsedSecs = 61;
		
		if (!RegisteredForUpdate)
			UpdateManager.Register(this);
		
		this.endTime = endTime;
	}
	
}
