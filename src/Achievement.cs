/*
 * Base component for a multi-level mission. Subclasses supply updateProgress, which fills
 * CurrentProgress from game statistics, and the base compares that value against
 * levelObjectives[CurrentLevel]. State moves from Locked to InProgress, either through
 * alwaysUnlocked or through the sibling AchievementUnlockCondition checked by the controller. From
 * InProgress it moves to Completed, and then to InProgress at the next level or to Finished. The
 * parent AchievementCenterController is found in Awake and is called back to check unlocks and to
 * save after each level is completed. Per-mission progress round-trips through
 * AchievementSavedData.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.Analytics;

[System.Serializable]
public abstract class Achievement : MonoBehaviour {
    /// <summary>
    /// Starts true, so an achievement counts as new until saved data or other code clears the flag;
    /// the controller's newAchievementsPending reads it.
    /// </summary>
    private bool newAchievement = true;

    public string id;
    public Sprite icon;
    public string[] nameAchievement;
    public string[] description;
    /// <summary>
    /// Holds one target per level, indexed by currentLevel, and its length is the number of levels;
    /// nameAchievement is indexed the same way when the completion popup is posted.
    /// </summary>
    public int[] levelObjectives;
    protected int currentLevel;
    private int currentProgress;
    public int[] bitRewardPerLevel;
    public int[] chipRewardPerLevel;
    public bool alwaysUnlocked;

    private AchievementUnlockCondition unlockCondition;
    private AchievementState state;
    protected AchievementCenterController achievementCenter;

    public AchievementState State {
        get { return state; }
        set { state = value; }
    }

    public int CurrentLevel {
        get { return currentLevel; }
        set { currentLevel = value; }
    }

    public int CurrentProgress {
        get { return currentProgress; }
        set { currentProgress = value; }
    }

    public bool NewAchievement {
        get { return newAchievement; }
        set { newAchievement = value; }
    }

    public enum AchievementState {
        Locked, InProgress, Completed, Finished
    }

    /// <summary>
    /// The GameObject must be a child of the controller's object, because the controller is taken
    /// from transform.parent.
    /// </summary>
    void Awake() {
        this.achievementCenter = transform.parent.GetComponent<AchievementCenterController>();
        // The controller's Start runs after this and may replace the promoted state with saved
        // state through loadAchievementData.
        if (state == AchievementState.Locked && alwaysUnlocked) {
            state = AchievementState.InProgress;
        }

        // Destroy is deferred until the end of the frame, so the rest of Awake still runs after
        // either error.
        if (levelObjectives.Length == 0) {
            Debug.LogError("No objectives for achievement " + id);
            Destroy(this.gameObject);
        }

        if (!alwaysUnlocked) {
            unlockCondition = GetComponent<AchievementUnlockCondition>();
            if (unlockCondition == null) {
                Debug.LogError("No unlock condition and not marked as \"always unlocked\" for achievement " + id);
                Destroy(this.gameObject);
            }
        }
    }

    /** En caso de estar desbloqueado, comprueba si se ha completado.
     * Retorna true en caso de completarlo*/
	public bool checkAchievementComplete() {
        if (State == AchievementState.InProgress) {
            updateProgress();
            // Example: with an objective of 10 at level 0 and progress 12, the state becomes
            // Completed, one popup is posted and true is returned; the controller clamps the extra
            // progress.
            if (CurrentProgress >= levelObjectives[CurrentLevel]) {              
                State = AchievementState.Completed;
                PopUpNotificationController.instance.postNotification("Mission \"" + nameAchievement[currentLevel]+"\" completed!");
                return true;
            }
            return false;
        }
        // Every state other than InProgress reports true here, Locked included.
        return true;
	}

    public int[] getProgress() {
        // Returns a two-element pair: current progress, then the target for the current level.
        return new int[]{CurrentProgress, levelObjectives[CurrentLevel]};
    }

    public abstract void updateProgress();

    /** Completa el nivel actual del logro y empieza el siguiente si existe.
     * (también comprueba los logros nuevos del desbloqueados).
     * Retorna true si era el último nivel del array
    */
    public bool completeAchievement() {
        //Analytics
        string customEvent = "missionCompleted";
        var eventData = new Dictionary<string, object>();
        eventData.Add("mission", this.id);
        eventData.Add("level", this.currentLevel);
        Analytics.CustomEvent(customEvent, eventData);

        bool noMoreLevels;
        // Example with three objectives: from level 0 or 1 the level advances and progress is
        // reset and recomputed; at level 2 the mission becomes Finished and true is returned.
        if (currentLevel < levelObjectives.Length - 1) {
            currentLevel++;
            CurrentProgress = 0;
            updateProgress();
            State = AchievementState.InProgress;
            noMoreLevels = false;
        } else {
            State = AchievementState.Finished;
            noMoreLevels = true;
        }

        // Completing a level can satisfy other missions' unlock conditions; the scan only promotes
        // Locked missions, so this one is left alone.
        if (achievementCenter.checkAchievementUnlocked()) {
            NotificationCenter.DefaultCenter.PostNotification(this, "NewAchievementsUnlocked");
        }

        // This re-check lets a next level whose target is already met become Completed at once; in
        // the Finished state it changes nothing.
        checkAchievementComplete();
        // Saving comes last, so the stored copy includes the level change and any unlocks.
        achievementCenter.saveData();
        return noMoreLevels;
    }

    /** Retorna true si el logro se ha desbloqueado. */
    public bool checkUnlockConditions() {
        // Delegates to the condition component found in Awake and passes the controller so the
        // condition can read its statistics.
        return unlockCondition.checkUnlockConditions(achievementCenter);
    }

    public AchievementSavedData saveAchievementData() {
        return new AchievementSavedData(id, State, CurrentLevel, CurrentProgress, NewAchievement);
    }

    /// <summary>
    /// Restores the four fields written by saveAchievementData; the controller matches saved
    /// entries to achievements by id before calling this.
    /// </summary>
    public void loadAchievementData(AchievementSavedData savedData) {
        State = savedData.State;
        CurrentLevel = savedData.CurrentLevel;
        CurrentProgress = savedData.CurrentProgress;
        NewAchievement = savedData.NewAchievement;
    }
}
