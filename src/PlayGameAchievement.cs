/*
 * Mission progress equals the controller's GamesPlayed, which counts only games lasting over 20
 * seconds.
 */
using UnityEngine;
using System;

[System.Serializable]
public class PlayGameAchievement : Achievement {

    public override void updateProgress() {
        CurrentProgress = achievementCenter.GamesPlayed;
    }
}
