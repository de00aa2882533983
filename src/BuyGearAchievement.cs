/*
 * Mission whose progress is the number of unlocked items in one gear category, read from
 * SavedDataController's unlocked-item lists.
 */
using UnityEngine;
using System;

[System.Serializable]
public class BuyGearAchievement : Achievement {
    public BuyGearType type;

    public enum BuyGearType {Weapon, Shield, Skill };

    public override void updateProgress() {
        // Progress is overwritten rather than added to, so repeated calls give the same value; for
        // example, three unlocked shields against a target of 5 gives progress 3.
        switch (type) {
            case BuyGearType.Weapon:
                CurrentProgress = SavedDataController.instance.UnlockedItemsSavedData.unlockedWeapons.Count;
                break;
            case BuyGearType.Shield:
                CurrentProgress = SavedDataController.instance.UnlockedItemsSavedData.unlockedShields.Count;
                break;
            case BuyGearType.Skill:
                CurrentProgress = SavedDataController.instance.UnlockedItemsSavedData.unlockedSkills.Count;
                break;
        }
    }
}
