/*
 * Backs the settings menu. It holds music and effects volume in steps of 10 from 0 to 100, writes
 * each change to the in-memory saved settings and posts musicVolumeChanged or fxVolumeChanged, so
 * playing audio can react. The settings are written to storage when leaving through backMainMenu
 * or the Escape key. It also opens confirmation modals for replaying the tutorial, for resetting
 * all data (two modals in a row), and for a grant of money and chips.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Collections;

public class SettingsMenuController : MonoBehaviour
{
	public CameraMenuController cameraMenu;
	public Image blackBG;
	public Text musicVolumeText;
	public Text fxVolumeText;

	/// <summary>
	/// Defaults until Start copies in the saved values.
	/// </summary>
	private int musicVolume = 50;
	private int fxVolume = 100;

	private void Start(){
		musicVolume = SavedDataController.instance.SettingsSavedData.MusicVolume;
		fxVolume = SavedDataController.instance.SettingsSavedData.FxVolume;
		// Shown as a percentage, for example 60%.
		musicVolumeText.text = musicVolume+"%";
		fxVolumeText.text = fxVolume+"%";
	}
	
	private void Update () {
		checkBackButton();	
	}
	
	public void backMainMenu(){
		GetComponent<SoundFXController>().playClip("buttonClick");
		// Storage is written only here; each volume button has already updated the in-memory
		// settings.
		SavedDataController.instance.SettingsSavedData.MusicVolume = musicVolume;
		SavedDataController.instance.SettingsSavedData.FxVolume = fxVolume;
		SavedDataController.instance.saveSettingsSavedData();
		cameraMenu.moveToMainMenu();
	}

	public void decreaseMusicVolume(){
		// With steps of 10, a press at 10 goes to 0 and further presses are ignored.
		if(musicVolume>0){
			GetComponent<SoundFXController>().playClip("buttonClick");
			musicVolume-=10;
			musicVolumeText.text = musicVolume+"%";
			SavedDataController.instance.SettingsSavedData.MusicVolume = musicVolume;
			// Each AudioClipController observes this and recomputes its level, unless a fade is in
			// progress.
			NotificationCenter.DefaultCenter.PostNotification (this, "musicVolumeChanged");
		}
	}

	public void increaseMusicVolume(){
		if(musicVolume<100){
			GetComponent<SoundFXController>().playClip("buttonClick");
			musicVolume+=10;
			musicVolumeText.text = musicVolume+"%";
			SavedDataController.instance.SettingsSavedData.MusicVolume = musicVolume;
			NotificationCenter.DefaultCenter.PostNotification (this, "musicVolumeChanged");
		}
	}

	public void decreaseFxVolume(){
		if(fxVolume>0){
			GetComponent<SoundFXController>().playClip("buttonClick");
			fxVolume-=10;
			fxVolumeText.text = fxVolume+"%";
			SavedDataController.instance.SettingsSavedData.FxVolume = fxVolume;
			NotificationCenter.DefaultCenter.PostNotification (this, "fxVolumeChanged");
		}
	}

	public void increaseFxVolume(){
		if(fxVolume<100){
			GetComponent<SoundFXController>().playClip("buttonClick");
			fxVolume+=10;
			fxVolumeText.text = fxVolume+"%";
			SavedDataController.instance.SettingsSavedData.FxVolume = fxVolume;
			NotificationCenter.DefaultCenter.PostNotification (this, "fxVolumeChanged");
		}
	}

	public void resetGame(){
		GetComponent<SoundFXController>().playClip("buttonClick");
		string title = "Data Reset";
		string body = "Are you sure you want to delete all your data? (Money, weapons, shields...)";
		// Confirming opens a second modal, so data is erased only after two confirmations.
		MenuGeneralCanvasController.instance.createModalWindow(title, body, openSecondModal, null, true);
	}

	public void tutorialButton(){
		GetComponent<SoundFXController>().playClip("buttonClick");
		string title = "Tutorial";
		string body = "Do you want to replay the tutorial?";
		MenuGeneralCanvasController.instance.createModalWindow(title, body, startTutorial, null, true);
	}

	private void startTutorial(){
		StartCoroutine(startTutorialCoroutine());
	}

	private IEnumerator startTutorialCoroutine(){
		// The one-second wait lets the black fade-in animation play before the Tutorial scene
		// loads.
		blackBG.gameObject.GetComponent<Animator>().SetBool("FadeIn", true);
		yield return new WaitForSeconds(1);
		SceneManager.LoadScene("Tutorial");
	}

	public void moneyBitch(){
		GetComponent<SoundFXController>().playClip("buttonClick");
		string title = "Money Bitch";
		string body = "Do you want money bitch?";
		MenuGeneralCanvasController.instance.createModalWindow(title, body, giveTheMoney, null, true);
	}

	private void giveTheMoney(){
		// Adds 2500 money and 25 chips, saves the score, and posts both change notifications for
		// observers.
		SavedDataController.instance.ScoreSavedData.addMoney(2500);
		SavedDataController.instance.ScoreSavedData.addChips(25);
		SavedDataController.instance.saveScoreSavedData();
		NotificationCenter.DefaultCenter.PostNotification (this, "moneyValueChanged");
		NotificationCenter.DefaultCenter.PostNotification (this, "chipsValueChanged");
		StartCoroutine(playGiveMoneySound());
	}

	IEnumerator playGiveMoneySound(){
		// Four clicks 0.08 s apart, with the second argument rising from 0.85 to 1.
		GetComponent<SoundFXController>().playClip("buttonClick", .85f);
		yield return new WaitForSeconds(.08f);
		GetComponent<SoundFXController>().playClip("buttonClick", .9f);
		yield return new WaitForSeconds(.08f);
		GetComponent<SoundFXController>().playClip("buttonClick", .95f);
		yield return new WaitForSeconds(.08f);
		GetComponent<SoundFXController>().playClip("buttonClick", 1f);
	}

	private void openSecondModal(){
		string title = "Data Reset";
		string body = "Once deleted, data could not be recovered! Do you want to delete all your dear progress? :(";
		MenuGeneralCanvasController.instance.createModalWindow(title, body, eraseData, null, false);
	}

	private void eraseData(){
		SavedDataController.instance.resetGame();
		// The static reference is cleared along with the object, so no stale instance is left
		// after scene 0 loads.
		Destroy(GameObject.Find("AchievementCenter"));
		AchievementCenterController.instance = null;
		SceneManager.LoadScene(0);
	}

	void checkBackButton(){
		// Escape counts only while the menu camera is at the settings location.
		if(cameraMenu.CameraLocation == CameraMenuController.CameraMenuLocation.SettingsMenu && Input.GetKeyDown(KeyCode.Escape)){
			backMainMenu();
		}
	}
}
