using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/** @file RamielController.cs
    @date 7/08/2016 
    @brief This file contains the RamielController class. */

/** @brief This class manages Ramiel behaviour.
    @see EnemyController/.cs Enemies base class
*/
public class RamielController : EnemyController
{

    /*! @brief Maximum idle state repeats until attack.*/
	[Range(1, 12)] public int maxIdleStateRepeats;
    /*! @brief MiniLaser minion default live.*/
	public int minionInitLife;
    /*! @brief MiniLaser minion max simultaneous live.*/
	public int maxMinionsAlive;
    /*! @brief Dual lasers initial life.*/
	public int dualLasersLife;
    /*! @brief Dual lasers max simultaneous live.*/
	public int maxDualLasersAlive;
    /*! @brief Center shield open time.*/
	public float shieldOpenTime;
    /*! @brief Random range time duration of Ramiel on idle state.*/
	public Vector2 waitIdleTime;
    /*! @brief Time of the hologram effect on idle state.*/
	public float hologramAppearTime;
    /*! @brief Shoot count of all miniLasers.*/
	public Vector2 miniLaserShootCount;
    /*! @brief MiniLaser minions sapwner.*/
	public Pool minionsPool;
    /*! @brief Ramiel's center shield.*/
	public Transform centerShield;
    /*! @brief Ramiel's miniLaser gun.*/
	public GameObject laserGuns;
	/*! @brief Ramiel's shape without laser shape.*/
	public SkinnedMeshRenderer exteriorShellIdle;
	/*! @brief Ramiel's shape with laser shape.*/
	public SkinnedMeshRenderer exteriorShellLaser;
    /*! @brief Animation curve for the material alpha.*/
	public AnimationCurve animationSmoothCruve;
    /*! @brief Damage effect when Ramiel gets a hit.*/
	public ParticleSystem damageParticle;
    /*! @brief Appear effect when ramiel comes in the scene.*/
	public ParticleSystem appearParticle;
    /*! @brief Effect when ramiel die.*/
	public ParticleSystem dieParticle;
    /*! @brief Availible loot droped by the miniLasers minions.*/
	public Spawner.Loot[] minionLoot;
    /*! @brief Availible loot droped by the lasers minions.*/
	public Spawner.Loot[] dualLaserLoot;
    /*! @brief Ramiel's laser bullets pool.*/
    public Pool laserPool;


    /*! @brief Ramiel's current state.*/
    [HideInInspector] public IRamielState currentState;
    /*! @brief Ramiel's idle state.*/
    [HideInInspector] public RamielStateIdle stateIdle;
    /*! @brief Ramiel's fat laser attack state.*/
    [HideInInspector] public RamielStateAttackFatLaser stateAttackFatLaser;
    /*! @brief Ramiel's miniLaser attack state.*/
    [HideInInspector] public RamielStateAttackMiniLasers stateAttackMiniLasers;
    /*! @brief Ramiel's dual laser attack state.*/
    [HideInInspector] public RamielStateAttackDualLasers stateAttackDualLasers;
    /*! @brief True whether Ramiel shield is open.*/
    [HideInInspector] public bool canBeDamaged;


    /*! @brief Caches the hit direction.*/
    private Vector3 hitDirection;
    /*! @brief True whether Ramiel's current state is finished.*/
    private bool currentStateFinished;
    /*! @brief Current idle state repeats number.*/
    int idleStateConsecutive;
    /*! @brief Current minions alive list.*/
    private List<LaserTrackerMinion> currentMinionsAlive;
    /*! @brief Caches the original shield size.*/
    private Vector3 originalCenterShieldSize;
    /*! @brief Material of the shield.*/
    private Material exteriorMaterial;
    /*! @brief Original alpha of the material the shield.*/
	private float originalExteriorAlpha;
    /*! @brief List of the laser points of the fat laser points shape.*/
    private List<LineRenderer> exteriorShellLaserPoints;
    /*! @brief Laser point in the middle of the circle of points.*/
    private LineRenderer exteriorShellLaserPointCenter;
    /*! @brief Collider laser point in the middle of the circle of points.*/
    private BoxCollider exteriorShellLaserPointCenterCollider;
    /*! @brief Particle system laser point in the middle of the circle of points.*/
    private ParticleSystem exteriorShellLaserPointCenterParticle;
    /*! @brief True whether Ramiel is changing from one shape to another.*/
    private bool isChangingShape;
    /*! @brief True whether Ramiel has visibility corutine running.*/
    private bool isInMaterialCorutine;
    /*! @brief List of miniLasers on the body.*/
    private List<Transform> laseGunList;
    /*! @brief List of pre shoot particles systems.*/
    private List<ParticleSystem> preShootParticles;
    /*! @brief Material of the miniLaser gun.*/
    private Material gunMaterial;
    /*! @brief Original alpha of the material the miniLaser gun.*/
	private float originalGunAlpha;
    /*! @brief True is miniLasers are being fired.*/
    private bool isFiringMiniLasers;
    /*! @brief Current dual lasers active.*/
    private float currentDualLaser;
    /*! @brief True whether Ramiel is looking at player.*/
    [HideInInspector] public bool lookAtPlayer;
    /*! @brief True whether Ramiel is chasing player.*/
    [HideInInspector] public bool doMove;
	/*! @brief How quick Ramiel rotates to look at player.*/
    private float lookSmooth;
    /*! @brief How quick Ramiel follows player.*/
    private float movementSmooth;
    /*! @brief Rigidbody component.*/
    private Rigidbody rigidBody;
    /*! @brief Cache the speed, used when Ramiel die.*/
    private Vector3 dieSpeed;

    [HideInInspector] public SoundFXController fxController;
    
    
    /*! @brief True whether Ramiel has visibility corutine running.*/
    public bool IsInMaterialCorutine {
        get { return isInMaterialCorutine; }
    }
    /*! @brief True whether Ramiel miniLasers are being fired.*/
    public bool IsFiringMiniLasers {
        get { return isFiringMiniLasers; }
    }
    /*! @brief True whether Ramiel is changing from one shape to another.*/
    public bool IsChagingShape
    {
        get { return isChangingShape; }
    }
    /*! @brief List of the laser points of the fat laser points shape.*/
    public List<LineRenderer> ExteriorShellLaserPoints
    {
        get { return exteriorShellLaserPoints; }
    }


