/*
 * Drives the free-chip reward button. A click asks the ad center to show a chip reward. Each
 * frame, the time left is the cooldown minus the seconds since the saved last-viewing time. While
 * that is positive, the text shows an hh:mm:ss countdown in the unavailable style; once it reaches
 * zero, it shows "Free Chips!" in the available style. The available flag makes the style and the
 * animator's "available" bool change only on a transition, not on every frame.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ChipRewardTimeCounter : MonoBehaviour
{

    Text timeText;
    Image chipImage;
    Animator animator;
    Button button;

    double timeRemaining;

    int hours;
    int minutes;
    int seconds;
    string hoursString;
    string minutesString;
    string secondsString;

    bool available;

    /// <summary>
    /// Each child lookup returns the first Text or Image found on this object or below it, so the
    /// hierarchy order decides which ones get restyled.
    /// </summary>
    private void Awake()
    {
        timeText = GetComponentInChildren<Text>();
        chipImage = GetComponentInChildren<Image>();
        animator = GetComponent<Animator>();
        button = GetComponent<Button>();
    }

    // Use this for initialization
    void Start()
    {
        button.onClick.AddListener(() => AdCenterController.instance.showChipAdReward());

        // Start applies the same test that Update uses, so the first frame already has the right
        // style and animator state before any transition happens.
        if ((AdCenterController.instance.secondsBetweenChipRewardVideo - (DateTime.UtcNow - SavedDataController.instance.AdSavedData.LastTimeChipRewardVideoSeen).TotalSeconds) > 0)
        {
            available = false;
            timeText.fontSize = 13;
            timeText.color = new Color(182 / 255f, 182 / 255f, 182 / 255f, 255 / 255f);
            chipImage.color = new Color(99 / 255f, 99 / 255f, 99 / 255f, 255 / 255f);
        }
        else
        {

            available = true;
            timeText.fontSize = 17;
            chipImage.color = new Color(126 / 255f, 132 / 255f, 255 / 255f, 255 / 255f);
            timeText.color = new Color(173 / 255f, 165 / 255f, 238 / 255f, 255 / 255f);
        }

        animator.SetBool("available", available);
    }

    void Update()
    {
        timeRemaining = AdCenterController.instance.secondsBetweenChipRewardVideo - (DateTime.UtcNow - SavedDataController.instance.AdSavedData.LastTimeChipRewardVideoSeen).TotalSeconds;

        if (timeRemaining > 0)
        {
            // Example: 3725.4 s left gives 5 seconds, 2 minutes and 1 hour, shown as "01:02:05".
            // Hours are not capped, so 100 hours shows as "100".
            seconds = (int)timeRemaining % 60;
            minutes = (int)(timeRemaining / 60) % 60;
            hours = (int)(timeRemaining / (60 * 60));

            if (seconds < 10)
            {
                secondsString = "0" + seconds;
            }
            else
            {
                secondsString = seconds.ToString();
            }


            if (minutes < 10)
            {
                minutesString = "0" + minutes;
            }
            else
            {
                minutesString = minutes.ToString();
            }

            if (hours < 10)
            {
                hoursString = "0" + hours;
            }
            else
            {
                hoursString = hours.ToString();
            }

            timeText.text = hoursString + ":" + minutesString + ":" + secondsString;

            // This runs only on the change from available to counting down, for example right
            // after a reward video resets the saved time.
            if (available)
            {
                available = false;
                animator.SetBool("available", available);
                timeText.fontSize = 13;
                timeText.color = new Color(182/255f, 182/255f, 182/255f, 255 /255f );
                chipImage.color = new Color(99/255f, 99/255f, 99/255f, 255/255f);
            }
        }
        else
        {
            // Zero or a negative time left counts as available, including a last-viewing time far
            // in the past.
            timeText.text = "Free Chips!";
            if (!available)
            {
                available = true;
                animator.SetBool("available", available);
                timeText.fontSize = 17;
                chipImage.color = new Color(126 / 255f, 132 / 255f, 255 / 255f, 255 / 255f);
                timeText.color = new Color(173 / 255f, 165 / 255f, 238 / 255f, 255 / 255f);
            }
        }
    }

}
