/*
 * Keeps one set of save data alive across scene loads and mirrors each part in its own file under
 * the app's persistent data folder. The first instance to wake builds the file paths, gives every
 * part a fresh default object, then loads whichever files exist over those defaults. Later
 * instances destroy their own GameObject. Reads go through BinaryFormatter, with SavedDataBinder
 * limiting which types may appear, and each save rewrites a whole file. Callers change the held
 * objects through the properties and must call the matching save method to persist the change.
 */
using System;
using UnityEngine;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

public class SavedDataController : MonoBehaviour {

    /// <summary>
    /// Set by the first Awake; other scripts reach the save data through it.
    /// </summary>
    public static SavedDataController instance;
    string scoreFilePath;
    string settingsFilePath;
    string unlockedItemsFilePath;
    string gearFilePath;
    string achievementFilePath;
    string adsFilePath;
    ScoreSavedData scoreSavedData;
    SettingsSavedData settingsSavedData;
    UnlockedItemsSavedData unlockedItemsSavedData;
    /// <summary>
    /// Public and not created in Awake, so when there is no gear file, loadGearSavedData works on
    /// whatever object this field already holds, including its default IDs.
    /// </summary>
    public GearSavedData gearSavedData;
    AchievementCenterSavedData achievementsSavedData;
    AdsSavedData adsSavedData;

    /// <summary>
    /// When true, files go to a subfolder named with idDevelopmentVersion, which keeps them apart
    /// from the regular save files.
    /// </summary>
    public bool isDevelopmentVersion;
    public int idDevelopmentVersion;

    public ScoreSavedData ScoreSavedData {
        get {
            return scoreSavedData;
        }

        set {
            scoreSavedData = value;
        }
    }

    public SettingsSavedData SettingsSavedData {
        get {
            return settingsSavedData;
        }

        set {
            settingsSavedData = value;
        }
    }

    public UnlockedItemsSavedData UnlockedItemsSavedData
    {
        get
        {
            return unlockedItemsSavedData;
        }

        set
        {
            unlockedItemsSavedData = value;
        }
    }

    public GearSavedData GearSavedData
    {
        get
        {
            return gearSavedData;
        }

        set
        {
            gearSavedData = value;
        }
    }

    public AchievementCenterSavedData AchievementsSavedData {
        get {
            return achievementsSavedData;
        }

        set {
            achievementsSavedData = value;
        }
    }

    public AdsSavedData AdSavedData {
        get {
            return adsSavedData;
        }

        set {
            adsSavedData = value;
        }
    }

    void Awake() {

        if (instance == null) {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
            string folderPath = getFolderPath();
            // CreateDirectory does nothing when the folder already exists and creates any missing
            // parent folders, so the File.Create calls below find their folder.
            Directory.CreateDirectory(Application.persistentDataPath + folderPath);
            scoreFilePath = Application.persistentDataPath + folderPath + "/scores.dat";
            settingsFilePath = Application.persistentDataPath + folderPath + "/settings.dat";
            unlockedItemsFilePath = Application.persistentDataPath + folderPath + "/unlockedItems.dat";
            gearFilePath = Application.persistentDataPath + folderPath + "/gear.dat";
            achievementFilePath = Application.persistentDataPath + folderPath + "/achievements.dat";
            adsFilePath = Application.persistentDataPath + folderPath + "/ads.dat";

            instance = this;
            // Defaults are assigned before loading, so every part whose file is missing still has
            // an object to work with.
            this.ScoreSavedData = new ScoreSavedData();
            this.SettingsSavedData = new SettingsSavedData();
            this.UnlockedItemsSavedData = new UnlockedItemsSavedData();
            this.AchievementsSavedData = new AchievementCenterSavedData();
            this.AdSavedData = new AdsSavedData();

            loadAllSavedData();
        }
        else {
            // A duplicate removes its whole GameObject, so the first controller and its loaded
            // data stay in use.
            if (instance != this) {
                Destroy(this.gameObject);
            }
        }
    }

    string getFolderPath() {
        if (isDevelopmentVersion) {
            // Example: isDevelopmentVersion true with idDevelopmentVersion 3 gives
            // /SavedData/DevelopmentBuild_3.
            return "/SavedData/DevelopmentBuild_" + idDevelopmentVersion;
        }
        return "/SavedData";
    }

