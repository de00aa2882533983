// The stage trees at "Prefabs/Stages": four regular stages of one path of five levels, each level
// a spawner with its objective for each of its kinds, and the final stage's root with its three
// phases. All start inactive: StageManager activates each stage, path and level in turn.
using UnityEngine;
using Kinds = Spawner.SpawnerType;

public static partial class Scenes
{
    static partial void RegisterStages()
    {
        Host.RegisterResource("Prefabs/Stages/CubeBossStage", () => RegularStage("CubeBossStage", StageIDEnum.CubeBossLevel, true, new Color(0.1f, 0.3f, 0.9f), new[] {
            new[] { Kinds.EnemyThreatTracker }, new[] { Kinds.EnemyThreatTracker, Kinds.EnemyKamiTracker },
            new[] { Kinds.EnemyShellTracker, Kinds.EnemyPointer }, new[] { Kinds.EnemyKamiTracker, Kinds.EnemyShellTracker, Kinds.EnemyPointer } }));
        Host.RegisterResource("Prefabs/Stages/MachineGunBossStage", () => RegularStage("MachineGunBossStage", StageIDEnum.MachineGunBossLevel, false, new Color(0.1f, 0.8f, 0.3f), new[] {
            new[] { Kinds.EnemyDataGun }, new[] { Kinds.EnemyMovementTracker, Kinds.EnemyCameraTracker },
            new[] { Kinds.EnemyShieldTracker, Kinds.EnemyCameraTracker }, new[] { Kinds.EnemyDataGun, Kinds.EnemyMovementTracker, Kinds.EnemyShieldTracker } }));
        Host.RegisterResource("Prefabs/Stages/TrickyCheaterBossStage", () => RegularStage("TrickyCheaterBossStage", StageIDEnum.TrickyCheaterBossLevel, false, new Color(0.6f, 0.1f, 0.9f), new[] {
            new[] { Kinds.EnemyCheatTracker }, new[] { Kinds.EnemyStealthTracker, Kinds.EnemyStealthMine },
            new[] { Kinds.EnemyStealthStation, Kinds.EnemyCheatTracker }, new[] { Kinds.EnemyStealthStation, Kinds.EnemyStealthTracker, Kinds.EnemyStealthMine } }));
        Host.RegisterResource("Prefabs/Stages/RamielBossStage", () => RegularStage("RamielBossStage", StageIDEnum.RamielBossLevel, false, new Color(0.9f, 0.1f, 0.2f), new[] {
            new[] { Kinds.EnemyLaserTracker }, new[] { Kinds.EnemyLaserTracker, Kinds.EnemyCristalLaserAmplifier },
            new[] { Kinds.EnemyDualLaserOrbit, Kinds.EnemyCameraBoxSpawner }, new[] { Kinds.EnemyCristalLaserShooter, Kinds.EnemyLaserTracker, Kinds.EnemyCameraBoxSpawner } }));
        Host.RegisterResource("Prefabs/Stages/FinalStage", FinalStageRoot);
    }

    /// <summary>Five levels whose colours darken level by level; levels 1 to 4 bring the stage's
    /// kinds, one spawner a kind; each spawner ends after its kills or its total; the last level
    /// brings the stage's boss and kills what is left.</summary>
    static GameObject RegularStage(string name, StageIDEnum id, bool first, Color color, Kinds[][] kinds)
    {
        GameObject stage = Build.Object(name, null, false);
        stage.Add<Stage>(s => { s.stageID = id; s.canBeFirstStage = first; s.stageLoot = StageLoot(); });
        Transform path = Build.Object("Path1", stage.transform, false).transform;
        for (int i = 1; i <= 5; i++)
        {
            GameObject level = Build.Object("Level" + i, path, false);
            Level.ColorPulse pulse = new Level.ColorPulse {
                colorBase = Color.Lerp(color, Color.black, (i - 1) * 0.15f),
                colorChips = Color.Lerp(color, Color.white, 0.5f),
                stayDuration = 2f,
                transitionDuration = 1f
            };
            bool last = i == 5;
            level.Add<Level>(l => { l.backgroundColors = new[] { pulse }; l.completeAllSpawners = true; l.killAllEnemiesOnFinish = last; });
            if (last) BossSpawner(level.transform, id);
            else foreach (Kinds kind in kinds[i - 1]) LevelSpawner(level, kind);
        }
        return stage;
    }

    /// <summary>Mines are laid in view, where they are not despawned at once; dual lasers come one
    /// at a time.</summary>
    static void LevelSpawner(GameObject level, Kinds kind)
    {
        Build.Object("Spawner", level.transform).Add<Spawner>(s => {
            s.spawnerType = kind;
            s.loot = new Spawner.Loot[0];
            if (kind == Kinds.EnemyStealthMine) { s.minSpawnDistance = new Vector2(6, 4); s.maxSpawnDistance = new Vector2(16, 10); }
            s.killObjective = 5;
            s.maxPerRound = 8;
            s.maxEnemysSimultaneous = kind == Kinds.EnemyDualLaserOrbit ? 1 : 3;
            s.minSpawnCount = 1;
            s.maxSpawnCount = kind == Kinds.EnemyDualLaserOrbit ? 1 : 2;
            s.initialDelay = 2f;
            s.minDelayBetweenSpawns = 1f;
            s.maxDelayBetweenSpawns = 2f;
            s.failCoolDown = 1f;
            s.minMoneyGiven = 5;
            s.maxMoneyGiven = 15;
            s.lifeIncrement = 1f;
        });
    }

    /// <summary>The final stage's root and its three phases (play/FinalStage.cs), B and C hidden;
    /// each phase's background pulses between two pairs of its colour.</summary>
    static GameObject FinalStageRoot()
    {
        GameObject stage = Build.Object("FinalStage", null, false);
        FinalStage final = stage.Add<FinalStage>(f => {
            f.stageID = StageIDEnum.FinalStageLevel;
            f.stageLoot = new Spawner.Loot[0];
            f.colorA_1 = new Color(0.5f, 0.05f, 0.05f); f.colorA_2 = f.colorA_4 = new Color(1f, 0.4f, 0.4f); f.colorA_3 = new Color(0.3f, 0f, 0f);
            f.colorB_1 = new Color(0.4f, 0.05f, 0.4f); f.colorB_2 = f.colorB_4 = new Color(1f, 0.4f, 1f); f.colorB_3 = new Color(0.2f, 0f, 0.2f);
            f.colorC_1 = new Color(0.1f, 0.1f, 0.1f); f.colorC_2 = f.colorC_4 = Color.white; f.colorC_3 = Color.black;
            f.transitionDurationA = f.transitionDurationB = f.transitionDurationC = 2f;
        });
        final.levelA = FinalLevelA(stage.transform, final);
        final.levelB = FinalLevelB(stage.transform, final);
        final.levelC = FinalLevelC(stage.transform, final);
        return stage;
    }
}
