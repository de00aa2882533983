/*
 * Runs the end-of-game screen: on enable it fills the money, chip and enemy texts, saves game
 * info, then updates and saves achievements. Its credits button fades to black, stops the music
 * and loads the credits scene one second later.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class GameFinishedUIController : MonoBehaviour 
{
    //ATRIBUTES
	public Text moneyText;
	public Text enemiesText;
    public Text chipsText;
	private bool waitForButton = false;
	public Image blackBG;
	private Color auxColor;

    private void Awake()
    {
        auxColor = new Color(0, 0, 0, 0);
    }

    private void OnEnable()
    {
        updateInfo();

        AchievementCenterController.instance.updateAchievements();
        AchievementCenterController.instance.saveData();
    }

    //Save and update the info obtained in this game
    private void updateInfo()
    {
        GameInfoController.instance.updateBestLevel();
        // The text is built before updateTotalMoney runs, so it shows TotalMoney as read before
        // that call with this game's gain beside it, e.g. "100 (+20)"; chips follow the same
        // order.
        moneyText.text = GameInfoController.instance.TotalMoney + "<color=#884488> (+" + GameInfoController.instance.ThisGameMoney + ")</color>";

        GameInfoController.instance.updateTotalMoney();
        enemiesText.text = "" + GameInfoController.instance.KilledEnemies;
        chipsText.text = GameInfoController.instance.TotalChips + "<color=#884488> (+" + GameInfoController.instance.ThisGameChips + ")</color>";

        GameInfoController.instance.updateTotalChips();
        GameInfoController.instance.saveGameInfoData();
    }

    //Go to the credits scene, plays a fadein for a nice transition
    public void creditsMenu(GameObject button)
	{
       // waitForButton blocks repeat presses during the one-second wait; creditsMenuAux clears it
       // just before loading the scene.
       if(!waitForButton)
       {
            waitForButton = true;

            button.GetComponent<FXClipController>().playClip();
            StartCoroutine("fadeInBackground");
            MusicCenterController.instance.stopMusic(0.5f);
            Invoke("creditsMenuAux", 1);
        }
    }

    private void creditsMenuAux()
    {
        waitForButton = false;
        UnityEngine.SceneManagement.SceneManager.LoadScene("CreditsScene");
    }

    //Fades in a black background for a nice transition
    private IEnumerator fadeInBackground()
	{
	    float counter = 0;
        blackBG.gameObject.SetActive(true);
	    while (counter < 1)
	    {
	        auxColor.a = Mathf.Lerp(0, 1, counter);
            blackBG.color = auxColor;
            // Unscaled time keeps the fade running even if Time.timeScale is zero; the loop lasts
            // about one second, matching the Invoke delay.
            counter += Time.unscaledDeltaTime*1/1;
            yield return null;
        }
        // The last frame's Lerp ran with counter below 1, so alpha is set fully opaque here.
        auxColor.a = 1;
        blackBG.color = auxColor;
	}
}
