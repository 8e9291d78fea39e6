/*
 * Plays looping background music picked at random from per-type clip lists, with an optional start
 * delay, a fade-out of the old track and a fade-in of the new one. Play only records the target
 * type and timing. The per-frame Update counts the delay down, runs the fade-out, then starts the
 * track and runs the fade-in, scaling every level by MusicPlayer.Volume. While that volume is 0,
 * Update does nothing and Play only records the type, which SetVolume brings back later. Pausing
 * the application pauses all audio, and resuming restarts the saved music with a slow fade-in.
 */
using UnityEngine;

using Random = UnityEngine.Random;

public class StreamedMusicPlayer : MonoBehaviour, IUpdateable
{
    public enum eMusicType
    {
        none,
        menu,
        ingame,
        wormhole,
        celebration
    }
    
    public AudioClip[] MenuMusics;	
	public AudioClip[] InGameMusics;
	public AudioSource Source;
    public AudioClip[] WormholeMusics;
    public AudioClip[] CelebMusics;

    public static StreamedMusicPlayer Instance { get; private set; }
    public eMusicType ActMusic { get; private set; }

	/// <summary>
	/// Type kept by Stop with rememberMusicType and started again by RestartSavedMusic.
	/// </summary>
	private eMusicType OldMusic;

    /// <summary>
    /// Seconds left before any fade proceeds. fadeInTime and fadeOutTime are durations, with 0
    /// meaning no fade pending; the act fields count the time elapsed within each.
    /// </summary>
    private float delay;
	private float fadeInTime;
	private float actFadeInTime;
	private float fadeOutTime;
	private float actFadeOutTime;
	private float fadeInStartVolume;

    bool IUpdateable.RegisteredForUpdate { get; set; }

    /// <summary>
    /// The fade-out runs first. During a cross-fade ratioModifier is 0.5, so the old track drops
    /// from full to half volume and the new one then rises from fadeInStartVolume 0.5 to full. A
    /// plain fade-out goes to 0 and stops the source. Example: fadeTime 2 gives one second down to
    /// half, then one second back up on the new track.
    /// </summary>
    void IUpdateable.Update(float currentTime, float dTime)
	{
        if (MusicPlayer.Volume != 0)
        {
		delay -= dTime;
			if (delay > 0) return;

            if (fadeOutTime != 0)
            {
                float ratioModifier = (fadeInTime != 0 ? 0.5f : 1f);
                actFadeOutTime += dTime;
                if (actFadeOutTime >= fadeOutTime)
                {
                    actFadeOutTime = 0;
                    fadeOutTime = 0;
                    Source.volume = (1 - ratioModifier) * MusicPlayer.Volume;
                    if (fadeInTime == 0)
            {
						Source.Stop();
						}
					}
                else Source.volume = MusicPlayer.Volume * (1 - (actFadeOutTime / fadeOutTime) * ratioModifier);
				}
            else if (fadeInTime != 0f && ActMusic != StreamedMusicPlayer.eMusicType.none)
				{
                // Elapsed time 0 marks the first frame of the fade-in, so the new track starts
                // only once.
                if (actFadeInTime == 0)
						{
                    startAMusic(ActMusic);
						}
				actFadeInTime += dTime;
				if (actFadeInTime >= fadeInTime)
						{
					actFadeInTime = fadeInTime = 0;
                    Source.volume = MusicPlayer.Volume;
						}
				else Source.volume = (fadeInStartVolume + (actFadeInTime / fadeInTime) * (1f - fadeInStartVolume)) * MusicPlayer.Volume;
					}
				}
			}

    /// <summary>
    /// A request for the current type does nothing. With delay and fade both 0 the music switches
    /// at once; otherwise the work is left to Update.
    /// </summary>
    public void Play(eMusicType m, float delay, float fadeTime)
    {
		if (ActMusic != m)
            {
            if (MusicPlayer.Volume != 0)
        {
				if (delay == 0f && fadeTime == 0f)
				{
					fadeInTime = fadeOutTime = 0f;
					Source.volume = MusicPlayer.Volume;
					this.startAMusic(m);
        }
        else
        {
            this.delay = delay;
            if (fadeTime != 0f)
            {
                // Switching from music cross-fades, with each half taking half of fadeTime.
                // Starting from silence fades in from 0 over the whole fadeTime.
                if (ActMusic != eMusicType.none)
						{
							fadeInTime = fadeOutTime = fadeTime * 0.5f;
							actFadeInTime = actFadeOutTime = 0f;
							fadeInStartVolume = 0.5f;
						}
						else
						{
                            fadeOutTime = 0f;
                            fadeInTime = fadeTime;
							actFadeInTime = 0f;
							fadeInStartVolume = 0f;
						}
						}
            else
						{
				actFadeInTime = actFadeOutTime = fadeOutTime = 0f;
                        // This tiny fade-in makes Update start the track after the delay and reach
                        // full volume on that same frame.
                        fadeInTime = 0.0001f;
                    }
                }
            }
            ActMusic = m;
        }
    }

