// The enemy kinds in a run: each brought by its level's spawner, attacking the player, taking the
// player's shots only where its class allows, dying with its score, its kill for the level and its
// loot, and going back to its pool; and the slips mended in them.
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Kinds = Spawner.SpawnerType;

public class EnemyTests : PlayTest
{
    /// <summary>Starts a run whose first level holds the spawners the stage trees give these kinds
    /// in place of its own, once they have started; returns the first kind's.</summary>
    static Spawner StartWith(params Kinds[] kinds)
    {
        StartRun();
        Spawner[] spawners = Host.Live().Select(go => go.GetComponent<Spawner>()).Where(s => s != null).ToArray();
        // A spawner sits three levels below its stage (spawner, level, path, stage); own is the
        // first spawner found in Level1 of a stage that may open the run.
        Transform own = spawners.First(s => s.transform.parent.name == "Level1" && s.transform.parent.parent.parent.GetComponent<Stage>().canBeFirstStage).transform;
        Transform first = own.parent;
        // Each kind's spawner is taken from any level but Level5, in any stage.
        Spawner[] chosen = kinds.Select(kind => spawners.First(s => s.spawnerType == kind && s.transform.parent.name != "Level5")).ToArray();
        // The level's own spawner swaps into the first chosen spawner's place, unless it is itself
        // one of the chosen. SetParent with false keeps local positions.
        if (!chosen.Contains(own.GetComponent<Spawner>())) own.SetParent(chosen[0].transform.parent, false);
        // Every chosen spawner then moves under the first level.
        foreach (Spawner spawner in chosen) spawner.transform.SetParent(first, false);
        Host.Frame();
        return chosen[0];
    }

    /// <summary>Lets the spawner keep one of its kind at a time, so that the test watches that one.</summary>
    static Spawner Alone(Spawner spawner)
    {
        // With both limits at 1, the spawner makes a single enemy of the kind, so Find has only
        // that one to return.
        spawner.maxEnemysSimultaneous = 1;
        spawner.maxSpawnCount = 1;
        return spawner;
    }

    static T Find<T>(Kinds kind) where T : EnemyController
    {
        // Only active, living enemies count; a dead one on its way back to the pool is skipped.
        return Host.Live().Select(go => go.GetComponent<T>()).FirstOrDefault(e => e != null && e.type == kind && e.gameObject.activeInHierarchy && e.Alive);
    }

    static T Await<T>(Kinds kind, float seconds = 20f) where T : EnemyController
    {
        T found = null;
        // This waits up to the given seconds, and the NotNull check below fails at once if none
        // appears.
        Host.Run(seconds, () => (found = Find<T>(kind)) != null);
        Assert.NotNull(found);
        return found;
    }

    static float Distance(Component c) { return (c.transform.position - Player.transform.position).magnitude; }

    /// <summary>Points the mouse from the screen centre toward a world point, as the aim reads it.</summary>
    static void AimAt(Vector3 target)
    {
        Vector3 d = target - Player.transform.position;
        // Ten screen units per world unit from (960, 540), with world x on screen x and world z on
        // screen y: a target 3 right and 2 ahead of the player gives (990, 560).
        Input.mousePosition = new Vector3(960 + d.x * 10, 540 + d.z * 10, 0);
    }

    /// <summary>Each frame: moves the player toward the target while it is farther than far and
    /// away while it is nearer than near, aims where a shot will meet it and fires when asked,
    /// until the condition holds.</summary>
    static void Fight(Func<Vector3> target, float near, float far, Func<bool> fire, Func<bool> until, float seconds = 20f)
    {
        Vector3 last = target();
        Host.Run(seconds, () => {
            Vector3 at = target(), d = at - Player.transform.position;
            // way is 1 beyond far, -1 within near and 0 in between. A key needs more than 1 unit
            // along its axis, so an axis within 1 unit presses nothing. With far 14, d (10, 0, 12)
            // has length 15.6, so way is 1 and D and W are held; with near 8, d (3, 0, 4) has
            // length 5, so way is -1 and A and S are held.
            float way = d.magnitude > far ? 1 : d.magnitude < near ? -1 : 0;
            Input.SetKey(KeyCode.D, way * d.x > 1);
            Input.SetKey(KeyCode.A, way * d.x < -1);
            Input.SetKey(KeyCode.W, way * d.z > 1);
            Input.SetKey(KeyCode.S, way * d.z < -1);
            // (at - last) / frameLength is the target's velocity per second. It is multiplied by
            // distance / 40, the time a shot at 40 units a second takes to arrive: a target moving
            // 5 a second at distance 20 is led by 2.5. On the first frame last equals at, so there
            // is no lead.
            AimAt(at + (at - last) / Host.frameLength * (d.magnitude / 40f));
            last = at;
            // fire is checked every frame, so shooting starts and stops with range or state.
            Input.SetMouseButton(0, fire());
            return until();
        });
        // Every movement key and the mouse are let go, so the next step begins with the player
        // still and not firing.
        foreach (KeyCode key in new[] { KeyCode.D, KeyCode.A, KeyCode.W, KeyCode.S }) Input.SetKey(key, false);
        Input.SetMouseButton(0, false);
    }