    /// <summary>
    /// Runs the state machine and movement only while alive, so once die() clears alive no new
    /// state is chosen and velocity is no longer steered toward the player.
    /// </summary>
    private void FixedUpdate() {
        if(alive) {
            calculateIA();
            move();
        }
    }
    /*!
      @brief Init class properties.
      @see Start() in EnemyController/.cs
      @return void.
    */
    protected override void initStats() {
        // The base initialisation runs first so the fields it sets up exist before this class adds
        // the states and materials.
        base.initStats();
        
        // Every state gets this controller, so all states share one set of flags, shells and
        // materials.
        this.stateIdle = new RamielStateIdle(this);
        this.stateAttackFatLaser = new RamielStateAttackFatLaser(this);
        this.stateAttackMiniLasers = new RamielStateAttackMiniLasers(this);
        this.stateAttackDualLasers = new RamielStateAttackDualLasers(this);

        this.currentMinionsAlive = new List<LaserTrackerMinion>();
        // The scale read here is the full shield size that enableCenterShield grows to and
        // disableCenterShield shrinks from.
        this.originalCenterShieldSize = centerShield.localScale;
        this.skinedMeshRenderer = transform.FindChild("PhysicalParts").FindChild("Center").GetComponent<SkinnedMeshRenderer>();

        // A new material instance is shared by both shells, so one "_Alpha" value fades the idle
        // and the laser shapes together.
        this.exteriorMaterial = new Material(this.exteriorShellIdle.material);
        this.originalExteriorAlpha = this.exteriorMaterial.GetFloat("_Alpha");
        this.exteriorShellIdle.material = this.exteriorMaterial;
        this.exteriorShellLaser.material = this.exteriorMaterial;

        this.rigidBody = GetComponent<Rigidbody>();
        this.fxController = GetComponent<SoundFXController>();
    } /* void initStats() */


    /*!
      @brief Reset Ramiel stats.
      @see initStats()
      @see OnSpawn() in EnemyController/.cs
      @return void.
    */
    protected override void resetStats()
    {
        base.resetStats();
        
        // Called on each spawn from a pool, so every flag, list and visibility state set during
        // the previous run has to be reset here.
        this.alive = true;
        this.exteriorShellIdle.gameObject.SetActive(false);
        this.exteriorShellLaser.gameObject.SetActive(false);
        this.laserGuns.gameObject.SetActive(false);
        this.skinedMeshRenderer.enabled = false;
        this.currentStateFinished = false;
        this.idleStateConsecutive = 0;
        this.invencibilityTimer = 0f;
        this.canBeDamaged = true;
        // Minions from an earlier run must not count toward the shield or death checks of this
        // one.
        this.currentMinionsAlive.Clear();
        this.centerShield.gameObject.SetActive(false);
        this.laserGuns.SetActive(false);
        this.isChangingShape = false;
        this.currentDualLaser = 0f;
        this.lookAtPlayer = false;
        this.doMove = false;
        this.dieSpeed = Vector3.zero;

        // The exterior alpha goes back to full, while the guns start fully transparent until
        // makeGunsVisble fades them in.
        this.exteriorMaterial.SetFloat("_Alpha", this.originalExteriorAlpha);
        // This needs gunMaterial, which only exists after initMiniAttackLaser has run.
        this.gunMaterial.SetFloat("_Alpha", 0f);

        this.isFiringMiniLasers = false;
        this.isInMaterialCorutine = false;

        // Each run starts in idle; the 3 second appear animation ends before the 5 second delayed
        // first state starts.
        this.currentState = this.stateIdle;
        StartCoroutine(appearAnimationCorutine(3f));
        StartCoroutine(this.doStateWithDelay(5f, this.currentState));
        this.lookSmooth = 1.5f;
        this.movementSmooth = 6f;
    } /* void resetStats() */


    /*!
      @brief Calculates Ramiel's next state. 
      @return void.
    */
    protected override void calculateIA() { 
        // Calculates nex state
        if (currentStateFinished) {
            // The next state is picked only after doState has run every phase of the current one
            // to the end.
            currentState = calculateNextState();
            // currentStateFinished is set back to false at the start of doState, so only one state
            // runs per finish.
            StartCoroutine(doState(currentState));
        }
    } /* void calculateIA() */


    /*!
      @brief Moves and rotates Ramiel.
      @return void.
    */
    private void move() {
        if(doMove) {
            // The speed is constant at movementSmooth units per second toward the player, whatever
            // the distance.
            this.rigidBody.velocity = (IAGlobalController.getPlayerTransform().position - this.transform.position).normalized * movementSmooth;
        }

        if (lookAtPlayer)
            this.transform.rotation = Quaternion.Slerp(this.transform.rotation, Quaternion.LookRotation(this.transform.position - IAGlobalController.getPlayerTransform().position), lookSmooth * Time.fixedDeltaTime);
        // The centre mesh always turns toward the player, twice as fast as the body, even when
        // lookAtPlayer is off.
        this.skinedMeshRenderer.transform.rotation = Quaternion.Slerp(this.skinedMeshRenderer.transform.rotation, Quaternion.LookRotation(this.transform.position - IAGlobalController.getPlayerTransform().position), lookSmooth * 2f * Time.fixedDeltaTime);
    } /* void move() */


    /*!
      @brief Calculates Ramiel's next state.
      @return State next state.
    */
    private IRamielState calculateNextState() {
        float random;
        if (currentState is RamielStateIdle) {
            // This counts consecutive idle states; any attack resets it to zero.
            this.idleStateConsecutive++;

            // Once maxIdleStateRepeats idles have run in a row, an attack is forced: about 30% fat
            // laser, 30% mini lasers and 40% dual lasers.
            if (idleStateConsecutive >= maxIdleStateRepeats) {
                random = UnityEngine.Random.value;
                if (random > 0.7f)
                    return this.stateAttackFatLaser;
                else if (random > 0.4)
                    return this.stateAttackMiniLasers;
                else if (this.currentDualLaser < maxDualLasersAlive)
                    return this.stateAttackDualLasers;
                else {
                    if (UnityEngine.Random.value > 0.5f)
                        return this.stateAttackMiniLasers;
                    else
                        return this.stateAttackFatLaser;
                }
            }
            else {
                // Before the limit, idle repeats half the time; the other half uses the same
                // attack split with a 25% fat laser share.
                if (UnityEngine.Random.value > 0.5f)
                    return this.stateIdle;
                else {
                    random = UnityEngine.Random.value;
                    if (random > 0.75f)
                        return this.stateAttackFatLaser;
                    else if (random > 0.4)
                        return this.stateAttackMiniLasers;
                    else if (this.currentDualLaser < maxDualLasersAlive)
                        return this.stateAttackDualLasers;
                    else {
                        if (UnityEngine.Random.value > 0.5f)
                            return this.stateAttackMiniLasers;
                        else
                            return this.stateAttackFatLaser;
                    }
                }
            }

        }
        else {
            // Every attack is followed by idle, so two attacks never run back to back.
            this.idleStateConsecutive = 0;
            return this.stateIdle;
        }
    } /* State calculateNextState() */


    /*!
      @brief Receives damage from AmmoController.
      @param AmmoController ammoInfo.
      @see AmmoController/.cs
      @see doDamageGeneric()
      @return void.
    */
    protected override void doDamage(AmmoController ammoInfo) {
        // The bullet's original speed is used as the hit direction, which sets where minions are
        // sent and how the body is pushed on death.
        this.doDamageGeneric(ammoInfo.getTotalDamage(), ammoInfo.OriginalSpeed); 
    } /* override void doDamage() */


