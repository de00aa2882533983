/*
 * Drives play-mode runs with a chosen weapon, shield and active skill, then checks what each piece
 * of gear does once the game scene is built. StartRun writes the loadout into the saved gear
 * before GameScene loads, so a test calls it before it reads Player. Enemy, RightClick and
 * HitsTaken are the shared steps. Enemy spawns a pooled enemy beside the player, RightClick
 * toggles the active skill with one frame of right button, and HitsTaken counts shield hits by
 * watching the player's invulnerability switch on. Each test reads player, enemy and game-info
 * state and ends by requiring an empty error log.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class LoadoutTests : PlayTest
{
    /// <summary>Equips the loadout in the saved gear, as the gear shop does, and starts a run.</summary>
    static void StartRun(string weapon, string shield = null, string skill = null, int level = 1)
    {
        Load("Copyright");
        GearSavedData gear = SavedDataController.instance.GearSavedData;
        gear.EquippedWeapon = "Prefabs/Weapons/" + weapon;
        gear.WeaponLevel = level;
        // A null shield or skill leaves whatever the saved gear already holds, so only the weapon
        // path is always overwritten.
        if (shield != null) gear.EquippedShield = "Prefabs/Shields/" + shield;
        if (skill != null) gear.EquippedSkill = "Prefabs/Skills/ActiveSkills/" + skill;
        // The chained assignment gives the shield and skill the same level as the weapon, even
        // when neither was passed.
        gear.ShieldLevel = gear.SkillLevel = level;
        Load("GameScene");
        // Half a second lets the scene build the player and its gear before a test reads Player.
        Run(0.5f);
    }

    /// <summary>A tracker (or another kind) from the scene's pool, spawned at an offset from the player.</summary>
    static EnemyController Enemy(float x, float z = 0, PoolableEnum kind = PoolableEnum.ThreatTracker)
    {
        GameObject go = PoolsController.instance.getFromPool(kind);
        // The enemy is placed before onSpawn runs, so spawn setup starts from the offset; with a
        // zero y offset it sits at the player's height.
        go.transform.position = Player.transform.position + new Vector3(x, 0, z);
        EnemyController enemy = go.GetComponent<EnemyController>();
        enemy.onSpawn();
        return enemy;
    }

    static void AimRight() { Input.mousePosition = new Vector3(1920, 540, 0); }

    static void RightClick()
    {
        // The button is held for exactly one frame and released in the next, so the skill sees a
        // single press; two calls turn a toggled skill on and off again.
        Input.SetMouseButton(1, true);
        Host.Frame();
        Input.SetMouseButton(1, false);
        Host.Frame();
    }

    /// <summary>
    /// A dead enemy counts as damaged, so a one-shot kill passes without its life being compared.
    /// </summary>
    static bool Damaged(EnemyController enemy) { return !enemy.Alive || enemy.life < enemy.initLife; }

    [Theory]
    [InlineData("IonCannon")]
    [InlineData("FlameThrower")]
    [InlineData("IonBlaster")]
    [InlineData("LaserCannon")]
    [InlineData("GrenadeLauncher")]
    public void EachWeaponFiresItsAmmoWhichDamagesAnEnemy(string weapon)
    {
        StartRun(weapon);
        // The weapon's runtime type name must equal the prefab name, and with no skill equipped
        // the energy maximum is zero.
        Assert.Equal(weapon, Player.Weapon.GetType().Name);
        Assert.Equal(0f, Player.EnergyMax);
        AimRight();
        // Gives the aim 0.3 s to take effect before the target appears 14 units to the right.
        Run(0.3f);
        EnemyController enemy = Enemy(14);
        Input.SetMouseButton(0, true);
        bool fired = false;
        // The check returns false every frame, so the whole 1.5 s is sampled; fired latches true
        // on the first frame any active player ammo exists, since a shot may be gone before the
        // end.
        Host.Run(1.5f, () => {
            fired |= Host.Live().Any(go => go.activeInHierarchy && go.CompareTag("PlayerAmmo") && go.GetComponent<AmmoController>() != null);
            return false;
        });
        Input.SetMouseButton(0, false);
        // Up to 2 more seconds let shots already in flight reach the enemy after the trigger is
        // released.
        Host.Run(2f, () => Damaged(enemy));

        Assert.True(fired);
        Assert.True(Damaged(enemy), "enemy life " + enemy.life);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void LaserCannonShotsInBurstsOfOneKeepTheNarrowSpread()
    {
        StartRun("LaserCannon");
        AimRight();
        Run(1f);
        Input.SetMouseButton(0, true);
        float widest = 0;
        int shots = 0;
        // Every frame all live laser shots are read again, so one shot is counted in many frames
        // and shots only has to be above zero. Each shot's angle off the x axis comes from
        // atan2(z, x) of its original velocity; a shot straight along +x gives 0, and the widest
        // must stay within 1.6 degrees.
        Host.Run(3.5f, () => {
            foreach (LaserCannonAmmo shot in GameObject.Find("AliveAmmoContainer").transform.GetComponentsInChildren<LaserCannonAmmo>())
            {
                widest = Math.Max(widest, Math.Abs(Mathf.Atan2(shot.OriginalSpeed.z, shot.OriginalSpeed.x) * Mathf.Rad2Deg));
                shots++;
            }
            return false;
        });
        Assert.True(shots > 0);
        Assert.True(widest <= 1.6f, "a shot " + widest + " degrees off the aim");
        Assert.Empty(Host.errors);
    }

    /// <summary>Lets a tracker come at the player and counts the hits the shield takes, each
    /// followed by a moment of invulnerability, until the player dies or the time is up.</summary>
    static int HitsTaken(float seconds)
    {
        Enemy(3);
        int hits = 0;
        // was holds last frame's invulnerability so only a rising edge counts as a hit; a long
        // invulnerable stretch counts once.
        bool was = false;
        Host.Run(seconds, () => {
            if (Player.Invulnerable && !was) hits++;
            was = Player.Invulnerable;
            // The player's death ends the wait early; otherwise it runs the full time.
            return !Player.Alive;
        });
        return hits;
    }

    /// <summary>
    /// Gathers the enemies that every Spawner-tagged object reports as on screen into one flat
    /// array.
    /// </summary>
    static EnemyController[] OnScreen() { return GameObject.FindGameObjectsWithTag("Spawner").SelectMany(s => s.GetComponent<Spawner>().OnScreenEnemys).ToArray(); }

    [Fact]
    public void SitmTakesSevenHitsAtLevelOneBeforeThePlayerDies()
    {
        StartRun("IonCannon", "SITM");
        // Thirty seconds is only a ceiling; exactly seven invulnerability starts must come before
        // death.
        Assert.Equal(7, HitsTaken(30f));
        Assert.False(Player.Alive);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void AStealthMineArmedInsideSitmsPushStaysWhereItArmed()
    {
        StartRun("IonCannon", "SITM");
        // A stealth mine is spawned 1.5 units right, and the wait lasts up to 2 s for it to arm
        // before its position is recorded.
        StealthMineController mine = (StealthMineController)Enemy(1.5f, kind: PoolableEnum.StealthMine);
        Host.Run(2f, () => mine.isActivated);
        Vector3 at = mine.transform.position;
        EnemyController tracker = Enemy(-2);
        Run(0.5f);
        // A tracker 2 units left must be thrown beyond 5 units within half a second, while the
        // armed mine's position must match exactly.
        Assert.True((tracker.transform.position - Player.transform.position).magnitude > 5f);
        Assert.Equal(at, mine.transform.position);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void MagnetoShieldWidensThePickUpRangeAndTakesThreeHits()
    {
        StartRun("IonCannon", "MagnetoShield");
        // The pick-up range's x scale is compared to three decimal places.
        Assert.Equal(1.8f, Player.pickUpRange.transform.localScale.x, 3);
        Assert.Equal(3, HitsTaken(30f));
        Assert.False(Player.Alive);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void RadarShieldPointsADotAtEachEnemyOnScreenAndTakesFiveHits()
    {
        StartRun("IonCannon", "RadarShield");
        // Waits up to 10 s for a spawner to put an enemy on screen, then 0.2 s more for the dots
        // to catch up.
        Host.Run(10f, () => OnScreen().Length > 0);
        Run(0.2f);
        Vector3 player = Player.transform.position;
        // Each active RadarShieldDot's first child is the point compared, and one dot is expected
        // per on-screen enemy.
        Transform[] dots = Host.Live().Where(go => go.activeInHierarchy && go.GetComponent<RadarShieldDot>() != null).Select(go => go.transform.GetChild(0)).ToArray();
        EnemyController[] enemies = OnScreen();
        Assert.Equal(enemies.Length, dots.Length);
        Func<Vector3, Vector3> flat = v => new Vector3(v.x, 0, v.z).normalized;
        // Directions are flattened to the ground plane and normalized, so height is ignored; a dot
        // product above 0.99 puts the dot within about 8 degrees of the enemy's bearing from the
        // player.
        Assert.All(enemies, e => Assert.Contains(dots, d => Vector3.Dot(flat(d.position - player), flat(e.transform.position - player)) > 0.99f));

        Assert.Equal(5, HitsTaken(30f));
        Assert.False(Player.Alive);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void AntiAntivirusTakesOneHitAndComesBackAfterItsCooldown()
    {
        StartRun("IonCannon", "AntiAntivirus");
        EnemyController first = Enemy(3);
        // Waits for the first hit, seen as invulnerability, then kills that tracker by hand so it
        // can't hit again.
        Host.Run(2f, () => Player.Invulnerable);
        Assert.True(Player.Invulnerable);
        first.Alive = false;
        // K is held across 15.5 s, by which the shield is expected back; the player must still be
        // alive.
        Input.SetKey(KeyCode.K, true);
        Run(15.5f);
        Input.SetKey(KeyCode.K, false);
        Assert.True(Player.Alive);

        // With the shield back, one more hit is absorbed and the next kills the player within 5 s.
        Assert.Equal(1, HitsTaken(5f));
        Assert.False(Player.Alive);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ExplosiveShieldTakesOneHitWithABlastThatDamagesNearbyEnemiesAndComesBack()
    {
        StartRun("IonCannon", "ExplosiveShield");
        Enemy(3);
        // The second tracker is 9 units to the side, so both being killed 0.4 s after the hit
        // shows the blast reached at least that far.
        Enemy(0, 9);
        Host.Run(2f, () => Player.Invulnerable);
        Run(0.4f);
        Assert.Equal(2, GameInfoController.instance.KilledEnemies);
        Input.SetKey(KeyCode.K, true);
        Run(16.5f);
        Input.SetKey(KeyCode.K, false);
        Assert.True(Player.Alive);

        // A far tracker at 20 units is added beside the one HitsTaken spawns at 3; still only one
        // hit is absorbed before death.
        Enemy(0, 20);
        Assert.Equal(1, HitsTaken(5f));
        Assert.False(Player.Alive);
        Assert.Empty(Host.errors);
    }

    /// <summary>Counts the logicBombExploded notifications, as the tutorial listens for them.</summary>
    class BombListener : MonoBehaviour
    {
        public int exploded;

        /// <summary>
        /// The method's name is the notification name this object is registered for, and each call
        /// adds one.
        /// </summary>
        void logicBombExploded() { exploded++; }
    }

    [Fact]
    public void GreedyVirusMultipliesTheMoneyWhileOnAndDrainsItsEnergy()
    {
        StartRun("IonCannon", skill: "GreedyVirus");
        // Three energy at start; one press turns the multiplier on.
        Assert.Equal(3f, Player.EnergyNow);
        RightClick();
        Assert.Equal(1.5f, GameInfoController.instance.MoneyMultiplier);
        GameInfoController.instance.collectMoney(10);
        // 10 collected at 1.5x gives a total of 15.
        Assert.Equal(15, GameInfoController.instance.TotalMoney);
        Run(1f);
        // After 1 s on, energy sits between 2.82 and 2.86, about 0.16 drained per second.
        Assert.InRange(Player.EnergyNow, 2.82f, 2.86f);

        RightClick();
        Assert.Equal(1f, GameInfoController.instance.MoneyMultiplier);
        float energy = Player.EnergyNow;
        Run(0.5f);
        // Turned off, the multiplier falls back to 1 and energy stays exactly where it was.
        Assert.Equal(energy, Player.EnergyNow);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void LogicBombIsHeldWhileFiringThrownOnReleaseAndExplodesOnAnEnemyOrAfterItsTime()
    {
        StartRun("IonBlaster", skill: "LogicBomb");
        BombListener listener = new GameObject("Listener").AddComponent<BombListener>();
        NotificationCenter.DefaultCenter.AddObserver(listener, "logicBombExploded");
        LogicBomb bomb = (LogicBomb)Player.ActiveSkill;
        AimRight();
        Run(1f);
        EnemyController enemy = Enemy(16);
        RightClick();
        // Throwing without the fire button held costs one of the three energy at once.
        Assert.Equal(2f, Player.EnergyNow);
        Host.Run(2f, () => listener.exploded > 0);
        // A further 0.1 s checks that no second explosion follows the first.
        Run(0.1f);
        Assert.Equal(1, listener.exploded);
        Assert.True(Damaged(enemy));
        Assert.True(Player.Weapon.WeaponEnabled);

        Run(0.5f);
        // Holding fire before the skill press keeps the bomb on the weapon anchor with the weapon
        // disabled; releasing fire throws it, leaving it unparented, and re-enables the weapon.
        Input.SetMouseButton(0, true);
        Run(0.3f);
        RightClick();
        Assert.Same(Player.weaponAnchor.transform, bomb.transform.parent);
        Assert.False(Player.Weapon.WeaponEnabled);
        Input.SetMouseButton(0, false);
        Run(0.2f);
        Assert.Null(bomb.transform.parent);
        Assert.True(Player.Weapon.WeaponEnabled);
        // With nothing near, the second bomb must explode on its own within 3 s; two uses leave 1
        // energy.
        Host.Run(3f, () => listener.exploded > 1);
        Assert.Equal(2, listener.exploded);
        Assert.Equal(1f, Player.EnergyNow);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void AnIonBlasterBallAlreadyFiredOutlivesALogicBomb()
    {
        StartRun("IonBlaster", skill: "LogicBomb");
        AimRight();
        Input.SetMouseButton(0, true);
        Run(1.2f);
        Input.SetMouseButton(0, false);
        Run(0.2f);
        // A 1.2 s hold then release fires one ball; Single fails if none or several are active.
        IonBlasterAmmo ball = Live<IonBlasterAmmo>().Single(a => a.gameObject.activeInHierarchy);
        RightClick();
        Run(0.5f);
        Assert.True(ball.gameObject.activeInHierarchy);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void OverclockSpeedsThePlayerUpWhileOnAndDrainsItsEnergy()
    {
        StartRun("IonCannon", skill: "Overclock");
        RightClick();
        Run(1f);
        // After 1 s on, speed is 16.5 against the 11 it returns to, 1.5 times, and about 0.4
        // energy is drained.
        Assert.Equal(16.5f, Player.speed);
        Assert.InRange(Player.EnergyNow, 2.58f, 2.62f);
        RightClick();
        Run(0.1f);
        Assert.Equal(11f, Player.speed);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ShakeWavePushesNearbyEnemiesAwayForOneEnergy()
    {
        StartRun("IonCannon", skill: "ShakeWave");
        EnemyController enemy = Enemy(5);
        RightClick();
        Run(0.3f);
        // An enemy 5 units away must be over 12 units off within 0.3 s, for one energy.
        Assert.True((enemy.transform.position - Player.transform.position).magnitude > 12f);
        Assert.Equal(2f, Player.EnergyNow);
        Assert.True(Player.Alive);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void TrojanStealthHidesThePlayerFromTheEnemiesWhileOn()
    {
        StartRun("IonCannon", skill: "TrojanStealth");
        TrojanStealth stealth = (TrojanStealth)Player.ActiveSkill;
        Renderer eye = Player.physicalParts.FindChild("Eye").GetComponent<Renderer>();
        RightClick();
        // The enemy target is cleared in the same frame as the press, before any further run.
        Assert.Null(IAGlobalController.targetTransform);
        Run(0.5f);
        Assert.True(Player.IsInvisible);
        // The eye's shared material is swapped for the skill's invisible one, compared by
        // reference.
        Assert.Same(stealth.materialOjoInvisible, eye.sharedMaterial);
        Assert.InRange(Player.EnergyNow, 2.7f, 2.76f);

        RightClick();
        // Turning it off hands the target back to the player at once; the eye material changes
        // within 0.5 s.
        Assert.Same(Player.transform, IAGlobalController.targetTransform);
        Run(0.5f);
        Assert.False(Player.IsInvisible);
        Assert.NotSame(stealth.materialOjoInvisible, eye.sharedMaterial);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void TrojanSustituteLeavesADecoyTheEnemiesChaseUntilOneReachesIt()
    {
        StartRun("IonCannon", skill: "TrojanSustitute");
        TrojanSustitute decoy = (TrojanSustitute)Player.ActiveSkill;
        RightClick();
        // Launch time, checked later against the decoy's own lifetime.
        float launched = Time.time;
        Run(0.3f);
        // After the press the decoy's physical parts are the enemy target, the decoy is detached
        // from the player, and the player turns invisible for one energy.
        Assert.Same(decoy.physicalParts.transform, IAGlobalController.targetTransform);
        Assert.Null(decoy.transform.parent);
        Assert.True(Player.IsInvisible);
        Assert.Equal(2f, Player.EnergyNow);

        // D is held half a second so the player and decoy are apart before a tracker spawns 8
        // units back on z.
        Input.SetKey(KeyCode.D, true);
        Run(0.5f);
        Input.SetKey(KeyCode.D, false);
        EnemyController enemy = Enemy(0, -8);
        Vector3 start = enemy.transform.position;
        Run(0.3f);
        Vector3 toDecoy = (decoy.transform.position - start).normalized;
        // Over 0.3 s the tracker's heading must match the direction from its start to the decoy
        // within a dot of 0.99.
        Assert.True(Vector3.Dot((enemy.transform.position - start).normalized, toDecoy) > 0.99f);
        // The decoy is re-parented to the player when it ends; ending before maxSustituteTimeAlive
        // shows a tracker reaching it ended it, and the player is the target again.
        Host.Run(3f, () => decoy.transform.parent != null);
        Assert.True(Time.time - launched < decoy.maxSustituteTimeAlive);
        Assert.Same(Player.transform, decoy.transform.parent);
        Assert.Same(Player.transform, IAGlobalController.targetTransform);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void TrojanSustituteLeavesOneDecoyALevelBeforeThePlayerShowsAgain()
    {
        // Each pass starts a new run; level 1 must leave one decoy and level 2 two.
        for (int level = 1; level <= 2; level++)
        {
            StartRun("IonCannon", skill: "TrojanSustitute", level: level);
            TrojanSustitute decoy = (TrojanSustitute)Player.ActiveSkill;
            int decoys = 0;
            bool shown = false;
            RightClick();
            Host.Run(20f, () => {
                // Rising edges of the sustitute object count decoys; the stop also needs one
                // decoy, so the visible player before the first one doesn't end the wait.
                if (decoy.sustitute.activeSelf && !shown) decoys++;
                shown = decoy.sustitute.activeSelf;
                return decoys > 0 && !Player.IsInvisible;
            });
            Assert.Equal(level, decoys);
            Assert.Empty(Host.errors);
        }
    }

    [Fact]
    public void TrojanSustituteAtLevelFiveBuildsWithTheRestOfTheLoadout()
    {
        // Level 5 applies to the weapon, the SITM shield and the skill alike.
        StartRun("IonCannon", "SITM", "TrojanSustitute", 5);
        Assert.IsType<TrojanSustitute>(Player.ActiveSkill);
        Assert.IsType<SITM>(Player.Shield);
        // With a skill equipped the energy maximum is 3, against 0 with none.
        Assert.Equal(3f, Player.EnergyMax);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void WithItsEnergySpentASkillDoesNothing()
    {
        StartRun("IonCannon", skill: "ShakeWave");
        // Three uses 1.1 s apart spend all three energy.
        for (int i = 0; i < 3; i++)
        {
            RightClick();
            Run(1.1f);
        }
        Assert.Equal(0f, Player.EnergyNow);
        EnemyController enemy = Enemy(5);
        RightClick();
        Run(0.3f);
        // A fourth press with no energy must not push an enemy 5 units away, and the skill's
        // sphere collider stays off.
        Assert.True((enemy.transform.position - Player.transform.position).magnitude < 5f);
        Assert.False(Player.ActiveSkill.GetComponent<SphereCollider>().enabled);
        Assert.Empty(Host.errors);
    }
}
