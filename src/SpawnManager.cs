using UnityEngine;
using System.Collections.Generic;

public class SpawnManager : MonoBehaviour {
    /// <summary>
    /// The level.
    /// </summary>
    private int level;
    /// <summary>
    /// The max spawner simultaneous.
    /// </summary>
    private int maxSpawnerSimultaneous;
    /// <summary>
    /// The replace spawners.
    /// </summary>
    private bool replaceSpawners;
    /// <summary>
    /// The keep spawners between levels.
    /// </summary>
    private bool keepSpawnersBetweenLevels;
    /// <summary>
    /// The spawn cool down.
    /// </summary>
    private float spawnCoolDown;
    /// <summary>
    /// The boss objective.
    /// </summary>
    private Spawner.SpawnerType bossObjective;
    /// <summary>
    /// The time objective.
    /// </summary>
    private float timeObjective;
    /// <summary>
    /// The enemy objective.
    /// </summary>
    private int enemyObjective;
    /// <summary>
    /// The spawner objective.
    /// </summary>
	private int spawnerObjective;
    /// <summary>
    /// The spawner spawned.
    /// </summary>
	private int spawnerSpawned;
    /// <summary>
    /// The spawner killed.
    /// </summary>
    private int spawnerKilled;
    /// <summary>
    /// The enemys killed.
    /// </summary>
    private int enemysKilled;
    /// <summary>
    /// The death time.
    /// </summary>
    private float deathTime;
    /// <summary>
    /// Limit en cuanto a cuantos spawners diferentes pueden aparecer en un mismo nivell
    /// </summary>
    public int spawnerLimit = 20;
    /// <summary>
    /// The spawners boss info.
    /// </summary>
    private List<LevelReader.SpawnInfo> spawnersBossInfo;
    /// <summary>
    /// The spawners level info.
    /// </summary>
    private List<LevelReader.SpawnInfo> spawnersLevelInfo;
    /// <summary>
    /// The spawners random info.
    /// </summary>
    private List<LevelReader.SpawnInfo> spawnersRandomInfo;
    /// <summary>
    /// The aux spawner.
    /// </summary>
    private GameObject auxSpawner;

    /// <summary>
    /// The next spawn.
    /// </summary>
    private float nextSpawn;

    /// <summary>
    /// The persistent data.
    /// </summary>
    private PersistentData persistentData;

    /// <summary>
    /// Initial level load
    /// </summary>
    void Awake() {
        level = 0;
        NotificationCenter.DefaultCenter.AddObserver(this, "SpawnEnd");
        bossObjective = Spawner.SpawnerType.None;
        spawnersBossInfo = new List<LevelReader.SpawnInfo>(spawnerLimit);
        spawnersLevelInfo = new List<LevelReader.SpawnInfo>(spawnerLimit);
        spawnersRandomInfo = new List<LevelReader.SpawnInfo>(spawnerLimit);

        persistentData = GameObject.Find("PersistentData").GetComponent<PersistentData>();
    }

    void Start() {
        // The first level is started through finishLevel, which clears state and advances level
        // from 0 to 1.
        finishLevel();
    }

    // Update is called once per frame
    void Update() {
        checkRandomSpawners();
        checkEndConditions();
    }

    /// <summary>
    /// Checks the random spawners.
    /// </summary>
    private void checkRandomSpawners() {
        // Random spawns are paced by fixed time and the cooldown; the timer resets on every check
        // that passes, even when the cap blocks the spawn.
        if (Time.fixedTime >= nextSpawn &&
           spawnersRandomInfo.Count > 0) {
            // With replaceSpawners, the cap counts only live spawners (spawned minus killed);
            // otherwise it counts every spawner made this level, so killed ones are not replaced.
            if ((replaceSpawners && (spawnerSpawned - spawnerKilled) < maxSpawnerSimultaneous) ||
               spawnerSpawned < maxSpawnerSimultaneous) {
                spawnSpawner(spawnersRandomInfo[Random.Range(0, spawnersRandomInfo.Count)]);
            }
            nextSpawn = Time.fixedTime + spawnCoolDown;
        }
    }

    /// <summary>
    /// Finishs the level.
    /// </summary>
    private void finishLevel() {
        spawnersBossInfo.Clear();
        spawnersLevelInfo.Clear();
        spawnersRandomInfo.Clear();
        spawnerSpawned = 0;
        spawnerKilled = 0;
        enemysKilled = 0;
        deathTime = 0;
        // nextSpawn at zero lets the first random spawn happen at once in the new level.
        nextSpawn = 0;        
        // Matamos todos los spawners
        if (!keepSpawnersBetweenLevels) {
            Poolable[] poolables = GetComponentsInChildren<Poolable>();
            for (int i = 0; i < poolables.Length; i++) {
                PoolsController.getInstance().putIntoPool(poolables[i]);
            }
        }
        // The level number advances before initLevel, so readData loads the next level's data.
        level++;
        NotificationCenter.DefaultCenter.PostNotification(this, "levelChanged");
        initLevel(level);
    }

