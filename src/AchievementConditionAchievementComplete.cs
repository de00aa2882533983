/*
 * Unlock condition that opens a mission once another mission has moved past a given level or
 * finished.
 */
using UnityEngine;

public class AchievementConditionAchievementComplete : AchievementUnlockCondition {

    public Achievement achievementToComplete;
    public int levelToComplete;

    void Awake() {
        // If levelToComplete is at or beyond the target's last index, CurrentLevel can never
        // exceed it, so only the Finished state unlocks.
        if (levelToComplete >= achievementToComplete.levelObjectives.Length) {
            Debug.LogWarning("Unlock condition for achievement " + GetComponent<Achievement>().id + " requires a higher level than max level of target condition.");
        }
    }


    public override bool checkUnlockConditions(AchievementCenterController center) {
        // Example with levelToComplete 1: a target at level 2 or Finished gives true; at level 1,
        // even when Completed, it gives false.
        if(achievementToComplete.State == Achievement.AchievementState.Finished
            || achievementToComplete.CurrentLevel > levelToComplete) {
            return true;
        }
        return false;
    }
}
