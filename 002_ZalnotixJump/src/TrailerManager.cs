/*
 * Lets keyboard keys change the frog's clothing set, scale and animation state for showcasing.
 * Start builds a list of clothing set ids in which slot 0 means no set. ChangeClothing steps
 * through that list with NextSetId, taking off the old set before wearing the new one.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// TrailerManager that allows changing Froggy's clothing
/// and showcasing various animations
/// </summary>
public class TrailerManager : MonoBehaviour 
{
	/// <summary>
	/// Values are the sample counts given to QualitySettings.antiAliasing; none sets 0.
	/// </summary>
	public enum eAAS { none = 0, _2 = 2, _4 = 4, _8 = 8, }

	private int currentIdx;
	private ClothingSet currentSet;
	private FJObjectImpl froggy;
	private int[] ids;
	
	public Camera guiCam;
	public Camera ingameCam;
	public eAAS aas;

	private void Awake()
	{
		// With the orthographic size at half the screen height, one world unit covers one pixel
		// vertically.
		guiCam.orthographicSize = Screen.height / 2f;
		ingameCam.orthographicSize = Screen.height / 2f;
		
		QualitySettings.antiAliasing = (int)aas;
	}
	
	void Start() 
	{
		// Slot 0 is left at 0 and stands for no clothing, so ids holds one more entry than there
		// are sets.
		ids = new int[ItemStore.ClothingSets.Count + 1];
		ItemStore.ClothingSets.Keys.CopyTo(ids, 1);
		// Created and installed only when no frog object exists yet.
		if (Froggy.FroggyObj == null)
		{
			froggy = new FJObjectImpl(112); // standard froggy id
			Froggy.FroggyObj = froggy;
		}
	}

	void Update () 
	{
		if (Input.GetKeyUp(KeyCode.Keypad6))
		{
			ChangeClothing(+1);
		}
		else if (Input.GetKeyUp(KeyCode.Keypad4))
		{
			ChangeClothing(-1);
		}
		else if (Input.GetKeyUp(KeyCode.KeypadPlus))
		{
			Froggy.scaleFactor+=0.5f;
			Froggy.FroggyObj.SkeletonImpl.Root.Trans.localScale = Vector3.one * Froggy.scaleFactor;
		}
		else if (Input.GetKeyUp(KeyCode.KeypadMinus))
		{
			// Each press lowers the scale by 0.5, clamped so it never goes below 0.
			Froggy.scaleFactor-=0.5f;
			Froggy.scaleFactor = Mathf.Max(0,Froggy.scaleFactor);
			Froggy.FroggyObj.SkeletonImpl.Root.Trans.localScale = Vector3.one * Froggy.scaleFactor;
		}
		else if (Input.GetKeyUp(KeyCode.Keypad0))
		{
			Froggy.scaleFactor = 1f;
			Froggy.FroggyObj.SkeletonImpl.Root.Trans.localScale = Vector3.one * Froggy.scaleFactor;
		}
		else if (Input.GetKeyUp(KeyCode.Alpha1))
		{
			AnimFrog(0);
		}
		else if (Input.GetKeyUp(KeyCode.Alpha2))
		{
			AnimFrog(1);
		}
		else if (Input.GetKeyUp(KeyCode.Alpha3))
		{
			AnimFrog(2);
		}
		else if (Input.GetKeyUp(KeyCode.Alpha4))
		{
			AnimFrog(3);
		}
		else if (Input.GetKeyUp(KeyCode.Alpha5))
		{
			AnimFrog(4);
		}
		else if (Input.GetKeyUp(KeyCode.Alpha6))
		{
			AnimFrog(5);
		}
		else if (Input.GetKeyUp(KeyCode.Alpha7))
		{
			AnimFrog(6);
		}
		else if (Input.GetKeyUp(KeyCode.Alpha8))
		{
			Froggy.FroggyObj.SetState("Splash");
		}
	}

	void AnimFrog(int idx)
	{
		Froggy.FroggyObj.SetState(Gamelogic.MenuDanceStates[idx]);
	}

	void ChangeClothing(int dir)
	{
		if (currentSet != null)
		{
			FroggyItems.TakeOffSet(currentSet, true);
		}
		
		NextSetId(dir);
		if (currentIdx > 0)
		{
			currentSet = ItemStore.ClothingSets[ids[currentIdx]];
		}
		else
		{
			currentSet = null;
		}
		
		if (currentSet != null)
		{
			FroggyItems.WearSet(currentSet);
		}
	}

	/// <summary>
	/// Wraps at both ends: with three sets (ids length 4), index 3 moving forward becomes 0 and
	/// index 0 moving back becomes 3. Any dir other than 1 moves backward.
	/// </summary>
	void NextSetId(int dir)
	{
		if (dir == 1)
		{
			if (currentIdx == ids.Length - 1)
			{
				currentIdx = 0;
			}
			else
			{
				++currentIdx;
			}
		}
		else
		{
			if (currentIdx == 0)
			{
				currentIdx = ids.Length - 1;
			}
			else
			{
				--currentIdx;
			}
		}
	}
}