    /*!
      @brief Receives damage from ExplosionController.
      @param ExplosionController explosionInfo.
      @see ExplosionController/.cs
      @see doDamageGeneric()
      @return void.
    */
    protected override void doDamageExplosion(ExplosionController explosionInfo) {
        // For explosions the direction runs from the explosion centre to this object.
        this.doDamageGeneric(explosionInfo.damage, this.transform.position - explosionInfo.transform.position); 
    } /* override void doDamageExplosion() */


    /*!
      @brief Manages receives damage.
      @param int damage. Vector3 damageDirection.
      @return void.
    */
    private void doDamageGeneric(int damage, Vector3 damageDirection) {
        // While the shield is up (canBeDamaged false), hits do no damage and only play the shield
        // sound.
        if (alive && canBeDamaged) {
            life -= damage;
            
            // Death happens only when life is used up and no minions are alive; while minions
            // live, life can drop below 1 without dying.
            if (life < 1 && currentMinionsAlive.Count < 1) {
                this.dieSpeed = damageDirection;
                die();
            }
            else {
                // With life used up but minions alive, the shield is raised, and damage stays
                // blocked until minionDied lowers it after the last minion dies.
                if (life < 1 && canBeDamaged && currentMinionsAlive.Count > 0) {
                    // The string form of StopCoroutine stops only coroutines started by name,
                    // which is why both shield coroutines are always started by name.
                    StopCoroutine("disableCenterShield");
                    StartCoroutine("enableCenterShield", this.shieldOpenTime);
                }

                if (damage > 0 && life > 0) {
                    damageParticle.Play();

                    fxController.playClip("ramiel_hit", UnityEngine.Random.Range(0.8f, 1.1f));

                    this.hitDirection = damageDirection;
                    // One minion per minionInitLife points of damage. Example: damage 25 and
                    // minionInitLife 10 give RoundToInt(2.5) = 2, since Mathf rounds halves to
                    // even.
                    int minionsToSpawn = Mathf.RoundToInt((float)damage / this.minionInitLife);
                    // A hit smaller than half of minionInitLife still spawns one minion.
                    minionsToSpawn = (minionsToSpawn == 0) ? 1 : minionsToSpawn;
                    // Spawning stops at maxMinionsAlive, even if the damage would allow more.
                    for (int i = 0; i < minionsToSpawn && this.currentMinionsAlive.Count < this.maxMinionsAlive; i++) {
                        spawnMinion();
                    }

                    // Reaching the minion cap also raises the shield, so further hits are blocked
                    // until all minions are killed.
                    if (currentMinionsAlive.Count == maxMinionsAlive && canBeDamaged) {
                        StopCoroutine("disableCenterShield");
                        StartCoroutine("enableCenterShield", this.shieldOpenTime);
                    }

                    // Blend shape 1 rises as life falls. Example: 50 life out of 100 gives 35 -
                    // 17.5 = 17.5; it reaches 35 at zero life.
                    this.skinedMeshRenderer.SetBlendShapeWeight(1, (35f - (float)this.life / this.initLife * 35f));
                    
                    // Runs the damage blend shape recoil for invencibilityTime, while
                    // flickerCorutine briefly drops the exterior alpha.
                    StopCoroutine("damageAnimationCoroutine");
                    StartCoroutine("damageAnimationCoroutine", this.invencibilityTime);
                    StartCoroutine(flickerCorutine(exteriorMaterial, originalExteriorAlpha));
                }
            }
        }
        else if (alive && !canBeDamaged) {
            fxController.playClip("ramiel_hitShield", UnityEngine.Random.Range(1.5f, 2f));
        }
    } /* override void doDamageGeneric() */


    /*!
      @brief Manages the die of RamielController.
      @return void.
    */
    protected override void die() {
        if (alive) {
            // All running coroutines are stopped first, so shape, shield and state animations do
            // not fight the death animation.
            StopAllCoroutines();
            this.isChangingShape = false;
            
            base.die();

            fxController.playClip("ramiel_death");
            // The body drifts at 2 units per second along the last hit direction; a zero direction
            // leaves it still.
            this.rigidBody.velocity = this.dieSpeed.normalized * 2f;
            // LookAt takes a world position, so the centre mesh turns toward the point given by
            // the hit direction vector.
            skinedMeshRenderer.transform.LookAt(this.dieSpeed, Vector3.up);
            StartCoroutine(dieAnimationCorutine(1.5f));
        }
    } /* void die() */


    /*!
      @brief Gets all miniLasers items and Ramiel's material to change it during controller.
      @return void.
    */
    public void initMiniAttackLaser() {

        // The gun list and the particle list are filled by the same index, so preShootParticles[i]
        // belongs to gun i; every gun needs a ParticleSystem child.
        this.laseGunList = new List<Transform>();
        this.preShootParticles = new List<ParticleSystem>();
        for (int i = 0; i < laserGuns.transform.childCount; i++) {
            this.laseGunList.Add(laserGuns.transform.GetChild(i));
            this.preShootParticles.Add(laseGunList[i].GetComponentInChildren<ParticleSystem>());
        }
        
        // This needs at least one gun child. One copy of the first gun's material is shared by all
        // guns, so a single alpha fades them all.
        this.gunMaterial = new Material(this.laseGunList[0].GetComponent<Renderer>().material);
        this.originalGunAlpha = this.gunMaterial.GetFloat("_Alpha");

        for (int i = 0; i < laseGunList.Count; i++) {
            this.laseGunList[i].GetComponent<Renderer>().material = this.gunMaterial;
        }
    } /* void initMiniAttackLaser() */


    /*!
      @brief Corutine to make miniLasers gun to be visible.
      @param float time.
      @see makeMaterialVisible(float time, Material material, float originalAlpha)
      @return void.
    */
    public void makeGunsVisble(float time) {
        fxController.playClip("ramiel_shootAttackChangeShape");
        StartCoroutine(makeMaterialVisible(time, gunMaterial, originalGunAlpha));
    } /* void makeGunsVisble(float time) */

    /*!
      @brief Corutine to make miniLasers gun to be invisible.
      @param float time.
      @see makeMaterialInvisible(float time, Material material, float originalAlpha)
      @return void.
    */
    public void makeGunsInvisble(float time) {
        fxController.playClip("ramiel_shootAttackChangeShape");
        StartCoroutine(makeMaterialInvisible(time, gunMaterial, originalGunAlpha));
    } /* void makeGunsInvisble(float time) */


    /*!
      @brief Starts firing the miniLasers.
      @param int fireCount.
      @param float chargeTime.
      @param float waitTime.
      @see fireLasersCorutine(int fireCount, float chargeTime, float waitTime)
      @return void.
    */
    public void fireLasers(int fireCount, float chargeTime, float waitTime) {
        StartCoroutine(fireLasersCorutine(fireCount, chargeTime, waitTime));
    } /* void fireLasers() */

    /*!
      @brief Activates pre shoot particles.
      @return void.
    */
    public void enablePreShootParticles() {
        fxController.playClip("ramiel_shootAttackCharge");
        for (int i = 0; i < this.preShootParticles.Count; i++) {
            this.preShootParticles[i].Play();
        }
    } /* void enablePreShootParticles() */


