/*
 * Checks how SavedDataController keeps its data as files in the SavedData folder under each test's
 * data path. It covers a save and reload round trip, defaults written into an empty folder, the
 * single-instance rule, the development-build subfolder, resetGame, and a file holding a
 * disallowed type. Each test loads a scene that creates the controller. Restart drops every
 * object, so the next controller reads from disk again.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

public class SavedDataTests : PlayTest
{
    /// <summary>
    /// This lies under the per-test folder that Dispose deletes, so every test starts with no
    /// files.
    /// </summary>
    string Folder { get { return Path.Combine(data, "SavedData"); } }

    [Fact]
    public void EachPartSurvivesASaveAndAFreshLoad()
    {
        Load("Copyright");
        SavedDataController saved = SavedDataController.instance;
        saved.ScoreSavedData.addMoney(120);
        saved.ScoreSavedData.BestLevel = 7;
        saved.SettingsSavedData.FxVolume = 30;
        saved.UnlockedItemsSavedData.addUnlockedShield("shield_SITM");
        saved.GearSavedData.EquippedShield = "Prefabs/Shields/SITM";
        saved.AchievementsSavedData.GamesPlayed = 4;
        // A fixed timestamp lets the ad data be compared exactly after reloading.
        DateTime next = new DateTime(2030, 1, 2, 3, 4, 5);
        saved.AdSavedData.LastTimeChipRewardVideoSeen = next;
        // Each part is written by its own save call, and this test makes one for every part it
        // changed.
        saved.saveScoreSavedData();
        saved.saveSettingsSavedData();
        saved.saveUnlockedItemsSavedData();
        saved.saveGearSavedData();
        saved.saveAchievementsSavedData();
        saved.saveAdsSavedData();

        // Restart resets Host, so the values below can only come from the files.
        Restart("Copyright");
        saved = SavedDataController.instance;
        Assert.Equal(120, saved.ScoreSavedData.Money);
        Assert.Equal(7, saved.ScoreSavedData.BestLevel);
        Assert.Equal(30, saved.SettingsSavedData.FxVolume);
        Assert.NotNull(saved.UnlockedItemsSavedData.getUnlockedShield("shield_SITM"));
        Assert.Equal("Prefabs/Shields/SITM", saved.GearSavedData.EquippedShield);
        Assert.Equal(4, saved.AchievementsSavedData.GamesPlayed);
        Assert.Equal(next, saved.AdSavedData.LastTimeChipRewardVideoSeen);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void AnEmptyFolderGivesTheDefaultsWithTheDefaultGearEquipped()
    {
        Load("Copyright");
        SavedDataController saved = SavedDataController.instance;
        Assert.Equal(0, saved.ScoreSavedData.Money);
        Assert.False(saved.SettingsSavedData.TutorialDone);
        Assert.Equal("weapon_IonCannon", saved.GearSavedData.EquippedGearWeaponItemID);
        Assert.Equal(1, saved.GearSavedData.WeaponLevel);
        Assert.Equal("skin_Default", saved.GearSavedData.EquippedGearSkinItemID);
        Assert.NotNull(saved.UnlockedItemsSavedData.getUnlockedWeapon("weapon_IonCannon"));
        Assert.NotNull(saved.UnlockedItemsSavedData.getUnlockedSkin("skin_Default"));
        // Even with nothing saved, the gear and unlocked-items files are written while the scene
        // loads.
        Assert.True(File.Exists(Path.Combine(Folder, "gear.dat")));
        Assert.True(File.Exists(Path.Combine(Folder, "unlockedItems.dat")));
    }

    [Fact]
    public void ALaterCopyDestroysItselfAndTheFirstSurvivesSceneLoads()
    {
        Load("Copyright");
        SavedDataController first = SavedDataController.instance;
        // Loading the scene again creates a second controller. After a frame only the first
        // remains.
        Load("Copyright");
        Run(0.1f);
        Assert.Same(first, SavedDataController.instance);
        Assert.Single(Host.Live(), go => go.GetComponent<SavedDataController>() != null);
    }

    [Fact]
    public void ADevelopmentBuildKeepsItsDataInItsOwnFolder()
    {
        // A custom scene builds the controller with development flags set. The files then go to a
        // subfolder named with the id 3, and none go to the main folder.
        Host.RegisterScene("Development", () => {
            SavedDataController saved = Build.SavedData();
            saved.isDevelopmentVersion = true;
            saved.idDevelopmentVersion = 3;
        });
        Load("Development");
        Assert.True(File.Exists(Path.Combine(Folder, "DevelopmentBuild_3", "gear.dat")));
        Assert.False(File.Exists(Path.Combine(Folder, "gear.dat")));
    }

    [Fact]
    public void ResetGameKeepsTheAdsFileAndClearsTheRest()
    {
        Load("Copyright");
        SavedDataController saved = SavedDataController.instance;
        saved.ScoreSavedData.addMoney(50);
        saved.saveScoreSavedData();
        saved.saveSettingsSavedData();
        saved.saveAchievementsSavedData();
        DateTime next = new DateTime(2031, 5, 6);
        saved.AdSavedData.LastTimeChipRewardVideoSeen = next;
        saved.saveAdsSavedData();

        // resetGame deletes the score, settings and achievement files and resets money. The ads
        // file stays, so its time survives the restart.
        saved.resetGame();

        Assert.Equal(0, saved.ScoreSavedData.Money);
        Assert.False(File.Exists(Path.Combine(Folder, "scores.dat")));
        Assert.False(File.Exists(Path.Combine(Folder, "settings.dat")));
        Assert.False(File.Exists(Path.Combine(Folder, "achievements.dat")));
        Assert.Equal("weapon_IonCannon", saved.GearSavedData.EquippedGearWeaponItemID);
        Restart("Copyright");
        Assert.Equal(next, SavedDataController.instance.AdSavedData.LastTimeChipRewardVideoSeen);
        Assert.Equal(0, SavedDataController.instance.ScoreSavedData.Money);
    }

    [Fact]
    public void AFileHoldingATypeTheBinderDoesNotAllowFailsToLoad()
    {
        Directory.CreateDirectory(Folder);
        using (FileStream file = File.Create(Path.Combine(Folder, "scores.dat")))
            new BinaryFormatter().Serialize(file, new Version(1, 2));

        Load("Copyright");

        // Loading does not throw out of Load; instead the SerializationException is recorded in
        // Host.errors.
        Assert.Contains(Host.errors, e => e is SerializationException);
    }
}
