/*
 * Unlock condition met once the controller's discovered list, filled by SpawnerTypeEnabled,
 * contains enemyType.
 */
using UnityEngine;
using System;

public class AchievementConditionDiscoverEnemy : AchievementUnlockCondition {

	public Spawner.SpawnerType enemyType;

	public override bool checkUnlockConditions(AchievementCenterController center) {
		if (center.EnemiesDiscovered.Contains(enemyType)) {
			return true;
		}
		return false;
	}
}
