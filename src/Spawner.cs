/*
 * Spawns pooled enemies around the player on a timer, tracks them until they die, and reports when
 * a spawn limit is reached. Awake keeps the inspector difficulty values, and setStage rebuilds the
 * live values from them for a stage number. Start runs resetData, which turns spawning on after
 * initialDelay. FixedUpdate then spawns batches through doSpawn, spawn, generateRandomPosition and
 * generateLoot, while EnemyDestroyed drops dead enemies from onScreenEnemys and counts kills. Once
 * checkEndConditions reports a limit, the spawner may disable itself, kill its enemies, schedule a
 * restart and post SpawnerObjectiveComplete.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Reflection;
//Script para spawnea enemigos dependiendo de la ronda
[System.Serializable]
public class Spawner : MonoBehaviour
{
    /// <summary>
    /// Each member carries a SpawnPoolAttribute naming the pool entry its enemies come from.
    /// GetSpawnerPoolAttribute reads the first such attribute by member name, so every new member
    /// needs one.
    /// </summary>
    [System.Serializable]
    public enum SpawnerType
    {
        /// <summary>
        /// None uses the string constructor, so its attribute has IsPoolable false. spawn checks
        /// for None before it reads the attribute.
        /// </summary>
        [SpawnPoolAttribute((string) null)]
        None,
        [SpawnPoolAttribute(PoolableEnum.ThreatTracker)]
        EnemyThreatTracker,
        [SpawnPoolAttribute(PoolableEnum.ShellTracker)]
        EnemyShellTracker,
        [SpawnPoolAttribute(PoolableEnum.KamiTracker)]
        EnemyKamiTracker,
        [SpawnPoolAttribute(PoolableEnum.PointerEnemy)]
        EnemyPointer,
        [SpawnPoolAttribute(PoolableEnum.CubeBoss)]
        BossCube,
        [SpawnPoolAttribute(PoolableEnum.DataGunEnemy)]
        EnemyDataGun,
        [SpawnPoolAttribute(PoolableEnum.MovementTracker)]
        EnemyMovementTracker,
        [SpawnPoolAttribute(PoolableEnum.MachineGunBoss)]
        BossMachineGun,
        [SpawnPoolAttribute(PoolableEnum.ShieldTracker)]
        EnemyShieldTracker,
        [SpawnPoolAttribute(PoolableEnum.CheatTracker)]
        EnemyCheatTracker,
        [SpawnPoolAttribute(PoolableEnum.StealthTracker)]
        EnemyStealthTracker,
        [SpawnPoolAttribute(PoolableEnum.StealthMine)]
        EnemyStealthMine,
        [SpawnPoolAttribute(PoolableEnum.StealthStation)]
        EnemyStealthStation,
        [SpawnPoolAttribute(PoolableEnum.TrickyCheaterBoss)]
        BossTrickyCheater,
        [SpawnPoolAttribute(PoolableEnum.LaserTracker)]
        EnemyLaserTracker,
        [SpawnPoolAttribute(PoolableEnum.DualLaserOrbit)]
        EnemyDualLaserOrbit,
        [SpawnPoolAttribute(PoolableEnum.CristalLaserAmplifier)]
        EnemyCristalLaserAmplifier,
        [SpawnPoolAttribute(PoolableEnum.CristalLaserShooter)]
        EnemyCristalLaserShooter,
        [SpawnPoolAttribute(PoolableEnum.RamielBoss)]
        BossRamiel,
        [SpawnPoolAttribute(PoolableEnum.CameraTracker)]
        EnemyCameraTracker,
        [SpawnPoolAttribute(PoolableEnum.CameraBoxSpawner)]
        EnemyCameraBoxSpawner,
        [SpawnPoolAttribute(PoolableEnum.CameraSnake)]
        EnemyCameraSnake
    }

    /// <summary>
    /// Gates all of FixedUpdate. enableWithDelay and resetDataToReenable set it; resetData, disable
    /// and a reached objective clear it.
    /// </summary>
    [HideInInspector]
    public bool isEnabled;

    //Spawner Options
    public SpawnerType spawnerType;
    /// <summary>
    /// When true, generateLoot rolls only this spawner's own loot table and skips the stage's
    /// stageLoot.
    /// </summary>
    public bool ignoreStageLoot;
    public Loot[] loot;
    public int minMoneyGiven;
    public int maxMoneyGiven;
    /// <summary>
    /// Compared with &lt;= against Random.value, which lies in [0, 1], so a value of 1 rolls money
    /// for every spawn.
    /// </summary>
    public float moneyChance = 1f;
    /// <summary>
    /// Fractional money growth per stage after the first. With 0.5 at stage 3, a base minimum of 10
    /// becomes 10 + round(10 * 1.0) = 20.
    /// </summary>
    public float moneyIncrementPerLevel = 0.5f;
    /// <summary>
    /// When set, reaching the objective leaves spawning running but still posts the notification.
    /// Reading HasAnyObjective also clears reenable.
    /// </summary>
    public bool keepEnabledAfterObjective;
    public bool killAllEnemysOnDisable;
    public bool reenable;
    /// <summary>
    /// Seconds waited after the objective before resetDataToReenable restarts the counters.
    /// </summary>
    public float reenableTime;

    public bool hasFixedPosition;
    public Vector3 fixedPosition;
    /// <summary>
    /// Half-width of the square jitter on x and z around fixedPosition.
    /// </summary>
    public float fixedPositionDeviation;

    //Spawn Position
    public Vector2 minSpawnDistance = new Vector2(22,32);
    /// <summary>
    /// The x component is a distance along world x and the y component a distance along world z.
    /// minSpawnDistance uses the same layout.
    /// </summary>
    public Vector2 maxSpawnDistance = new Vector2(30, 40);
    /// <summary>
    /// Moves the arena walls at ±100 inward for the edge tests in generateRandomPosition.
    /// </summary>
    public float addWallDistance;
    /// <summary>
    /// When set, a batch shares one position and each enemy is offset by up to 1 unit on x and z.
    /// </summary>
    public bool spawnInGroup;
    /// <summary>
    /// Each axis picks a side independently, each at least the minimum distance away, so spawns
    /// fall in four rectangles diagonal to the player.
    /// </summary>
    public bool spawnAtCorners = true; //ignore distances but not edges

    public int maxPerRound; //0 si no tiene máximo -> total a spawnear
    public int maxEnemysSimultaneous = 1; //0 si no tiene máximo 
    public int minSpawnCount = 1; //Mínimo de enemigos que puede spawnear por spawn
    public int maxSpawnCount = 1; //Máximo de enemigos que puede spawnear por spawn
    public float spawnerDuration; //0 si spawneo continuo, > 0 si spawneo temporal
    public int killObjective; //0 si no hay, > 0 si hay adquirir un número de muertes para inhabilitar el enemigo.

    public float initialDelay;
    public float minDelayBetweenSpawns; //El tiempo mínimo que puede haber entre spawn y spawn. 
    public float maxDelayBetweenSpawns; //El tiempo máximo que puede haber entre spawn y spawn. 
    /// <summary>
    /// Extra wait used once, after the simultaneous cap frees a slot and before the next spawn.
    /// </summary>
    public float failCoolDown;

    /// <summary>
    /// These increments are multiplied by (stageNumber - 1) in setStage, so stage 1 uses the
    /// inspector values unchanged.
    /// </summary>
    public float lifeIncrement;
    public float maxEnemysOnScreenIncrement;
    public float delayBetweenSpawnsDecrease;
    public float failCoolDownDecrease;
    public float spawnCountMinIncrement;
    public float spawnCountIncrement;
    public int killObjectiveIncrement;

    //Private Fields
    private int enemyLifeIncrement;
    /// <summary>
    /// fixedTime at which spawnerDuration runs out.
    /// </summary>
    private float spawnerDeath; 
    /// <summary>
    /// fixedTime after which FixedUpdate acts again. 0 makes the first check immediate.
    /// </summary>
    private float nextSpawn;
    /// <summary>
    /// Set by addInitialEnemys so that resetData delays the first spawn.
    /// </summary>
    private bool isFirstSpawnDealyed;
    /// <summary>
    /// Set while the cap was full. The first free slot afterwards costs failCoolDown instead of
    /// spawning.
    /// </summary>
    private bool isNextSpawnDelayed;
    private int totalEnemysKilled;
    private int totalEnemysSpawned;
    /// <summary>
    /// The most recent sender handled by EnemyDestroyed.
    /// </summary>
    private EnemyController controller;
    private SpawnPoolAttribute spawnPoolAtt;
    /// <summary>
    /// Shared scratch vector. generateRandomPosition returns it directly and writes only x and z on
    /// its random paths, so y keeps the last value stored.
    /// </summary>
    private Vector3 auxVector;
    private GameObject auxEnemy;
    private GameObject auxObject;
    /// <summary>
    /// Latches the objective handling so it runs once per enable cycle. resetData and
    /// resetDataToReenable clear it.
    /// </summary>
    private bool conditionsAchieved;
    //don't count the deaths in the killAll method
    private bool ignoreDeaths;
    /// <summary>
    /// Base values captured in Awake. setStage restores them first so the per-stage increments
    /// never compound across stages.
    /// </summary>
    private int originalMaxEnemysSimultaneous;
    private float originalMinDelayBetweenSpawns;
    private float originalMaxDelayBetweenSpawns;
    private float originalFailCoolDown;
    private int originalMinSpawnCount;
    private int originalMaxSpawnCount;
    private int originalMinMoney;
    private int originalMaxMoney;
    private int originalKillObjective;

    /// <summary>
    /// Enemies that count against maxEnemysSimultaneous. spawn and addInitialEnemys add to it;
    /// EnemyDestroyed and killAllEnemysCoroutine remove from it.
    /// </summary>
    private List<EnemyController> onScreenEnemys;
    private Transform playerTransform;
    /// <summary>
    /// Set by setStage. generateLoot reads stageLoot from it unless ignoreStageLoot is set.
    /// </summary>
    private Stage stage;

    public bool IsEnabled
    {
        get
        {
            return isEnabled;
        }
        set
        {
            isEnabled = value;
        }
    }
    public int EnemysDeathTotal
    {
        get
        {
            return totalEnemysKilled;
        }
    }

    public int Level { get; set; }

    /// <summary>
    /// True only when some limit exists and the spawner will not restart. For example,
    /// killObjective 5 with reenable false gives true.
    /// </summary>
    public bool HasAnyObjective
    {
        get
        {
            // Reading this property clears reenable when keepEnabledAfterObjective is set. That
            // changes later behaviour in FixedUpdate as well.
            if (keepEnabledAfterObjective)
            {
                reenable = false;
            }
            return (this.maxPerRound > 0 || this.killObjective > 0 || this.spawnerDuration > 0.0f) && !reenable;
        }
    }

    public List<EnemyController> OnScreenEnemys
    {
        get
        {
            return onScreenEnemys;
        }
    }

    /// <summary>
    /// Runs before Start and setStage, so the snapshots hold the inspector values.
    /// </summary>
    void Awake()
    {
        // The name registered here matches the private EnemyDestroyed handler below.
        NotificationCenter.DefaultCenter.AddObserver(this, "EnemyDestroyed");
        onScreenEnemys = new List<EnemyController>();
        auxVector = new Vector3();

        originalMaxEnemysSimultaneous = maxEnemysSimultaneous;
        originalMinDelayBetweenSpawns = minDelayBetweenSpawns;
        originalMaxDelayBetweenSpawns = maxDelayBetweenSpawns;
        originalFailCoolDown = failCoolDown;
        originalMinSpawnCount = minSpawnCount;
        originalMaxSpawnCount = maxSpawnCount;
        originalMinMoney = minMoneyGiven;
        originalMaxMoney = maxMoneyGiven;
        originalKillObjective = killObjective;
    }

    void Start()
    {
        // Needs an object tagged Player to exist at Start. All random positions are offsets from
        // its transform.
        playerTransform = GameObject.FindGameObjectWithTag("Player").transform;
        this.gameObject.tag = "Spawner";
        this.resetData();
    }

    /// <summary>
    /// Brings the spawner to its starting state and schedules it to be enabled.
    /// </summary>
    private void resetData()
    {
        isEnabled = false;
        conditionsAchieved = false;
        ignoreDeaths = false;
        isNextSpawnDelayed = false;
        // Normally nextSpawn is 0, so the first spawn happens as soon as the spawner is enabled.
        // After addInitialEnemys the first spawn waits a random delay instead. The flag is then
        // cleared so this applies once.
        nextSpawn = isFirstSpawnDealyed ? Time.fixedTime + UnityEngine.Random.Range(minDelayBetweenSpawns, maxDelayBetweenSpawns) : 0;
        isFirstSpawnDealyed = false;
        totalEnemysKilled = 0;
        totalEnemysSpawned = 0;
        // Measured from now, so initialDelay counts against spawnerDuration. With duration 20 and
        // delay 5, spawning runs for about 15 seconds.
        spawnerDeath = Time.fixedTime + spawnerDuration;
        controller = null;
        // Caches the pool attribute that spawn uses.
        setSpawnerType(spawnerType);
        auxVector = Vector3.zero;
        auxEnemy = null;
        auxObject = null;
        // isEnabled becomes true only after initialDelay seconds.
        StartCoroutine(enableWithDelay(initialDelay));        
    }

    private void resetDifficultyToOriginal()
    {

        maxEnemysSimultaneous = originalMaxEnemysSimultaneous;
        minDelayBetweenSpawns = originalMinDelayBetweenSpawns;
        maxDelayBetweenSpawns = originalMaxDelayBetweenSpawns;
        failCoolDown = originalFailCoolDown;
        minSpawnCount = originalMinSpawnCount;
        maxSpawnCount = originalMaxSpawnCount;
        minMoneyGiven = originalMinMoney;
        maxMoneyGiven = originalMaxMoney;
        killObjective = originalKillObjective;
    }

    /// <summary>
    /// Runs only while enabled: it spawns when due, then checks the objective.
    /// </summary>
    void FixedUpdate()
    {
        if (isEnabled)
        {
            if (nextSpawn < Time.fixedTime)
            {
                // A cap of 0 means no cap. Example: with cap 3 and 3 alive at t=10, the else
                // branch sets the flag and rechecks at 10.4. If one enemy has died by then, the
                // flag clears and the spawn waits until 10.4 + failCoolDown.
                if (onScreenEnemys.Count < maxEnemysSimultaneous || maxEnemysSimultaneous == 0)
                {
                    if (!isNextSpawnDelayed)
                    {
                        doSpawn();
                        // The delay is drawn from the float range between the min and max delays,
                        // both ends included.
                        nextSpawn = Time.fixedTime + UnityEngine.Random.Range(minDelayBetweenSpawns, maxDelayBetweenSpawns);
                    }
                    else
                    {
                        isNextSpawnDelayed = false;
                        nextSpawn = Time.fixedTime + failCoolDown;
                    }
                }
                else
                {
                    isNextSpawnDelayed = true;
                    nextSpawn = Time.fixedTime + .4f;
                }
            }

            // checkEndConditions returns false once any limit is hit. conditionsAchieved stops
            // this block from running again until a reset.
            if (!conditionsAchieved && !checkEndConditions())
            {
                conditionsAchieved = true;
                if (!keepEnabledAfterObjective)
                {
                    IsEnabled = false;
                    if (killAllEnemysOnDisable)
                    {
                        killAllEnemys(true);
                    }
                    if (reenable)
                    {
                        StartCoroutine(reenableCorutine(reenableTime));
                    }
                }

                // Spawners that restart skip the notification, because their objective repeats.
                if (!reenable)
                {
                    NotificationCenter.DefaultCenter.PostNotification(this, "SpawnerObjectiveComplete");
                }
            }
        }

    }

    /// <summary>
    /// Takes over enemies already on screen so they count against the cap. It only delays the first
    /// spawn if called before Start runs resetData.
    /// </summary>
    public void addInitialEnemys(List<EnemyController> enemysAlreadyOnScreen)
    {
        onScreenEnemys.AddRange(enemysAlreadyOnScreen);
        isFirstSpawnDealyed = true;
    }

    /// <summary>
    /// With None the cached spawnPoolAtt is left as it was.
    /// </summary>
    public void setSpawnerType(SpawnerType type)
    {
        this.spawnerType = type;
        if (type != SpawnerType.None)
        {
            this.spawnPoolAtt = GetSpawnerPoolAttribute(spawnerType);
        }

    }

    /// <summary>
    /// Runs as a coroutine, so the removal finishes over later frames when waitBetweenDeaths is
    /// true.
    /// </summary>
    public void killAllEnemys(bool waitBetweenDeaths)
    {
        StartCoroutine(killAllEnemysCoroutine(waitBetweenDeaths));
    }

    /// <summary>
    /// Stops spawning and, if asked, removes all tracked enemies over later frames.
    /// </summary>
    public void disable(bool killAllEnemies)
    {
        IsEnabled = false;
        if (killAllEnemies)
        {
            killAllEnemys(true);
        }

    }

    /// <summary>
    /// Rebuilds the difficulty from the Awake snapshots for the given stage number.
    /// </summary>
    public void setStage(int stageNumber, Stage stage)
    {
        this.stage = stage;
        this.resetDifficultyToOriginal();
        // Example: increment 0.5 at stage 3 adds RoundToInt(0.5 * 2) = 1 to the cap.
        maxEnemysSimultaneous += Mathf.RoundToInt(maxEnemysOnScreenIncrement * (stageNumber - 1));
        minDelayBetweenSpawns -= delayBetweenSpawnsDecrease * (stageNumber - 1);
        maxDelayBetweenSpawns -= delayBetweenSpawnsDecrease * (stageNumber - 1);
        failCoolDown -= failCoolDownDecrease * (stageNumber - 1);
        minSpawnCount += Mathf.RoundToInt( spawnCountMinIncrement * (stageNumber - 1));
        maxSpawnCount += Mathf.RoundToInt(spawnCountIncrement * (stageNumber - 1));
        // Scales the restored base by itself. With base 10, increment 0.5 and stage 3: 10 +
        // round(10 * 1.0) = 20.
        minMoneyGiven += Mathf.RoundToInt(minMoneyGiven*(moneyIncrementPerLevel * (stageNumber - 1)));
        maxMoneyGiven += Mathf.RoundToInt(maxMoneyGiven * (moneyIncrementPerLevel * (stageNumber - 1)));
        killObjective += killObjectiveIncrement * (stageNumber - 1);
        // Passed to each enemy through setLifeIncrement when it spawns.
        enemyLifeIncrement = Mathf.RoundToInt(lifeIncrement * (stageNumber - 1));
    }

    /// <summary>
    /// Restarts the objective counters without clearing enemies still alive.
    /// </summary>
    private void resetDataToReenable()
    {
        totalEnemysKilled = 0;
        spawnerDeath = Time.fixedTime + spawnerDuration;
        // Survivors count toward maxPerRound. With maxPerRound 10 and 2 enemies alive at the
        // restart, 8 more spawn.
        totalEnemysSpawned = onScreenEnemys.Count;
        isEnabled = true;
        conditionsAchieved = false;
    }

    /// <summary>
    /// Returns true while no limit is reached. Only limits greater than 0 are checked: spawned
    /// count, kills, then time.
    /// </summary>
    private bool checkEndConditions()
    {
        if (maxPerRound > 0 && maxPerRound <= totalEnemysSpawned)
        {
            return false;
        }
        if (killObjective > 0 && totalEnemysKilled >= killObjective)
        {
            return false;
        }
        // spawnerDeath was set when counting started, so the time spent in initialDelay is
        // included.
        if (spawnerDuration > 0 && spawnerDeath <= Time.fixedTime)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Spawns a random count of enemies, between minSpawnCount and maxSpawnCount inclusive, in one
    /// batch.
    /// </summary>
    private void doSpawn()
    {
        // The int overload of Random.Range excludes its maximum, so +1 makes maxSpawnCount itself
        // reachable: with min 1 and max 3 this yields 1, 2 or 3.
        int randomSpawnCount = UnityEngine.Random.Range(minSpawnCount, maxSpawnCount + 1);
        if (!spawnInGroup)
        {
            // Each enemy gets its own independently drawn position.
            for (int i = 0; i < randomSpawnCount; i++)
            {
                spawn(generateRandomPosition());
            }
        }
        else
        {
            Vector3 position = generateRandomPosition();
            for (int i = 0; i < randomSpawnCount; i++)
            {
                // Keeps the shared y and jitters x and z within ±1.
                auxVector.Set(position.x + UnityEngine.Random.Range(-1f, 1f), position.y, position.z + UnityEngine.Random.Range(-1f, 1f));
                spawn(auxVector);
            }
        }
    }

    /// <summary>
    /// Takes an enemy from its pool, places it, registers it and gives it loot.
    /// </summary>
    private void spawn(Vector3 spawnPosition)
    {
        if (spawnerType != SpawnerType.None)
        {
            if (spawnPoolAtt.IsPoolable)
            {
                auxEnemy = PoolsController.getInstance().getFromPool(spawnPoolAtt.PEnum);
                auxEnemy.transform.position = spawnPosition;
                EnemyController enemy = auxEnemy.GetComponent<EnemyController>();
                // Falls back to a controller on a child object. The pooled enemy must have one
                // somewhere in its hierarchy.
                enemy = enemy != null ? enemy : auxEnemy.GetComponentInChildren<EnemyController>();
                // The life increment is applied before onSpawn.
                enemy.setLifeIncrement(enemyLifeIncrement);
                enemy.onSpawn();
                onScreenEnemys.Add(enemy);
                NotificationCenter.DefaultCenter.PostNotification(this, "EnemyCreated");
            }
            else
            {
                Debug.LogError("intentando cargar enemigo sin prefab");
            }

            generateLoot(auxEnemy);
            // The spawn is counted here toward maxPerRound.
            totalEnemysSpawned++;
        }


    }

    /// <summary>
    /// Pulls each dropped item from its pool, deactivates it and parents it under the enemy's Loot
    /// child.
    /// </summary>
    private void generateLoot(GameObject enemy)
    {
        // Finds the enemy's Loot child to hold the dropped items.
        Transform enemysLoot = findLootObject(enemy.transform);
        if (loot != null && enemy != null)
        {
            for (int i = 0; i < loot.Length; i++)
            {
                // Each entry rolls independently. A probability of 0.25 drops the item in about
                // one spawn in four.
                if (UnityEngine.Random.value < loot[i].probability)
                {
                    auxObject = PoolsController.getInstance().getFromPool(loot[i].loot);
                    auxObject.SetActive(false);
                    auxObject.transform.SetParent(enemysLoot);
                }
            }

            if (!ignoreStageLoot)
            {
                for (int i = 0; i < stage.stageLoot.Length; i++)
                {
                    if (UnityEngine.Random.value < stage.stageLoot[i].probability)
                    {
                        auxObject = PoolsController.getInstance().getFromPool(stage.stageLoot[i].loot);
                        auxObject.SetActive(false);
                        auxObject.transform.SetParent(enemysLoot);
                    }
                }
            }

            if (UnityEngine.Random.value <= moneyChance)
            {
                // Both bounds are included, so min 20 and max 40 can give any value from 20 to 40.
                int moneyGiven = UnityEngine.Random.Range(minMoneyGiven,maxMoneyGiven+1);
                // Each entry of the returned array becomes one coin carrying that value. A null
                // result gives no coins.
                int[] moneyInMultiplesOf25 = Coin.getCoinsFromValue(moneyGiven);
                if (moneyInMultiplesOf25 != null)
                {
                    for (int i = 0; i < moneyInMultiplesOf25.Length; i++)
                    {
                        auxObject = PoolsController.instance.getFromPool(PoolableEnum.Coin);
                        Coin coinScript = auxObject.GetComponent<Coin>();
                        coinScript.value = moneyInMultiplesOf25[i];
                        // The coin scale grows with its value: 0.22 at value 1, up to 0.22 + 0.22
                        // * 24/25 = 0.4312 at value 25.
                        coinScript.centerRenderer.gameObject.transform.localScale = Vector3.one * 0.22f + Vector3.one * 0.22f * ((moneyInMultiplesOf25[i]-1f)/(25f));
                        coinScript.ParticlePickUp.startSize = 0.5f + coinScript.value / 50f;
                        // Coins are placed at this spawner's position, not at the enemy's.
                        auxObject.transform.position = this.transform.position;
                        auxObject.SetActive(false);
                        auxObject.transform.SetParent(enemysLoot);
                    }
                }
            }

        }


    }

    /// <summary>
    /// Depth-first search that returns the first descendant named Loot. A child's own name is
    /// checked before its subtree, and the result is null if none is found.
    /// </summary>
    private Transform findLootObject(Transform enemy)
    {
        for (int i = 0; i < enemy.childCount; i++)
        {
            if (enemy.GetChild(i).name == "Loot")
            {
                return enemy.GetChild(i);
            }

            if (enemy.GetChild(i).childCount > 0)
            {
                Transform loot = findLootObject(enemy.GetChild(i));
                if (loot != null)
                {
                    return loot;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Picks a spawn point from the player position, the distance settings and the ±100 walls, or
    /// near fixedPosition when hasFixedPosition is set.
    /// </summary>
    private Vector3 generateRandomPosition()
    {
        if (!hasFixedPosition)
        {

            if (spawnAtCorners)
            {
                //Si player esta a la izquierda de la pantalla
                if (playerTransform.position.x - maxSpawnDistance.x < -100f + addWallDistance)
                {
                    // Example: player x -80, max.x 30, addWallDistance 0. Then -110 < -100, so x
                    // is drawn between -58 and -50 (min.x 22), on the side away from the wall.
                    auxVector.x = UnityEngine.Random.Range(playerTransform.position.x + minSpawnDistance.x, playerTransform.position.x + maxSpawnDistance.x);
                }
                //Si player esta a la derecha de la pantalla
                else if (playerTransform.position.x + maxSpawnDistance.x > 100f - addWallDistance)
                {
                    auxVector.x = UnityEngine.Random.Range(playerTransform.position.x - minSpawnDistance.x, playerTransform.position.x - maxSpawnDistance.x);
                }
                else if (UnityEngine.Random.value > 0.5f)
                {
                    auxVector.x = UnityEngine.Random.Range(playerTransform.position.x + minSpawnDistance.x, playerTransform.position.x + maxSpawnDistance.x);
                }
                else
                {
                    auxVector.x = UnityEngine.Random.Range(playerTransform.position.x - minSpawnDistance.x, playerTransform.position.x - maxSpawnDistance.x);
                }


                //Si player esta al fondo de la pantalla
                if (playerTransform.position.z - maxSpawnDistance.y < -100f + addWallDistance)
                {
                    auxVector.z = UnityEngine.Random.Range(playerTransform.position.z + minSpawnDistance.y, playerTransform.position.z + maxSpawnDistance.y);
                }
                //Si player esta al frente de la pantalla
                else if (playerTransform.position.z + maxSpawnDistance.y > 100f - addWallDistance)
                {
                    auxVector.z = UnityEngine.Random.Range(playerTransform.position.z - minSpawnDistance.y, playerTransform.position.z - maxSpawnDistance.y);
                }
                else if (UnityEngine.Random.value > 0.5f)
                {
                    auxVector.z = UnityEngine.Random.Range(playerTransform.position.z + minSpawnDistance.y, playerTransform.position.z + maxSpawnDistance.y);
                }
                else
                {
                    auxVector.z = UnityEngine.Random.Range(playerTransform.position.z - minSpawnDistance.y, playerTransform.position.z - maxSpawnDistance.y);
                }

                return auxVector;
            }
            else
            {
                //Generamos posicion en x aleatoria
                auxVector.x = UnityEngine.Random.Range(playerTransform.position.x - maxSpawnDistance.x, playerTransform.position.x + maxSpawnDistance.x);
                //Chequeamos que no este sobre las paredes x (generar espejismo)
                if (auxVector.x <= -100f + addWallDistance || auxVector.x >= 100f - addWallDistance)
                {
                    // Reflects the point through the player. Example: player x 90, drawn x 110
                    // becomes 2 * 90 - 110 = 70.
                    auxVector.x = playerTransform.position.x * 2 - auxVector.x;
                }
                //Si la distancia en x respecto al player es menor a la distancia minima requerida para z
                if (Mathf.Abs(auxVector.x - playerTransform.position.x) < minSpawnDistance.x)
                {
                    // Places z outside the ellipse with semi-axes min.x and min.y around the
                    // player. Example with min (22,32): an x offset of 0 forces a z offset between
                    // 32 and max.y 40, and an x offset of 22 allows an offset from 0.
                    if (UnityEngine.Random.value > 0.5f)
                    {
                        if (minSpawnDistance.x != minSpawnDistance.y)
                        {
                            auxVector.z = UnityEngine.Random.Range(playerTransform.position.z + (minSpawnDistance.y) * Mathf.Sqrt(Mathf.Pow(minSpawnDistance.x, 2) - Mathf.Pow((auxVector.x - playerTransform.position.x), 2)) / minSpawnDistance.x, playerTransform.position.z + maxSpawnDistance.y);
                        }
                        else
                        {
                            // With equal axes the ellipse is a circle, and the circle formula is
                            // used.
                            auxVector.z = UnityEngine.Random.Range(playerTransform.position.z + Mathf.Sqrt(Mathf.Pow(minSpawnDistance.y, 2) - Mathf.Pow(Mathf.Abs(auxVector.x) - Mathf.Abs(playerTransform.position.x), 2)), playerTransform.position.z + maxSpawnDistance.y);
                        }
                    }
                    //z = cat-op
                    else
                    {
                        if (minSpawnDistance.x != minSpawnDistance.y)
                        {

                            auxVector.z = UnityEngine.Random.Range(playerTransform.position.z - minSpawnDistance.y * Mathf.Sqrt(Mathf.Pow(minSpawnDistance.x, 2) - Mathf.Pow((auxVector.x - playerTransform.position.x), 2)) / minSpawnDistance.x, playerTransform.position.z - maxSpawnDistance.y);
                        }
                        else
                        {
                            auxVector.z = UnityEngine.Random.Range(playerTransform.position.z - Mathf.Sqrt(Mathf.Pow(minSpawnDistance.y, 2) - Mathf.Pow(Mathf.Abs(auxVector.x) - Mathf.Abs(playerTransform.position.x), 2)), playerTransform.position.z - maxSpawnDistance.y);
                        }
                    }
                }
                //z = lquierda-derecha
                else
                {
                    // x is already far enough away, so z may fall anywhere within ±max.y.
                    auxVector.z = UnityEngine.Random.Range(playerTransform.position.z - maxSpawnDistance.y, playerTransform.position.z + maxSpawnDistance.y);
                }
                //Chequeamos que no se repita en el muro
                if (auxVector.z <= -100f + addWallDistance || auxVector.z >= 100f - addWallDistance)
                {
                    // Reflects z through the player, as done for x above.
                    auxVector.z = playerTransform.position.z * 2 - auxVector.z;
                }

                return auxVector;
            }
        }
        else
        {
            // The fixed point is jittered on x and z by up to fixedPositionDeviation; y stays
            // exact.
            auxVector.Set(fixedPosition.x + UnityEngine.Random.Range(-fixedPositionDeviation, fixedPositionDeviation),fixedPosition.y,fixedPosition.z + UnityEngine.Random.Range(-fixedPositionDeviation, fixedPositionDeviation));
            return auxVector;
        }
    }

    /// <summary>
    /// Handles EnemyDestroyed; the sender must be an EnemyController.
    /// </summary>
    private void EnemyDestroyed(NotificationCenter.Notification notification)
    {
        controller = (EnemyController)notification.sender;
        //No incluir muertes en eventos ajenos a los del spawner
        if (!ignoreDeaths && controller.type == this.spawnerType && onScreenEnemys.Contains(controller))
        {
            // Enemies flagged ignoreDeath are removed from the list but not counted toward
            // killObjective.
            if (!controller.ignoreDeath)
            {
                totalEnemysKilled++;
            }
            onScreenEnemys.Remove(controller);
        }
    }

    /// <summary>
    /// Started by resetData with initialDelay.
    /// </summary>
    private IEnumerator enableWithDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        isEnabled = true;
    }

    /// <summary>
    /// Marks each tracked enemy as not alive and drops it from the list, working backwards so
    /// removals do not shift indexes still to be visited. With waitBetweenDeaths it handles one
    /// enemy per frame.
    /// </summary>
    private IEnumerator killAllEnemysCoroutine(bool waitBetweenDeaths)
    {
        ignoreDeaths = true;
        //Lo uso al revés para no acomodar el vector porque elimino
        for (int i = onScreenEnemys.Count - 1; i >= 0; i--)
        {
            onScreenEnemys[i].Alive = false;
            onScreenEnemys.RemoveAt(i);
            if (waitBetweenDeaths)
            {
                yield return null;
            }
        }
        ignoreDeaths = false;
    }

    /// <summary>
    /// Started when the objective is reached with reenable set.
    /// </summary>
    private IEnumerator reenableCorutine(float time)
    {
        yield return new WaitForSeconds(time);
        resetDataToReenable();
    }

    /// <summary>
    /// Editor preview. Without a player reference it moves this object to the origin and uses it as
    /// the player. It then draws a 28 by 48 box and 1000 sample spawn points from the current
    /// settings.
    /// </summary>
    void OnDrawGizmosSelected()
    {

        if (playerTransform == null)
        {
            this.transform.position = Vector3.zero;
            playerTransform = this.transform;
        }
        Gizmos.color = Color.white;
        Vector3 size = new Vector3(28f, 0.5f, 48f);
        Gizmos.DrawWireCube(playerTransform.position, size);
        Gizmos.color = Color.red;
        for (int i = 0; i < 1000; i++)
        {
            Gizmos.DrawWireSphere(generateRandomPosition(), .4f);
        }
    }

    /// <summary>
    /// One pool entry with its independent drop chance, compared against Random.value in
    /// generateLoot.
    /// </summary>
    [System.Serializable]
    public class Loot
    {
        public PoolableEnum loot;
        public float probability;
    }

    /// <summary>
    /// Attached to SpawnerType members. Either a pool key (IsPoolable true) or a prefab path
    /// (IsPoolable false).
    /// </summary>
    [System.Serializable]
    public class SpawnPoolAttribute : System.Attribute
    {
        private bool isPoolable;

        public SpawnPoolAttribute(PoolableEnum pEnum)
        {
            PEnum = pEnum;
            isPoolable = true;
        }

        public SpawnPoolAttribute(string prefabRoute)
        {
            PrefabRoute = prefabRoute;
            isPoolable = false;
        }

        public PoolableEnum PEnum { get; private set; }

        public string PrefabRoute { get; private set; }

        public bool IsPoolable
        {
            get
            {
                return isPoolable;
            }
        }
    }

    /// <summary>
    /// Looks up the enum member by name through reflection and returns its first
    /// SpawnPoolAttribute.
    /// </summary>
    public static SpawnPoolAttribute GetSpawnerPoolAttribute(SpawnerType type)
    {

        Type generic = typeof(SpawnerType);
        MemberInfo[] memInfo = generic.GetMember(type.ToString());

        if (memInfo[0] != null)
        {
            return (SpawnPoolAttribute)memInfo[0].GetCustomAttributes(typeof(SpawnPoolAttribute), false)[0];
        }

        return null;
    }
}
