/*
 * Base component carrying the confirm, close and X callbacks that popups fire.
 */
using System;
using UnityEngine;

public class PopupCommon : MonoBehaviour
{
	public Action OnClose;

	public Action OnOk;

	public Action OnX;
}