    /*!
      @brief Disable pre shoot particles.
      @return void.
    */
    public void disablePreshootParticles() {
        for (int i = 0; i < this.preShootParticles.Count; i++) {
            this.preShootParticles[i].Stop();
        }
    } /* void disablePreshootParticles() */


    /*!
      @brief Gets all fat laser points shape points and configurate it.
      @see enableShellLaserPoints(false)
      @return void.
    */
    public void initFatLaser() {
        // Change body to laser shape
        this.exteriorShellLaserPoints = new List<LineRenderer>();
        // Every child of the laser shell needs a LineRenderer; the last child is taken as the
        // centre point.
        for (int i = 0; i < exteriorShellLaser.transform.childCount; i++) {
            this.exteriorShellLaserPoints.Add(exteriorShellLaser.transform.GetChild(i).GetComponent<LineRenderer>());
        }

        // The last laser point is in the center
        this.exteriorShellLaserPointCenter = this.exteriorShellLaserPoints[exteriorShellLaser.transform.childCount - 1];
        // The centre point is removed from the outer list, so exteriorShellLaserPoints holds only
        // the ring of points.
        this.exteriorShellLaserPoints.Remove(this.exteriorShellLaserPointCenter);
        this.exteriorShellLaserPointCenterCollider = this.exteriorShellLaserPointCenter.gameObject.GetComponent<BoxCollider>();
        this.exteriorShellLaserPointCenterParticle = this.exteriorShellLaserPointCenter.gameObject.GetComponentInChildren<ParticleSystem>();

        // A collider 200 long centred 100 along local x covers the beam from the centre point to
        // 200 units out, the same length updateShellLaserPoints draws.
        this.exteriorShellLaserPointCenterCollider.center = Vector3.right * 100f;
        this.exteriorShellLaserPointCenterCollider.size = new Vector3(200f, 2.5f, 2f);

        // The laser starts off, and this also clears damageOnCollision, restores lookAtPlayer to
        // false and makes the rigidbody non-kinematic.
        enableShellLaserPoints(false);
    } /* void initFatLaser() */


    /*!
      @brief Override the position of all fat laser points shape points positions.
      @return void.
    */
    public void updateShellLaserPoints() {
        // Does nothing until initFatLaser has run.
        if (exteriorShellLaserPointCenter != null) {
            for (int i = 0; i < exteriorShellLaserPoints.Count; i++) {
                if (exteriorShellLaserPoints[i].gameObject.activeInHierarchy) {
                    // Each ring beam runs from its own point to the centre point and is redrawn
                    // every call, so it follows the body as it turns.
                    this.exteriorShellLaserPoints[i].SetPosition(0, exteriorShellLaserPoints[i].transform.position);
                    this.exteriorShellLaserPoints[i].SetPosition(1, exteriorShellLaserPointCenter.transform.position);
                }
            }

            if (exteriorShellLaserPointCenter.gameObject.activeInHierarchy) {
                this.exteriorShellLaserPointCenter.SetPosition(0, exteriorShellLaserPointCenter.transform.position);
                // The centre beam has three positions: its origin, a point 2 units out and a point
                // 200 units out along its local x axis.
                this.exteriorShellLaserPointCenter.SetPosition(1, exteriorShellLaserPointCenter.transform.position + exteriorShellLaserPointCenter.transform.rotation * (Vector3.right * 2f));
                this.exteriorShellLaserPointCenter.SetPosition(2, exteriorShellLaserPointCenter.transform.position + exteriorShellLaserPointCenter.transform.rotation * (Vector3.right * 200f));
            }
        }
    } /* void updateShellLaserPoints() */


    /*!
      @brief Coroutine to enable all fat laser points shape points.
      @param bool enabled.
      @see enableShellLaserPointsCorutine(bool enabled)
      @return void.
    */
    public void enableShellLaserPoints(bool enabled) {
        StartCoroutine(enableShellLaserPointsCorutine(enabled));
    } /* void enableShellLaserPoints(bool enabled) */


    /*!
      @brief Coroutine to enable Ramiel's exterior shell with the fat laser points shape.
      @param float time.
      @see enableExteriorShellLaserCorutine(float time)
      @return void.
    */
    public void enableExteriorShellLaser(float time) {
        StartCoroutine(enableExteriorShellLaserCorutine(time));
    } /* void enableExteriorShellLaser(float time) */


    /*!
      @brief Coroutine to disable Ramiel's exterior shell with the fat laser points shape.
      @param float time.
      @see disableExteriorShellLaserCorutine(float time)
      @return void.
    */
    public void disableExteriorShellLaser(float time) {
        StartCoroutine(disableExteriorShellLaserCorutine(time));
    } /* void disableExteriorShellLaser(float time) */


    /*!
      @brief Spawns a new miniLasers minion.
      @return void.
    */
    public void spawnMinion() {
        LaserTrackerMinion minion = minionsPool.getObjectFromPool(PoolableEnum.LaserTrackerMinion).GetComponent<LaserTrackerMinion>();

        // Each minion leaves in a random direction within 135 degrees either side of the last hit
        // direction, with minionInitLife life and random values in the listed ranges; minionDied
        // is its death callback.
        minion.initialize(this.transform.position, Quaternion.Euler(0f, UnityEngine.Random.Range(-135f, 135f), 0f) * hitDirection, this.minionInitLife, UnityEngine.Random.Range(0.5f, 1f), UnityEngine.Random.Range(0.4f, 0.75f), UnityEngine.Random.Range(6f, 14f), this.minionsPool, minionDied);
        // Each minion is tracked until minionDied removes it, and this list decides when the
        // shield drops and whether death is allowed.
        currentMinionsAlive.Add(minion);

        // Loot for the minion
        generateLoot(minion.transform.FindChild("Loot"), minionLoot);
    } /* void spawnMinion() */


    /*!
      @brief Spawns a new dual laser minion.
      @return void.
    */
    public void spawnDualLaser() {
        DualLaserOrbitController dualLaserOrbit = PoolsController.getInstance().getFromPool(PoolableEnum.DualLaserOrbit).GetComponent<DualLaserOrbitController>();
        // Every dual laser orbit is placed at the world origin, not at this object.
        dualLaserOrbit.transform.position = Vector3.zero;
        dualLaserOrbit.initLife = dualLasersLife;
        // The death callback lowers currentDualLaser so the dual laser attack can be chosen again.
        dualLaserOrbit.addDieCallBack(dualLaserDied);

        // Loot for the dual laser orbit
        generateLoot(dualLaserOrbit.transform.FindChild("Loot"), dualLaserLoot);

        dualLaserOrbit.onSpawn();

        // Counted so calculateNextState can keep live orbits at or below maxDualLasersAlive.
        this.currentDualLaser++;
    } /* void spawnDualLaser() */


