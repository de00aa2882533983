/*
 * Mission progress equals the controller's lifetime count of finished games.
 */
using UnityEngine;

public class EndGameAchievement : Achievement {
    public override void updateProgress() {
        CurrentProgress = achievementCenter.GamesFinished;
    }
}
