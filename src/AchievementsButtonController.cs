/*
 * Shows or hides the pending-achievements badge. It registers with the notification center under
 * the same name as its handler, which sets the badge to match AchievementCenterController's
 * pending check.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementsButtonController : MonoBehaviour
{
    public Image newAchievementsPending;

    private void Awake()
    {
        NotificationCenter.DefaultCenter.AddObserver(this, "NewAchievementChanged");
    }

    private void NewAchievementChanged()
    {
        if (AchievementCenterController.instance.newAchievementsPending())
        {
            this.newAchievementsPending.gameObject.SetActive(true);
        }
        else
        {
            this.newAchievementsPending.gameObject.SetActive(false);
        }
    }
}