    /*!
      @brief Generates the loot of the minion or dual laser.
      @param Transform lootTransform. Transform with the childs will be the loot of the minion or dual laser.
      @param Spawner.Loot[] loot. Availible loot is the minion or dual laser.
      @see Spawner/.cs
      @return void.
    */
    private void generateLoot(Transform lootTransform, Spawner.Loot[] loot) {
        GameObject lootObject;
        for (int i = 0; i < loot.Length; i++) {
            // Each entry is rolled on its own, so one drop can hold several loot items or none.
            if (UnityEngine.Random.value < loot[i].probability) {
                lootObject = PoolsController.getInstance().getFromPool(loot[i].loot);
                // Loot is kept inactive under the holder; nothing in this class activates it.
                lootObject.SetActive(false);
                lootObject.transform.SetParent(lootTransform);
            } 
        }
    } /* void generateLoot(Transform lootTransform, Spawner.Loot[] loot) */


    /*!
      @brief Coroutine to open Ramiel's center shield.
      @param float time.
      @see openIdleCorutine(float time)
      @return void.
    */
    public void openExteriorIdleShield(float time) {
        StartCoroutine(openIdleCorutine(time));
    } /* void openExteriorIdleShield(float time) */

    /*!
      @brief Coroutine to close Ramiel's center shield.
      @param float time.
      @see closeIdleCorutine(float time)
      @return void.
    */
    public void closeExteriorIdleShield(float time) {
        StartCoroutine(closeIdleCorutine(time));
    } /* closeExteriorIdleShield(float time) */


    /*!
      @brief Coroutine to enable Ramiel's exterior shell with the idle shape.
      @param float time.
      @see enableExteriorShellIdleCorutine(float time)
      @return void.
    */
    public void enableExteriorShellIdle(float time) {
        StartCoroutine(enableExteriorShellIdleCorutine(time));
    } /* void enableExteriorShellIdle(float time) */

    /*!
      @brief Coroutine to disable Ramiel's exterior shell with the idle shape.
      @param float time.
      @see disableExteriorShellIdleCorutine(float time)
      @return void.
    */
    public void disableExteriorShellIdle(float time) {
        StartCoroutine(disableExteriorShellIdleCorutine(time));
    } /* void disableExteriorShellIdle(float time) */


    /*!
      @brief Callback called when a minion dies.
      @param LaserTrackerMinion minion.
      @see disableCenterShield(float time)
      @return void.
    */
    public void minionDied(LaserTrackerMinion minion) {
        this.currentMinionsAlive.Remove(minion);
        // The shield drops only when it is up and the last minion has died; the running raise is
        // stopped first so the two animations do not overlap.
        if(!canBeDamaged && currentMinionsAlive.Count < 1) {
            StopCoroutine("enableCenterShield");
            StartCoroutine("disableCenterShield", shieldOpenTime);
        }
    } /* void minionDied(LaserTrackerMinion minion) */


    /*!
      @brief Callback called when a dual laser dies.
      @param DualLaserOrbitController dualLaser.
      @return void.
    */
    public void dualLaserDied(DualLaserOrbitController dualLaser) {
        // Run by each orbit's death callback, so the count stays in step with the orbits alive.
        this.currentDualLaser--;
    } /* void dualLaserDied(DualLaserOrbitController dualLaser) */


    /*!
      @brief Coroutine to do one of Ramiel's states.
      @param IRamielState state.
      @return IEnumerator.
    */
    private IEnumerator doState(IRamielState state) {
        // Each state runs preBegin, begin, preUpdate, update, preEnd, end and postEnd in that
        // order; each looping phase continues while its method returns true.
        currentStateFinished = false;
        state.preBeginState();
        while (state.beginState()) {
            yield return null;
            // While the game is paused (timeScale near zero) the state is held between steps
            // instead of continuing on unscaled frames.
            if (Time.timeScale < 0.01f)
            {
                while (Time.timeScale < 0.01f)
                {
                    yield return null;
                }
            }
        }
        state.preUpdateState();
        while (state.updateState()) {
            yield return null;
            if (Time.timeScale < 0.01f)
            {
                while (Time.timeScale < 0.01f)
                {
                    yield return null;
                }
            }
        }
        state.preEndState();
        while (state.endState()) {
            yield return null;
            if (Time.timeScale < 0.01f)
            {
                while (Time.timeScale < 0.01f)
                {
                    yield return null;
                }
            }
        }
        state.postEndState();
        // Only now can calculateIA choose the next state; until then the state runs to the end.
        currentStateFinished = true;
    } /* IEnumerator doState(IRamielState state) */


    /*!
      @brief Coroutine to do one of Ramiel's states with a delay.
      @param IRamielState state. float delay.
      @see doState(IRamielState state)
      @return IEnumerator.
    */
    private IEnumerator doStateWithDelay(float delay, IRamielState state) {
        yield return new WaitForSeconds(delay);
        StartCoroutine(doState(state));
    } /* IEnumerator doStateWithDelay(IRamielState state) */


    /*!
      @brief Coroutine to control damage animation.
      @param float recoverTime.
      @return IEnumerator.
    */
    protected override IEnumerator damageAnimationCoroutine(float recoverTime) {
        this.isInDamageAnimation = true;

        // The damage shape jumps to full and then falls back to zero over recoverTime.
        this.skinedMeshRenderer.SetBlendShapeWeight(this.blendShapeDamageIndex, 100f);
        this.exteriorShellIdle.SetBlendShapeWeight(this.blendShapeDamageIndex, 100f);
        this.exteriorShellLaser.SetBlendShapeWeight(this.blendShapeDamageIndex, 100f);

        float timer = 0f;
        // Stops early if a shape change starts, so the shape coroutines have sole control of the
        // shells' blend shapes.
        while (timer < recoverTime && this.alive && !this.IsChagingShape) {
            timer += Time.deltaTime;
            this.skinedMeshRenderer.SetBlendShapeWeight(this.blendShapeDamageIndex, this.skinedMeshRenderer.GetBlendShapeWeight(this.blendShapeDamageIndex) - (100f / recoverTime * Time.deltaTime));
            // The shells drop at twice the centre's rate, so they reach zero halfway through
            // recoverTime.
            this.exteriorShellIdle.SetBlendShapeWeight(this.blendShapeDamageIndex, this.exteriorShellIdle.GetBlendShapeWeight(this.blendShapeDamageIndex) - (200f / recoverTime * Time.deltaTime));
            this.exteriorShellLaser.SetBlendShapeWeight(this.blendShapeDamageIndex, this.exteriorShellLaser.GetBlendShapeWeight(this.blendShapeDamageIndex) - (200f / recoverTime * Time.deltaTime));
            yield return null;
        }

        // The weights are reset only while alive, so the death pose is not overwritten.
        if (alive) {
            this.skinedMeshRenderer.SetBlendShapeWeight(this.blendShapeDamageIndex, 0f);
            this.exteriorShellIdle.SetBlendShapeWeight(this.blendShapeDamageIndex, 0f);
            this.exteriorShellLaser.SetBlendShapeWeight(this.blendShapeDamageIndex, 0f);
        }

        this.isInDamageAnimation = false;
    } /* override virtual IEnumerator damageAnimationCoroutine(float recoverTime) */


