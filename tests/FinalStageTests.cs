/*
 * Play-mode tests take a run to the final stage and check its three phases: four turret deaths
 * drop the pyramid, four protection cubes break, and the centre's attacks end in its death, which
 * finishes the game. They also cover the finished screen, saved totals and the credits scene.
 * ReachFinalStage trims the stage prefabs so the run reaches the final stage quickly, then waits
 * for it to appear. EndPhaseA and ReachPhaseC build on it by calling the phase-ending hooks
 * directly instead of fighting through each phase. Every fact drives PlayTest's Host, Input and
 * Player helpers and ends by asserting that Host.errors is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Kinds = Spawner.SpawnerType;

public class FinalStageTests : PlayTest
{
    /// <summary>Starts a run whose four regular stages keep one level each, ended by its spawners'
    /// time alone, so the final stage comes next; the player carries a shield whose first hit leaves
    /// it unhurt for the rest of the run.</summary>
    static FinalStage ReachFinalStage(Action<SavedDataController> saved = null)
    {
        // The callback gets the saved data before the run begins, so the shield and the prefab
        // edits below are in place when the first stage is built.
        StartRun(data => {
            data.GearSavedData.EquippedShield = "Prefabs/Shields/SITM";
            saved?.Invoke(data);
            // Resources.LoadAll returns the prefab assets themselves, so changes made here show up
            // in every stage instantiated later in the run.
            foreach (GameObject template in Resources.LoadAll<GameObject>("Prefabs/Stages"))
            {
                // The final stage is skipped so its boss levels keep their own setup.
                if (template.GetComponent<FinalStage>() != null) continue;
                // The first child is treated as the level path; detaching every child after the
                // first leaves one level per stage.
                Transform path = template.transform.GetChild(0);
                while (path.childCount > 1) path.GetChild(1).SetParent(null);
                Transform level = path.GetChild(0);
                // Every spawner in that level spawns nothing, asks for no kills and lasts half a
                // second, so the level can only end by its timer.
                for (int i = 0; i < level.childCount; i++)
                {
                    Spawner s = level.GetChild(i).GetComponent<Spawner>();
                    s.spawnerType = Kinds.None;
                    s.spawnerDuration = 0.5f;
                    s.killObjective = 0;
                    s.maxPerRound = 0;
                }
            }
        });
        // The short run lets the player exist before its invulnerability duration is raised.
        Run(0.2f);
        Player.durationInvulnerability = 1000f;
        FinalStage final = null;
        // The predicate stores the first active FinalStage it finds into final and polls for up to
        // 40 seconds; the assert after it catches a timeout.
        Host.Run(40f, () => (final = Host.Live().Select(go => go.GetComponent<FinalStage>()).FirstOrDefault(f => f != null && f.gameObject.activeInHierarchy)) != null);
        Assert.NotNull(final);
        return final;
    }

    /// <summary>Tells the pyramid of four turret deaths, the first before a snake comes, as the
    /// turrets' deaths would; waits for phase B.</summary>
    static void EndPhaseA(FinalStage final)
    {
        FinalBossPiramidShield piramid = final.levelA.transform.GetComponentInChildren<FinalBossPiramidShield>();
        // The first death is sent alone because the first fact expects it to turn on the snakes
        // spawner.
        piramid.turretDeath();
        Host.Run(10f, () => Snakes().Any(s => s.Alive));
        for (int i = 0; i < 3; i++) piramid.turretDeath();
        // The 3 extra seconds cover the 2.5 seconds the first fact measures before levelA turns
        // off.
        Host.Run(10f, () => final.levelB.activeSelf);
        Run(3f);
    }

    /// <summary>Ends phases A and B as their last deaths would; waits for phase C's centre.</summary>
    static FinalBossCenter ReachPhaseC(FinalStage final)
    {
        EndPhaseA(final);
        // Phase B is ended through LevelBComplete instead of breaking its cubes.
        final.LevelBComplete();
        Host.Run(10f, () => final.levelC.activeInHierarchy);
        Run(0.5f);
        return final.levelC.GetComponentInChildren<FinalBossCenter>();
    }

    static IEnumerable<CameraSnakeController> Snakes()
    {
        // Only objects active in the hierarchy count, so pooled or hidden snakes are left out.
        return Host.Live().Select(go => go.GetComponent<CameraSnakeController>()).Where(s => s != null && s.gameObject.activeInHierarchy);
    }

    static void Release()
    {
        // Lets go of the fire button and walks to the player's own spot, so no earlier aim or walk
        // target carries into the next step.
        Input.SetMouseButton(0, false);
        WalkTo(Player.transform.position);
    }

    [Fact]
    public void FourTurretDeathsOneOfThemOffScreenDropThePyramidAndStartPhaseB()
    {
        FinalStage final = ReachFinalStage();
        FinalBossPiramidShield piramid = final.levelA.GetComponentInChildren<FinalBossPiramidShield>();
        CenterTurretBody[] turrets = final.levelA.transform.GetComponentsInChildren<CenterTurretBody>();
        Assert.Equal(4, turrets.Length);
        Host.Run(5f, () => turrets.All(t => t.Alive));
        // Before any turret dies, the snakes spawner must still be off.
        Assert.False(piramid.snakesSpawner.activeSelf);

        List<bool> seenAtDeath = new List<bool>();
        for (int i = 0; i < 4; i++)
        {
            CenterTurretBody turret = turrets[i];
            // Both points lie on the line from the origin through the turret, at 37/45 and 31/45
            // of its distance; for a turret 45 units out they sit 37 and 31 units out. The farther
            // point is where the turret is expected to leave the camera's view.
            Vector3 near = turret.transform.position * (37f / 45f), offScreen = turret.transform.position * (31f / 45f);
            bool last = i == 3;
            Release();
            // The first three turrets are shot until dead; for the last one the loop only walks to
            // near and stops once there.
            Host.Run(120f, () => {
                bool there = WalkTo(near);
                if (last) return there;
                ShootAt(turret.transform.position);
                return !turret.Alive;
            });
            if (last)
            {
                // For the last turret, firing stops and the player backs away until the turret's
                // renderer is hidden, then shoots it down from off screen.
                Release();
                Run(0.5f);
                Host.Run(10f, () => WalkTo(offScreen) && !turret.centerRenderer.isVisible);
                Assert.True(turret.Alive);
                Assert.False(turret.centerRenderer.isVisible);
                Host.Run(60f, () => { ShootAt(turret.transform.position); return !turret.Alive; });
            }
            Assert.False(turret.Alive);
            // Visibility at each death is recorded; the expected pattern is three visible deaths
            // and one hidden.
            seenAtDeath.Add(turret.centerRenderer.isVisible);
            Run(1f);
            // The first death must start the snakes, and phase B must not start before the fourth.
            if (i == 0) Assert.True(piramid.snakesSpawner.activeSelf);
            if (i < 3) Assert.False(final.levelB.activeSelf);
        }
        Release();
        Assert.Equal(new[] { true, true, true, false }, seenAtDeath);

        Host.Run(10f, () => final.levelB.activeSelf);
        Assert.True(final.levelB.activeSelf);
        // After phase B starts, the pyramid no longer blocks and the snakes stop spawning; levelA
        // turns off within 2.5 seconds.
        Assert.False(piramid.piramidCollider.enabled);
        Assert.False(piramid.snakesSpawner.activeSelf);
        Run(2.5f);
        Assert.False(final.levelA.activeSelf);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void TheCubesTakeTheDamageThatBreaksTheProtectionOneCubeAQuarterThenPhaseCStarts()
    {
        FinalStage final = ReachFinalStage();
        EndPhaseA(final);
        Transform walls = final.levelB.GetComponent<FinalStageLevelB>().wallsTransform;
        Assert.Equal(Vector3.one, walls.localScale);
        CameraVigilance[] cameras = final.levelB.transform.GetComponentsInChildren<CameraVigilance>();
        Assert.Equal(4, cameras.Length);
        Assert.All(cameras, c => Assert.True(c.Alive));

        BossProtectionCube[] cubes = final.levelB.transform.GetComponentsInChildren<BossProtectionCube>();
        // A count is appended only when it changes, so 0, 1, 2, 3, 4 means the cubes broke one at
        // a time and no step skipped a count.
        List<int> broken = new List<int> { 0 };
        bool boxes = false;
        Host.Run(120f, () => {
            // A cube with a disabled collider counts as broken, so the player aims at the nearest
            // cube whose collider is still on.
            BossProtectionCube target = cubes.Where(c => c.GetComponent<Collider>().enabled).OrderBy(c => (c.transform.position - Player.transform.position).sqrMagnitude).FirstOrDefault();
            if (target != null) ShootAt(target.transform.position);
            int count = cubes.Count(c => !c.GetComponent<Collider>().enabled);
            if (count != broken.Last()) broken.Add(count);
            // Phase C must stay off until all four cubes are broken.
            if (count < 4) Assert.False(final.levelC.activeSelf);
            // Records whether any CameraTrackerSpawnerBox appeared under levelB at some point
            // during the fight.
            boxes |= final.levelB.transform.GetComponentsInChildren<CameraTrackerSpawnerBox>().Length > 0;
            return count == 4;
        });
        Release();
        Assert.Equal(new[] { 0, 1, 2, 3, 4 }, broken);
        Assert.True(boxes);

        Host.Run(10f, () => final.levelC.activeSelf);
        Assert.True(final.levelC.activeSelf);
        Assert.False(walls.gameObject.activeSelf);
        Assert.False(final.levelB.activeSelf);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void TheCentreAttacksFasterAsItLosesLifeAndItsDeathPullsInThePlayerAndFinishesTheGame()
    {
        FinalStage final = ReachFinalStage();
        FinalBossCenter center = ReachPhaseC(final);
        // The base delay is read before the centre takes any damage.
        float delay = center.delayBetweenAttacks;
        GameObject[] attacks = { center.attackCamerasRound.gameObject, center.attackCamerasCloud.gameObject, center.attackMeteors.gameObject, center.attackMortalChase.gameObject };
        float firstHitDelay = 0;
        int firstHitLife = 0;
        bool attacked = false;
        Host.Run(300f, () => {
            WalkTo(new Vector3(12, 0, 0));
            ShootAt(center.transform.position);
            attacked |= attacks.Any(a => a.activeSelf);
            // A firstHitLife of 0 marks that no hit has been seen yet; the life and delay are
            // captured on the first step where life has dropped.
            if (firstHitLife == 0 && center.life < center.initLife)
            {
                firstHitLife = center.life;
                firstHitDelay = center.delayBetweenAttacks;
            }
            return !center.Alive;
        });
        Release();
        Assert.False(center.Alive);
        Assert.DoesNotContain(Host.Live(), go => go.GetComponent<CameraTrackerMinion>() != null && go.GetComponent<CameraTrackerMinion>().Alive);
        Assert.True(attacked);
        // Because 0.5f is multiplied first, the ratio is computed as a float. With initLife 100
        // and a first-hit life of 90, the expected delay is 0.95 times the base delay; the check
        // is to 3 decimal places.
        Assert.Equal(delay * (0.5f + 0.5f * firstHitLife / center.initLife), firstHitDelay, 3);
        // From that formula, this holds only if the first hit took less than a fifth of the
        // centre's life.
        Assert.True(firstHitDelay > 0.9f * delay);

        Host.Run(20f, () => GameStateController.instance.CurrentGameState == GameStateController.GameState.GameFinished);
        Assert.Equal(GameStateController.GameState.GameFinished, GameStateController.instance.CurrentGameState);
        // The centre's death must pull the player to within 0.1 units of it and disable the
        // player.
        Assert.True((Player.transform.position - center.transform.position).magnitude < 0.1f);
        Assert.False(Player.playerEnabled);
        Run(2f);
        Assert.True(GameObject.Find("GameFinishedUI").activeInHierarchy);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void TheCentresMeteorsFallDrawnWithTheirOwnMaterial()
    {
        FinalStage final = ReachFinalStage();
        FinalBossCenter center = ReachPhaseC(final);
        FinalBossMeteor[] meteors = center.attackMeteors.meteors.Select(m => m.GetComponent<FinalBossMeteor>()).ToArray();
        Host.Run(120f, () => meteors.Any(m => m.gameObject.activeInHierarchy));
        FinalBossMeteor[] falling = meteors.Where(m => m.gameObject.activeInHierarchy).ToArray();
        Assert.NotEmpty(falling);
        Assert.All(falling, m => Assert.Equal("Meteor", m.meteorRender.sharedMaterial.name));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void TheCentreDyingWhileItsDeadCamerasComeBackOneByOneFinishesTheGame()
    {
        FinalStage final = ReachFinalStage();
        FinalBossCenter center = ReachPhaseC(final);
        FinalBossCameras cameras = center.cameras.GetComponent<FinalBossCameras>();
        // Both cameras are killed once they are alive. Camera3 must vanish and then return within
        // 10 seconds while camera2 stays off, and the centre dies 0.7 seconds into that return.
        Host.Run(10f, () => cameras.camera2.Alive && cameras.camera3.Alive);
        cameras.camera2.Alive = false;
        cameras.camera3.Alive = false;
        Host.Run(1f, () => !cameras.camera3.gameObject.activeSelf);
        Host.Run(10f, () => cameras.camera3.gameObject.activeSelf);
        Assert.False(cameras.camera2.gameObject.activeSelf);
        Run(0.7f);
        center.Alive = false;
        Host.Run(20f, () => GameStateController.instance.CurrentGameState == GameStateController.GameState.GameFinished);
        Assert.Equal(GameStateController.GameState.GameFinished, GameStateController.instance.CurrentGameState);
        Assert.False(cameras.gameObject.activeSelf);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void TheFinishedScreenSavesTheTotalsAndItsButtonLoadsTheCredits()
    {
        // The saved totals start at 100 money and 3 chips; the run then collects 40 and 2, so the
        // screen must show 140 and 5 with the gains in brackets.
        FinalStage final = ReachFinalStage(s => { s.ScoreSavedData.addMoney(100); s.ScoreSavedData.addChips(3); });
        GameInfoController.instance.collectMoney(40);
        GameInfoController.instance.collectChips(2);
        FinalBossCenter center = ReachPhaseC(final);
        // Snakes are still alive when the centre dies, and a later assert checks that no live
        // enemy remains on the finished screen.
        Assert.Contains(Snakes(), s => s.Alive);
        center.Alive = false;
        Host.Run(20f, () => Text("Canvas/GameFinishedUI/MoneyText") != null);

        // The Text helper's result begins with the object's path and a colon, followed by the
        // shown text.
        Assert.Equal("Canvas/GameFinishedUI/MoneyText: 140<color=#884488> (+40)</color>", Text("Canvas/GameFinishedUI/MoneyText"));
        Assert.Equal("Canvas/GameFinishedUI/ChipsText: 5<color=#884488> (+2)</color>", Text("Canvas/GameFinishedUI/ChipsText"));
        Assert.Equal("Canvas/GameFinishedUI/EnemiesText: " + GameInfoController.instance.KilledEnemies, Text("Canvas/GameFinishedUI/EnemiesText"));
        Assert.Null(Text("Canvas/InGameUI/LevelText"));
        Assert.Equal(GameStateController.GameState.GameFinished, GameStateController.instance.CurrentGameState);
        Assert.DoesNotContain(GameObject.FindGameObjectsWithTag("Enemy"), e => e.GetComponent<EnemyController>() != null && e.GetComponent<EnemyController>().Alive);
        Assert.Equal(1, SavedDataController.instance.AchievementsSavedData.GamesFinished);

        ScriptRunner.Click("creditsMenu");
        Run(1.2f);
        Assert.Equal("CreditsScene", Host.activeScene);
        Assert.Empty(Host.errors);

        // After a restart, the money and chip totals and the finished-game count must still be
        // saved.
        Restart("Copyright");
        Assert.Equal(140, SavedDataController.instance.ScoreSavedData.Money);
        Assert.Equal(5, SavedDataController.instance.ScoreSavedData.Chips);
        Assert.Equal(1, SavedDataController.instance.AchievementsSavedData.GamesFinished);
    }

    [Fact]
    public void AClickInTheCreditsFadesOutAndLoadsTheMainMenu()
    {
        Load("CreditsScene");
        Run(1f);
        Assert.Equal("CreditsScene", Host.activeScene);
        // Half a second after the click, the credits scene is still loaded but the cover is
        // showing; after another half second the main menu is loaded.
        Input.SetMouseButton(0, true);
        Run(0.5f);
        Assert.Equal("CreditsScene", Host.activeScene);
        Assert.True(GameObject.Find("CoverBackground").activeSelf);
        Run(0.5f);
        Input.SetMouseButton(0, false);
        Assert.Equal("MainMenu", Host.activeScene);
        Assert.Empty(Host.errors);
    }
}
