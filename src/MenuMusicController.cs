/*
 * Once the tutorial is done, selects loop 1 and fades in its layer 0 over 5 seconds.
 */
using UnityEngine;

public class MenuMusicController : MonoBehaviour {

	private MusicCenterController musicCenter;
	
	void Awake () {
		musicCenter = GetComponent<MusicCenterController>();
	}

	void Start(){
		if(SavedDataController.instance.SettingsSavedData.TutorialDone == true){
			musicCenter.setCurrentLoop(1);
		
			musicCenter.CurrentLoop.playLayer(0, 5);
		}
	}
}