    /*!
      @brief Coroutine to make a material flicker.
      @param Material material. float originalAlpha
      @return IEnumerator.
    */
    private IEnumerator flickerCorutine(Material material, float originalAlpha) {
        // Dips alpha to 0.1 for 0.05 seconds, then restores it, dips again for a single frame and
        // restores it once more.
        material.SetFloat("_Alpha", 0.1f);
        yield return new WaitForSeconds(0.05f);
        material.SetFloat("_Alpha", originalAlpha);
        yield return null;
        material.SetFloat("_Alpha", 0.1f);
        yield return null;
        material.SetFloat("_Alpha", originalAlpha);
    } /* IEnumerator flickerCorutine(Material material, float originalAlpha)*/


    /*!
      @brief Corutine to appear animation.
      @param float time.
      @return IEnumerator.
    */
    private IEnumerator appearAnimationCorutine(float time) {
        // Cannot be hit or move during the appear animation; both are enabled again only at the
        // end.
        this.canBeDamaged = false;
        this.doMove = false;
        this.skinedMeshRenderer.enabled = true;
        this.skinedMeshRenderer.SetBlendShapeWeight(1, 0f);
        this.skinedMeshRenderer.SetBlendShapeWeight(2, 100f);
        this.appearParticle.Play();

        float timer = 0f;
        // The time is split into one third for growth and two thirds for shrinking. Example: 3
        // seconds gives 1 second, then 2 seconds.
        time /= 3f;
        while (timer < time) {
            timer += Time.deltaTime;
            // The curve is sampled over the whole animation, from 0 to 1/3 in this phase and 0 to
            // 2/3 in the next, so its rate stays continuous across the split.
            this.skinedMeshRenderer.SetBlendShapeWeight(1, this.skinedMeshRenderer.GetBlendShapeWeight(1) + (100f / time * Time.deltaTime * animationSmoothCruve.Evaluate(timer / (3f * time))));
            this.skinedMeshRenderer.SetBlendShapeWeight(2, this.skinedMeshRenderer.GetBlendShapeWeight(2) - (50f / time * Time.deltaTime * animationSmoothCruve.Evaluate(timer / (3f * time))));
            yield return null;
        }

        // Fixed end values clear the error from frame-based steps before the next phase.
        this.skinedMeshRenderer.SetBlendShapeWeight(1, 100f);
        this.skinedMeshRenderer.SetBlendShapeWeight(2, 50f);

        timer = 0f;
        time *= 2f;
        while (timer < time) {
            timer += Time.deltaTime;
            this.skinedMeshRenderer.SetBlendShapeWeight(1, this.skinedMeshRenderer.GetBlendShapeWeight(1) - (100f / time * Time.deltaTime) * animationSmoothCruve.Evaluate(timer / (time * 1.5f)));
            this.skinedMeshRenderer.SetBlendShapeWeight(2, this.skinedMeshRenderer.GetBlendShapeWeight(2) - (50f / time * Time.deltaTime) * animationSmoothCruve.Evaluate(timer / (time * 1.5f)));
            yield return null;
        }

        // The idle shell fades in over hologramAppearTime as the centre mesh returns to its base
        // shape.
        enableExteriorShellIdle(hologramAppearTime);
        this.skinedMeshRenderer.SetBlendShapeWeight(1, 0f);
        this.skinedMeshRenderer.SetBlendShapeWeight(2, 0f);
        this.canBeDamaged = true;
        this.doMove = true;
    }


    /*!
      @brief Corutine to die animation.
      @param float time.
      @return IEnumerator.
    */
    private IEnumerator dieAnimationCorutine(float time) {
        this.lookAtPlayer = false;
        // alive goes false here, which stops FixedUpdate, damage, and the alive checks in the idle
        // shield coroutines.
        this.alive = false;
        this.doMove = false;
        this.canBeDamaged = false;
        this.skinedMeshRenderer.enabled = false;
        this.dieParticle.Play();

        if (this.laserGuns.activeInHierarchy) {
            makeGunsInvisble(time);
        }

        // Only one exterior fade runs: either the shell coroutine that is active, or a direct
        // alpha fade when neither shell is shown.
        bool materialControlled = false;
        if (this.exteriorShellIdle.gameObject.activeInHierarchy) {
            this.disableExteriorShellIdle(time);
            materialControlled = true;
        }
        else if (this.exteriorShellLaser.gameObject.activeInHierarchy) {
            this.disableExteriorShellLaser(time);
            materialControlled = true;
        }
        
        if(!materialControlled)
            StartCoroutine(makeMaterialInvisible(time, exteriorMaterial, originalExteriorAlpha));

        // Waits for the longer of the fade time and the death particle duration before putting the
        // object back into its pool.
        yield return new WaitForSeconds((time > this.dieParticle.duration) ? time : this.dieParticle.duration);

        PoolsController.getInstance().putIntoPool(GetComponent<Poolable>());
    } /* IEnumerator dieAnimationCorutine(float time) */


    /*!
      @brief Corutine to open/recover Ramiel's center shield.
      @param float time.
      @return IEnumerator.
    */
    private IEnumerator enableCenterShield(float time) {
        // Damage is blocked for as long as the shield is up, starting right away rather than when
        // it finishes growing.
        this.canBeDamaged = false;
        fxController.playClip("ramiel_shieldUp");
        this.centerShield.localScale = Vector3.zero;
        this.centerShield.gameObject.SetActive(true);

        float timer = 0f;
        while (timer < time) {
            timer += Time.deltaTime;
            // The scale grows equally on all axes by the x size, so the shield is assumed to be
            // uniformly scaled.
            this.centerShield.localScale += Vector3.one * (originalCenterShieldSize.x / time * Time.deltaTime) * animationSmoothCruve.Evaluate(timer / time);
            yield return null;
        }

        // The final scale is set exactly, in case the curve-weighted steps end short or over.
        this.centerShield.localScale = originalCenterShieldSize;
    } /* IEnumerator enableCenterShield(float time) */


    /*!
      @brief Corutine to close/break Ramiel's center shield.
      @param float time.
      @return IEnumerator.
    */
    private IEnumerator disableCenterShield(float time) {
        // Starts from full size even if a raise was stopped partway.
        this.centerShield.localScale = originalCenterShieldSize;
        this.centerShield.gameObject.SetActive(true);
        fxController.playClip("ramiel_shieldDown");

        float timer = 0f;
        while (timer < time) {
            timer += Time.deltaTime;
            this.centerShield.localScale -= Vector3.one * (originalCenterShieldSize.x / time * Time.deltaTime) * animationSmoothCruve.Evaluate(timer / time);
            yield return null;
        }
        
        // Damage becomes possible again only when the shield has fully shrunk.
        this.canBeDamaged = true;
        this.centerShield.localScale = Vector3.zero;
    } /* IEnumerator disableCenterShield(float time) */


