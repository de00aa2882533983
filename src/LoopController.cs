/*
 * Groups the child AudioClipControllers of one music loop and plays them as layers kept in time
 * with each other. playNextLayer steps through audioClipsPerLevel, fading in the clips of the next
 * entry and fading out any playing clip that entry does not list. playLayer starts a clip by its
 * layer number, offset to match the longest playing clip. fixLoops moves playing clips back to
 * that clip's position.
 */
using UnityEngine;
using System;

public class LoopController : MonoBehaviour {

	private AudioClipController[] audioClips;
	public int loopID;
	public string loopName = "DefaultLoopName";
	public StageIDEnum associatedStageID;
	/// <summary>
	/// Index into audioClipsPerLevel; it is reset to -1 on enable, so the first playNextLayer call
	/// selects entry 0.
	/// </summary>
	private int layerToPlay = -1;
	public AudioClipsArray[] audioClipsPerLevel;


	void Awake(){
		audioClips = new AudioClipController[transform.childCount];
		for(int i = 0; i < audioClips.Length; i++){
			audioClips[i] = transform.GetChild(i).GetComponent<AudioClipController>();
		}
	}
	
	private void OnEnable(){
		layerToPlay = -1;
	}

	public void playNextLayer(float fadeInTime, float fadeOutTime){
		layerToPlay++;
		// Past the last entry nothing changes, so extra calls leave the final layer playing.
		if(layerToPlay <= audioClipsPerLevel.Length-1){
			bool shouldBePlayed;
			for(int i = 0; i < audioClips.Length; i++){
				if(audioClips[i].isPlaying()){
					// A playing clip keeps playing only if the new entry lists it; otherwise it
					// fades out without unloading its data.
					shouldBePlayed = false;
					for(int j = 0; j < audioClipsPerLevel[layerToPlay].audioClips.Length; j++){
						if(audioClipsPerLevel[layerToPlay].audioClips[j] == audioClips[i]){
							shouldBePlayed = true;
							break;
						}
					}
					if(!shouldBePlayed){
						audioClips[i].stopClip(fadeOutTime, false);
					}
				}else{
					// A listed clip that is not playing starts from time 0; the periodic fixLoops
					// calls from GameMusicController bring it in step later.
					for(int j = 0; j < audioClipsPerLevel[layerToPlay].audioClips.Length; j++){
						if(audioClipsPerLevel[layerToPlay].audioClips[j] == audioClips[i]){
							audioClips[i].playClip(0, fadeInTime);
							break;
						}
					}
				}		
			}
		}
	}

	public void playLayer(int layer, float fadeInTime){
		int longestPlayingIndex = getLongestPlayingClip();
		float timeStart = 0;
		if(longestPlayingIndex != -1){
			timeStart = audioClips[longestPlayingIndex].getClipTime();
		}
		for(int i = 0; i < audioClips.Length; i++){
			if(audioClips[i].layer == layer){
				// A shorter clip starts at the reference time modulo its own length, so 50 s into
				// the longest clip gives 10 s in a 40 s clip.
				if(longestPlayingIndex != -1 && audioClips[i].getClipLength() < audioClips[longestPlayingIndex].getClipLength()){
					timeStart = audioClips[longestPlayingIndex].getClipTime()%audioClips[i].getClipLength();
				}
				audioClips[i].playClip(timeStart, fadeInTime);
				// Only the first clip with this layer number is started.
				break;
			}
		}
	}

	public void stopLayer(int layer){
		for(int i = 0; i < audioClips.Length; i++){
			if(audioClips[i].layer == layer){
				audioClips[i].stopClip(false);
				break;
			}
		}
	}

	public void stopLayer(int layer, float fadeOutTime){
		for(int i = 0; i < audioClips.Length; i++){
			if(audioClips[i].layer == layer){
				audioClips[i].stopClip(fadeOutTime, false);
				break;
			}
		}
	}

	/// <summary>
	/// Both overloads ask each clip to unload its audio data once it has stopped.
	/// </summary>
	public void stopAllLoops(){
		for(int i = 0; i < audioClips.Length; i++){
			audioClips[i].stopClip(true);
		}
	}

	public void stopAllLoops(float fadeOutTime){
		for(int i = 0; i < audioClips.Length; i++){
			audioClips[i].stopClip(fadeOutTime, true);
		}
	}

	public void pauseAllLoops(){
		for(int i = 0; i < audioClips.Length; i++){
			if(audioClips[i].isPlaying()){
				audioClips[i].pauseClip();
			}
		}
	}

	public void unpauseAllLoops(){
		for(int i = 0; i < audioClips.Length; i++){
			if(audioClips[i].isPaused()){
				audioClips[i].unpauseClip();
			}
		}
	}

	/// <summary>
	/// Returns the playing clip with the greatest length, breaking ties by the later playback time,
	/// or -1 when no clip is playing.
	/// </summary>
	private int getLongestPlayingClip(){
		float longestLength = 0;
		float longestTime = 0;
		int index = -1;
		for(int i = 0; i < audioClips.Length; i++){
			if(audioClips[i].isPlaying()){
				if(audioClips[i].getClipLength() > longestLength){
					index = i;
					longestLength = audioClips[i].getClipLength();
					longestTime = audioClips[i].getClipTime();
				}else if(audioClips[i].getClipLength() == longestLength && audioClips[i].getClipTime() >= longestTime){
					index = i;
					longestLength = audioClips[i].getClipLength();
					longestTime = audioClips[i].getClipTime();
				}
			}
		}
		return index;
	}

	public void fixLoops(){
		int longestPlayingIndex = getLongestPlayingClip();
		float timeStart = 0;
		if(longestPlayingIndex != -1){
			timeStart = audioClips[longestPlayingIndex].getClipTime();
		}
		for(int i = 0; i < audioClips.Length; i++){
			if(audioClips[i].isPlaying()){
				// Clips as long as the reference jump to its time, and shorter ones to that time
				// modulo their own length.
				if(longestPlayingIndex != -1 && audioClips[i].getClipLength() < audioClips[longestPlayingIndex].getClipLength()){
					audioClips[i].setClipTime(audioClips[longestPlayingIndex].getClipTime()%audioClips[i].getClipLength());
				}else{
					audioClips[i].setClipTime(timeStart);
				}
			}
		}
	}

	public void loadClipsData(){
		for(int i = 0; i < audioClips.Length; i++){
			audioClips[i].loadClipData();
		}
	}
}

/// <summary>
/// Serializable wrapper that gives one list of clips for each entry of audioClipsPerLevel.
/// </summary>
[Serializable]
public class AudioClipsArray {
	public AudioClipController[] audioClips;
}
