/*
 * Play-mode tests that drive GameScene through a simulated host. Each test begins a run with
 * StartRun, whose optional hook edits saved data or stage templates before the scene is built. It
 * then advances simulated time with Run, or with Host.Run, which also takes a stop predicate.
 * Keys, mouse buttons, mouse position and touches are fed through the test Input class. Results
 * are checked on live scene objects, on UI text read by path as "path: text" (null while hidden),
 * on saved data and on Host.errors. The helpers share the current Player, so they only make sense
 * once a run has started.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameSceneTests : PlayTest
{
    /// <summary>Points the mouse from the screen centre toward a world point, as the aim reads it.</summary>
    static void AimAt(Vector3 target)
    {
        // The offset from the player is scaled to pixels around a 1920x1080 centre at 10 pixels
        // per world unit, with world z mapped to screen y. For example, a target 3 units right and
        // 2 units ahead gives a mouse position of (990, 560, 0).
        Vector3 d = target - Player.transform.position;
        Input.mousePosition = new Vector3(960 + d.x * 10, 540 + d.z * 10, 0);
    }

    static GameObject NearestEnemy()
    {
        Vector3 p = Player.transform.position;
        // Only tagged enemies whose EnemyController is Alive are kept, and the closest one is
        // chosen by distance. The result is null when no live enemy exists, so callers must check
        // it.
        return GameObject.FindGameObjectsWithTag("Enemy").Where(e => e.GetComponent<EnemyController>().Alive)
            .OrderBy(e => (e.transform.position - p).magnitude).FirstOrDefault();
    }

    /// <summary>
    /// The loop's first child holds the base audio layer, and the tests read its isPlaying to tell
    /// which loop is sounding.
    /// </summary>
    static AudioSource BaseLayer(LoopController loop) { return loop.transform.GetChild(0).GetComponent<AudioSource>(); }

    /// <summary>A level of the first stage's template, to change as the inspector would before the run loads.</summary>
    static Transform CubeBossLevel(int number) { return Resources.Load<GameObject>("Prefabs/Stages/CubeBossStage").transform.GetChild(0).GetChild(number - 1); }

    [Fact]
    public void ARunStartsWithTheSavedLoadoutAndShowsTheHud()
    {
        // The hook seeds 120 money and weapon level 2 before the scene starts, so the HUD money
        // must read 120 on the first check.
        StartRun(s => { s.ScoreSavedData.addMoney(120); s.GearSavedData.WeaponLevel = 2; });
        Run(0.5f);

        Assert.Equal(GameStateController.GameState.GameStarted, GameStateController.instance.CurrentGameState);
        Assert.Equal("Canvas/InGameUI/ChangeStage/ChangeStageText: Security Protocol 1", Text("Canvas/InGameUI/ChangeStage/ChangeStageText"));
        Assert.Equal("Canvas/InGameUI/MoneyText: 120", Text("Canvas/InGameUI/MoneyText"));
        Assert.Equal("Canvas/InGameUI/LevelText: 1", Text("Canvas/InGameUI/LevelText"));
        Weapon weapon = Player.Weapon;
        Assert.IsType<IonCannon>(weapon);
        Assert.True(weapon.IsMainWeapon);
        Assert.Equal(0.105f, weapon.fireSpeed);
        Assert.Equal(2, Player.weaponAnchor.transform.childCount);
        LoopController loop = MusicCenterController.instance.CurrentLoop;
        Assert.Equal(StageIDEnum.CubeBossLevel, loop.associatedStageID);
        Assert.True(BaseLayer(loop).isPlaying);
        Color first = BackgroundController.instance.meshRenderer.material.GetColor("_ColorA");
        Assert.Equal(new Color(0.1f, 0.3f, 0.9f), first);

        // Together with the earlier Run, this makes 1.5 s of simulated time, and the clock must
        // read 00:00:01.
        Run(1f);
        Assert.False(GameObject.Find("Canvas").transform.FindChild("BlackBG").gameObject.activeSelf);
        Assert.Equal("Canvas/InGameUI/TimeText: 00:00:01", Text("Canvas/InGameUI/TimeText"));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void HeldKeysMoveThePlayerAndAHeldButtonFiresIonCannonAmmo()
    {
        StartRun();
        Run(0.5f);
        // Each key is held alone for one second. Because x and z must both pass 5, D moves the
        // player along x and UpArrow moves it along z.
        Input.SetKey(KeyCode.D, true);
        Run(1f);
        Input.SetKey(KeyCode.D, false);
        Input.SetKey(KeyCode.UpArrow, true);
        Run(1f);
        Input.SetKey(KeyCode.UpArrow, false);
        Vector3 moved = Player.transform.position;
        Assert.True(moved.x > 5 && moved.z > 5, "moved to " + moved);

        // Under AimAt's mapping, the right edge at mid height aims along +x, so every shot must
        // travel with x velocity above 30.
        Input.mousePosition = new Vector3(1920, 540, 0);
        Run(0.5f);
        Input.SetMouseButton(0, true);
        Run(0.5f);
        AmmoController[] shots = GameObject.Find("AliveAmmoContainer").transform.GetComponentsInChildren<AmmoController>();
        Assert.NotEmpty(shots);
        Assert.All(shots, shot => Assert.True(shot.RigiBody.velocity.x > 30, "shot at " + shot.RigiBody.velocity));
        // The debug counter must equal the number of ammo objects under AliveAmmoContainer.
        Assert.Equal("Canvas/DebugUI/ActiveBullets: Balas Activas: " + shots.Length, Text("Canvas/DebugUI/ActiveBullets"));

        Input.SetMouseButton(0, false);
        // Press makes the dash start at once, with no further Run needed before IsDashing is
        // checked.
        Press(KeyCode.Space);
        Assert.True(Player.IsDashing);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void TheCameraFollowsThePlayerAndLeadsTheMove()
    {
        StartRun();
        Input.SetKey(KeyCode.D, true);
        Run(2f);
        float player = Player.transform.position.x;
        float camera = GameObject.Find("Main Camera").transform.position.x;
        Assert.True(player > 15, "player at " + player);
        // While D is held the camera sits ahead of the player along x, and its height stays at 28
        // to one decimal place.
        Assert.True(camera > player, "camera at " + camera + ", player at " + player);
        Assert.Equal(28f, GameObject.Find("Main Camera").transform.position.y, 1);
    }

    [Fact]
    public void TheCameraMovesToALocationAndFollowsThePlayerAgainWhenAsked()
    {
        StartRun();
        Run(0.5f);
        Transform camera = GameObject.Find("Main Camera").transform;
        Vector3 target = camera.position + new Vector3(0, 0, 20);
        // With the last argument false, the camera must still be at the target 1.5 s later, so it
        // does not return to the player on its own.
        CameraController.Instance.moveToLocation(target, 0.5f, false);
        Run(1.5f);
        Assert.Equal(target.x, camera.position.x, 1);
        Assert.Equal(target.z, camera.position.z, 1);

        // With the last argument true, the camera goes back to following the player after the
        // move. Three seconds later it must be within one unit of the player on x and z.
        CameraController.Instance.moveToLocation(target + new Vector3(10, 0, 0), 0.5f, true);
        Run(3f);
        Assert.InRange(camera.position.x - Player.transform.position.x, -1f, 1f);
        Assert.InRange(camera.position.z - Player.transform.position.z, -1f, 1f);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void AThreatTrackerKilledByAmmoDropsCoinsThatAddMoney()
    {
        StartRun();
        // The predicate runs during the simulation and stops it early once money has been
        // collected. It aims at the nearest live enemy and holds fire only within 9 units, and it
        // does nothing while no live enemy exists.
        Host.Run(20f, () => {
            GameObject enemy = NearestEnemy();
            if (enemy != null)
            {
                AimAt(enemy.transform.position);
                Input.SetMouseButton(0, (enemy.transform.position - Player.transform.position).magnitude < 9);
            }
            return GameInfoController.instance.TotalMoney > 0;
        });

        Assert.True(GameInfoController.instance.KilledEnemies > 0);
        Assert.True(Player.Alive);
        int money = GameInfoController.instance.TotalMoney;
        Assert.True(money > 0);
        Run(0.2f);
        // After 0.2 s the temporary money text shows "+ " followed by the full total collected in
        // this run.
        Assert.Equal("Canvas/InGameUI/TemporalMoneyText: + " + GameInfoController.instance.TotalMoney, Text("Canvas/InGameUI/TemporalMoneyText"));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void TheKKeyTakesTheRunThroughTheFirstStageIntoTheSecond()
    {
        StartRun();
        // Holding K moves the run through the levels. The first background colour is recorded so
        // the test can see it change at level 2.
        Input.SetKey(KeyCode.K, true);
        Color first = BackgroundController.instance.meshRenderer.material.GetColor("_ColorA");
        Host.Run(60f, () => GameInfoController.instance.Level == 2);
        Run(2f);
        Assert.NotEqual(first, BackgroundController.instance.meshRenderer.material.GetColor("_ColorA"));
        Assert.Equal("Canvas/InGameUI/LevelText: 2", Text("Canvas/InGameUI/LevelText"));

        Host.Run(60f, () => GameInfoController.instance.Level == 5);
        Run(0.5f);
        Assert.True(GameObject.Find("Canvas").transform.FindChild("InGameUI").FindChild("WarningIcon").gameObject.activeSelf);
        Input.SetKey(KeyCode.K, false);
        CubeBoss boss = null;
        // The assignment inside the predicate captures the first live CubeBoss. Setting Alive to
        // false directly ends the boss level without a fight.
        Host.Run(10f, () => (boss = Host.Live().Select(go => go.GetComponent<CubeBoss>()).FirstOrDefault(b => b != null && b.Alive)) != null);
        boss.Alive = false;

        // The first stage's loop is recorded before the stage changes. Its base layer is checked
        // only four seconds after the new loop has started.
        LoopController firstLoop = MusicCenterController.instance.CurrentLoop;
        Host.Run(60f, () => GameInfoController.instance.Level == 6);
        Run(2f);
        // Exactly one active Stage must exist after the change, so Single also checks that the
        // first stage is no longer active.
        Stage second = Host.Live().Select(go => go.GetComponent<Stage>()).Single(s => s != null && s.gameObject.activeInHierarchy);
        Assert.NotEqual(StageIDEnum.CubeBossLevel, second.stageID);
        Assert.Equal(2, second.StageNumber);
        Assert.Equal("Canvas/InGameUI/ChangeStage/ChangeStageText: Security Protocol 2", Text("Canvas/InGameUI/ChangeStage/ChangeStageText"));
        Assert.Equal("Canvas/InGameUI/LevelText: 6", Text("Canvas/InGameUI/LevelText"));
        LoopController loop = MusicCenterController.instance.CurrentLoop;
        Assert.Equal(second.stageID, loop.associatedStageID);
        Assert.True(BaseLayer(loop).isPlaying);
        Run(4f);
        Assert.False(BaseLayer(firstLoop).isPlaying);
        Assert.True(Player.Alive);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ASpawnerWithWiderSpawnDistancesSpawnsAwayFromTheNearWalls()
    {
        // The hook changes the maximum spawn distance of level 1's first spawner in the loaded
        // template, before the run creates it.
        StartRun(s => CubeBossLevel(1).GetChild(0).GetComponent<Spawner>().maxSpawnDistance = new Vector2(50, 60));
        Run(0.1f);
        // With the player moved to (60, 0, 50), every spawn must land at x < 60 and z < 50.
        Player.transform.position = new Vector3(60, 0, 50);
        HashSet<EnemyController> seen = new HashSet<EnemyController>();
        List<Vector3> spawned = new List<Vector3>();
        Host.Run(10f, () => {
            // The HashSet records each enemy only once, at the position where it was first seen on
            // screen.
            foreach (Spawner s in Live<Spawner>().Where(s => s.gameObject.activeInHierarchy))
                foreach (EnemyController e in s.OnScreenEnemys) if (seen.Add(e)) spawned.Add(e.transform.position);
            return spawned.Count >= 4;
        });

        Assert.True(spawned.Count >= 4, spawned.Count + " spawned");
        Assert.All(spawned, p => Assert.True(p.x < 60 && p.z < 50, "spawned at " + p));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void TwoSpawnersOfOneKindEachKeepTheirOwnEnemiesWhenTheLevelEnds()
    {
        StartRun(s => {
            Transform level = CubeBossLevel(1);
            // Level 2's second spawner is moved under level 1 before the loop runs, so childCount
            // includes it and all spawners get the same settings.
            CubeBossLevel(2).GetChild(1).SetParent(level);
            for (int i = 0; i < level.childCount; i++)
            {
                Spawner spawner = level.GetChild(i).GetComponent<Spawner>();
                spawner.spawnerType = Spawner.SpawnerType.EnemyThreatTracker;
                spawner.killObjective = 0;
                spawner.maxPerRound = 2;
            }
        });
        // One frame lets the level instance exist, so the Live<Level> lookup can find the active
        // one.
        Host.Frame();
        Level first = Live<Level>().Single(l => l.gameObject.activeInHierarchy);
        Host.Run(20f, () => GameInfoController.instance.Level == 2);

        Assert.Equal(2, first.Spawners.Count);
        Assert.NotEmpty(first.Spawners[1].OnScreenEnemys);
        // Both spawners are of one kind, and no enemy may appear in both lists once the level has
        // ended.
        Assert.Empty(first.Spawners[0].OnScreenEnemys.Intersect(first.Spawners[1].OnScreenEnemys));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void PauseStopsTimeAndContinueResumes()
    {
        StartRun();
        Run(1f);
        AudioSource music = BaseLayer(MusicCenterController.instance.CurrentLoop);
        // Escape pauses the game: the time scale drops to 0, the music stops, the pause title
        // appears and the HUD level text is hidden.
        Press(KeyCode.Escape);

        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(GameStateController.GameState.GamePaused, GameStateController.instance.CurrentGameState);
        Assert.False(music.isPlaying);
        Assert.NotNull(Text("Canvas/PauseUI/Title"));
        Assert.Null(Text("Canvas/InGameUI/LevelText"));
        Vector3 at = Player.transform.position;
        // D stays held through the paused second and after continuing. The player stays still
        // while paused and then moves more than 2 units in 0.5 s.
        Input.SetKey(KeyCode.D, true);
        Run(1f);
        Assert.Equal(at, Player.transform.position);

        ScriptRunner.Click("continueGame");
        Run(0.5f);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(music.isPlaying);
        Assert.NotNull(Text("Canvas/InGameUI/LevelText"));
        Assert.True(Player.transform.position.x > at.x + 2);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void APauseDuringTheStageBannerOrTheLevelWarningLeavesNeitherOnScreen()
    {
        StartRun();
        Run(1f);
        GameObject warning = GameObject.Find("Canvas").transform.FindChild("InGameUI").FindChild("WarningIcon").gameObject;
        Assert.Equal("Canvas/InGameUI/ChangeStage/ChangeStageText: Security Protocol 1", Text("Canvas/InGameUI/ChangeStage/ChangeStageText"));
        // The first pause happens while the stage banner is shown. The second comes after level 5
        // has shown the warning icon. After 8 s of play, neither may remain visible.
        Press(KeyCode.Escape);
        ScriptRunner.Click("continueGame");
        Input.SetKey(KeyCode.K, true);
        Host.Run(60f, () => GameInfoController.instance.Level == 5);
        Input.SetKey(KeyCode.K, false);
        Run(0.5f);
        Assert.True(warning.activeSelf);
        Press(KeyCode.Escape);
        ScriptRunner.Click("continueGame");
        Run(8f);
        Assert.False(warning.activeSelf);
        Assert.Null(Text("Canvas/InGameUI/ChangeStage/ChangeStageText"));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void AHitKillsThePlayerAndTheGameOverScreenSavesTheMoney()
    {
        StartRun(s => s.ScoreSavedData.addMoney(100));
        Run(0.5f);
        // The 40 collected during the run add to the 100 already saved. No input is given, so the
        // wait lasts until the player dies.
        GameInfoController.instance.collectMoney(40);
        Host.Run(30f, () => !Player.Alive);
        Assert.False(Player.Alive);
        Assert.Equal(GameStateController.GameState.GameOver, GameStateController.instance.CurrentGameState);
        string clock = Text("Canvas/InGameUI/TimeText");
        // The clock must not advance once the game is over.
        Run(1.2f);
        Assert.Equal(clock, Text("Canvas/InGameUI/TimeText"));

        Run(0.5f);
        Assert.Equal("Canvas/GameOverUI/LevelText: Level: 1", Text("Canvas/GameOverUI/LevelText"));
        Assert.Equal("Canvas/GameOverUI/BestLevelText: Record: 1", Text("Canvas/GameOverUI/BestLevelText"));
        // The game-over money line shows the new total, 140, followed by the run's gain of 40.
        Assert.Equal("Canvas/GameOverUI/MoneyText: 140<color=#884488> (+40)</color>", Text("Canvas/GameOverUI/MoneyText"));
        Assert.Equal(140, SavedDataController.instance.ScoreSavedData.Money);
        Assert.Contains("gameOver", UnityEngine.Analytics.Analytics.events);

        ScriptRunner.Click("restartGame");
        Run(1.2f);
        // The scene load is logged twice: once at the start of the run and once for the restart.
        Assert.Equal(2, Host.logged.Count(l => l == "Loading scene GameScene"));
        Assert.True(Player.Alive);
        Assert.Empty(Host.errors);

        Restart("Copyright");
        Assert.Equal(140, SavedDataController.instance.ScoreSavedData.Money);
        Assert.Equal(1, SavedDataController.instance.ScoreSavedData.BestLevel);
    }

    [Fact]
    public void RestartFromThePauseMenuPostsGameExitAndLoadsGameScene()
    {
        StartRun();
        Input.SetKey(KeyCode.K, true);
        // Holding K for 21 s advances the level. That level must be stored as MaxLevelReached
        // after the restart.
        Run(21f);
        Input.SetKey(KeyCode.K, false);
        int level = GameInfoController.instance.Level;
        Press(KeyCode.Escape);
        ScriptRunner.Click("restartGameButton");
        Assert.Equal("Canvas/ModalWindow/Title: Restart Game", Text("Canvas/ModalWindow/Title"));
        ScriptRunner.Click("yesButtonPressed");
        Run(1.2f);

        Assert.Equal(2, Host.logged.Count(l => l == "Loading scene GameScene"));
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(GameStateController.GameState.GameStarted, GameStateController.instance.CurrentGameState);
        Assert.Empty(Host.errors);
        Restart("Copyright");
        Assert.Equal(1, SavedDataController.instance.AchievementsSavedData.GamesPlayed);
        Assert.Equal(level, SavedDataController.instance.AchievementsSavedData.MaxLevelReached);
    }

    [Fact]
    public void TheLevelTableLoadsAndAMalformedTableThrows()
    {
        StartRun();
        Run(0.5f);
        PersistentData data = GameObject.Find("PersistentData").GetComponent<PersistentData>();
        // The loaded table has a single entry, so getLevel(2) returns null rather than throwing.
        Assert.Single(data.LevelsInfo.Levels);
        Assert.NotNull(data.getLevel(1));
        Assert.Null(data.getLevel(2));
        Assert.Empty(Host.errors);

        LevelReader.LevelInfoList table = LevelReader.LoadFromText("<LevelManager><LevelInfoList><LevelInfo value=\"1\"><BossObjective>BossCube</BossObjective>"
            + "<SpawnInfo><SpawnerType>EnemyThreatTracker</SpawnerType><LootInfo><Loot><PoolEnum>Coin</PoolEnum></Loot></LootInfo></SpawnInfo></LevelInfo></LevelInfoList></LevelManager>");
        Assert.Equal(Spawner.SpawnerType.BossCube, table.Levels[0].BossObjective);
        Assert.Equal(PoolableEnum.Coin, table.Levels[0].Spawners[0].LootInfo.Loots[0].PoolEnum);
        // "CubeBoss" is not a SpawnerType name ("BossCube" is), so parsing is expected to throw
        // InvalidOperationException.
        Assert.Throws<InvalidOperationException>(() => LevelReader.LoadFromText(
            "<LevelManager><LevelInfoList><LevelInfo value=\"1\"><BossObjective>CubeBoss</BossObjective></LevelInfo></LevelInfoList></LevelManager>"));
    }

    [Fact]
    public void TouchesMoveThePlayerOnAndroid()
    {
        Load("Copyright");
        Host.platform = RuntimePlatform.Android;
        SavedDataController.instance.GearSavedData.EquippedWeapon = "Prefabs/Weapons/IonCannon";
        Load("GameScene");
        Run(0.5f);
        Assert.IsType<AndroidInputController>(InputController.getInstance());

        // A touch begins on one frame and is then held stationary at the same point. The left
        // joystick head must be active and the player must move along x.
        Input.touches = new[] { new Touch { fingerId = 0, position = new Vector2(420, 300), phase = TouchPhase.Began } };
        Host.Frame();
        Input.touches = new[] { new Touch { fingerId = 0, position = new Vector2(420, 300), phase = TouchPhase.Stationary } };
        Run(1f);
        Assert.True(Player.transform.position.x > 5, "moved to " + Player.transform.position);
        Assert.True(GameObject.Find("JoyHeadLeft").activeSelf);
        // Touches are cleared so that no touch carries over to later frames.
        Input.touches = null;
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void AFullSoundPoolGrowsOntoANewChannelAndLeavesTheBusyOnesPlaying()
    {
        StartRun();
        Run(0.5f);
        SoundFXCenter center = SoundFXCenter.instance;
        // All sources are stopped first, so the pool starts idle and only this test's clips are
        // playing.
        foreach (AudioSource source in center.GetComponents<AudioSource>()) source.Stop();
        AudioClip busy = Placeholders.Clip("busy", 5f), late = Placeholders.Clip("late", 5f);
        for (int i = 0; i < 10; i++) center.playClip(busy, 1f);
        // The eleventh clip must get a source of its own while all ten busy 5-second clips keep
        // playing.
        center.playClip(late, 1f);

        AudioSource[] sources = center.GetComponents<AudioSource>();
        Assert.Equal(10, sources.Count(s => s.isPlaying && s.clip == busy));
        Assert.Single(sources, s => s.isPlaying && s.clip == late);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void TheXKeySlowsTimeSmoothlyToItsFactorAndBack()
    {
        StartRun();
        Run(0.5f);
        Input.SetKey(KeyCode.X, true);
        float last = 1f, biggestDrop = 0f, lowest = 1f;
        // The predicate always returns false, so the full 2 s runs. It records the lowest time
        // scale and the largest drop between two frames.
        Host.Run(2f, () => {
            biggestDrop = Math.Max(biggestDrop, last - Time.timeScale);
            lowest = Math.Min(lowest, Time.timeScale);
            last = Time.timeScale;
            return false;
        });
        Input.SetKey(KeyCode.X, false);

        // While X is held, the time scale settles at 0.35 with no drop of 0.1 or more in one
        // frame. It returns to 1 within 5 s of release.
        Assert.Equal(0.35f, Time.timeScale);
        Assert.Equal(0.35f, lowest, 2);
        Assert.True(biggestDrop < 0.1f, "time scale dropped by " + biggestDrop + " in a frame");
        Run(5f);
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void TheDebugToggleSwitchesTestSpawnsOnAndOff()
    {
        StartRun();
        Host.Frame();
        ScriptRunner.Click("toggleSpawnEnemys");
        Run(0.6f);
        // The first toggle spawns test enemies, and the count reads 2. After the second toggle the
        // count is still 2 a further 1.2 s later.
        Assert.Equal("Canvas/DebugUI/ActiveEnemies: Enemigos: 2", Text("Canvas/DebugUI/ActiveEnemies"));
        ScriptRunner.Click("toggleSpawnEnemys");
        Run(1.2f);
        Assert.Equal("Canvas/DebugUI/ActiveEnemies: Enemigos: 2", Text("Canvas/DebugUI/ActiveEnemies"));
        Assert.Empty(Host.errors);
    }
}