    /*!
      @brief Corutine to enable Ramiel's exterior shell with the idle shape.
      @param float time.
      @return IEnumerator.
    */
    private IEnumerator enableExteriorShellIdleCorutine(float time) {
        // Does nothing while another shape change runs or while the laser shell is shown, so the
        // two shells never appear together.
        if (this.isChangingShape == false && !this.exteriorShellLaser.gameObject.activeInHierarchy) {
            this.isChangingShape = true;
            StartCoroutine(makeMaterialVisible(time, exteriorMaterial, originalExteriorAlpha));
            this.exteriorShellIdle.SetBlendShapeWeight(2, 100f);
            this.exteriorShellIdle.gameObject.SetActive(true);

            float timer = 0f;
            while (timer < time) {
                timer += Time.deltaTime;
                this.exteriorShellIdle.SetBlendShapeWeight(2, this.exteriorShellIdle.GetBlendShapeWeight(2) - (100f / time * Time.deltaTime) * animationSmoothCruve.Evaluate(timer / time));
                yield return null;
            }

            this.exteriorShellIdle.SetBlendShapeWeight(2, 0f);
            // The closing flicker marks the end of the shape change.
            StartCoroutine(flickerCorutine(exteriorMaterial, originalExteriorAlpha));
            this.isChangingShape = false;
        }
    } /* IEnumerator enableExteriorShellIdle(float time) */


    /*!
      @brief Corutine to disable Ramiel's exterior shell with the idle shape.
      @param float time.
      @return IEnumerator.
    */
    private IEnumerator disableExteriorShellIdleCorutine(float time) {
        // Does nothing while another shape change runs; the caller is not told it was skipped.
        if (this.isChangingShape == false) {
            this.isChangingShape = true;
            StartCoroutine(makeMaterialInvisible(time, exteriorMaterial, originalExteriorAlpha));

            this.exteriorShellIdle.SetBlendShapeWeight(2, 0f);

            float timer = 0f;
            while (timer < time) {
                timer += Time.deltaTime;
                this.exteriorShellIdle.SetBlendShapeWeight(2, this.exteriorShellIdle.GetBlendShapeWeight(2) + (100f / time * Time.deltaTime) * animationSmoothCruve.Evaluate(timer / time));
                yield return null;
            }

            this.exteriorShellIdle.SetBlendShapeWeight(2, 100f);
            // The shell is hidden only after the morph finishes, so the next enable sees it as
            // inactive.
            this.exteriorShellIdle.gameObject.SetActive(false);
            this.isChangingShape = false;
        }
    } /* IEnumerator disableExteriorShellIdle(float time) */


    /*!
      @brief Corutine to enable Ramiel's exterior shell with the fat laser points shape.
      @param float time.
      @return IEnumerator.
    */
    private IEnumerator enableExteriorShellLaserCorutine(float time) {
        // Does nothing while another shape change runs or while the idle shell is shown.
        if (this.isChangingShape == false && !this.exteriorShellIdle.gameObject.activeInHierarchy) {
            fxController.playClip("ramiel_fatShootAttackChangeShape");
            this.isChangingShape = true;
            // The fade takes only half the time, since the time is split into two halves below.
            StartCoroutine(makeMaterialVisible(time / 2f, exteriorMaterial, originalExteriorAlpha));
            this.exteriorShellLaser.SetBlendShapeWeight(1, 0f);
            this.exteriorShellLaser.SetBlendShapeWeight(2, 100f);
            this.exteriorShellLaser.gameObject.SetActive(true);
            // Turning toward the player starts here and stops only when the laser points are
            // disabled.
            this.lookAtPlayer = true;

            // First half: shape 1 to full and shape 2 to zero. Second half: shape 1 back to zero.
            time /= 2f;
            float timer = 0f;
            while (timer < time) {
                timer += Time.deltaTime;
                this.exteriorShellLaser.SetBlendShapeWeight(1, this.exteriorShellLaser.GetBlendShapeWeight(1) + (100f / time * Time.deltaTime) * animationSmoothCruve.Evaluate(timer / time));
                this.exteriorShellLaser.SetBlendShapeWeight(2, this.exteriorShellLaser.GetBlendShapeWeight(2) - (100f / time * Time.deltaTime) * animationSmoothCruve.Evaluate(timer / time));
                yield return null;
            }

            this.exteriorShellLaser.SetBlendShapeWeight(1, 100f);
            this.exteriorShellLaser.SetBlendShapeWeight(2, 0f);
            StartCoroutine(flickerCorutine(exteriorMaterial, originalExteriorAlpha));

            timer = 0f;
            while (timer < time) {
                timer += Time.deltaTime;
                this.exteriorShellLaser.SetBlendShapeWeight(1, this.exteriorShellLaser.GetBlendShapeWeight(1) - (100f / time * Time.deltaTime) * animationSmoothCruve.Evaluate(timer / time));
                yield return null;
            }

            this.exteriorShellLaser.SetBlendShapeWeight(1, 0f);
            this.isChangingShape = false;
        }
    }/* IEnumerator enableExteriorShellLaserCorutine(float time) */


    /*!
      @brief Corutine to disable Ramiel's exterior shell with the fat laser points shape.
      @param float time.
      @return IEnumerator.
    */
    private IEnumerator disableExteriorShellLaserCorutine(float time) {
        if (this.isChangingShape == false) {
            this.isChangingShape = true;
            StartCoroutine(makeMaterialInvisible(time, exteriorMaterial, originalExteriorAlpha));

            this.exteriorShellLaser.SetBlendShapeWeight(1, 0f);
            this.exteriorShellLaser.SetBlendShapeWeight(2, 0f);

            float timer = 0f;
            while (timer < time) {
                timer += Time.deltaTime;
                this.exteriorShellLaser.SetBlendShapeWeight(1, this.exteriorShellLaser.GetBlendShapeWeight(1) + (100f / time * Time.deltaTime) * animationSmoothCruve.Evaluate(timer / time));
                // Shape 2 reaches only 50 while shape 1 rises; shape 1 is then set straight back
                // to 0 just before the shell is hidden.
                this.exteriorShellLaser.SetBlendShapeWeight(2, this.exteriorShellLaser.GetBlendShapeWeight(2) + (50f / time * Time.deltaTime) * animationSmoothCruve.Evaluate(timer / time));
                yield return null;
            }

            this.exteriorShellLaser.SetBlendShapeWeight(1, 0f);
            this.exteriorShellLaser.SetBlendShapeWeight(2, 50f);
            this.exteriorShellLaser.gameObject.SetActive(false);
            this.isChangingShape = false;
        }
    } /* IEnumerator disableExteriorShellLaserCorutine(float time) */