    /// <summary>
    /// Unlocked items must load before gear. loadGearSavedData adds its default weapon and skin to
    /// the unlocked list and then saves that list, so loading gear first would overwrite the
    /// unlocked-items file with a fresh list holding only those defaults.
    /// </summary>
    void loadAllSavedData() {
        loadScoreSavedData();
        loadSettingsSavedData();
        loadUnlockedItemsSavedData();
        loadGearSavedData();
        loadAchievementsSavedData();
        loadAdsSavedData();
    }

    /// <summary>
    /// A missing file leaves the default object in place. If the file names a type the binder
    /// refuses, Deserialize throws.
    /// </summary>
    void loadScoreSavedData() {
        if (File.Exists(scoreFilePath)) {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new SavedDataBinder();
            // An exception from Deserialize stops the rest of Awake; the stream is closed either way.
            using (FileStream file = new FileStream(scoreFilePath, FileMode.Open)) {
                this.scoreSavedData = (ScoreSavedData)bf.Deserialize(file);
            }
        }
    }

    void loadSettingsSavedData() {
        if (File.Exists(settingsFilePath)) {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new SavedDataBinder();
            using (FileStream file = new FileStream(settingsFilePath, FileMode.Open)) {
                this.SettingsSavedData = (SettingsSavedData)bf.Deserialize(file);
            }
        }
    }

    void loadUnlockedItemsSavedData() {
        if (File.Exists(unlockedItemsFilePath)) {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new SavedDataBinder();
            using (FileStream file = new FileStream(unlockedItemsFilePath, FileMode.Open)) {
                this.UnlockedItemsSavedData = (UnlockedItemsSavedData)bf.Deserialize(file);
            }
        }
    }

    void loadGearSavedData() {
        if (File.Exists(gearFilePath)) {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new SavedDataBinder();
            using (FileStream file = new FileStream(gearFilePath, FileMode.Open)) {
                this.GearSavedData = (GearSavedData)bf.Deserialize(file);
            }
        }

        // An empty weapon ID, as on a first run or after a reset, falls back to the default. With
        // defaultEquippedGearWeaponItemID "x" the ID becomes "weapon_x" at level 1 and is added to
        // the unlocked weapons, which posts gearBought only if that ID was not already there.
        if(this.GearSavedData.EquippedGearWeaponItemID == null || this.GearSavedData.EquippedGearWeaponItemID == string.Empty) {
            this.GearSavedData.EquippedGearWeaponItemID = "weapon_" + this.GearSavedData.defaultEquippedGearWeaponItemID;
            this.GearSavedData.WeaponLevel = 1;
            UnlockedItemsSavedData.addUnlockedWeapon(this.GearSavedData.EquippedGearWeaponItemID);
        }

        // The skin gets the same fallback with the skin_ prefix; adding a skin posts no
        // notification.
        if (this.GearSavedData.EquippedGearSkinItemID == null || this.GearSavedData.EquippedGearSkinItemID == string.Empty) {
            this.GearSavedData.EquippedGearSkinItemID = "skin_" + this.GearSavedData.DefaultEquippedGearSkinItemID;
            UnlockedItemsSavedData.addUnlockedSkin(this.GearSavedData.EquippedGearSkinItemID);
        }

        // Both files are written on every load, so any filled-in defaults persist even when
        // nothing else changed.
        saveGearSavedData();
        saveUnlockedItemsSavedData();
    }

    void loadAchievementsSavedData() {
        if (File.Exists(achievementFilePath)) {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new SavedDataBinder();
            using (FileStream file = new FileStream(achievementFilePath, FileMode.Open)) {
                this.AchievementsSavedData = (AchievementCenterSavedData)bf.Deserialize(file);
            }
        }
    }

    void loadAdsSavedData() {
        if (File.Exists(adsFilePath)) {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new SavedDataBinder();
            using (FileStream file = new FileStream(adsFilePath, FileMode.Open)) {
                this.AdSavedData = (AdsSavedData)bf.Deserialize(file);
            }
        }
    }

    void saveAllSavedData() {
        saveScoreSavedData();
        saveSettingsSavedData();
        saveUnlockedItemsSavedData();
        saveGearSavedData();
        saveAchievementsSavedData();
        saveAdsSavedData();
    }

