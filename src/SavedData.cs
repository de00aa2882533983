/*
 * Plain serializable holders for achievement progress, ad timing and equipped gear. Each one
 * exposes its private fields through get/set properties that do no checks. SavedDataController
 * writes and reads these objects with BinaryFormatter, which stores the fields by name, so
 * renaming a field changes how existing save files map onto it.
 */
using System.Collections.Generic;
using System;

[Serializable]
public class AchievementCenterSavedData {
    /// <summary>
    /// The constructor does not set this field, so it stays null until Achievements is assigned,
    /// unlike the two collections below.
    /// </summary>
    List<AchievementSavedData> achievementsSavedData;
    /// <summary>
    /// The constructor creates this empty, so entries can be added without a null check.
    /// </summary>
    Dictionary<Spawner.SpawnerType, int> enemiesKilled;
    List<Spawner.SpawnerType> enemiesDiscovered;
    int maxLevelReached;
    int gamesPlayed;
    int gamesFinished;

    public AchievementCenterSavedData() {
        enemiesKilled = new Dictionary<Spawner.SpawnerType, int>();
        enemiesDiscovered = new List<Spawner.SpawnerType>();
    }

    public List<AchievementSavedData> Achievements {
        get {
            return achievementsSavedData;
        }
        set {
            achievementsSavedData = value;
        }
    }

    public Dictionary<Spawner.SpawnerType, int> EnemiesKilled {
        get {
            return enemiesKilled;
        }
        set {
            enemiesKilled = value;
        }
    }

    public List<Spawner.SpawnerType> EnemiesDiscovered {
        get {
            return enemiesDiscovered;
        }
        set {
            enemiesDiscovered = value;
        }
    }

    public int MaxLevelReached {
        get {
            return maxLevelReached;
        }
        set {
            maxLevelReached = value;
        }
    }

    public int GamesPlayed {
        get {
            return gamesPlayed;
        }
        set {
            gamesPlayed = value;
        }
    }

    public int GamesFinished {
        get {
            return gamesFinished;
        }
        set {
            gamesFinished = value;
        }
    }
}

[Serializable]
public class AchievementSavedData {
    string achievementID;
    Achievement.AchievementState state;
    int currentLevel;
    int currentProgress;
    bool newAchievement;

    /// <summary>
    /// Leaves every field at its default: null ID, the state enum's zero value, zero level and
    /// progress, and false for NewAchievement.
    /// </summary>
    public AchievementSavedData() {

    }

    /// <summary>
    /// Level and progress stay 0, and NewAchievement stays false.
    /// </summary>
    public AchievementSavedData(string id, Achievement.AchievementState state) {
        this.achievementID = id;
        this.state = state;
    }

    public AchievementSavedData(string id, Achievement.AchievementState state, int currentLevel, int currentProgress, bool newAchievement) {
        this.achievementID = id;
        this.state = state;
        this.currentLevel = currentLevel;
        this.currentProgress = currentProgress;
        // Assigned through the property, which stores the same field as the other assignments.
        this.NewAchievement = newAchievement;
    }

    public string AchievementID {
        get {
            return achievementID;
        }
        set {
            achievementID = value;
        }
    }

    public Achievement.AchievementState State {
        get {
            return state;
        }
        set {
            state = value;
        }
    }

    public int CurrentLevel {
        get {
            return currentLevel;
        }
        set {
            currentLevel = value;
        }
    }

    public int CurrentProgress {
        get {
            return currentProgress;
        }
        set {
            currentProgress = value;
        }
    }

    public bool NewAchievement {
        get {
            return newAchievement;
        }
        set {
            newAchievement = value;
        }
    }
}

[Serializable]
public class AdsSavedData {

    /// <summary>
    /// A DateTime defaults to DateTime.MinValue, which a fresh object reports until the property is
    /// set.
    /// </summary>
    DateTime lastTimeChipRewardVideoSeen;

    public AdsSavedData() {

    }

    public DateTime LastTimeChipRewardVideoSeen {
        get {
            return lastTimeChipRewardVideoSeen;
        }
        set {
            lastTimeChipRewardVideoSeen = value;
        }
    }
}

[Serializable]
public class GearSavedData {

    string equippedWeapon;
    string equippedShield;
    string equippedSkill;
    string equippedSkinGear;
    string equippedSkinEye;

    /// <summary>
    /// When these item IDs are empty, SavedDataController fills them with a prefix plus one of the
    /// default IDs below.
    /// </summary>
    string equippedGearWeaponItemID;
    string equippedGearShieldItemID;
    string equippedGearSkillItemID;
    string equippedGearSkinItemID;

    /// <summary>
    /// Unlike the other fields these are public, and they are the only fields the copy constructor
    /// carries over.
    /// </summary>
    public string defaultEquippedGearWeaponItemID;
    public string defaultEquippedGearSkinItemID;

    /// <summary>
    /// Levels start at 0 here; SavedDataController sets WeaponLevel to 1 when it equips the default
    /// weapon.
    /// </summary>
    int weaponLevel;
    int shieldLevel;
    int skillLevel;

    string boostID;

    /// <summary>
    /// This is the only constructor. It copies the two default IDs from an existing instance and
    /// leaves every equipped ID, level and boost at null or 0, so a reset keeps the defaults and
    /// drops everything else. A null argument throws NullReferenceException on the first read.
    /// </summary>
    public GearSavedData(GearSavedData oldGearSavedData) {
        this.defaultEquippedGearWeaponItemID = oldGearSavedData.defaultEquippedGearWeaponItemID;
        this.defaultEquippedGearSkinItemID = oldGearSavedData.defaultEquippedGearSkinItemID;
    }

    public string EquippedWeapon {
        get {
            return equippedWeapon;
        }
        set {
            equippedWeapon = value;
        }
    }

    public string EquippedShield {
        get {
            return equippedShield;
        }
        set {
            equippedShield = value;
        }
    }

    public string EquippedSkill {
        get {
            return equippedSkill;
        }
        set {
            equippedSkill = value;
        }
    }

    public string EquippedSkinGear {
        get {
            return equippedSkinGear;
        }
        set {
            equippedSkinGear = value;
        }
    }

    public string EquippedSkinEye {
        get {
            return equippedSkinEye;
        }
        set {
            equippedSkinEye = value;
        }
    }

    public int WeaponLevel {
        get {
            return weaponLevel;
        }
        set {
            weaponLevel = value;
        }
    }

    public string EquippedGearWeaponItemID {
        get {
            return equippedGearWeaponItemID;
        }
        set {
            equippedGearWeaponItemID = value;
        }
    }

    public string EquippedGearShieldItemID {
        get {
            return equippedGearShieldItemID;
        }
        set {
            equippedGearShieldItemID = value;
        }
    }

    public string EquippedGearSkinItemID {
        get {
            return equippedGearSkinItemID;
        }
        set {
            equippedGearSkinItemID = value;
        }
    }

    public string DefaultEquippedGearSkinItemID {
        get {
            return defaultEquippedGearSkinItemID;
        }
        set {
            defaultEquippedGearSkinItemID = value;
        }
    }

    public int ShieldLevel {
        get {
            return shieldLevel;
        }
        set {
            shieldLevel = value;
        }
    }

    public int SkillLevel {
        get {
            return skillLevel;
        }
        set {
            skillLevel = value;
        }
    }

    public string EquippedGearSkillItemID {
        get {
            return equippedGearSkillItemID;
        }
        set {
            equippedGearSkillItemID = value;
        }
    }

    public string BoostID {
        get {
            return boostID;
        }
        set {
            boostID = value;
        }
    }
}
