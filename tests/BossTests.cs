/*
 * Plays each boss fight of the game through the test host. StartAtBoss edits the save data and
 * stage templates before GameScene loads, so the run opens at one stage's boss level, and Boss<T>
 * polls the live objects for the active boss. Each fact then drives the player frame by frame with
 * ShootAt, WalkTo and key presses inside Host.Run conditions, recording per-frame state such as
 * whether a shell or shield is open and the life before and after, and asserting the rules on each
 * transition. Release stops the shooting and walking before the end checks, AssertNextStage checks
 * that the boss's death moves the run to stage 2, and each fact requires Host.errors to be empty
 * at its end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class BossTests : PlayTest
{
    /// <summary>Starts a run at the boss level of the named stage: only that stage may come first
    /// (the first games' cube rule is passed), its path keeps only its fifth level, and the player
    /// carries a shield whose first hit leaves it unhurt for the rest of the run.</summary>
    static void StartAtBoss(string stage)
    {
        Load("Copyright");
        // The save data and the stage templates are changed between the two scene loads, so
        // GameScene starts with both already edited.
        SavedDataController saved = SavedDataController.instance;
        saved.GearSavedData.EquippedWeapon = "Prefabs/Weapons/IonCannon";
        saved.GearSavedData.EquippedShield = "Prefabs/Shields/SITM";
        saved.AchievementsSavedData.GamesPlayed = 15;
        // Every stage template is written, not only the named one: the named stage gets true and
        // each other stage gets false.
        foreach (GameObject template in Resources.LoadAll<GameObject>("Prefabs/Stages"))
            template.GetComponent<Stage>().canBeFirstStage = template.name == stage;
        // The stage's first child is its path. The loop below keeps detaching the path's first
        // child until one is left, so the last child stays: a path of five levels loses four and
        // keeps its fifth.
        Transform path = Resources.Load<GameObject>("Prefabs/Stages/" + stage).transform.GetChild(0);
        while (path.childCount > 1) path.GetChild(0).SetParent(null);
        Load("GameScene");
        Run(0.2f);
        // The invulnerability lasts 1000 seconds, so hit |= Player.Invulnerable in the fights
        // below stays true from the first hit on.
        Player.durationInvulnerability = 1000f;
    }

    static T Boss<T>() where T : EnemyController
    {
        // Inactive pooled copies are passed over, and the result is null until the boss is out, so
        // callers poll it inside Host.Run.
        return Host.Live().Select(go => go.GetComponent<T>()).FirstOrDefault(b => b != null && b.gameObject.activeInHierarchy);
    }

    /// <summary>A run at the Cube boss level, once the boss is out.</summary>
    static CubeBoss StartAtCube()
    {
        StartAtBoss("CubeBossStage");
        CubeBoss cube = null;
        // The assignment inside the condition keeps the boss that was found; if none shows within
        // 10 seconds, null is returned.
        Host.Run(10f, () => (cube = Boss<CubeBoss>()) != null);
        return cube;
    }

    static void Release()
    {
        // Letting go of the mouse stops the firing. Walking to the player's own position gives it
        // a target it already stands on, in place of the last one a fight set.
        Input.SetMouseButton(0, false);
        WalkTo(Player.transform.position);
    }

    /// <summary>The boss's death ends the level and the stage; the next stage's banner shows.</summary>
    static void AssertNextStage(StageIDEnum boss)
    {
        Host.Run(15f, () => Banner() == "Security Protocol 2");
        // Single throws unless exactly one Stage is active once the banner shows, so the boss's
        // stage must already be off by then.
        Stage next = Host.Live().Select(go => go.GetComponent<Stage>()).Single(s => s != null && s.gameObject.activeInHierarchy);
        Assert.NotEqual(boss, next.stageID);
        Assert.Equal(2, next.StageNumber);
        Assert.Equal(2, GameInfoController.instance.Level);
        Assert.True(Player.Alive);
    }

    static string Banner()
    {
        // The result is what follows the first ": " of the printed line: "…/ChangeStageText:
        // Security Protocol 2" gives "Security Protocol 2". With no such line on screen, the ?.
        // makes the result null.
        string line = ScreenPrinter.Texts().FirstOrDefault(t => t.StartsWith("Canvas/InGameUI/ChangeStage/ChangeStageText: "));
        return line?.Substring(line.IndexOf(": ") + 2);
    }

    [Fact]
    public void TheCubeBossOpensForAShareOfItsLifeAndItsDeathEndsTheFirstStage()
    {
        CubeBoss cube = StartAtCube();
        SkinnedMeshRenderer shell = cube.GetComponentInChildren<SkinnedMeshRenderer>();
        // closedLife is the life last seen while the shell was shut, and each opening's damage is
        // measured from it.
        int life = cube.life, closedLife = life;
        bool wasOpen = false, hit = false;
        List<int> openings = new List<int>();
        Host.Run(300f, () => {
            ShootAt(cube.transform.position);
            hit |= Player.Invulnerable;
            // A blend shape 1 weight over 80 counts as open; any weight of 80 or less counts as
            // shut.
            bool open = shell.GetBlendShapeWeight(1) > 80;
            // Shut on this frame and on the last one: no shot may have hurt it in between.
            if (!open && !wasOpen) Assert.Equal(closedLife, cube.life);
            // The shell just closed, so the damage of the opening that ended is recorded:
            // closedLife 45 and life 38 give 7.
            if (!open && wasOpen) openings.Add(closedLife - cube.life);
            if (!open) closedLife = cube.life;
            wasOpen = open;
            return !cube.Alive;
        });
        Release();
        // The loop returns on the frame the cube dies, so the opening it died in is added here. If
        // it was shut on that frame, closedLife already equals its life and this adds 0.
        openings.Add(closedLife - cube.life);

        Assert.False(cube.Alive);
        Assert.True(hit);
        Assert.Equal(45, life);
        Assert.True(openings.Count(d => d > 0) >= 3);
        // The cap also bounds that last opening, the one added after the loop.
        Assert.All(openings, d => Assert.InRange(d, 0, cube.maxLifePerOpen));
        AssertNextStage(StageIDEnum.CubeBossLevel);
        Assert.Equal(1, AchievementCenterController.instance.EnemiesKilledThisGame[Spawner.SpawnerType.BossCube]);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void AHitThatTheOpenCubeCapsDoesTheRestOfTheOpeningAndItsBulletKeepsItsDamage()
    {
        CubeBoss cube = StartAtCube();
        int life = cube.life;
        // This runs until the first opening's cap is reached; the next line requires the life to
        // sit exactly on the cap, not below it.
        Host.Run(120f, () => { ShootAt(cube.transform.position); return cube.life <= life - cube.maxLifePerOpen; });
        Assert.Equal(life - cube.maxLifePerOpen, cube.life);
        // After the capped hit, every live IonCannonAmmo still holds ammoDamage 1.
        Assert.All(Live<IonCannonAmmo>(), a => Assert.Equal(1, a.ammoDamage));
        // This stops at the first frame the life goes under the first opening's cap.
        Host.Run(120f, () => { ShootAt(cube.transform.position); return cube.life < life - cube.maxLifePerOpen; });
        Release();
        Assert.Equal(life - cube.maxLifePerOpen - 2, cube.life);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void TheCubeBossOrbitTurnsBothWays()
    {
        CubeBoss cube = StartAtCube();
        // last and d are the cube's offset from the player on consecutive frames; the change of
        // bearing between them gives its angular speed around the player.
        Vector3 last = cube.transform.position - Player.transform.position;
        int clockwise = 0, counter = 0;
        Host.Run(60f, () => {
            Vector3 d = cube.transform.position - Player.transform.position;
            // Atan2(x, z) is the bearing in degrees, and DeltaAngle keeps the change within ±180
            // across the wrap: 170 to -170 gives 20, not -340. Times Deg2Rad over deltaTime, this
            // is radians per second, the unit in which it is compared with rotationSpeed.
            float turn = Mathf.DeltaAngle(Mathf.Atan2(last.x, last.z) * Mathf.Rad2Deg, Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg) * Mathf.Deg2Rad / Time.deltaTime;
            // Only frames of steady orbit count: the distance is within 1.5 of distanceFromPlayer
            // and the speed is within 0.2 of rotationSpeed, in either direction.
            if (Mathf.Abs(d.magnitude - cube.distanceFromPlayer) < 1.5f && Mathf.Abs(Mathf.Abs(turn) - cube.rotationSpeed) < 0.2f)
            {
                if (turn > 0) clockwise++;
                else counter++;
            }
            last = d;
            // The condition never holds, so the run always lasts the full 60 seconds.
            return false;
        });
        Assert.True(clockwise > 60 && counter > 60, "frames turning each way: " + clockwise + ", " + counter);
        Assert.Empty(Host.errors);
    }

    /// <summary>One frame of the fight: the player stands off the line of the nearest live gun,
    /// or of the core once no gun is left, and shoots at it; returns the live guns.</summary>
    static MachineGunBossWeapon[] FightMachineGun(MachineGunBoss boss)
    {
        // Only active guns are found, dying ones included, so callers count dying guns in the
        // array's length; the target choice skips them.
        MachineGunBossWeapon[] guns = boss.GetComponentsInChildren<MachineGunBossWeapon>();
        Vector3 center = boss.transform.position;
        MachineGunBossWeapon gun = guns.Where(g => !g.IsDying).OrderBy(g => (g.transform.position - Player.transform.position).sqrMagnitude).FirstOrDefault();
        Vector3 target = gun != null ? gun.transform.position : center;
        // The walk point lies 10 from the centre, on the gun's bearing turned 25 degrees about y.
        // With no live gun left, no walk is set and the player keeps its last target.
        if (gun != null) WalkTo(center + Quaternion.Euler(0, 25, 0) * (target - center).normalized * 10);
        ShootAt(target);
        return guns;
    }

    [Fact]
    public void TheMachineGunBossLosesItsGunsInItsOpenWindowsThenItsCoreAndItsDeathEndsTheStage()
    {
        StartAtBoss("MachineGunBossStage");
        MachineGunBoss boss = null;
        Host.Run(10f, () => (boss = Boss<MachineGunBoss>()) != null);
        // gunsAtFirstOpening stays 0 until a shield is first seen down, so it serves as a flag as
        // well as a count.
        int life = boss.life, gunsAtFirstOpening = 0;
        bool hit = false, lastGunInSlot1 = false;
        Host.Run(300f, () => {
            hit |= Player.Invulnerable;
            MachineGunBossWeapon[] guns = FightMachineGun(boss);
            if (gunsAtFirstOpening == 0 && guns.Any(g => !g.shield.activeSelf)) gunsAtFirstOpening = guns.Length;
            lastGunInSlot1 |= guns.Length == 1 && guns[0].transform.parent.gameObject == boss.slot1;
            // While any gun, dying or not, is on the boss, the core's life must not move.
            if (guns.Length > 0) Assert.Equal(life, boss.life);
            return !boss.Alive;
        });
        Release();

        Assert.False(boss.Alive);
        Assert.True(hit);
        Assert.Equal(6, gunsAtFirstOpening);
        Assert.True(lastGunInSlot1);
        AssertNextStage(StageIDEnum.MachineGunBossLevel);
        Assert.False(boss.transform.parent.gameObject.activeSelf);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void TheMachineGunBossBulletsThatNeverComeOnScreenGoBackToTheirPoolOnceTheirTimeIsUp()
    {
        StartAtBoss("MachineGunBossStage");
        Host.Run(10f, () => Boss<MachineGunBoss>() != null);
        Dictionary<BulletMachineGunBoss, float> fired = new Dictionary<BulletMachineGunBoss, float>();
        HashSet<BulletMachineGunBoss> seen = new HashSet<BulletMachineGunBoss>();
        List<float> unseenLives = new List<float>();
        Host.Run(60f, () => {
            // Each frame, the player keeps walking toward (50, 0, 50), and every
            // BulletMachineGunBoss in the scene, active or pooled, is checked.
            WalkTo(new Vector3(50, 0, 50));
            foreach (BulletMachineGunBoss bullet in Live<BulletMachineGunBoss>())
            {
                // fired holds the time of the first frame a bullet is seen active. It is cleared
                // when the bullet goes inactive, so a bullet reused from the pool is timed again.
                if (bullet.gameObject.activeInHierarchy && !fired.ContainsKey(bullet)) fired[bullet] = Time.time;
                if (bullet.gameObject.activeInHierarchy && bullet.GetComponent<MeshRenderer>().isVisible) seen.Add(bullet);
                if (bullet.gameObject.activeInHierarchy || !fired.ContainsKey(bullet)) continue;
                // Remove reports whether the bullet was ever visible and also clears it for the
                // bullet's next use; only bullets never seen give a lifetime.
                if (!seen.Remove(bullet)) unseenLives.Add(Time.time - fired[bullet]);
                fired.Remove(bullet);
            }
            return false;
        });
        Release();
        // maxTimeAlive is read from the first bullet in the scene, so all bullets are taken to
        // share it.
        float maxTimeAlive = Live<BulletMachineGunBoss>().First().maxTimeAlive;
        Assert.NotEmpty(unseenLives);
        Assert.All(unseenLives, life => Assert.InRange(life, maxTimeAlive + 0.9f, maxTimeAlive + 1.2f));
        Assert.Empty(Host.errors);
    }

    static int Life(MachineGunBossWeapon gun)
    {
        // Reads the non-public instance field life by reflection and unboxes it as an int.
        return (int)typeof(MachineGunBossWeapon).GetField("life", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(gun);
    }

    [Fact]
    public void AReusedMachineGunBossHasItsShieldsClosedAndItsGunsAtFullLife()
    {
        StartAtBoss("MachineGunBossStage");
        MachineGunBoss boss = null;
        Host.Run(10f, () => (boss = Boss<MachineGunBoss>()) != null);
        // The fight runs until the first frame any shield is down, so some gun can be hurt before
        // the kill.
        Host.Run(120f, () => FightMachineGun(boss).Any(g => !g.shield.activeSelf));
        Release();
        Run(0.5f);
        // This proves a gun was damaged, so the checks after reuse show a reset and not an
        // untouched boss.
        Assert.Contains(boss.GetComponentsInChildren<MachineGunBossWeapon>(), g => Life(g) < g.initLife);
        Input.SetKey(KeyCode.K, true);
        Host.Frame();
        Input.SetKey(KeyCode.K, false);
        Assert.False(boss.Alive);

        // The same boss object must come back alive within 10 seconds; one more second passes
        // before its guns are counted.
        Host.Run(10f, () => boss.Alive);
        Run(1f);
        MachineGunBossWeapon[] guns = boss.GetComponentsInChildren<MachineGunBossWeapon>();
        Assert.Equal(6, guns.Length);
        Assert.All(guns, g => Assert.True(g.shield.activeSelf));
        Assert.All(guns, g => Assert.Equal(g.initLife, Life(g)));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void AMachineGunBossKilledByKAtItsLastCannonComesBackWithItsSixGunsInTheirOwnSlots()
    {
        StartAtBoss("MachineGunBossStage");
        MachineGunBoss boss = null;
        Host.Run(10f, () => (boss = Boss<MachineGunBoss>()) != null);
        Host.Run(300f, () => {
            MachineGunBossWeapon[] guns = FightMachineGun(boss);
            // This stops at one gun left in slot1 whose shield sits under another slot, the case
            // the reuse must undo.
            return guns.Length == 1 && guns[0].transform.parent.gameObject == boss.slot1 && guns[0].shield.transform.parent.gameObject != boss.slot1;
        });
        Release();
        Press(KeyCode.K);
        Assert.False(boss.Alive);

        Host.Run(10f, () => boss.Alive);
        Run(1f);
        MachineGunBossWeapon[] back = boss.GetComponentsInChildren<MachineGunBossWeapon>();
        Assert.Equal(6, back.Length);
        // Each shield must again share its gun's parent slot.
        Assert.All(back, g => Assert.Equal(g.shield.transform.parent, g.transform.parent));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void TheTrickyCheaterBossTakesDamageOnlyOnItsRealPartWhileOpenAndItsDeathEndsTheStage()
    {
        StartAtBoss("TrickyCheaterBossStage");
        TrickyCheaterBoss boss = null;
        Host.Run(10f, () => (boss = Boss<TrickyCheaterBoss>()) != null);
        Run(0.5f);
        TrickyCheaterBossPart[] parts = boss.GetComponentsInChildren<TrickyCheaterBossPart>();
        // Single requires exactly one real part; the fake is the first of the others.
        TrickyCheaterBossPart real = parts.Single(p => p.IsReal), fake = parts.First(p => !p.IsReal);
        int life = boss.life, closedLife = life;
        bool wasOpen = false, hit = false;
        List<int> openings = new List<int>();
        Host.Run(300f, () => {
            // During the first opening the fake part is shot, and after that the real one, so
            // openings[0] holds the damage done while shooting the fake.
            ShootAt((openings.Count == 0 ? fake : real).transform.position);
            hit |= Player.Invulnerable;
            // The boss counts as open when the real part's outer skin has a blend shape 1 weight
            // over 90.
            bool open = real.SkinnedMeshRendererOut.GetBlendShapeWeight(1) > 90;
            if (!open && !wasOpen) Assert.Equal(closedLife, boss.life);
            if (!open && wasOpen) openings.Add(closedLife - boss.life);
            if (!open) closedLife = boss.life;
            wasOpen = open;
            return !boss.Alive;
        });
        Release();

        Assert.True(hit);
        Assert.Equal(60, life);
        Assert.Equal(0, openings[0]);
        Assert.True(openings.Count(d => d > 0) >= 3);
        // Each opening is held to 35 percent of the starting life: 60 * 35 / 100 = 21 in integer
        // arithmetic.
        Assert.All(openings, d => Assert.InRange(d, 0, life * 35 / 100));
        AssertNextStage(StageIDEnum.TrickyCheaterBossLevel);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ATrickyCheaterBossKilledByKAndTakenAgainFromItsPoolOpensAndCanBeHurt()
    {
        StartAtBoss("TrickyCheaterBossStage");
        TrickyCheaterBoss boss = null;
        Host.Run(10f, () => (boss = Boss<TrickyCheaterBoss>()) != null);
        Run(0.5f);
        Press(KeyCode.K);
        Host.Run(30f, () => !boss.gameObject.activeInHierarchy);
        // the one spawned while it died goes the same way; the spawner then takes it again
        Press(KeyCode.K);
        Host.Run(30f, () => boss.gameObject.activeInHierarchy);
        Assert.True(boss.Alive);
        TrickyCheaterBossPart real = boss.GetComponentsInChildren<TrickyCheaterBossPart>().Single(p => p.IsReal);
        int life = boss.life;
        // it takes shots only when its state machine has opened it
        Host.Run(120f, () => {
            ShootAt(real.transform.position);
            return boss.life < life;
        });
        Release();
        Assert.True(boss.life < life);
        Assert.Empty(Host.errors);
    }

    /// <summary>With a shell that reappears quicker than the guns fade, the shell's shape change is
    /// over before the mini-laser attack's end phase is.</summary>
    [Fact]
    public void ARamielWhoseShellReappearsBeforeItsGunsFadeStillEndsItsMiniLaserAttack()
    {
        StartAtBoss("RamielBossStage");
        RamielController boss = null;
        Host.Run(10f, () => (boss = Boss<RamielController>()) != null);
        // This is set right after the boss is found, before any mini-laser attack begins.
        boss.hologramAppearTime = 0.3f;
        Host.Run(200f, () => boss.currentState is RamielStateAttackMiniLasers);
        Assert.IsType<RamielStateAttackMiniLasers>(boss.currentState);
        // If the attack never leaves its state, the 30-second wait runs out and the IsType check
        // below fails on it.
        Host.Run(30f, () => !(boss.currentState is RamielStateAttackMiniLasers));
        Assert.IsType<RamielStateIdle>(boss.currentState);
        Assert.False(boss.laserGuns.activeSelf);
        Assert.Empty(Host.errors);
    }

    /// <summary>Ramiel's minions out of its pool: appearing, alive or dying.</summary>
    static LaserTrackerMinion[] Minions()
    {
        return Host.Live().Select(go => go.GetComponent<LaserTrackerMinion>()).Where(m => m != null && m.gameObject.activeInHierarchy).ToArray();
    }

    /// <summary>Ramiel appears unhurt by shots and runs idle and its three attacks while the player
    /// only stands; then, fought, each damaging hit releases minions up to the cap, the shield
    /// rises at the cap and falls only once they are all dead, and Ramiel dies with none left.
    /// The player keeps off the nearest minion (or Ramiel) and shoots at it.</summary>
    [Fact]
    public void RamielAttacksReleasesMinionsWhenHitIsShieldedAtTheirCapAndDiesOnlyWithNoneLeft()
    {
        StartAtBoss("RamielBossStage");
        RamielController boss = null;
        Host.Run(10f, () => (boss = Boss<RamielController>()) != null);
        int life = boss.life;
        // For its first 1.5 seconds Ramiel is shot at; the life check after this loop shows those
        // shots did nothing.
        float appearing = Time.time + 1.5f;
        bool hit = false;
        HashSet<Type> states = new HashSet<Type>();
        Host.Run(200f, () => {
            if (Time.time < appearing) ShootAt(boss.transform.position);
            else Release();
            hit |= Player.Invulnerable;
            states.Add(boss.currentState.GetType());
            // A count of 4 only says that four state types were seen; SetEquals below checks which
            // ones.
            return states.Count == 4 && hit;
        });
        Assert.True(hit);
        Assert.True(states.SetEquals(new[] { typeof(RamielStateIdle), typeof(RamielStateAttackFatLaser), typeof(RamielStateAttackMiniLasers), typeof(RamielStateAttackDualLasers) }));
        Assert.Equal(life, boss.life);

        int lastLife = life, lastCount = 0, raised = 0, lowered = 0, most = 0;
        bool shielded = false;
        Host.Run(300f, () => {
            // Each frame first compares Ramiel and its minions with the last frame's values, then
            // moves and shoots.
            LaserTrackerMinion[] minions = Minions();
            // The shield counts as up only while it is active with a positive x scale, so a shield
            // scaled to 0 reads as down.
            bool up = boss.centerShield.gameObject.activeSelf && boss.centerShield.localScale.x > 0;
            // The shield was up on both frames, so no damage may pass.
            if (up && shielded) Assert.Equal(lastLife, boss.life);
            // Rising edge: the minions must be at the cap, unless Ramiel is already dead.
            if (up && !shielded)
            {
                raised++;
                Assert.True(minions.Length == boss.maxMinionsAlive || boss.life < 1);
            }
            // Falling edge: every minion must be gone.
            if (!up && shielded)
            {
                lowered++;
                Assert.Empty(minions);
            }
            // A damaging hit on a living Ramiel must add minions on that frame, unless the cap was
            // already reached.
            if (boss.life < lastLife && boss.life > 0) Assert.True(minions.Length > lastCount || minions.Length == boss.maxMinionsAlive);
            most = Math.Max(most, minions.Length);
            shielded = up;
            lastLife = boss.life;
            lastCount = minions.Length;
            LaserTrackerMinion minion = minions.Where(m => m.Alive).OrderBy(m => (m.transform.position - Player.transform.position).sqrMagnitude).FirstOrDefault();
            Vector3 target = minion != null ? minion.transform.position : boss.transform.position;
            Vector3 away = Player.transform.position - target;
            // The player goes 10 from the target, on its own bearing turned 40 degrees about y.
            // When it stands on the target, forward is used, since a zero vector has no direction.
            WalkTo(target + Quaternion.Euler(0, 40, 0) * (away.sqrMagnitude > 0.01f ? away.normalized : Vector3.forward) * 10);
            ShootAt(target);
            return !boss.Alive;
        });
        Release();

        Assert.False(boss.Alive);
        Assert.True(boss.life < 1);
        Assert.Empty(Minions());
        // most must reach the cap exactly and never go past it.
        Assert.Equal(boss.maxMinionsAlive, most);
        Assert.True(raised >= 2 && lowered >= 2, "shield raised " + raised + ", lowered " + lowered);
        AssertNextStage(StageIDEnum.RamielBossLevel);
        Assert.Empty(Host.errors);
    }
}
