/*
 * Shared pool of AudioSource components for effect sounds, reached through the static instance.
 * playClip uses the first source that is neither playing nor held paused. When none is free, the
 * pool grows in steps of increaseAudioSourceFactor up to maxAudioSources; once that cap is reached
 * and every source is busy, the clip is not played. Each source's requested volume is kept in
 * maxVolumes, so a change of the FX setting can rescale sounds already playing. Pausing affects
 * only the sources that were playing, and unpausing resumes exactly those.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundFXCenter : MonoBehaviour {

    public static SoundFXCenter instance;

    /// <summary>
    /// Kept parallel to audioSources by index; both arrays are replaced together when the pool
    /// grows.
    /// </summary>
    private float[] maxVolumes;
    private AudioSource[] audioSources;
    public int startAudioSources;
    public int maxAudioSources;
    /// <summary>
    /// Indices of the sources paused by gamePaused. A paused source reports isPlaying false, so
    /// this list stops playClip from taking it over.
    /// </summary>
    private List<int> pausedAudios;

    private int increaseAudioSourceFactor=5;
    /// <summary>
    /// FxVolume / 100: a setting of 80 with a requested volume of 0.5 gives a source volume of 0.4.
    /// </summary>
    private float volumeReduction=1f;

	// Use this for initialization
	void Awake () {
        instance = this;
        pausedAudios = new List<int>();

        audioSources = new AudioSource[startAudioSources];
        maxVolumes = new float[startAudioSources];

        for (int i = 0; i < startAudioSources; i++)
        {
            audioSources[i] = gameObject.AddComponent<AudioSource>();
            audioSources[i].playOnAwake = false;
        }

        NotificationCenter.DefaultCenter.AddObserver(this, "fxVolumeChanged");
        NotificationCenter.DefaultCenter.AddObserver(this, "gamePaused");
        NotificationCenter.DefaultCenter.AddObserver(this, "gameUnpaused");

    }

    void Start()
    {
        audioSources = new AudioSource[startAudioSources];
        maxVolumes = new float[startAudioSources];

        for (int i = 0; i < startAudioSources; i++)
        {
            audioSources[i] = gameObject.AddComponent<AudioSource>();
            audioSources[i].playOnAwake = false;
        }
        volumeReduction = (SavedDataController.instance.SettingsSavedData.FxVolume / 100f);
    }

    /*
     * Este método reproduce un audio clip y asigna un volumen y como parámetro. El método es void para
     * que no devuelva el canal de audio que va a usar.
     * Recibe un clip de audio y un volumen máximo.
     */
    public void playClip(AudioClip clip,float volume)
    {
        // Pitch 1 plays the clip at its normal speed.
        playClip(clip, volume, 1.0f);
    }

    public void playClip(AudioClip clip, float volume,float pitch)
    {
        for (int i = 0; i < audioSources.Length; i++)
        {
            if (!(audioSources[i].isPlaying) && !isPaused(i))
            {
                maxVolumes[i] = volume;
                audioSources[i].clip = clip;
                audioSources[i].volume = maxVolumes[i]*volumeReduction;
                audioSources[i].pitch = pitch;
                audioSources[i].Play();
                
                return;
            }
        }
        /*
         * Si no se encontro un espacio libre en el arreglo de AudioSources, y es posible aumentarlo,
         * lo hará y reproducirá el audio en el nuevo AudioSrc.
         */
        if(audioSources.Length<maxAudioSources)
        {
            // The first new source takes the clip: from 10 sources with factor 5 the pool grows to
            // 15 and this is 10.
            int first = audioSources.Length;
            increaseAudioSourceAmount();
            maxVolumes[first] = volume;
            audioSources[first].clip = clip;
            audioSources[first].volume = maxVolumes[first] * volumeReduction;
            audioSources[first].pitch = pitch;
            audioSources[first].Play();
        }
    }

    private void increaseAudioSourceAmount()
    {
        int newLength;
        // newLength is the smaller of the current length plus the factor and maxAudioSources: 12
        // sources, factor 5 and cap 15 give 15 rather than 17.
        if (maxAudioSources > (audioSources.Length + increaseAudioSourceFactor))
        {
            newLength = audioSources.Length + increaseAudioSourceFactor;
        }
        else
        {
            newLength = maxAudioSources;
        }
        AudioSource[] temporalAux = new AudioSource[newLength];
        float[] temporalFloatAux = new float[newLength];
        for (int i = 0; i < temporalAux.Length; i++)
        {
            if (i < audioSources.Length)
            {
                temporalAux[i] = audioSources[i];
                temporalFloatAux[i] = maxVolumes[i];
            }
            else
            {
                temporalAux[i] = gameObject.AddComponent<AudioSource>();
                temporalAux[i].playOnAwake = false;
                // New slots default to volume 1 until playClip stores a real value.
                temporalFloatAux[i] = 1f;
            }
        }
        audioSources = temporalAux;
        maxVolumes = temporalFloatAux;
    }

    private void fxVolumeChanged()
    {
        volumeReduction = (SavedDataController.instance.SettingsSavedData.FxVolume / 100f);
        for (int i = 0; i < audioSources.Length; i++)
        {
            audioSources[i].volume = maxVolumes[i] * volumeReduction;
        }
    }

    /// <summary>
    /// Linear scan that returns true only if gamePaused recorded this index.
    /// </summary>
    private bool isPaused(int pos)
    {
        for (int i = 0; i < pausedAudios.Count; i++)
        {
            if (pausedAudios[i] == pos)
            {
                return true;
            }
        }
        return false;
    }

    private void gamePaused()
    {
        pausedAudios.Clear();
        for (int i = 0; i < audioSources.Length; i++)
        {
            if (audioSources[i].isPlaying)
            {
                audioSources[i].Pause();
                pausedAudios.Add(i);
            }
        }
    }

    private void gameUnpaused()
    {
        for (int i = 0; i < pausedAudios.Count; i++)
        {
            audioSources[pausedAudios[i]].UnPause();
        }
        // Clearing the list after resuming frees those indices for reuse by playClip.
        pausedAudios.Clear();
    }
}
