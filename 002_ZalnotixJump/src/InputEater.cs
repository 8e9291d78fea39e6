using UnityEngine;
using System;
using System.Collections;

public class InputEater : MonoBehaviour {
	
	public Action OnDestroyed = null;
	public UIButton btn_InputEaterBgr;
	
	void Awake()
	{
		// Sets the background to black at 0.85 alpha on startup; HandleFade later reads this alpha
		// as its starting point.
		btn_InputEaterBgr.renderer.material.color = new Color( 0, 0, 0, 0.85f );
	}
	
	void OnDestroy()
	{
		if( OnDestroyed != null )
			OnDestroyed();
	}
	
	public void SetColor() 
	{
		SetColor( new Color( 0, 0, 0, 0.85f ) );
	}

	public void SetColor( Color c ) 
	{
		btn_InputEaterBgr.renderer.material.color = c;
	}
	
	public void FadeIn( float goalAlpha, float time )
	{
		StopAllCoroutines();
		// Any running fade is stopped first, so the new fade starts from whatever alpha the old
		// one had reached.
		StartCoroutine( HandleFade( goalAlpha, time ) );
	}
	
	public void FadeOut( float time )
	{
		// The activeSelf check is needed because Unity cannot start a coroutine on an inactive
		// object.
		if( gameObject != null && gameObject.activeSelf ) StartCoroutine( HandleFade( 0.0f, time ) );
	}
	
	IEnumerator HandleFade( float goalAlpha, float time )
	{
		
		float startAlpha = btn_InputEaterBgr.renderer.material.color.a;
		
		float timePassed = 0.0f;
		float actAlpha = btn_InputEaterBgr.renderer.material.color.a;
		
		Material m = btn_InputEaterBgr.renderer.material;
	
		
		while( true )
		{
			timePassed += Time.deltaTime;
			// Example: fading from 0.85 to 0 over 0.5 seconds gives 0.425 after 0.25 seconds.
			actAlpha = Mathf.Lerp( startAlpha, goalAlpha, timePassed / time );
			
			m.color = new Color( m.color.r, m.color.g, m.color.b, actAlpha );
			
			// Mathf.Lerp clamps its fraction to 0..1, so once timePassed reaches time the alpha
			// is at goalAlpha and the loop ends.
			if( timePassed >= time ) break;
			
			yield return 0;
			
		}
		
		// Fading to zero destroys the whole object, which runs OnDestroy and fires OnDestroyed.
		if( goalAlpha == 0.0f) Destroy( gameObject );
	}
}
