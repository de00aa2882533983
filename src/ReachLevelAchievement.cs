/*
 * Mission progress equals the highest game level the controller has recorded at the end of a game.
 */
using UnityEngine;

[System.Serializable]
public class ReachLevelAchievement : Achievement {

    public override void updateProgress() {
        CurrentProgress = achievementCenter.MaxLevelReached;
    }
}