    /// <summary>
    /// With more than one clip, it picks again until the clip differs from the one last assigned,
    /// so a track does not repeat back to back. An empty list leaves the source untouched.
    /// </summary>
    private void startAMusic(eMusicType m)
	    {
        Debug.Log("start a music: " + m);

        AudioClip[] clips = null;
        switch (m)
        {
            case eMusicType.ingame: clips = InGameMusics; break;
            case eMusicType.menu: clips = MenuMusics; break;
            case eMusicType.wormhole: clips = WormholeMusics; break;
            case eMusicType.celebration: clips = CelebMusics; break;
            case eMusicType.none: return;
        }

        if (clips.Length > 1)
        {
            AudioClip oldClip = Source.clip;
            while (Source.clip == oldClip) Source.clip = clips[Random.Range(0, clips.Length)]; 
        }
        else if (clips.Length == 1) Source.clip = clips[0];
        else return;
        
        Source.loop = true;
			Source.Play();
    }

	public void Stop(float fadeTime, bool rememberMusicType = false)
	{
		// A nonzero fadeTime fades out through Update and stops the source at the end; fadeInTime
		// is cleared either way, so no pending fade-in starts the music again.
		fadeOutTime = fadeTime;
		fadeInTime = 0f;
		if (fadeTime != 0)
		{
			actFadeOutTime = 0f;
		}
		else Source.Stop();

		// Keeping ActMusic set lets RestartSavedMusic and SetVolume bring the same music back
		// later.
		if (rememberMusicType) this.OldMusic = ActMusic;
		else
		{
			this.OldMusic = eMusicType.none;
			ActMusic = eMusicType.none;
		}
    }

	void OnApplicationPause(bool paused)
	{
		if (Debug.isDebugBuild) Debug.Log("OnApplicationPause: " + paused);
		
		AudioListener.pause = paused;
		
		if (!paused) this.RestartSavedMusic();
	}

	/// <summary>
	/// Starts the saved type when Stop kept one. It then holds the source at 0.05 for 2.5 s and
	/// fades from 0 to full over 2.5 s. actFadeInTime is set above zero so Update does not start a
	/// second track.
	/// </summary>
	public void RestartSavedMusic()
	    {
        if (this.ActMusic != eMusicType.none && MusicPlayer.Volume > 0f)
        {
            if (this.OldMusic != eMusicType.none)
            {
                if (Debug.isDebugBuild) Debug.Log("Fade In Music");
                this.startAMusic(this.OldMusic);
                this.OldMusic = eMusicType.none;
            }
            Source.volume = 0.05f;
            delay = 2.5f;
            fadeInTime = 2.5f;
            actFadeInTime = 0.01f;
			fadeInStartVolume = 0;
			}
    }  

    /// <summary>
    /// Only whether volume is zero matters; the levels are read from MusicPlayer.Volume. A nonzero
    /// value clears ActMusic so Play sees a change and fades the current type in from silence over
    /// 0.5 s.
    /// </summary>
    public void SetVolume(float volume)
    {
        if (volume != 0)
        {
            if (ActMusic != eMusicType.none)
            {
                eMusicType oldM = ActMusic;
                ActMusic = eMusicType.none;
                Play(oldM, 0f, 0.5f);
            }
        }
        else
        {
            // A fade-out still running after a stop is ended here too, as Update freezes at zero.
            if (ActMusic != eMusicType.none || fadeOutTime != 0)
            {
                Source.Stop();
		delay = fadeInTime = fadeOutTime = 0f;
            }
        }
	}

	void Awake()
	{
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void Start()
	{
		// gameObject.audio is the AudioSource on this object. It starts silent until SetVolume
		// applies the stored volume.
		Source = gameObject.audio;
		Source.volume = 0f;
        SetVolume(MusicPlayer.Volume);
        UpdateManager.Register(this);
	}
}
