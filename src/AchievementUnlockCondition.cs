/*
 * Base for components that decide, from the controller's statistics, whether a Locked achievement
 * on the same GameObject may start.
 */
using UnityEngine;

public abstract class AchievementUnlockCondition: MonoBehaviour {
    public abstract bool checkUnlockConditions(AchievementCenterController center);
}