    /// <summary>
    /// Inits the level.
    /// </summary>
    /// <param name="level">Level.</param>
    private void initLevel(int level) {        
        readData(level);
        // A time objective of zero or less means the level has no time limit; checkEndConditions
        // then never ends it.
        if (timeObjective > 0f) {
            deathTime = Time.fixedTime + timeObjective;
        }
        // Creamos los spawners
        if (spawnersBossInfo.Count > 0) {
            // Only one boss entry is picked at random, however many boss entries the level lists.
            spawnSpawner(spawnersBossInfo[Random.Range(0, spawnersBossInfo.Count)]);//creamos el primer spawner obligatorio            
        }
        foreach (LevelReader.SpawnInfo s in spawnersLevelInfo) {
            spawnSpawner(s);
        }
        // The boss and level spawners count toward the cap, so random spawns fill only the
        // remaining places.
        if (spawnerSpawned < maxSpawnerSimultaneous) {
            checkRandomSpawners();
        }
    }

    /// <summary>
    /// Checks the end conditions.
    /// </summary>
    private void checkEndConditions() {
        if (timeObjective > 0f &&
           Time.fixedTime > deathTime) {
            finishLevel();
        }
    }

    /// <summary>
    /// Spawns the spawner.
    /// </summary>
    /// <param name="info">Info.</param>
    private void spawnSpawner(LevelReader.SpawnInfo info) {
        auxSpawner = PoolsController.getInstance().getFromPool(PoolableEnum.Spawner);        
        auxSpawner.transform.SetParent(transform);
        Spawner spawner = auxSpawner.GetComponent<Spawner>();
        spawner.setSpawnerType(info.SpawnerType);
        spawner.hasFixedPosition = info.HasFixedPosition;
        spawner.maxEnemysSimultaneous = info.MaxEnemysSimultaneous;
        spawner.minDelayBetweenSpawns = info.MinDelayBetweenSpawns;
        spawner.maxDelayBetweenSpawns = info.MaxDelayBetweenSpawns;
        spawner.minSpawnCount = info.MinSpawnCount;
        spawner.maxSpawnCount = info.MaxSpawnCount;
        spawner.failCoolDown = info.FailCoolDown;
        spawner.maxPerRound = info.MaxPerRound;
        spawner.spawnerDuration = info.SpawnerDuration;
        spawner.killObjective = info.KillObjective;
        spawner.Level = level;
        spawner.isEnabled = true;
        spawnerSpawned++;
    }

    /// <summary>
    /// Reads the data.
    /// </summary>
    /// <param name="level">Level.</param>
    private void readData(int level) {
        LevelReader.LevelInfoList.LevelInfo data = persistentData.getLevel(level);
        maxSpawnerSimultaneous = data.MaxSpawners;
        replaceSpawners = data.ReplaceSpawners;
        keepSpawnersBetweenLevels = data.KeepSpawners;
        spawnCoolDown = data.SpawnCoolDown;
        bossObjective = data.BossObjective;
        timeObjective = data.TimeObjective;
        enemyObjective = data.EnemyObjective;
        spawnerObjective = data.SpawnerObjective;
        // Procesamos los spawners
        LevelReader.SpawnInfo info;
        for (int i = 0; i < data.Spawners.Count; i++) {
            info = data.Spawners[i];
            // Each entry goes to exactly one list: boss, fixed level spawner, or the random pool.
            if (!info.IsBoss) { //Los que no son boss se tienen que spawnear aleatoriamente
                if (info.IsLevelSpawner) {
                    spawnersLevelInfo.Add(info);
                } else {
                    spawnersRandomInfo.Add(info);
                }
            } else {
                spawnersBossInfo.Add(info);
            }
        }
    }

    /// <summary>
    /// Spawns the end.
    /// </summary>
    /// <param name="notification">Notification.</param>
    private void SpawnEnd(NotificationCenter.Notification notification) {
        spawnerKilled++;
        // The sender is cast to Spawner, so any other sender of SpawnEnd throws here.
        enemysKilled += ((Spawner)notification.sender).EnemysDeathTotal;
        bool terminado = false;
        if (bossObjective != Spawner.SpawnerType.None &&
           ((Spawner)notification.sender).spawnerType == bossObjective) { // El spawner jefe ha terminado (se acaba el nivel)
            terminado = true;
        }
        if (spawnerObjective > 0 &&
           spawnerKilled >= spawnerObjective) { //El objetivo es matar un cierto numero de spawners (se acaba el nivel)
            terminado = true;
        }
        if (enemyObjective > 0 &&
           enemysKilled >= enemyObjective) { //Hemos matado el numero de enemigos objetivo (se acaba el nivel)
            terminado = true;
        }
        // The finished spawner returns to the pool before finishLevel, so the pool sweep does not
        // see it again.
        PoolsController.getInstance().putIntoPool(notification.sender.GetComponent<Poolable>());
        if (terminado) {
            finishLevel();
        } else {
            checkEndConditions();
        }
    }
}
