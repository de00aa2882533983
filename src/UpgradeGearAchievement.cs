/*
 * Mission that counts owned items in one gear category whose upgrade level is at least
 * levelToReach.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class UpgradeGearAchievement : Achievement {
    public UpgradeGearAchievement.BuyGearType type;
    public int levelToReach;

    /// <summary>
    /// This enum is separate from BuyGearAchievement.BuyGearType even though its values match, so
    /// the two are not interchangeable.
    /// </summary>
    public enum BuyGearType { Weapon, Shield, Skill };

    public override void updateProgress() {
        // Progress is reset first because each branch counts up from zero, so every call recounts
        // the whole list.
        CurrentProgress = 0;
        switch (type) {
            case UpgradeGearAchievement.BuyGearType.Weapon:
                List<UnlockedWeapon> weaponList = SavedDataController.instance.UnlockedItemsSavedData.unlockedWeapons;
                for (int i = 0; i < weaponList.Count; i++) {
                    // Example: with levelToReach 3 and weapon levels 1, 3 and 5, progress is 2.
                    if (weaponList[i].level >= levelToReach) {
                        CurrentProgress++;
                    }
                }
                break;
            case UpgradeGearAchievement.BuyGearType.Shield:
                List<UnlockedShield> shieldList = SavedDataController.instance.UnlockedItemsSavedData.unlockedShields;
                for (int i = 0; i < shieldList.Count; i++) {
                    if (shieldList[i].level >= levelToReach) {
                        CurrentProgress++;
                    }
                }
                break;
            case UpgradeGearAchievement.BuyGearType.Skill:
                List<UnlockedSkill> skillList = SavedDataController.instance.UnlockedItemsSavedData.unlockedSkills;
                for (int i = 0; i < skillList.Count; i++) {
                    if (skillList[i].level >= levelToReach) {
                        CurrentProgress++;
                    }
                }
                break;
        }
    }
}
