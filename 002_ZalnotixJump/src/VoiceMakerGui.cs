// Voice maker screen: what OptionsGui asks of it, whether it is open and what to do on close.
using System;
using UnityEngine;

public class VoiceMakerGui : MonoBehaviour
{
    public static bool IsOpen;

    public Action OnClose;
}