    /// <summary>Keeps 8 to 14 away from the enemy, firing while within 16, until it dies.</summary>
    static void ShootDown(EnemyController enemy)
    {
        Fight(() => enemy.transform.position, 8f, 14f, () => Distance(enemy) < 16f, () => !enemy.Alive);
        Assert.False(enemy.Alive);
    }

    static Func<bool> After(float seconds)
    {
        // The end time is fixed when After is called, not when the condition is first checked, so
        // a Func made before a Fight counts from that moment.
        float end = Time.time + seconds;
        return () => Time.time >= end;
    }

    static Transform Body(EnemyController enemy) { return enemy.transform.GetChild(0); }

    static SkinnedMeshRenderer Skin(EnemyController enemy) { return enemy.GetComponentInChildren<SkinnedMeshRenderer>(); }

    static bool Playing(string sound) { return SoundFXCenter.instance.GetComponents<AudioSource>().Any(a => a.isPlaying && a.clip != null && a.clip.name == sound); }

    /// <summary>Whether a shot fired from the player toward the point has been killed there: a
    /// killed shot bounces back.</summary>
    static bool Bounced(Vector3 toward)
    {
        // Any live shot moving away from the point counts (the dot of its velocity and the
        // player-to-point vector is below 0); shots are not matched to the target.
        return GameObject.Find("AliveAmmoContainer").transform.GetComponentsInChildren<AmmoController>().Any(shot => Vector3.Dot(shot.RigiBody.velocity, toward - Player.transform.position) < 0);
    }

    /// <summary>
    /// First throws if the enemy has no active descendant named Loot.
    /// </summary>
    static Transform LootOf(EnemyController enemy) { return enemy.GetComponentsInChildren<Transform>().First(t => t.name == "Loot"); }

    /// <summary>Waits for the dead enemy to go back to its pool, takes it from there again and
    /// spawns it at the point, as a spawner does.</summary>
    static void Reuse(EnemyController enemy, PoolableEnum kind, Vector3 at)
    {
        Host.Run(3f, () => !enemy.gameObject.activeSelf);
        GameObject again = null;
        // The pool is asked up to four times until the dead enemy itself comes out; with several
        // pooled copies of the kind, another may come first.
        for (int i = 0; i < 4 && again != enemy.gameObject; i++) again = PoolsController.getInstance().getFromPool(kind);
        Assert.Same(enemy.gameObject, again);
        enemy.transform.position = at;
        enemy.onSpawn();
    }

    /// <summary>The death: it scores, counts for its spawner, frees the loot the spawner put in it
    /// where it died (where its body is), and goes back to its pool.</summary>
    static void AssertDeath(Spawner spawner, EnemyController enemy, Action kill, Transform body = null)
    {
        body = body ?? enemy.transform;
        // The loot's children are taken before the kill, since afterwards they no longer sit under
        // Loot.
        Transform[] loot = LootOf(enemy).Cast<Transform>().ToArray();
        Assert.NotEmpty(loot);
        // Both counts are read before the kill so that each can be checked to have grown.
        int score = GameInfoController.instance.KilledEnemies, kills = spawner.EnemysDeathTotal;
        kill();
        Assert.True(GameInfoController.instance.KilledEnemies > score);
        Assert.True(spawner.EnemysDeathTotal > kills);
        Assert.All(loot, item => {
            Assert.Null(item.parent);
            Assert.True(item.gameObject.activeSelf);
            Assert.True((item.position - body.position).magnitude < 8, item.name + " at " + item.position);
        });
        Host.Run(5f, () => !enemy.gameObject.activeSelf);
        Assert.False(enemy.gameObject.activeSelf);
        Assert.Equal("PooledEntities", enemy.transform.parent.name);
    }

    [Theory]
    [InlineData(Kinds.EnemyKamiTracker)]
    [InlineData(Kinds.EnemyShellTracker)]
    [InlineData(Kinds.EnemyPointer)]
    [InlineData(Kinds.EnemyMovementTracker)]
    [InlineData(Kinds.EnemyCheatTracker)]
    [InlineData(Kinds.EnemyStealthTracker)]
    [InlineData(Kinds.EnemyCameraTracker)]
    public void AChaserFromItsSpawnerReachesThePlayerAndItsTouchKills(Kinds kind)
    {
        StartWith(kind);
        // Nothing is pressed here, so the chaser must cover the whole distance by itself.
        float start = Distance(Await<EnemyTrakerController>(kind));
        Host.Run(30f, () => !Player.Alive);

        Assert.False(Player.Alive);
        Assert.True(start > 20, "spawned at " + start);
        // Among the active enemies of the kind at the player's death, living or dead, the nearest
        // one is taken.
        float nearest = Host.Live().Select(go => go.GetComponent<EnemyTrakerController>()).Where(e => e != null && e.type == kind && e.gameObject.activeInHierarchy).Min(e => Distance(e));
        Assert.True(nearest < 2.5f, "at " + nearest);
        Assert.Equal(GameStateController.GameState.GameOver, GameStateController.instance.CurrentGameState);
        Assert.Empty(Host.errors);
    }

