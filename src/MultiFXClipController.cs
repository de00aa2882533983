using UnityEngine;

/// <summary>
/// Spreads clips over a fixed set of AudioSources in turn, so a new clip cuts off the oldest only
/// once every source has been used.
/// </summary>
public class MultiFXClipController : MonoBehaviour {

    public AudioSource[] audioSources;
    public bool playOnStart;
    public float maxVolume = 1f;
    [HideInInspector]
    public float volumeReduction=1;

    public AudioClip[] audioClips;

    private int nextAudioSource;

    // Use this for initialization
    void Awake () {
        // Checks only for a null array; an empty array passes and fails in playClip.
        if (audioSources == null)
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
            playClip(0);
        }
    }
	
	// Update is called once per frame
	void FixedUpdate () {

	}

    /*
     * Este metodo reproduce el clip almacenado en la posicion clipPos en el arreglo de audio clips.
     */
    public void playClip(int clipPos)
    {
        audioSources[nextAudioSource].volume = maxVolume * volumeReduction;
        audioSources[nextAudioSource].clip = audioClips[clipPos];
        audioSources[nextAudioSource].Play();

        // Round-robin: moves past the last index back to 0.
        if (audioSources.Length > (nextAudioSource + 1))
        {
            nextAudioSource++;
        }
        else
        {
            nextAudioSource = 0;
        }
    }

    /*
     * Este metodo reproduce el clip almacenado en la posicion clipPos en el arreglo de audio clips
     * usando la fuente del audio de la posicion audioSourcePos especificada.
     */
    public void playClip(int audioSourcePos,int clip)
    {
        audioSources[audioSourcePos].volume = maxVolume * volumeReduction;
        audioSources[audioSourcePos].clip = audioClips[clip];
        audioSources[audioSourcePos].Play();
    }

    public void stopClip(int audioSPos)
    {
        audioSources[audioSPos].Stop();
    }

    private void fxVolumeChanged()
    {
        volumeReduction = (SavedDataController.instance.SettingsSavedData.FxVolume / 100f);
        for (int i = 0; i < audioSources.Length; i++)
        {
            audioSources[i].volume = maxVolume * volumeReduction;
        }
    }

    private void gamePausedFXClip()
    {
        for (int i = 0; i < audioSources.Length; i++)
        {
            audioSources[i].Pause();
        }
    }

    private void gameUnpaused()
    {
        for (int i = 0; i < audioSources.Length; i++)
        {
            audioSources[i].UnPause();
        }
    }
}
