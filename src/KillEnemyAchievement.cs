/*
 * Mission that counts kills of one spawner type using the controller's per-game tally.
 */
using UnityEngine;

[System.Serializable]
public class KillEnemyAchievement : Achievement {

    public Spawner.SpawnerType type;


    public override void updateProgress() {
        // Adds this game's count to stored progress on each call; nothing is added before
        // GameStarted creates the tally.
        if (achievementCenter.EnemiesKilledThisGame != null && achievementCenter.EnemiesKilledThisGame.ContainsKey(type)) {
            CurrentProgress += achievementCenter.EnemiesKilledThisGame[type];
        }
    }
}