    [Theory]
    [InlineData(Kinds.EnemyKamiTracker)]
    [InlineData(Kinds.EnemyPointer)]
    [InlineData(Kinds.EnemyDataGun)]
    [InlineData(Kinds.EnemyStealthTracker)]
    [InlineData(Kinds.EnemyStealthStation)]
    [InlineData(Kinds.EnemyLaserTracker)]
    [InlineData(Kinds.EnemyDualLaserOrbit)]
    [InlineData(Kinds.EnemyCristalLaserAmplifier)]
    [InlineData(Kinds.EnemyCristalLaserShooter)]
    [InlineData(Kinds.EnemyCameraTracker)]
    [InlineData(Kinds.EnemyCameraBoxSpawner)]
    public void AKindShotDownScoresCountsForTheLevelAndDropsItsLoot(Kinds kind)
    {
        Spawner spawner = StartWith(kind);
        EnemyController enemy = Await<EnemyController>(kind);
        AssertDeath(spawner, enemy, () => ShootDown(enemy));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void AShutShellTrackerSpendsTheShotsAndAnOpenOneTakesThem()
    {
        Spawner spawner = Alone(StartWith(Kinds.EnemyShellTracker));
        ShellTrackerController shell = Await<ShellTrackerController>(Kinds.EnemyShellTracker);
        // Waits until the shell is close and its blend shape 0 is under 15, the shut state the
        // next step fires on.
        Host.Run(20f, () => Distance(shell) < 5.5f && Skin(shell).GetBlendShapeWeight(0) < 15);
        bool impact = false;
        Func<bool> done = After(1f);
        // The player holds 4.5 to 5.5 away, firing every frame. The fight ends once the
        // shut-impact sound has played and a second has passed since done was made.
        Fight(() => shell.transform.position, 4.5f, 5.5f, () => true, () => (impact |= Playing("shellTracker_impactClosed")) && done());
        Assert.True(impact);
        // No shot hurt it while it was shut.
        Assert.Equal(3, shell.life);
        Assert.True(Player.Alive);

        // The player fires only while blend shape 0 is over 30, that is, once the shell has
        // opened.
        AssertDeath(spawner, shell, () => Fight(() => shell.transform.position, 9f, 12f, () => Skin(shell).GetBlendShapeWeight(0) > 30, () => !shell.Alive));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void AShellTrackerThatDiesDuringAStaggeredKillAllIsNotKilledAgainAndItsSpawnerCountsOn()
    {
        Spawner spawner = StartWith(Kinds.EnemyShellTracker);
        // The chained assignment sets all three limits to 3.
        spawner.maxEnemysSimultaneous = spawner.minSpawnCount = spawner.maxSpawnCount = 3;
        Host.Run(20f, () => spawner.OnScreenEnemys.Count == 3);
        // The first enemy on screen is killed by hand right after K starts the kill-all, so it
        // dies while the kill-all is still going.
        EnemyController last = spawner.OnScreenEnemys[0];
        Input.SetKey(KeyCode.K, true);
        Host.Frame();
        Input.SetKey(KeyCode.K, false);
        last.Alive = false;
        Run(0.5f);
        Assert.Empty(Host.errors);

        int kills = spawner.EnemysDeathTotal;
        // The next tracker found has Alive set false, and its spawner must count exactly one more
        // death.
        Await<ShellTrackerController>(Kinds.EnemyShellTracker).Alive = false;
        Assert.Equal(kills + 1, spawner.EnemysDeathTotal);
    }

    [Fact]
    public void AMovementTrackerIsShutAndPushedWhileThePlayerSteersAndOpensWhenItStands()
    {
        Spawner spawner = Alone(StartWith(Kinds.EnemyMovementTracker));
        MovementShellTracker tracker = Await<MovementShellTracker>(Kinds.EnemyMovementTracker);
        Host.Run(20f, () => Distance(tracker) < 15f);
        // W and fire are held for a second while the aim leads the tracker by its velocity times
        // distance / 40.
        Input.SetKey(KeyCode.W, true);
        Input.SetMouseButton(0, true);
        bool impact = false;
        Host.Run(1f, () => {
            AimAt(tracker.transform.position + tracker.GetComponent<Rigidbody>().velocity * (Distance(tracker) / 40f));
            impact |= Playing("movementTracker_impactClosed");
            return false;
        });
        Input.SetMouseButton(0, false);
        Assert.True(impact);
        // Taking away the chase velocity, speed toward the player, leaves the push. Its z part
        // must round to 6, on the axis that W drives.
        Vector3 chase = (Player.transform.position - tracker.transform.position).normalized * tracker.speed;
        Assert.Equal(6f, (tracker.GetComponent<Rigidbody>().velocity - chase).z, 0);
        Assert.True(Skin(tracker).GetBlendShapeWeight(1) < 40);
        Assert.Equal(3, tracker.life);
        Input.SetKey(KeyCode.W, false);

        // With near 0 and far 100, the player stands still unless it is more than 100 away, and
        // fires every frame.
        AssertDeath(spawner, tracker, () => Fight(() => tracker.transform.position, 0f, 100f, () => true, () => !tracker.Alive));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void AShieldTrackersShieldSpendsTheShotsUntilThePlayerStepsInside()
    {
        Spawner spawner = Alone(StartWith(Kinds.EnemyShieldTracker));
        ShieldGeneratorTracker tracker = Await<ShieldGeneratorTracker>(Kinds.EnemyShieldTracker);
        // The player moves in until it is within 13.5, the band the next Fight holds.
        Fight(() => tracker.transform.position, 11f, 13f, () => true, () => Distance(tracker) < 13.5f);
        bool bounced = false;
        Func<bool> done = After(1f);
        Fight(() => tracker.transform.position, 11f, 13f, () => true, () => (bounced |= Bounced(tracker.transform.position)) && done());
        Assert.True(bounced);
        Assert.Equal(3, tracker.life);
        Assert.True(tracker.shieldCollider.enabled);

        // 3 to 6 away is inside the shield; the player fires only once the shield's collider is
        // off.
        AssertDeath(spawner, tracker, () => Fight(() => tracker.transform.position, 3f, 6f, () => !tracker.shieldCollider.enabled, () => !tracker.Alive));
        Assert.True(Player.Alive);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ACheatTrackersDecoySpendsNothingAndOnlyItsRealPartTakesShots()
    {
        Spawner spawner = Alone(StartWith(Kinds.EnemyCheatTracker));
        CheatTrackerController tracker = Await<CheatTrackerController>(Kinds.EnemyCheatTracker);
        // The decoy is the fourth child of the body; its shared material's _Cutoff is watched.
        Material decoy = Body(tracker).GetChild(3).GetComponent<Renderer>().sharedMaterial;
        float flicker = 0;
        Func<bool> done = After(8f);
        // flicker starts at 0 and only grows, so the < 0 test never ends the run. It only folds
        // the Max into the condition, and done ends the fight after 8 seconds.
        Fight(() => tracker.fakePartCollider.transform.position, 8f, 11f, () => Distance(tracker) < 12f, () => (flicker = Math.Max(flicker, decoy.GetFloat("_Cutoff"))) < 0 || done());
        Assert.True(flicker > 0.45f, "decoy cutoff up to " + flicker);
        Assert.Equal(3, tracker.life);

        AssertDeath(spawner, tracker, () => Fight(() => tracker.realPartCollider.transform.position, 8f, 11f, () => true, () => !tracker.Alive));
        Assert.Empty(Host.errors);
    }

    static float Cutoff(EnemyController enemy) { return Skin(enemy).sharedMaterial.GetFloat("_Cutoff"); }

    [Fact]
    public void AStealthTrackerFadesWhileThePlayerMovesAndShowsWhenItStands()
    {
        StartWith(Kinds.EnemyStealthTracker);
        StealthTrackerController tracker = Await<StealthTrackerController>(Kinds.EnemyStealthTracker);
        // D held for a second moves the player, then once D is released the player stands for a
        // second.
        Input.SetKey(KeyCode.D, true);
        Run(1f);
        Assert.True(Cutoff(tracker) > 0.8f);
        Input.SetKey(KeyCode.D, false);
        Run(1f);
        Assert.True(Cutoff(tracker) < 0.4f);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void AStealthTrackerKilledWhileShownShowsAgainWhenItIsReused()
    {
        Alone(StartWith(Kinds.EnemyStealthTracker));
        StealthTrackerController tracker = Await<StealthTrackerController>(Kinds.EnemyStealthTracker);
        Run(1f);
        Assert.True(Cutoff(tracker) < 0.4f);
        // It is killed by setting Alive false while shown, so the reuse must undo the shown state.
        tracker.Alive = false;

        Reuse(tracker, PoolableEnum.StealthTracker, Player.transform.position + Vector3.right * 15f);
        // Right after onSpawn, before any frame runs, the cutoff must already be back over 0.8.
        Assert.True(Cutoff(tracker) > 0.8f);
        Run(1f);
        Assert.True(Cutoff(tracker) < 0.4f, "cutoff " + Cutoff(tracker));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void AHiddenStealthMineLetsShotsPassArmsNearThePlayerAndBlowsUpUncounted()
    {
        Spawner spawner = Alone(StartWith(Kinds.EnemyStealthMine));
        StealthMineController mine = Await<StealthMineController>(Kinds.EnemyStealthMine);
        Assert.True(mine.GetComponentInChildren<Renderer>().isVisible);
        // The loot is taken now so it can be checked after the blast.
        Transform[] loot = LootOf(mine).Cast<Transform>().ToArray();
        // With near 0 and far 100, the player stands and fires for a second.
        Fight(() => mine.transform.position, 0f, 100f, () => true, After(1f));
        Assert.Equal(2, mine.life);
        Assert.False(mine.GetComponent<Collider>().enabled);

        int score = GameInfoController.instance.KilledEnemies;
        // The player moves within 3 of the mine without firing until it arms.
        Fight(() => mine.transform.position, 0f, 3f, () => false, () => mine.isActivated);
        Assert.True(mine.GetComponent<Collider>().enabled);
        Host.Run(4f, () => !Player.Alive);
        Assert.False(Player.Alive);
        Host.Run(2f, () => !mine.gameObject.activeSelf);
        Assert.False(mine.gameObject.activeSelf);
        Assert.Equal(score, GameInfoController.instance.KilledEnemies);
        Assert.Equal(0, spawner.EnemysDeathTotal);
        // The mine's loot is left inactive, not freed as it is on a kill.
        Assert.All(loot, item => Assert.False(item.gameObject.activeSelf));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void AnArmedStealthMineCanBeShotDown()
    {
        Spawner spawner = Alone(StartWith(Kinds.EnemyStealthMine));
        StealthMineController mine = Await<StealthMineController>(Kinds.EnemyStealthMine);
        Fight(() => mine.transform.position, 0f, 3f, () => false, () => mine.isActivated);
        // Once the mine is armed, the player backs off to 7 to 9 and fires only beyond 6.5, so it
        // is away from the mine when it dies.
        AssertDeath(spawner, mine, () => Fight(() => mine.transform.position, 7f, 9f, () => Distance(mine) > 6.5f, () => !mine.Alive));
        Run(2f);
        Assert.True(Player.Alive);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void AStealthStationComesNearThePlayerAndHidesTheTrackersInItsZone()
    {
        StartWith(Kinds.EnemyStealthStation, Kinds.EnemyStealthTracker);
        StealthStationController station = Await<StealthStationController>(Kinds.EnemyStealthStation);
        float start = Distance(station);
        StealthTrackerController tracker = Await<StealthTrackerController>(Kinds.EnemyStealthTracker);
        Func<float> apart = () => (tracker.transform.position - station.transform.position).magnitude;
        // Waits for the station close to the player, the tracker within 11 of the station and over
        // 5 from the player, and the tracker hidden.
        Host.Run(20f, () => Distance(station) < 17f && apart() < 11f && Distance(tracker) > 5f && Cutoff(tracker) > 0.8f);

        Assert.True(start > 30, "spawned at " + start);
        Assert.True(Distance(station) < 17, "at " + Distance(station));
        Assert.True(apart() < 11f && Cutoff(tracker) > 0.8f, "tracker " + apart() + " from the station, cutoff " + Cutoff(tracker));
        // The player has not moved, so the hiding comes from the station's zone and not from the
        // player's movement, which also fades trackers.
        Assert.False(Player.IsMoving);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ADataGunOrbitsThePlayerAndItsBulletsKillIt()
    {
        Alone(StartWith(Kinds.EnemyDataGun));
        DataGunEnemy gun = Await<DataGunEnemy>(Kinds.EnemyDataGun);
        float nearest = 100f, farthest = 0f;
        // The first 4 seconds run without recording, so the approach from the spawn point is left
        // out of the orbit bounds.
        Host.Run(4f, () => !Player.Alive);
        Host.Run(30f, () => {
            nearest = Math.Min(nearest, Distance(gun));
            farthest = Math.Max(farthest, Distance(gun));
            return !Player.Alive;
        });

        Assert.False(Player.Alive);
        Assert.True(nearest > 7f && farthest < 17f, "orbit between " + nearest + " and " + farthest);
        // An active enemy bullet must be within 2.5 of the player when it dies.
        Assert.Contains(Host.Live().Select(go => go.GetComponent<BasicEnemyBullet>()).Where(b => b != null && b.gameObject.activeInHierarchy),
            bullet => Distance(bullet) < 2.5f);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ALaserTrackerStopsInRangeAndItsBeamKillsThePlayer()
    {
        Alone(StartWith(Kinds.EnemyLaserTracker));
        LaserTracker tracker = Await<LaserTracker>(Kinds.EnemyLaserTracker);
        BoxCollider beam = tracker.preLaserParticle.GetComponent<BoxCollider>();
        Host.Run(30f, () => !Player.Alive);

        Assert.False(Player.Alive);
        Assert.True(beam.enabled);
        Assert.True(Distance(tracker) < 10.5f, "at " + Distance(tracker));
        // The line renderer's right axis must point within about 26 degrees of the player (cos 26°
        // ≈ 0.9).
        Assert.True(Vector3.Dot(tracker.lineRenderer.transform.right, (Player.transform.position - tracker.transform.position).normalized) > 0.9f);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ADualLaserCentresOnThePlayerAndTheLaserBetweenItsPartsKillsIt()
    {
        StartWith(Kinds.EnemyDualLaserOrbit);
        Await<DualLaserOrbitController>(Kinds.EnemyDualLaserOrbit);
        Func<DualLaserOrbitController[]> duals = () => Host.Live().Select(go => go.GetComponent<DualLaserOrbitController>()).Where(d => d != null && d.gameObject.activeInHierarchy).ToArray();
        Func<Vector3> nearestPart = () => duals().SelectMany(d => new[] { d.partA.transform, d.partB.transform }).OrderBy(Distance).First().position;
        // The player backs off whenever the nearest part of any live dual laser is within 3.2, and
        // never fires.
        Fight(nearestPart, 3.2f, 100f, () => false, () => !Player.Alive, 30f);

        Assert.False(Player.Alive);
        DualLaserOrbitController dual = duals().OrderBy(Distance).First();
        Assert.True(dual.laserCollider.enabled);
        // The dual's centre within 2 of the player, with its parts over 6 apart, puts the player
        // between them.
        Assert.True(Distance(dual) < 2f, "at " + Distance(dual));
        Assert.True((dual.partA.transform.position - dual.partB.transform.position).magnitude > 6f);
        Assert.Empty(Host.errors);
    }

    static LaserBullet[] Lasers() { return Host.Live().Select(go => go.GetComponent<LaserBullet>()).Where(l => l != null && l.gameObject.activeInHierarchy).ToArray(); }

    [Fact]
    public void ACristalLaserShooterFiresFourLasersFromItsPoolAlongItsGunsAndTheyKill()
    {
        Alone(StartWith(Kinds.EnemyCristalLaserShooter));
        CristalLaserShooter shooter = Await<CristalLaserShooter>(Kinds.EnemyCristalLaserShooter);
        Host.Run(10f, () => Lasers().Length > 0);
        LaserBullet[] volley = Lasers();

        Assert.Equal(4, volley.Length);
        // Each laser moves outward along its line from the shooter, at 14 units a second.
        Assert.All(volley, laser => {
            Vector3 away = laser.transform.position - shooter.transform.position;
            Assert.True(Vector3.Dot(laser.GetComponent<Rigidbody>().velocity.normalized, away.normalized) > 0.99f);
            Assert.Equal(14f, laser.GetComponent<Rigidbody>().velocity.magnitude, 2);
        });
        Vector3[] ways = volley.Select(l => l.GetComponent<Rigidbody>().velocity.normalized).ToArray();
        // Each direction has a dot over 0.1 only with itself, so every pair is more than about 84
        // degrees apart: four lasers 90 degrees apart give 0 with their neighbours and -1 with the
        // opposite one.
        Assert.All(ways, a => Assert.Equal(1, ways.Count(b => Vector3.Dot(a, b) > 0.1f)));

        LaserBullet shot = volley[0];
        // Position plus one second of velocity puts the player on the shot's path, one second
        // ahead of it.
        Player.transform.position = shot.transform.position + shot.GetComponent<Rigidbody>().velocity;
        Host.Run(2f, () => !Player.Alive);
        Assert.False(Player.Alive);
        Run(0.2f);
        Assert.False(shot.gameObject.activeSelf);
        Assert.Equal(shooter.laserBulletsPool.transform, shot.transform.parent.parent);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void AnUnseenLaserBulletTimesOutAndAReusedOneLivesItsTimeAgain()
    {
        Alone(StartWith(Kinds.EnemyCristalLaserShooter));
        CristalLaserShooter shooter = Await<CristalLaserShooter>(Kinds.EnemyCristalLaserShooter);
        Pool pool = shooter.laserBulletsPool;
        LaserBullet laser = pool.getObjectFromPool(PoolableEnum.LaserBullet).GetComponent<LaserBullet>();
        laser.fireBullet(new Vector3(-35, 0, -40), Quaternion.Euler(0, 0, 0), pool);
        laser.transform.SetParent(null);
        float fired = Time.time;
        // Waits up to maxTimeAlive plus 1.5 seconds for the laser to switch off; the assertion
        // after the next rejects an early end.
        Host.Run(laser.maxTimeAlive + 1.5f, () => !laser.gameObject.activeSelf);
        Assert.False(laser.gameObject.activeSelf);
        Assert.True(Time.time - fired > laser.maxTimeAlive);

        // Another laser from the same pool, which may be the same object, must still be active 2
        // seconds after it is fired.
        laser = pool.getObjectFromPool(PoolableEnum.LaserBullet).GetComponent<LaserBullet>();
        laser.fireBullet(new Vector3(-35, 0, -40), Quaternion.Euler(0, 0, 0), pool);
        laser.transform.SetParent(null);
        Run(2f);
        Assert.True(laser.gameObject.activeSelf);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ACristalLaserAmplifierDrawsALaserTrackerThatHoldsItsLongBeamOnItTillItDies()
    {
        Alone(StartWith(Kinds.EnemyCristalLaserAmplifier, Kinds.EnemyLaserTracker));
        CristalLaserAmplifier cristal = Await<CristalLaserAmplifier>(Kinds.EnemyCristalLaserAmplifier);
        // A beaming tracker is a living LaserTracker whose beam collider is on and longer than 100
        // along x, against the 10 it must return to at the end.
        Func<LaserTracker> beaming = () => Host.Live().Select(go => go.GetComponent<LaserTracker>())
            .FirstOrDefault(l => l != null && l.Alive && l.preLaserParticle.GetComponent<BoxCollider>().enabled && l.preLaserParticle.GetComponent<BoxCollider>().size.x > 100f);
        Host.Run(40f, () => beaming() != null);
        LaserTracker tracker = beaming();

        Assert.NotNull(tracker);
        Transform beam = tracker.lineRenderer.transform;
        // The beam must point at the crystal within about 8 degrees (cos ≈ 0.99).
        Assert.True(Vector3.Dot(beam.right, (cristal.transform.position - tracker.transform.position).normalized) > 0.99f);
        Assert.True((cristal.transform.position - tracker.transform.position).magnitude < 10.5f);

        Fight(() => cristal.transform.position, 8f, 14f, () => Distance(cristal) < 16f, () => !cristal.Alive, 30f);
        Assert.False(cristal.Alive);
        Run(1f);
        // One second after the crystal's death, the beam's collider is back to length 10.
        Assert.Equal(10f, tracker.preLaserParticle.GetComponent<BoxCollider>().size.x);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ACameraBoxSpawnerLaunchesMinionsFromItsPoolThatComeBackToIt()
    {
        Alone(StartWith(Kinds.EnemyCameraBoxSpawner));
        CameraTrackerSpawnerBox box = Await<CameraTrackerSpawnerBox>(Kinds.EnemyCameraBoxSpawner);
        CameraTrackerMinion minion = null;
        Host.Run(10f, () => (minion = Host.Live().Select(go => go.GetComponent<CameraTrackerMinion>()).FirstOrDefault(m => m != null && m.Alive)) != null);

        Assert.NotNull(minion);
        // A launched minion has no parent; once back in the pool, its grandparent is the box's
        // minionsPool.
        Assert.Null(minion.transform.parent);
        Assert.True((minion.transform.position - box.transform.position).magnitude < 12f);
        Fight(() => minion.transform.position, 8f, 100f, () => Distance(minion) < 12f, () => !minion.Alive);
        Host.Run(3f, () => !minion.gameObject.activeSelf);
        Assert.False(minion.gameObject.activeSelf);
        Assert.Equal(box.minionsPool.transform, minion.transform.parent.parent);
        Assert.True(box.Alive);
        Assert.Empty(Host.errors);
    }

    /// <summary>The final stage's phase B alone in a run, the player at the point: its walls grow,
    /// then its four cameras appear, each on its wall looking in.</summary>
    static CameraVigilance[] Cameras(Vector3 player)
    {
        StartRun();
        Host.Frame();
        // The active stages are listed first and then each is switched off, so of the stage
        // content only phase B is left to run.
        foreach (Stage stage in Live<Stage>().Where(s => s.gameObject.activeSelf).ToArray()) stage.gameObject.SetActive(false);
        GameObject level = Live<FinalStage>().First().levelB;
        // Taking it out from under its stage lets it be active while the stage is off.
        level.transform.SetParent(null);
        // The player is placed before the level is switched on, so the cameras appear with the
        // player already there.
        Player.transform.position = player;
        level.SetActive(true);
        return level.transform.GetComponentsInChildren<CameraVigilance>();
    }

    [Fact]
    public void VigilanceCamerasThatAppearWithThePlayerInViewSpawnTheirBoxesAndShootIt()
    {
        Cameras(Vector3.zero);
        Host.Run(10f, () => !Player.Alive);

        Assert.False(Player.Alive);
        Assert.Equal(8, Live<CameraTrackerSpawnerBox>().Count(b => b.Alive));
        Assert.Contains(Live<BulletMachineGunBoss>(), b => b.gameObject.activeInHierarchy);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void AVigilanceCameraSweepsEachWayFastAwayFromTheLimitItLeavesAndSlowTowardTheNext()
    {
        CameraVigilance camera = Cameras(new Vector3(20, 0, 20))[0];
        camera.rotationSmoothCurve = new AnimationCurve(new Keyframe(0, 0.25f), new Keyframe(2, 1));
        float home = camera.transform.eulerAngles.y, last = 0;
        float[,] turned = new float[2, 2], frames = new float[2, 2];
        Host.Run(20f, () => {
            // at is the yaw from the starting heading, within ±180; step is its change since the
            // last frame.
            float at = Mathf.DeltaAngle(home, camera.transform.eulerAngles.y), step = at - last;
            last = at;
            if (step != 0)
            {
                // leaving is 1 when the camera moves away from the side of home it is on: at -20
                // with step +1.5 gives way 1 and leaving 1, while at +20 with step +1.5 gives way
                // 1 and leaving 0.
                int way = step > 0 ? 1 : 0, leaving = (step > 0) == (at < 0) ? 1 : 0;
                turned[way, leaving] += Math.Abs(step);
                frames[way, leaving]++;
            }
            return false;
        });

        Assert.True(Player.Alive);
        for (int way = 0; way < 2; way++)
            Assert.True(turned[way, 1] / frames[way, 1] > turned[way, 0] / frames[way, 0] * 1.5f, "way " + way + ": " + turned[way, 1] / frames[way, 1] + " leaving, " + turned[way, 0] / frames[way, 0] + " nearing");
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ACameraSnakesBodyPiecesKillTheShotsAndOnlyItsHeadTakesThem()
    {
        Spawner spawner = Alone(StartWith(Kinds.EnemyThreatTracker));
        // The last fact requires that no level spawner outside Level5 has EnemyCameraSnake, so a
        // threat tracker's spawner is switched to it.
        spawner.setSpawnerType(Kinds.EnemyCameraSnake);
        CameraSnakeController snake = Await<CameraSnakeController>(Kinds.EnemyCameraSnake);
        Transform tail = snake.body5Collider.transform;
        // Waits until the head faces along its motion within about 1 degree (cos ≈ 0.9998).
        Host.Run(10f, () => Vector3.Dot(snake.head.transform.forward, snake.headRigidBody.velocity.normalized) > 0.9998f);
        // The player is put 10 to the tail's right.
        Player.transform.position = tail.position + tail.right * 10f;
        // 0.2 seconds of aiming without firing give the aim's lead some frames of tail motion
        // before the shots start.
        Fight(() => tail.position, 0f, 100f, () => false, After(0.2f));
        bool bounced = false;
        Func<bool> done = After(0.5f);
        Fight(() => tail.position, 0f, 100f, () => true, () => (bounced |= Bounced(tail.position)) && done());
        Assert.True(bounced);
        Assert.Equal(8, snake.life);

        // The loot is checked around the head, which is passed as the body.
        AssertDeath(spawner, snake, () => Fight(() => snake.head.transform.position, 8f, 12f, () => true, () => !snake.Alive), snake.head.transform);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void AKamiTrackerKilledCloseToThePlayerTakesItDownWithItsBlast()
    {
        Alone(StartWith(Kinds.EnemyKamiTracker));
        KamiTracker kami = Await<KamiTracker>(Kinds.EnemyKamiTracker);
        // K is held only once the kamikaze is within 4 of the player, close enough for its blast
        // to reach.
        Host.Run(20f, () => Distance(kami) < 4f);
        Vector3 at = kami.transform.position;
        Input.SetKey(KeyCode.K, true);
        Host.Run(1f, () => !kami.Alive);
        Input.SetKey(KeyCode.K, false);
        // The active explosion nearest the death spot is taken as its blast.
        ExplosionController blast = Host.Live().Select(go => go.GetComponent<ExplosionController>()).Where(e => e != null && e.gameObject.activeInHierarchy)
            .OrderBy(e => (e.transform.position - at).magnitude).First();
        Assert.True((blast.transform.position - at).magnitude < 1f);
        Assert.Equal(ExplosionController.ExplosionDamageType.All, blast.explosionDamageType);
        Host.Run(1f, () => !Player.Alive);

        Assert.False(Player.Alive);
        Run(0.5f);
        Assert.False(blast.gameObject.activeSelf);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void APointerKilledMidLaunchAimsAgainWhenItIsReused()
    {
        Alone(StartWith(Kinds.EnemyPointer));
        Pointer pointer = Await<Pointer>(Kinds.EnemyPointer);
        Rigidbody body = pointer.GetComponent<Rigidbody>();
        // A speed over 20 marks the launch; a tenth of a second later, the velocity gives its
        // direction.
        Host.Run(10f, () => pointer.speed > 20f);
        Run(0.1f);
        Vector3 launch = body.velocity.normalized;
        Input.SetKey(KeyCode.K, true);
        Host.Run(1f, () => !pointer.Alive);
        Input.SetKey(KeyCode.K, false);

        // It is put back 15 along the old launch from the player, so aiming at the player now
        // means the opposite way.
        Reuse(pointer, PoolableEnum.PointerEnemy, Player.transform.position + launch * 15f);
        Host.Run(5f, () => pointer.speed > 20f);
        Run(0.1f);
        // The new launch must be within about 18 degrees of -launch (cos ≈ 0.95).
        Assert.True(Vector3.Dot(body.velocity.normalized, -launch) > 0.95f, "launched along " + body.velocity + " after " + launch);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void EveryRegularKindComesFromTheScenePoolsWithTheTypeItsLevelSpawnerCounts()
    {
        StartRun();
        // Only level spawners count: those under a Level, with Level5 left out.
        Spawner[] spawners = Host.Live().Select(go => go.GetComponent<Spawner>()).Where(s => s != null && s.transform.parent.GetComponent<Level>() != null && s.transform.parent.name != "Level5").ToArray();
        // Every spawner type counts except None, EnemyCameraSnake and the types named Boss.
        Kinds[] regular = ((Kinds[])Enum.GetValues(typeof(Kinds))).Where(k => k != Kinds.None && k != Kinds.EnemyCameraSnake && !k.ToString().StartsWith("Boss")).ToArray();

        // Both sides are sorted, so each regular kind has a level spawner and no level spawner has
        // any other kind.
        Assert.Equal(regular.OrderBy(k => k), spawners.Select(s => s.spawnerType).Distinct().OrderBy(k => k));
        Assert.All(spawners, s => Assert.True(s.killObjective > 0 && s.maxMoneyGiven > 0));
        // EnemyCameraSnake is added back here: it has no level spawner but must still come from a
        // pool with its own type.
        foreach (Kinds kind in regular.Append(Kinds.EnemyCameraSnake))
        {
            // GetSpawnerPoolAttribute gives the kind's pool enum, and the object taken from that
            // pool must report the same kind.
            GameObject made = PoolsController.getInstance().getFromPool(Spawner.GetSpawnerPoolAttribute(kind).PEnum);
            Assert.Equal(kind, made.GetComponent<EnemyController>().type);
        }
    }
}