    /*!
      @brief Corutine to make a material visible.
      @param float time. Material material. float originalAlpha
      @return IEnumerator.
    */
    private IEnumerator makeMaterialVisible(float time, Material material, float originalAlpha) {
        // This one flag is shared by all material fades, so a fade that ends clears it even if
        // another is still running.
        this.isInMaterialCorutine = true;
        material.SetFloat("_Alpha", 0f);

        float timer = 0f;
        while (timer < time) {
            timer += Time.deltaTime;
            // Steps are weighted by the curve, so the alpha may not be exactly originalAlpha at
            // the end; it is set exactly afterwards.
            material.SetFloat("_Alpha", material.GetFloat("_Alpha") + (originalAlpha / time * Time.deltaTime) * animationSmoothCruve.Evaluate(timer / time));
            yield return null;
        }

        material.SetFloat("_Alpha", originalAlpha);
        this.isInMaterialCorutine = false;
    } /* IEnumerator makeMaterialVisible(float time, Material material, float originalAlpha) */


    /*!
      @brief Corutine to make a material invisible.
      @param float time. Material material. float originalAlpha
      @return IEnumerator.
    */
    private IEnumerator makeMaterialInvisible(float time, Material material, float originalAlpha) {
        this.isInMaterialCorutine = true;
        material.SetFloat("_Alpha", originalAlpha);

        float timer = 0f;
        while (timer < time) {
            timer += Time.deltaTime;
            material.SetFloat("_Alpha", material.GetFloat("_Alpha") - (originalAlpha / time * Time.deltaTime) * animationSmoothCruve.Evaluate(timer/time));
            yield return null;
        }

        material.SetFloat("_Alpha", 0f);
        this.isInMaterialCorutine = false;
    }


    /*!
      @brief Corutine to make miniLasers finite state machine behaviour.
      @param int fireCount. float chargeTime. float waitTime.
      @return IEnumerator.
    */
    private IEnumerator fireLasersCorutine(int fireCount, float chargeTime, float waitTime) {

        this.isFiringMiniLasers = true;
        // Touching this body does damage for the whole firing sequence, and stops before the final
        // wait.
        this.damageOnCollision = true;

        int cont = 0;
        while (cont < fireCount) {
            cont++;

            enablePreShootParticles();
            // Charging takes two thirds of chargeTime with particles on, then a third with them
            // off. Example: 3 seconds gives 2 and 1.
            yield return new WaitForSeconds(chargeTime * 0.6666667f
                );
            disablePreshootParticles();

            yield return new WaitForSeconds(chargeTime / 3f);

            fxController.playClip("ramiel_shootAttack");
            for (int i = 0; i < laseGunList.Count; i++) {
                LaserBullet laserBullet = this.laserPool.getObjectFromPool(PoolableEnum.LaserBullet).GetComponent<LaserBullet>();
                // Bullet i uses particle i's position and its parent's rotation, so one bullet
                // leaves from each gun.
                laserBullet.fireBullet(this.preShootParticles[i].transform.position, this.preShootParticles[i].transform.parent.transform.rotation, laserPool);
                // Unparented so bullets do not move with the body after firing.
                laserBullet.transform.SetParent(null);
            }
        }

        this.damageOnCollision = false;
        yield return new WaitForSeconds(waitTime);

        this.isFiringMiniLasers = false;
    } /* IEnumerator fireLasersCorutine(int fireCount, float chargeTime, float waitTime) */


    /*!
      @brief Corutine to enable/disable laser points to shoot.
      @param bool enabled.
      @return IEnumerator.
    */
    private IEnumerator enableShellLaserPointsCorutine(bool enabled)
    {
        if (enabled) {
            if (this.exteriorShellLaserPoints != null && this.exteriorShellLaserPoints.Count > 0) {

                // The centre beam and its collider stay off while the charge particle plays, so
                // nothing is hit during the charge.
                this.exteriorShellLaserPointCenter.enabled = false;
                this.exteriorShellLaserPointCenterCollider.enabled = false;
                this.exteriorShellLaserPointCenter.gameObject.SetActive(true);
                this.exteriorShellLaserPointCenterParticle.Play();

                for (int i = 0; i < exteriorShellLaserPoints.Count; i++) {
                    exteriorShellLaserPoints[i].gameObject.SetActive(true);
                    // Ring points appear one by one every 0.08 seconds.
                    yield return new WaitForSeconds(0.08f);
                }

                yield return new WaitForSeconds(this.exteriorShellLaserPointCenterParticle.duration);
                this.exteriorShellLaserPointCenter.enabled = true;
                this.exteriorShellLaserPointCenterCollider.enabled = true;
                this.damageOnCollision = true;
                // Kinematic while firing, so physics forces do not move the body during the beam.
                this.GetComponent<Rigidbody>().isKinematic = true;
            }
        }
        else{
            if (this.exteriorShellLaserPoints != null && this.exteriorShellLaserPoints.Count > 0) {
                for (int i = 0; i < exteriorShellLaserPoints.Count; i++) {
                    exteriorShellLaserPoints[i].gameObject.SetActive(false);
                }

                this.exteriorShellLaserPointCenter.gameObject.SetActive(false);
                this.exteriorShellLaserPointCenterCollider.enabled = false;
                this.exteriorShellLaserPointCenter.enabled = false;
                this.damageOnCollision = false;

                this.lookAtPlayer = false;
                // Disabling clears damage, turning and kinematic mode, and is skipped entirely if
                // initFatLaser has not filled the list.
                this.GetComponent<Rigidbody>().isKinematic = false;
            }
        }
    } /* IEnumerator enableShellLaserPointsCorutine(bool enabled) */


    /*!
      @brief Corutine to open idle's shield.
      @param float time.
      @return IEnumerator.
    */
    private IEnumerator openIdleCorutine(float time)
    {
        this.exteriorShellIdle.SetBlendShapeWeight(1, 0f);
        float timer = 0f;
        // Stops early if the boss dies, and leaves the shape where it is.
        while (timer < time && alive) {
            timer += Time.deltaTime;
            this.exteriorShellIdle.SetBlendShapeWeight(1, this.exteriorShellIdle.GetBlendShapeWeight(1) + (100f / time * Time.deltaTime) * animationSmoothCruve.Evaluate(timer / time));
            yield return null;
        }

        if (alive) {
            this.exteriorShellIdle.SetBlendShapeWeight(1, 100f);
        }
    } /* IEnumerator openIdleCorutine(float time) */


    /*!
      @brief Corutine to close idle's shield.
      @param float time.
      @return IEnumerator.
    */
    private IEnumerator closeIdleCorutine(float time)
    {
        this.exteriorShellIdle.SetBlendShapeWeight(1, 100f);
        float timer = 0f;
        // Stops early if the boss dies, and the final value is not forced, so the death animation
        // keeps control.
        while (timer < time && alive) {
            timer += Time.deltaTime;
            this.exteriorShellIdle.SetBlendShapeWeight(1, this.exteriorShellIdle.GetBlendShapeWeight(1) - (100f / time * Time.deltaTime) * animationSmoothCruve.Evaluate(timer / time));
            yield return null;
        }

        if (alive) {
            this.exteriorShellIdle.SetBlendShapeWeight(1, 0f);
        }
    } /* IEnumerator closeIdleCorutine(float time) */

} /* RamielController */
