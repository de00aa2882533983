/*
 * Plays effect clips through the AudioSource on the same object, with every volume scaled by the
 * saved FX setting, and can fade that source to silence over a chosen time. Awake fetches the
 * source and subscribes to the volume, pause and unpause notifications, whose names match the
 * private handlers below. Start reads the setting and plays the assigned clip if asked. stopClip
 * only sets a flag, and FixedUpdate does the fading; volume changes are not applied while a fade
 * runs, so the fade is not undone.
 */
using UnityEngine;

public class FXClipController : MonoBehaviour {

    private AudioSource audioSource;
    public bool playOnStart;
    public float maxVolume = 1f;
    private float volumeReduction=1f;
    private float fadeOutTime = 5f;
    private bool isStoppingAudioClip;

    public AudioClip[] audioClips;

    /// <summary>
    /// Indices into audioClips, passed to playClip(int).
    /// </summary>
    public static class fxClipIndex {
        public const int AntiAntivirus_start = 0;
        public const int AntiAntivirus_restore = 1;
    }

    // Use this for initialization
    void Awake () {
        audioSource = this.GetComponent<AudioSource>();
        if (audioSource == null)
        {
            Debug.LogError("Game object associated with this AudioClipController has not set an AudioSource");
        }

        NotificationCenter.DefaultCenter.AddObserver(this, "fxVolumeChanged");
        NotificationCenter.DefaultCenter.AddObserver(this, "gamePausedFXClip");
        NotificationCenter.DefaultCenter.AddObserver(this, "gameUnpaused");
    }

    void Start()
    {
        volumeReduction = SavedDataController.instance.SettingsSavedData.FxVolume / 100f;
        if (playOnStart)
        {
            playClip();
        }
    }
	
	// Update is called once per frame
	void FixedUpdate () {
        if (isStoppingAudioClip)
        {
            if (audioSource.volume > 0f)
            {
                // Each step removes a fixed share of the full volume, so a fade from full takes
                // about fadeOutTime seconds. Unscaled time keeps it going while the time scale is
                // zero. Example: maxVolume 1, reduction 0.5 and fadeOutTime 2 give 0.25 per
                // second, silent after 2 s.
                audioSource.volume -= (Time.unscaledDeltaTime / fadeOutTime) * (maxVolume * volumeReduction);
            }
            else
            {
                audioSource.volume = 0f;
                isStoppingAudioClip = false;
            }
        }
	}

    public void playClip()
    {
        audioSource.volume = maxVolume*volumeReduction;
        audioSource.Play();
    }

    public void playClip(int clip)
    {
        audioSource.volume = maxVolume * volumeReduction;
        audioSource.clip = audioClips[clip];
        audioSource.Play();
    }

    public void stopClip(float fadeOutTime)
    {
        this.fadeOutTime = fadeOutTime;
        isStoppingAudioClip = true;
    }

    private void fxVolumeChanged()
    {
        volumeReduction = (SavedDataController.instance.SettingsSavedData.FxVolume / 100f);
        if (!isStoppingAudioClip)
        {
            audioSource.volume = maxVolume * volumeReduction;
        }
    }

    private void gamePausedFXClip()
    {
        audioSource.Pause();
    }

    private void gameUnpaused()
    {
        audioSource.UnPause();
    }
}
