/*
 * Wraps the AudioSource on the same object and fades its volume in or out each frame, using
 * unscaled time so fades keep running when the time scale is changed. The target level is
 * maxVolume times volumeReduction, where volumeReduction is the saved music volume read as a
 * fraction and refreshed on each musicVolumeChanged notification. playClip starts a fade-in from
 * zero. The two-argument stopClip starts a fade-out, and Update finishes it by calling the
 * one-argument stopClip, which can unload the clip's audio data.
 */
using UnityEngine;

public class AudioClipController : MonoBehaviour {

	private AudioSource audioSource;
	public string clipName = "DefaultName";
	public float maxVolume = 1;
	/// <summary>
	/// Saved music volume divided by 100, so a setting of 50 gives 0.5.
	/// </summary>
	private float volumeReduction = 1;
	private float fadeInTime = 5;
	private float fadeOutTime = 5;
	private bool paused = false;
	private bool isStartingAudioClip = false;
	private bool isStoppingAudioClip = false;
	public int layer;
	private bool unloadAfterStop = false;

	private void Awake(){
		audioSource = GetComponent<AudioSource>();
		if(audioSource == null){
			Debug.LogError("Game object associated with this AudioClipController has not set an AudioSource");
		}else if(audioSource.clip == null){
			Debug.LogError("Game object associated with this AudioClipController has not set a Clip for his AudioSource");
		}
		NotificationCenter.DefaultCenter.AddObserver (this, "musicVolumeChanged");
	}

	private void Start(){
		volumeReduction = SavedDataController.instance.SettingsSavedData.MusicVolume/100f;
	}

	private void Update () {
		if(isStartingAudioClip){
			if(audioSource.volume < (maxVolume*volumeReduction)){
				// Each frame adds the share of the target that fadeInTime allows: with a target of
				// 0.8 and fadeInTime 5, about 0.16 is added per second, so the target is reached
				// after 5 seconds.
				audioSource.volume += (Time.unscaledDeltaTime/fadeInTime)*(maxVolume*volumeReduction);
			}else if(audioSource.volume >= (maxVolume*volumeReduction)){
				audioSource.volume = maxVolume*volumeReduction;
				isStartingAudioClip = false;
			}
		}else if(isStoppingAudioClip){
			// The volumeReduction test also stops a zero-sized step from leaving the fade running
			// forever.
			if(audioSource.volume > (0) && volumeReduction > 0){
				audioSource.volume -= (Time.unscaledDeltaTime/fadeOutTime)*(maxVolume*volumeReduction);
			}else{
				audioSource.volume = 0;
				isStoppingAudioClip = false;
				stopClip(unloadAfterStop);
			}
		}
	}

	public void playClip(float timeStart, float fadeInTime){
		// A zero fade time would divide by zero in Update, while a tiny one brings the clip to its
		// level within one frame.
		if(fadeInTime == 0){
			fadeInTime = .001f;
		}
		this.fadeInTime = fadeInTime;
		audioSource.time = timeStart;
		audioSource.volume = 0;
		audioSource.Play();
		isStartingAudioClip = true;
		paused = false;

	}

	public void stopClip(bool unloadAfterStop){
		audioSource.Stop();
		paused = false;	
		if(unloadAfterStop){
			unloadClipData();
			this.unloadAfterStop = false;
		}
	}

	public void stopClip(float fadeOutTime, bool unloadAfterStop){
		this.fadeOutTime = fadeOutTime;
		// The fade-in flag must be cleared because Update checks it first and would otherwise
		// never reach the fade-out branch.
		isStartingAudioClip = false;
		isStoppingAudioClip = true;
		this.unloadAfterStop = unloadAfterStop;
	}

	public void pauseClip(){
		audioSource.Pause();
		paused = true;
	}

	public void unpauseClip(){
		audioSource.UnPause();
		paused = false;
	}

	public float getClipTime(){
		return audioSource.time;
	}

	public float setClipTime(float time){
		return audioSource.time = time;
	}

	public float getClipLength(){
		return audioSource.clip.length;
	}

	public bool isPlaying(){
		return audioSource.isPlaying;
	}

	public bool isPaused(){
		return paused;
	}

	/// <summary>
	/// During a fade the new level is picked up through volumeReduction instead, so the running
	/// fade is not cut short; a fade-out at music volume 0 ends at once.
	/// </summary>
	private void musicVolumeChanged(){
		volumeReduction = SavedDataController.instance.SettingsSavedData.MusicVolume/100f;
		if(!isStoppingAudioClip && !isStartingAudioClip){
			audioSource.volume = maxVolume*volumeReduction;
		}
	}

	public void loadClipData(){
		audioSource.clip.LoadAudioData();
	}

	public void unloadClipData(){
		audioSource.clip.UnloadAudioData();
	}
}
