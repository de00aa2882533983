using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One expandable row in the achievements list; the list sets Achievement and List before calling
/// updateData, since every field read here comes from them.
/// </summary>
public class AchievementUI : MonoBehaviour
{
    //ATRIBUTES
    private Achievement achievement;
    public RectTransform frameRectTransform;
    public Text achievementNameText;
    public Image icon;
    public Text achievementBitRewardText;
    public Text achievementChipRewardText;
    public Text achievementDescriptionText;
    public Image bitIcon;
    public Image chipIcon;
    public Image newAchievementIcon;
    public Button getPaidButton;
    public ProgressBar progressBar;
    private Animator animator;
    private float nextTimeCanPress;
    private bool closed = true;
    private float delayBetweenPress = 0.2f;
    private AchievementsListUI list;
    private SoundFXController fxController;

    public AchievementsListUI List
    {
        get { return list; }
        set { list = value; }
    }


    public Achievement Achievement
    {
        get { return achievement; }
        set { achievement = value; }
    }

    public bool Closed
    {
        get { return closed; }
        set { closed = value; }
    }

    private void Awake()
    {
        animator = GetComponent<Animator>();
        fxController = GetComponent<SoundFXController>();
    }

	public void updateData()
    {
        //Show essential information
        achievementNameText.text = achievement.nameAchievement[achievement.CurrentLevel];
        achievementBitRewardText.text = achievement.bitRewardPerLevel[achievement.CurrentLevel].ToString();
        achievementDescriptionText.text = achievement.description[achievement.CurrentLevel];

        if (achievement.icon != null)
        {
            icon.sprite = achievement.icon;
        }

        //If the achievement have rewards, show them, else, hide the reward
        if (achievement.chipRewardPerLevel[achievement.CurrentLevel] > 0)
        {
            achievementChipRewardText.text = achievement.chipRewardPerLevel[achievement.CurrentLevel].ToString();
            achievementChipRewardText.gameObject.SetActive(true);
            chipIcon.gameObject.SetActive(true);
        }
        else
        {
            // A level with no reward hides it; the branch above shows it again for a later level
            // of the same row that has one.
            achievementChipRewardText.gameObject.SetActive(false);
            chipIcon.gameObject.SetActive(false);
        }
        if (achievement.bitRewardPerLevel[achievement.CurrentLevel] > 0)
        {
            achievementBitRewardText.text = achievement.bitRewardPerLevel[achievement.CurrentLevel].ToString();
            achievementBitRewardText.gameObject.SetActive(true);
            bitIcon.gameObject.SetActive(true);
        }
        else
        {
            achievementBitRewardText.gameObject.SetActive(false);
            bitIcon.gameObject.SetActive(false);
        }

        //If the achievement have two rewards, move the two rewards to fit it
        if((achievement.chipRewardPerLevel[achievement.CurrentLevel] > 0) && (achievement.bitRewardPerLevel[achievement.CurrentLevel] > 0))
        {
            Vector3 aux = new Vector3();

            // With both rewards shown the bit reward moves up (about y 6.8) and the chip reward
            // down (about y -13), so the two stack inside the frame.
            aux.Set(bitIcon.rectTransform.localPosition.x, 6.8f, 0);
            bitIcon.rectTransform.localPosition = aux;
            aux.Set(achievementBitRewardText.rectTransform.localPosition.x, 5.51f, 0);
            achievementBitRewardText.rectTransform.localPosition = aux;

            aux.Set(chipIcon.rectTransform.localPosition.x, -13f, 0);
            chipIcon.rectTransform.localPosition = aux;
            aux.Set(achievementChipRewardText.rectTransform.localPosition.x, -13.87f, 0);
            achievementChipRewardText.rectTransform.localPosition = aux;
        }

        //Check if the achievement is completed, depending on that the achievement UI will show a progress bar or a button and will be with the correct frame color
        if (achievement.State == Achievement.AchievementState.Completed)
        {
            progressBar.gameObject.SetActive(false);
            getPaidButton.gameObject.SetActive(true);
            frameRectTransform.GetComponent<Image>().color = new Color(0.42666668f, 0.4627451f, 0.3764706f);    
        }
        else
        {
            // getProgress is read as a pair: index 0 is passed as the current value and index 1 as
            // the target.
            int[] aux = achievement.getProgress();
            progressBar.updateProgressBar(aux[0], aux[1]);
            progressBar.gameObject.SetActive(true);
            getPaidButton.gameObject.SetActive(false);
            frameRectTransform.GetComponent<Image>().color = new Color(0.52444446f, 0, 0.43137255f);
        }

        //Check if the achievement is a new achievement to show the star icon that signals the new achievement
        if (achievement.NewAchievement)
        {
            newAchievementIcon.gameObject.SetActive(true);
        }
        else
        {
            newAchievementIcon.gameObject.SetActive(false);
        }
    }

    public void framePressed()
    {
        //Check if the Achievement UI can handle the touch input and that was not pressed by a drag movement
        if (Time.time >= nextTimeCanPress)
        {
            nextTimeCanPress = Time.time + delayBetweenPress;

            //If the UI is close, open it, else close the UI
            if (Closed)
            {
                animator.SetTrigger("expand");
                // Closed flips together with the trigger so the list below is moved in the
                // direction that matches the new state.
                Closed = false;
            }
            else
            {
                animator.SetTrigger("close");
                Closed = true;
            }

            fxController.playClip("buttonClick");

            //If the achievement is flagged as new, quit the flag as new and update the achievements (This will hide the star achievement in the tab button in pause menu)
            if (achievement.NewAchievement)
            {
                achievement.NewAchievement = false;
                newAchievementIcon.gameObject.SetActive(false);
                // Clearing the new flag is saved at once and broadcast, so the star on the
                // pause-menu tab hides without waiting for another save.
                AchievementCenterController.instance.saveData();
                NotificationCenter.DefaultCenter.PostNotification(this, "NewAchievementChanged");
            }

            // The list shifts the rows below this one; expanding is true when the row has just
            // opened.
            StartCoroutine(list.itemPressed(Achievement.id, !Closed));
        }
        
    }

    public void getPaidButtonPressed()
    {
        //Give the rewards
        fxController.playClip("achievementComplete");
        // Rewards are read at the current level before completeAchievement runs, because that call
        // may advance CurrentLevel.
        SavedDataController.instance.ScoreSavedData.addMoney(achievement.bitRewardPerLevel[achievement.CurrentLevel]);
        SavedDataController.instance.ScoreSavedData.addChips(achievement.chipRewardPerLevel[achievement.CurrentLevel]);
        SavedDataController.instance.saveScoreSavedData();
        NotificationCenter.DefaultCenter.PostNotification(this, "chipsValueChanged");
        NotificationCenter.DefaultCenter.PostNotification(this, "moneyValueChanged");

        // A false result means another level remains, so the row stays and shows the next level's
        // data; true means the list removes the row.
        if (!achievement.completeAchievement())
        {
            updateData();
        }
        else
        {
            //Link a function in the list controller that manage the animation for removing the item
            list.achievementFinished(this);
        }
    }
}
