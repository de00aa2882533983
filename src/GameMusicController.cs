/*
 * Drives the game music. On each StageChanged notification it switches to the loop for the sending
 * stage, and on LevelComplete it moves the current loop to its next layer. Every 6 seconds of
 * fixed time it realigns the playing clips of the current loop.
 */
using UnityEngine;

public class GameMusicController : MonoBehaviour {

	private MusicCenterController musicCenter;
	public float fadeOutBetweenLoops;
	private float timeCounter = 0;
	float timeBetweenFixes = 6;

	// Use this for initialization
	void Awake () {
		musicCenter = GetComponent<MusicCenterController>();
		NotificationCenter.DefaultCenter.AddObserver (this, "LevelComplete");
		NotificationCenter.DefaultCenter.AddObserver (this, "StageChanged");
	}

	void FixedUpdate(){
		if(timeCounter > timeBetweenFixes){
			if(musicCenter.CurrentLoop != null){
				musicCenter.CurrentLoop.fixLoops ();
			}
			timeCounter = 0;
		}else{
			timeCounter += Time.fixedDeltaTime;
		}
	}

	void StageChanged(NotificationCenter.Notification note){
		StageIDEnum stageID = ((Stage)note.sender).stageID;

		// The first stage starts at once with no fade; later stages fade the old loop out over
		// fadeOutBetweenLoops and bring the next layer in over 7 seconds.
		if(musicCenter.CurrentLoop == null){
			musicCenter.setCurrentLoop (stageID);
			musicCenter.CurrentLoop.playNextLayer (0, 0);
 		}else{
			musicCenter.setCurrentLoop (stageID, fadeOutBetweenLoops);
			musicCenter.CurrentLoop.playNextLayer (7, 7);
		}
	}

	void LevelComplete(){
		musicCenter.CurrentLoop.playNextLayer (7, 7);
		musicCenter.CurrentLoop.fixLoops();
	}
}
