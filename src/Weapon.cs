/*
 * Abstract base for the player's weapons, with subclasses supplying the shooting, per-level stats
 * and upgrade effects through the abstract hooks. Awake sets up shared state and then calls the
 * subclass's own initialization, and Start passes the camera-shake setting to the camera.
 * Subclasses use rotateWeapon to turn the anchor toward the input aim and reduceShootCooldown to
 * run down the firing delay. setLevel must run before any upgrade, because it sets the cap that
 * setUpgradeLevel checks.
 */
using UnityEngine;

public abstract class Weapon : MonoBehaviour {
    public Transform anchorPoint;
    public PoolableEnum weaponAmmo;
    public GameObject aliveAmmoContainer;
    public Pool ammoPool;
    public PlayerController player;
    public int weaponDamage;
    public GameObject pyhisicalParts;

    protected int levelNow;
    protected int upgradeLevel;
    /// <summary>
    /// Starts true, but the physical parts are only shown or hidden once the setter runs.
    /// </summary>
    private bool weaponEnabled = true;
    public int levelMax = 5;

    public bool shakeCamera;

    public float distanceFromPlayer;
    public float fireSpeed;
    public float projectileSpeed;
    public float turnSmooth;
    /// <summary>
    /// Keeps the inspector value of turnSmooth from Awake, so setWeaponTurnSmooth can restore it
    /// after setSkillTurnSmooth has changed it.
    /// </summary>
    private float auxTurnSmooth;
    public float playerSpeedReduction;

    protected float timeToCanShoot;

    protected abstract void initComponentsAwake();
    public abstract void shoot();
    protected abstract void setLevelParameters(int level);
    protected abstract void configureUpgrade(int level);

    protected Vector3 fireDirectionAux;

    public bool IsMainWeapon { get; set; }
    public int UpgradeLevel { get { return upgradeLevel; } }

    private Quaternion auxQuaternion;

    public bool WeaponEnabled {
        get {
            return weaponEnabled;
        }
        set {
            // Shows or hides the physical parts, stores the flag, then calls the subclass hook
            // with the new value.
            pyhisicalParts.SetActive (value);
            weaponEnabled = value;
            weaponEnabledChanged (value);
        }
    }

    // Use this for initialization
    void Awake () {
        auxQuaternion = new Quaternion ();
        fireDirectionAux = new Vector3 ();
        initComponentsAwake ();
        IsMainWeapon = false;
        // levelNow stays 0 until setLevel runs, so until then setUpgradeLevel rejects every level.
        upgradeLevel = 1;
        auxTurnSmooth = turnSmooth;
        aliveAmmoContainer = GameObject.Find ("AliveAmmoContainer");
    }

    void Start() {
        // There is one camera flag, so each weapon's Start overwrites it and the last one to start
        // decides.
        CameraController.Instance.shakeWhileShooting = shakeCamera;
    }

    protected void rotateWeapon() {
        if (player.playerEnabled && IsMainWeapon) {
            // The Slerp fraction is turnSmooth times deltaTime, so turnSmooth 10 at 0.02 s per
            // frame moves 0.2 of the way each frame.
            auxQuaternion = Quaternion.Slerp (anchorPoint.rotation, InputController.getInstance ().WeaponRotation, turnSmooth * Time.deltaTime);
            if (turnSmooth < 2.51f) {
                // With a low turnSmooth, a Slerp step of under 0.8 degrees of yaw is replaced by a
                // fixed 60 degrees per second toward the target, which is 1 degree per frame at 60
                // fps.
                if (Mathf.Abs (anchorPoint.rotation.eulerAngles.y - auxQuaternion.eulerAngles.y) < 0.8f) {
                    if (anchorPoint.rotation.eulerAngles.y > auxQuaternion.eulerAngles.y) {
                        anchorPoint.rotation = Quaternion.Euler (
                            auxQuaternion.eulerAngles.x,
                            anchorPoint.rotation.eulerAngles.y - 60f * Time.deltaTime,
                            auxQuaternion.eulerAngles.z);
                    } else {
                        anchorPoint.rotation = Quaternion.Euler (
                            auxQuaternion.eulerAngles.x,
                            anchorPoint.rotation.eulerAngles.y + 60f * Time.deltaTime,
                            auxQuaternion.eulerAngles.z);
                    }
                    return;
                }
            }
            anchorPoint.rotation = auxQuaternion;
        }
    }

    protected void reduceShootCooldown() {
        // It only counts down while positive, so it can end slightly below zero.
        if (timeToCanShoot > 0) {
            timeToCanShoot -= Time.deltaTime;
        }
    }

    public virtual void setLevel(int level) {
        levelNow = level;
        setLevelParameters(level);
    }

    public virtual void setUpgradeUp() {
        setUpgradeLevel (upgradeLevel + 1);
    }

    public virtual void setUpgradeDown() {
        setUpgradeLevel (upgradeLevel - 1);
    }

    public virtual void setUpgradeLevel(int level) {
        // Only levels from 1 to levelNow are accepted, so upgrading past the cap or below 1 does
        // nothing.
        if (level > 0 && level <= levelNow) {
            if (level > upgradeLevel) {
                // Turning the particle object off and then on restarts the effect, and this only
                // happens when the level goes up.
                player.particleUpgradeLevel.SetActive (false);
                player.particleUpgradeLevel.SetActive (true);
            }
            // configureUpgrade runs before upgradeLevel changes, so the subclass still sees the
            // old value through UpgradeLevel.
            configureUpgrade (level);
            upgradeLevel = level;
        }
    }

    protected virtual void weaponEnabledChanged(bool weaponEnabled) {
    }

    public void setSkillTurnSmooth(float turnSmooth) {
        this.turnSmooth = turnSmooth;
    }

    public void setWeaponTurnSmooth() {
        this.turnSmooth = auxTurnSmooth;
    }
}
