/*
 * Runs the last stage as three levels, shown in turn, and changes the background color pulse at
 * each step. Enabling the object builds the three pulse sets and shows level A. LevelAComplete,
 * LevelBComplete, levelBEndedAnimation and LevelCComplete then run in that order. Level B's own
 * component calls levelBEndedAnimation back once its closing animation ends, and the last step
 * posts a "GameFinished" notification.
 */
using UnityEngine;
using System.Collections;

public class FinalStage : Stage {

    public GameObject levelA;
    public GameObject levelB;
    public GameObject levelC;

    public Color colorA_1;
    public Color colorA_2;
    public Color colorA_3;
    public Color colorA_4;
    public float transitionDurationA;

    public Color colorB_1;
    public Color colorB_2;
    public Color colorB_3;
    public Color colorB_4;
    public float transitionDurationB;

    public Color colorC_1;
    public Color colorC_2;
    public Color colorC_3;
    public Color colorC_4;
    public float transitionDurationC;


    private Level.ColorPulse[] colorPulse1;
    private Level.ColorPulse[] colorPulse2;
    private Level.ColorPulse[] colorPulse3;

    private void OnEnable()
    {
        initComponents(0);
    }
	
    /// <summary>
    /// createColorPulse has to run before setColorAsset, because the pulse arrays are only built
    /// there.
    /// </summary>
    public override void initComponents(int stageNumber)
    {
        createColorPulse();
        gameObject.SetActive(true);
        levelA.SetActive(true);

        BackgroundController.instance.setColorAsset(colorPulse1, 3f);
    }

    public void LevelAComplete()
    {
        BackgroundController.instance.setColorAsset(colorPulse2, 3f);
        // Level B is shown at once and level A is hidden 2 seconds later, so both are active
        // during that overlap.
        StartCoroutine(changeLevelCoroutine(levelB, 2f, levelA));
    }

    public void LevelBComplete()
    {
        BackgroundController.instance.setColorAsset(colorPulse3, 3f);
        // Control comes back through levelBEndedAnimation once level B's walls have finished
        // shrinking.
        levelB.GetComponent<FinalStageLevelB>().endLevel(this);
    }

    public void levelBEndedAnimation()
    {
        MusicCenterController.instance.CurrentLoop.playNextLayer(7f, 7f);
        // Here B is hidden only after the wait, then C is shown, with no overlap.
        StartCoroutine(changeLevelCoroutine(2f, levelB, levelC));
    }

    public void LevelCComplete()
    {
        NotificationCenter.DefaultCenter.PostNotification(this, "GameFinished");
    }

    /// <summary>
    /// The overload is chosen by parameter order: the float first means wait, then hide, then show.
    /// </summary>
    private IEnumerator changeLevelCoroutine(float waitTime, GameObject levelToHide, GameObject levelToShow)
    {
        yield return new WaitForSeconds(waitTime);
        levelToHide.SetActive(false);
        levelToShow.SetActive(true);
    }

    /// <summary>
    /// The overload with the level to show first shows it at once and hides the other level only
    /// after the wait.
    /// </summary>
    private IEnumerator changeLevelCoroutine(GameObject levelToShow, float waitTime, GameObject levelToHide)
    {
        levelToShow.SetActive(true);
        yield return new WaitForSeconds(waitTime);
        levelToHide.SetActive(false);
    }

    /// <summary>
    /// Each array holds two pulses for one level: colors 1 and 2 as base and chips, then colors 3
    /// and 4. Both pulses share that level's transition duration and have zero stay time. For
    /// example, colorPulse2 holds (colorB_1, colorB_2) and (colorB_3, colorB_4).
    /// </summary>
    private void createColorPulse()
    {
        colorPulse1 = new Level.ColorPulse[2];

        colorPulse1[0] = new Level.ColorPulse();
        colorPulse1[1] = new Level.ColorPulse();

        colorPulse1[0].colorBase = colorA_1;
        colorPulse1[0].colorChips = colorA_2;

        colorPulse1[1].colorBase = colorA_3;
        colorPulse1[1].colorChips = colorA_4;

        colorPulse1[0].transitionDuration = transitionDurationA;
        colorPulse1[1].transitionDuration = transitionDurationA;

        colorPulse1[0].stayDuration = 0;
        colorPulse1[1].stayDuration = 0;




        colorPulse2 = new Level.ColorPulse[2];

        colorPulse2[0] = new Level.ColorPulse();
        colorPulse2[1] = new Level.ColorPulse();

        colorPulse2[0].colorBase = colorB_1;
        colorPulse2[0].colorChips = colorB_2;

        colorPulse2[1].colorBase = colorB_3;
        colorPulse2[1].colorChips = colorB_4;

        colorPulse2[0].transitionDuration = transitionDurationB;
        colorPulse2[1].transitionDuration = transitionDurationB;

        colorPulse2[0].stayDuration = 0;
        colorPulse2[1].stayDuration = 0;

        colorPulse3 = new Level.ColorPulse[2];

        colorPulse3[0] = new Level.ColorPulse();
        colorPulse3[1] = new Level.ColorPulse();

        colorPulse3[0].colorBase = colorC_1;
        colorPulse3[0].colorChips = colorC_2;

        colorPulse3[1].colorBase = colorC_3;
        colorPulse3[1].colorChips = colorC_4;

        colorPulse3[0].transitionDuration = transitionDurationC;
        colorPulse3[1].transitionDuration = transitionDurationC;

        colorPulse3[0].stayDuration = 0;
        colorPulse3[1].stayDuration = 0;
    }
}
