/*
 * Persistent singleton that plays Unity Ads rewarded videos for two purposes. The chip reward is
 * limited by a cooldown based on a UTC timestamp in SavedDataController's ad data. A finished chip
 * video grants chips and saves the score, and any result restarts the cooldown. The boost reward
 * stores an action from the caller and runs it only when the video finishes. If no ad is ready, an
 * info modal is shown; if one is already playing, the request is ignored.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;

public class AdCenterController : MonoBehaviour {

    public static AdCenterController instance;
    private System.Action actionAfterBoostVideo;
    private string rewardedVideoId = "rewardedVideo";
    public int chipRewardAmount = 1;
    /// <summary>
    /// Cooldown in seconds; the default of 7200 is two hours.
    /// </summary>
    public int secondsBetweenChipRewardVideo = 7200;

    void Awake() {
        if (instance == null) {
            instance = this;
            DontDestroyOnLoad(this);
        } else {
            // Destroy(this) removes only the duplicate component, not its GameObject.
            Destroy(this);
        }
    }

    public void showChipAdReward() {
        System.TimeSpan timeDifference = System.DateTime.UtcNow - SavedDataController.instance.AdSavedData.LastTimeChipRewardVideoSeen;
        // Example: if the last video was seen 3600 seconds ago, 3600 is below 7200, so the "not
        // available yet" modal is shown.
        if(timeDifference.TotalSeconds >= secondsBetweenChipRewardVideo) {
            if (Advertisement.IsReady(rewardedVideoId)) {
                if (!Advertisement.isShowing) {
                    var options = new ShowOptions {
                        resultCallback = chipRewardCallback
                    };

                    Advertisement.Show(rewardedVideoId, options);
                }
            } else {
                string modalTitle = "Chip Reward";
                string modalText = "You've reached the advertisement limit. Try again later.";
                MenuGeneralCanvasController.instance.createInfoModalWindow(modalTitle, modalText);
            }
        } else {
            string modalTitle = "Chip Reward";
            string modalText = "Chip reward is not available yet!";
            MenuGeneralCanvasController.instance.createInfoModalWindow(modalTitle, modalText);
        }
    }

    private void chipRewardCallback(ShowResult result) {
        if (result == ShowResult.Finished) {
            SavedDataController.instance.ScoreSavedData.addChips(chipRewardAmount);
            SavedDataController.instance.saveScoreSavedData();
            NotificationCenter.DefaultCenter.PostNotification(this, "chipsValueChanged");
            PopUpNotificationController.instance.postNotification("You have earned " + chipRewardAmount + " Chips!");
        }
        Analytics.CustomEvent("chipAdVideoSeen");
        // The timestamp is written and saved for skipped or failed results as well, so any attempt
        // starts a new cooldown.
        SavedDataController.instance.AdSavedData.LastTimeChipRewardVideoSeen = System.DateTime.UtcNow;
        SavedDataController.instance.saveAdsSavedData();     
    }

    public void showBoostAdReward(System.Action action) {
        if (Advertisement.IsReady(rewardedVideoId)) {
            if (!Advertisement.isShowing) {
                var options = new ShowOptions {
                    resultCallback = boostRewardCallback
                };
                // The action is stored only when a video actually starts, so a refused request
                // leaves any earlier action in place.
                actionAfterBoostVideo = action;
                Advertisement.Show(rewardedVideoId, options);
            }
        } else {
            string modalTitle = "Boost Reward";
            string modalText = "You've reached the advertisement limit. Try again later.";
            MenuGeneralCanvasController.instance.createInfoModalWindow(modalTitle, modalText);
        }
    }

    private void boostRewardCallback(ShowResult result) {
        if (result == ShowResult.Finished) {
            // Runs only on ShowResult.Finished; a skipped video grants no boost.
            actionAfterBoostVideo();
        }
        Analytics.CustomEvent("boostAdVideoSeen");
    }

}
