/*
 * Forwards two parameterless calls to whichever handlers are assigned, and does nothing when a
 * handler is null.
 */
using UnityEngine;
using System;

public class AnimTrigger : MonoBehaviour 
{
	
	public Action OnAnimTrigger1;
	public Action OnAnimTrigger2;


	public void FireTrigger1()
	{
		if(OnAnimTrigger1 != null) OnAnimTrigger1();
	}

	public void FireTrigger2()
	{
		if(OnAnimTrigger2 != null) OnAnimTrigger2();
	}
}
