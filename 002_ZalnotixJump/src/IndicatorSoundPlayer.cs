// IndicatorSoundPlayer: the HUD's looping warning sound for an item indicator, started and stopped every frame by IngameHud and only acting on a change.
using System;

[Serializable]
public class IndicatorSoundPlayer
{
    public string Sound = "indicator";

    bool playing;

    public void Start()
    {
        if (playing)
            return;

        playing = true;
        SoundPlayer.Play(Sound, true);
    }

    public void Stop()
    {
        if (!playing)
            return;

        playing = false;
        SoundPlayer.Stop(Sound);
    }
}
