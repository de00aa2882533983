/*
 * Singleton that owns the mission list and the player statistics that missions are measured
 * against. In Awake it survives scene loads and subscribes to game notifications. Callbacks of the
 * same names then update kill counts, discovered enemy types, games played and finished, and the
 * highest level reached in the shared AchievementCenterSavedData. Start takes that data object
 * from SavedDataController, applies saved state to each child Achievement, then runs
 * updateAndSave, which checks progress and unlocks, saves and posts AchievementsUpdated.
 * Achievements call back into checkAchievementUnlocked and saveData when a level is completed.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class AchievementCenterController : MonoBehaviour {

    /// <summary>
    /// Set by the first controller to wake; later copies re-subscribe this instance and destroy
    /// their own object.
    /// </summary>
    public static AchievementCenterController instance;

    /// <summary>
    /// Stays null until Start; the statistics properties read through it, and saveData does nothing
    /// while it is null.
    /// </summary>
    private AchievementCenterSavedData achievementsSavedData;
    private List<Achievement> achievementList;
    /// <summary>
    /// Holds per-game kill counts; they are recreated on GameStarted and cleared on each scene
    /// load, unlike the lifetime EnemiesKilled totals.
    /// </summary>
    private Dictionary<Spawner.SpawnerType, int> enemiesKilledThisGame;

    public Dictionary<Spawner.SpawnerType, int> EnemiesKilled {
        get { return achievementsSavedData.EnemiesKilled; }
        set { achievementsSavedData.EnemiesKilled = value; }
    }

    public List<Spawner.SpawnerType> EnemiesDiscovered {
        get { return achievementsSavedData.EnemiesDiscovered; }
        set { achievementsSavedData.EnemiesDiscovered = value; }
    }

    public List<Achievement> AchievementList {
        get { return achievementList; }
        private set { achievementList = value; }
    }

    public Dictionary<Spawner.SpawnerType, int> EnemiesKilledThisGame {
        get { return enemiesKilledThisGame; }
        set { enemiesKilledThisGame = value; }
    }

    public int GamesPlayed {
        get { return achievementsSavedData.GamesPlayed; }
        set { achievementsSavedData.GamesPlayed = value; }
    }

    public int GamesFinished {
        get { return achievementsSavedData.GamesFinished; }
        set { achievementsSavedData.GamesFinished = value; }
    }

    public int MaxLevelReached {
        get { return achievementsSavedData.MaxLevelReached; }
        set { achievementsSavedData.MaxLevelReached = value; }
    }

    private void Awake() {
        if (instance == null) {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
            NotificationCenter.DefaultCenter.AddObserver(this, "EnemyDestroyed");
            NotificationCenter.DefaultCenter.AddObserver(this, "GameStarted");
            NotificationCenter.DefaultCenter.AddObserver(this, "SpawnerTypeEnabled");
            NotificationCenter.DefaultCenter.AddObserver(this, "gameOver");
            NotificationCenter.DefaultCenter.AddObserver(this, "gameExit");
            NotificationCenter.DefaultCenter.AddObserver(this, "GameFinished");
            NotificationCenter.DefaultCenter.AddObserver(this, "gearBought");
            NotificationCenter.DefaultCenter.AddObserver(this, "gearUpgraded");
        } else if (instance != this.gameObject) {
            NotificationCenter.DefaultCenter.AddObserver(instance, "EnemyDestroyed");
            NotificationCenter.DefaultCenter.AddObserver(instance, "GameStarted");
            NotificationCenter.DefaultCenter.AddObserver(instance, "SpawnerTypeEnabled");
            NotificationCenter.DefaultCenter.AddObserver(instance, "gameOver");
            NotificationCenter.DefaultCenter.AddObserver(instance, "gameExit");
            NotificationCenter.DefaultCenter.AddObserver(instance, "GameFinished");
            NotificationCenter.DefaultCenter.AddObserver(instance, "gearBought");
            NotificationCenter.DefaultCenter.AddObserver(instance, "gearUpgraded");
            Destroy(this.gameObject);
        }
    }

    // Use this for initialization
    private void Start () {
        // Start runs after the children's Awake, so each Achievement already holds its controller
        // and initial state when saved data is applied.
        achievementsSavedData = SavedDataController.instance.AchievementsSavedData;
        loadAchievementList();
	}

    /// <summary>
    /// This object persists across scenes, so listeners in a newly loaded scene are sent
    /// AchievementListLoaded again once data exists.
    /// </summary>
    void OnLevelWasLoaded() {
        if (achievementsSavedData != null) {
            NotificationCenter.DefaultCenter.PostNotification(this, "AchievementListLoaded");
        }

        if (EnemiesKilledThisGame != null) {
            enemiesKilledThisGame.Clear();
        }
    }

    /** Carga los logros que cuelgan del GameObject*/
    void loadAchievementList() {
        AchievementList = new List<Achievement>();
        for (int i = 0; i < transform.childCount; i++) {
            // Index i of AchievementList follows child order; a child without an Achievement
            // component adds null.
            AchievementList.Add(transform.GetChild(i).GetComponent<Achievement>());
            if (achievementsSavedData.Achievements != null) {
                for (int j = 0; j < achievementsSavedData.Achievements.Count; j++) {
                    // Saved entries are matched by id and the first match wins; inactive children
                    // keep their inspector values.
                    if (AchievementList[i].id == achievementsSavedData.Achievements[j].AchievementID
                        && achievementList[i].gameObject.activeSelf) {
                        achievementList[i].loadAchievementData(achievementsSavedData.Achievements[j]);
                        break;
                    }
                }
            }
        }

        // Running updateAndSave right after loading lets statistics gathered since the last save
        // complete or unlock missions before listeners are told the list is ready.
        updateAndSave();

        NotificationCenter.DefaultCenter.PostNotification(this, "AchievementListLoaded");
    }

    /** Guarda los datos en el gestor de datos guardados*/
    public void saveData() {
        if (achievementsSavedData != null) {
            // The saved list is rebuilt from scratch in child order, so a saved entry whose id
            // matches no child is not written back.
            achievementsSavedData.Achievements = new List<AchievementSavedData>();
            for (int i = 0; i < AchievementList.Count; i++) {
                achievementsSavedData.Achievements.Add(achievementList[i].saveAchievementData());
            }
            SavedDataController.instance.saveAchievementsSavedData();
        }
    }

    /** Comprueba los logros en progreso por si se han completado y los cambia de nivel si es preciso. 
     * También comprueba los logros desbloqueados*/
    public void updateAchievements() {
        Achievement achievement;
        List<Achievement> achievementsLocked = new List<Achievement>();
        if (AchievementList != null) {
            for (int i = 0; i < AchievementList.Count; i++) {
                achievement = AchievementList[i];
                // Only InProgress missions are checked here; Completed ones wait for
                // completeAchievement, and Finished ones are skipped.
                if (achievement.State == Achievement.AchievementState.InProgress) {
                    if (achievement.checkAchievementComplete()) {
                        //Lo seteamos a mayor o igual para evitar años de logica comprobando las posibles situaciones
                        achievement.CurrentProgress = achievement.levelObjectives[achievement.CurrentLevel];
                    }
                   
                } else if (achievement.State == Achievement.AchievementState.Locked) {
                    achievementsLocked.Add(achievement);
                }
            }
        }
        // Only missions that were Locked when this pass began are offered for unlocking.
        checkAchievementUnlocked(achievementsLocked);
    }


    /** Retorna true si ha desbloqueado algun logro */
    public bool checkAchievementUnlocked() {
        Achievement currentAchievement;
        bool unlockedAchievement = false;
        // Works like the list overload below, but scans every achievement;
        // Achievement.completeAchievement uses this version.
        for (int i = 0; i < AchievementList.Count; i++) {
            currentAchievement = achievementList[i];
            if (currentAchievement.State == Achievement.AchievementState.Locked
                && currentAchievement.checkUnlockConditions()) {
                // A newly unlocked mission starts from zero, and checkAchievementComplete
                // recomputes its progress, so a statistic already past the first target completes
                // it at once.
                currentAchievement.State = Achievement.AchievementState.InProgress;
                currentAchievement.CurrentProgress = 0;
                currentAchievement.checkAchievementComplete();
                unlockedAchievement = true;
            }
        }

        if (unlockedAchievement) {
            // One popup is posted per call, however many missions unlocked.
            PopUpNotificationController.instance.postNotification("New missions unlocked!");
        }

        return unlockedAchievement;
    }

    /** Retorna true si ha desbloqueado algun logro */
    public bool checkAchievementUnlocked(List<Achievement> listToCheck) {
        Achievement currentAchievement;
        bool unlockedAchievement = false;
        for (int i = 0; i < listToCheck.Count; i++) {
            currentAchievement = listToCheck[i];
            if (currentAchievement.State == Achievement.AchievementState.Locked
                && currentAchievement.checkUnlockConditions()) {
                currentAchievement.State = Achievement.AchievementState.InProgress;
                currentAchievement.CurrentProgress = 0;
                currentAchievement.checkAchievementComplete();
                unlockedAchievement = true;
            }
        }

        if (unlockedAchievement) {
            PopUpNotificationController.instance.postNotification("New missions unlocked!");
        }

        return unlockedAchievement;
    }

    /** Devuelve si hay algun logro con el nuevo icono en activo*/
    public bool newAchievementsPending() {
        for (int i = 0; i < achievementList.Count; i++) {
            // Only InProgress and Completed missions count; Locked and Finished ones are ignored
            // even when flagged as new.
            if (achievementList[i].State == Achievement.AchievementState.InProgress || achievementList[i].State == Achievement.AchievementState.Completed) {
                if (achievementList[i].NewAchievement) {
                    return true;
                }
            }
        }
        return false;
    }

    /** Actualiza los logros y los guarda*/
    private void updateAndSave() {
        // Completion and unlocking are settled before saving, and AchievementsUpdated is posted
        // last so listeners see the saved state.
        updateAchievements();
        saveData();
        NotificationCenter.DefaultCenter.PostNotification(this, "AchievementsUpdated");
    }

    /** Devuelve el logro con la id indicada o null si no lo encuentra */
    public Achievement getAchievement(string id) {
        // Linear search with string equality that returns the first child whose id matches, and
        // null if the list was never loaded.
        if (achievementList != null) {
            for (int i = 0; i < achievementList.Count; i++) {
                if (achievementList[i].id.Equals(id)) {
                    return achievementList[i];
                }
            }
            return null;
        } else {
            return null;
        }
    }

    #region NotificationCallbacks
    //Desde que mata a un enemigo
    private void EnemyDestroyed(NotificationCenter.Notification note) {
        //Guardamos en valor de la muerte
        if (!EnemiesKilled.ContainsKey(((EnemyController)note.sender).type)) {
            // The sender is cast to EnemyController, so the post must come from one; missing keys
            // are seeded with 0 before both tallies increment, and the per-game dictionary must
            // already exist from GameStarted.
            EnemiesKilled.Add(((EnemyController)note.sender).type, 0);
        }
        if (!EnemiesKilledThisGame.ContainsKey(((EnemyController)note.sender).type)) {
            EnemiesKilledThisGame.Add(((EnemyController)note.sender).type, 0);
        }
        EnemiesKilled[((EnemyController)note.sender).type]++;
        EnemiesKilledThisGame[((EnemyController)note.sender).type]++;
    }
    //Desde que activan un nuevo tipo de enemigo
    private void SpawnerTypeEnabled(NotificationCenter.Notification note) {
        // Each spawner type is stored once; AchievementConditionDiscoverEnemy checks this list.
        if (!EnemiesDiscovered.Contains(((Spawner)note.sender).spawnerType)) {
            EnemiesDiscovered.Add(((Spawner)note.sender).spawnerType);
        }
    }

    //Desde Game, al empezar la partida
    private void GameStarted() {
        // A fresh dictionary per game means kill missions see only this game's kills.
        enemiesKilledThisGame = new Dictionary<Spawner.SpawnerType, int>();
    }
 
    //Desde que muere
    private void gameOver() {
        //Guardamos en valor de victorias y derrotas
        //Comprobamos que lleva al menos 20 segundos la partida
        //evitar siglos iniciando y saliendo de la partida
        if (GameInfoController.instance.TimePlayed > 20f) {
            // Example: a game ending after 15 seconds of play is not counted, while one ending
            // after 25 seconds is; victory and exit also pass through here.
            GamesPlayed++;
        }
        // Only ever raises the stored maximum; ReachLevelAchievement reads it.
        if (GameInfoController.instance.level > achievementsSavedData.MaxLevelReached) {
            achievementsSavedData.MaxLevelReached = GameInfoController.instance.level;
        }

    }

    //Desde que gana
    private void GameFinished() {
        //Guardamos en valor de victorias
        achievementsSavedData.GamesFinished++;

        //Compartimos logica con gameover
        gameOver();
    }

    //Desde que sale
    private void gameExit() {
        //Solo compartimos logica con gameover
        gameOver();
    }

    //Desde que compra un gear
    private void gearBought() {
        // Gear purchases and upgrades feed BuyGearAchievement and UpgradeGearAchievement, so
        // missions are re-evaluated and saved immediately.
        updateAndSave();
    }

    //Desde que mejora un gear
    private void gearUpgraded() {
        updateAndSave();
    }
    #endregion


}