    /// <summary>
    /// File.Create truncates an existing file, so each save replaces the whole part; writing needs
    /// no binder.
    /// </summary>
    public void saveScoreSavedData() {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(scoreFilePath);
        bf.Serialize(file, this.scoreSavedData);
        file.Close();
    }

    public void saveSettingsSavedData() {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(settingsFilePath);
        bf.Serialize(file, this.settingsSavedData);
        file.Close();
    }

    public void saveUnlockedItemsSavedData() {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(unlockedItemsFilePath);
        bf.Serialize(file, this.UnlockedItemsSavedData);
        file.Close();
    }

    public void saveGearSavedData() {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(gearFilePath);
        bf.Serialize(file, this.GearSavedData);
        file.Close();
    }

    public void saveAchievementsSavedData() {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(achievementFilePath);
        bf.Serialize(file, this.AchievementsSavedData);
        file.Close();
    }

    public void saveAdsSavedData() {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(adsFilePath);
        bf.Serialize(file, this.AdSavedData);
        file.Close();
    }

    /// <summary>
    /// File.Delete does not throw when the file is absent, so these can run before anything has
    /// been saved.
    /// </summary>
    public void deleteScoreSavedData() {
        File.Delete(scoreFilePath);
    }

    public void deleteSettingsSavedData() {
        File.Delete(settingsFilePath);
    }

    public void deleteUnlockedItemsSavedData() {
        File.Delete(unlockedItemsFilePath);
    }

    public void deleteGearSavedData() {
        File.Delete(gearFilePath);
    }

    public void deleteAchievementsSavedData() {
        File.Delete(achievementFilePath);
    }

    public void deleteAdsSavedData() {
        File.Delete(adsFilePath);
    }

    /// <summary>
    /// Ads data is neither deleted nor replaced here, so it survives a reset and is reloaded from
    /// its file. The gear object is rebuilt from the old one to keep its default IDs.
    /// loadAllSavedData then re-equips and re-unlocks the default weapon and skin and writes the
    /// gear and unlocked-items files again.
    /// </summary>
    public void resetGame() {
        deleteScoreSavedData();
        deleteSettingsSavedData();
        deleteUnlockedItemsSavedData();
        deleteGearSavedData();
        deleteAchievementsSavedData();

        this.scoreSavedData = new ScoreSavedData();
        this.settingsSavedData = new SettingsSavedData();
        this.unlockedItemsSavedData = new UnlockedItemsSavedData();
        this.gearSavedData = new GearSavedData(this.gearSavedData);
        this.achievementsSavedData = new AchievementCenterSavedData();

        loadAllSavedData();
    }
}

// Only lets the saved data's own types and generic collections of them be read back.
class SavedDataBinder : SerializationBinder {

    /// <summary>
    /// Type.GetType returns null for a name it cannot resolve. That case and any type isAllowed
    /// refuses both throw SerializationException, which ends the read.
    /// </summary>
    public override Type BindToType(string assemblyName, string typeName) {
        Type type = Type.GetType(typeName + ", " + assemblyName);
        if (type != null && isAllowed(type)) {
            return type;
        }
        throw new SerializationException("Tipo no permitido en los datos guardados: " + typeName);
    }

    /// <summary>
    /// Checks run in order and recurse into array elements and generic arguments. Example:
    /// List&lt;int&gt; passes because it is in System.Collections.Generic in the core library and
    /// int is primitive; string[] passes through its element type. A generic type from that
    /// namespace with no arguments passes because the loop has nothing to check.
    /// </summary>
    static bool isAllowed(Type type) {
        if (type.Assembly == typeof(SavedDataBinder).Assembly) {
            return true;
        }
        // DateTime is listed by name because it is a struct, not a primitive, and AdsSavedData
        // stores one.
        if (type.IsPrimitive || type == typeof(string) || type == typeof(DateTime)) {
            return true;
        }
        if (type.IsArray) {
            return isAllowed(type.GetElementType());
        }
        if (type.Assembly == typeof(object).Assembly && type.Namespace == "System.Collections.Generic") {
            foreach (Type argument in type.GetGenericArguments()) {
                if (!isAllowed(argument)) {
                    return false;
                }
            }
            return true;
        }
        return false;
    }
}
