/*
 * Fills the game-over screen from GameInfoController whenever the object is enabled, then adds
 * this game's money and chips to the totals and saves them. After that it sends a "gameOver"
 * analytics event and updates and saves achievements. The restart and main-menu buttons share the
 * waitForButton latch. Each one starts a one-second fade of blackBG and loads its scene through a
 * delayed Invoke, which also clears the latch. The boost button hides itself, asks
 * AdCenterController for a reward ad, and opens the boost panel from the ad's callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameOverController : MonoBehaviour
{
    public Text levelText;
    public Text bestLevelText;
    public Text moneyText;
    public Text moneyBoostValue;
    public Text enemiesText;
    public Text chipsText;

    public Button boostRewardbutton;

    public BoostsPanelController boostPanel;

    /// <summary>
    /// Animator on the record text. updateInfo sets its speed to 1 when this game set a new best
    /// level and to 0 otherwise, which freezes the animation.
    /// </summary>
    private Animator highscoreAnimator;

    private bool waitForButton;

    public Image blackBG;

    /// <summary>
    /// Colour reused by the fade. RGB stays black; fadeInBackground rewrites only the alpha each
    /// frame.
    /// </summary>
    private Color auxColor;

    private void Awake()
    {
        highscoreAnimator = bestLevelText.gameObject.GetComponent<Animator>();

        auxColor = new Color(0,0,0,0);

        boostRewardbutton.onClick.AddListener(() => boostAdRewardPressed());
    }

    void OnEnable()
    {
        // updateInfo runs first and commits and saves the totals. Shield and skill default to
        // "none" so the event still has a value when nothing is equipped.
        updateInfo();

        string shieldName = "none";
        string skillName = "none";

        if(IAGlobalController.getPlayerController().Shield != null)
        {
            shieldName = IAGlobalController.getPlayerController().Shield.name;
        }

        if (IAGlobalController.getPlayerController().ActiveSkill != null)
        {
            skillName = IAGlobalController.getPlayerController().ActiveSkill.name;
        }

        //send data collection
        string eventName = "gameOver";
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("time", GameInfoController.instance.TimePlayed);
        parameters.Add("level", GameInfoController.instance.Level);
        parameters.Add("moneyThisGame", GameInfoController.instance.ThisGameMoney);
        parameters.Add("weapon", IAGlobalController.getPlayerController().Weapon.name);
        parameters.Add("shield", shieldName);
        parameters.Add("skill", skillName);
        UnityEngine.Analytics.Analytics.CustomEvent(eventName, parameters);

        //update achievements
        AchievementCenterController.instance.updateAchievements();

        //save achievement data
        AchievementCenterController.instance.saveData();
    }

    void updateInfo()
    {
        // The return value of updateBestLevel is read as "this game set a new record".
        if(GameInfoController.instance.updateBestLevel())
        {
            highscoreAnimator.speed = 1.0f;
        }
        else
        {
            highscoreAnimator.speed = 0.0f;
        }
        

        levelText.text = "Level: " + GameInfoController.instance.Level;
        bestLevelText.text = "Record: " + GameInfoController.instance.BestLevel;

        //money text
        moneyText.text = GameInfoController.instance.TotalMoney + "<color=#884488> (+" + GameInfoController.instance.ThisGameMoney + ")</color>";
        if(GameInfoController.instance.BoostMoneyMultiplier != 0)
        {
            moneyBoostValue.gameObject.SetActive(true);
            // Example: ThisGameMoney 150 with multiplier 0.2 gives "+30 (20%)". Both int casts
            // truncate the fractional part.
            moneyBoostValue.text = "+" + (int)(GameInfoController.instance.ThisGameMoney * GameInfoController.instance.BoostMoneyMultiplier) + " (" + (int)(GameInfoController.instance.BoostMoneyMultiplier * 100) + "%)";
        }
        else
        {
            moneyBoostValue.gameObject.SetActive(false);
        }
        // The money and chips texts above are built from the values before these update calls.
        // Moving the calls earlier would change what those texts show.
        GameInfoController.instance.updateTotalMoney();

        //enemies text
        enemiesText.text = GameInfoController.instance.KilledEnemies.ToString();

        //chips text
        chipsText.text = GameInfoController.instance.TotalChips + "<color=#884488> (+" + GameInfoController.instance.ThisGameChips + ")</color>";
        GameInfoController.instance.updateTotalChips();

        // Saves once, after the best level and both totals have been updated.
        GameInfoController.instance.saveGameInfoData();
    }

    public void restartGame(GameObject button)
    {
        // The latch blocks a second press on either button until the delayed scene load clears it.
        if(!waitForButton)
        {
            waitForButton = true;
            button.GetComponent<FXClipController>().playClip();
            StartCoroutine("fadeInBackground");
            Invoke("restartGameAux", 1.0f);
        }
        
    }

    public void mainMenu(GameObject button) 
    {
        if (!waitForButton)
        {
            waitForButton = true;
            button.GetComponent<FXClipController>().playClip();
            StartCoroutine("fadeInBackground");
            // stopMusic gets 0.5 seconds, which is shorter than the one-second delay before
            // mainMenuAux loads the scene.
            MusicCenterController.instance.stopMusic(0.5f);
            Invoke("mainMenuAux", 1.0f);
        }
        
    }

    private void restartGameAux()
    {
        waitForButton = false;
        SceneManager.LoadScene("GameScene");
    }

    private void mainMenuAux()
    {
        waitForButton = false;
        SceneManager.LoadScene("MainMenu");
    }

    public void boostAdRewardPressed()
    {
        // Hiding the button first stops a second press from requesting another ad.
        boostRewardbutton.gameObject.SetActive(false);

        AdCenterController.instance.showBoostAdReward(() => boostAdRewardfinished());
    }

    public void boostAdRewardfinished()
    {
        boostPanel.activateBoostPanelProcess();
    }

    IEnumerator fadeInBackground()
    {
        float counter = 0;

        blackBG.gameObject.SetActive(true);

        // counter grows by unscaled frame time, so the fade lasts about one second even while
        // Time.timeScale is 0. The alpha follows counter from 0 toward 1.
        while (counter < 1.0f)
        {
            auxColor.a = Mathf.Lerp(0, 1, counter);
            blackBG.color = auxColor;
            counter += Time.unscaledDeltaTime * 1.0f / 1.0f;
            yield return null;
        }
    }
}
