using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Kinds = Spawner.SpawnerType;

public class EnemyTests : PlayTest
{
    static PlayerController Player { get { return GameObject.FindWithTag("Player").GetComponent<PlayerController>(); } }

    /// <summary>Starts a run whose first level holds the spawners the stage trees give these kinds
    /// (each swapped with one of the first level's own), once they have started.</summary>
    static Spawner StartWith(params Kinds[] kinds)
    {
        Load("Copyright");
        SavedDataController.instance.GearSavedData.EquippedWeapon = "Prefabs/Weapons/IonCannon";
        Load("GameScene");
        Spawner[] spawners = Host.Live().Select(go => go.GetComponent<Spawner>()).Where(s => s != null).ToArray();
        Transform first = spawners.First(s => s.transform.parent.name == "Level1" && s.transform.parent.parent.parent.GetComponent<Stage>().canBeFirstStage).transform.parent;
        foreach (Kinds kind in kinds)
        {
            Transform spawner = spawners.First(s => s.spawnerType == kind && s.transform.parent.name != "Level5").transform;
            if (spawner.parent == first) continue;
            Transform swapped = first.GetChild(0), level = spawner.parent;
            spawner.SetParent(first, false);
            swapped.SetParent(level, false);
        }
        Host.Frame();
        return first.GetChild(0).GetComponent<Spawner>();
    }

    static T Find<T>(Kinds kind) where T : EnemyController
    {
        return Host.Live().Select(go => go.GetComponent<T>()).FirstOrDefault(e => e != null && e.type == kind && e.gameObject.activeInHierarchy && e.Alive);
    }

    static T Await<T>(Kinds kind, float seconds = 20f) where T : EnemyController
    {
        T found = null;
        Host.Run(seconds, () => (found = Find<T>(kind)) != null);
        Assert.NotNull(found);
        return found;
    }

    static float Distance(Component c) { return (c.transform.position - Player.transform.position).magnitude; }

    /// <summary>Points the mouse from the screen centre toward a world point, as the aim reads it.</summary>
    static void AimAt(Vector3 target)
    {
        Vector3 d = target - Player.transform.position;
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
            float way = d.magnitude > far ? 1 : d.magnitude < near ? -1 : 0;
            Input.SetKey(KeyCode.D, way * d.x > 1);
            Input.SetKey(KeyCode.A, way * d.x < -1);
            Input.SetKey(KeyCode.W, way * d.z > 1);
            Input.SetKey(KeyCode.S, way * d.z < -1);
            AimAt(at + (at - last) / Host.frameLength * (d.magnitude / 40f));
            last = at;
            Input.SetMouseButton(0, fire());
            return until();
        });
        foreach (KeyCode key in new[] { KeyCode.D, KeyCode.A, KeyCode.W, KeyCode.S }) Input.SetKey(key, false);
        Input.SetMouseButton(0, false);
    }

    /// <summary>Keeps 8 to 14 away from the enemy, firing while within 16, until it dies.</summary>
    static void ShootDown(EnemyController enemy)
    {
        Fight(() => enemy.transform.position, 8f, 14f, () => Distance(enemy) < 16f, () => !enemy.Alive);
        Assert.False(enemy.Alive);
    }

    static Transform LootOf(EnemyController enemy) { return enemy.GetComponentsInChildren<Transform>().First(t => t.name == "Loot"); }

    /// <summary>The death: it scores, counts for its spawner, frees the loot the spawner put in it
    /// where it died, and goes back to its pool.</summary>
    static void AssertDeath(Spawner spawner, EnemyController enemy, Action kill)
    {
        Transform[] loot = LootOf(enemy).Cast<Transform>().ToArray();
        Assert.NotEmpty(loot);
        int score = GameInfoController.instance.KilledEnemies, kills = spawner.EnemysDeathTotal;
        kill();
        Assert.True(GameInfoController.instance.KilledEnemies > score);
        Assert.True(spawner.EnemysDeathTotal > kills);
        Assert.All(loot, item => {
            Assert.Null(item.parent);
            Assert.True(item.gameObject.activeSelf);
            Assert.True((item.position - enemy.transform.position).magnitude < 8, item.name + " at " + item.position);
        });
        Host.Run(5f, () => !enemy.gameObject.activeSelf);
        Assert.False(enemy.gameObject.activeSelf);
        Assert.Equal("PooledEntities", enemy.transform.parent.name);
    }

    [Theory]
    [InlineData(Kinds.EnemyThreatTracker)]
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
        EnemyTrakerController enemy = Await<EnemyTrakerController>(kind);
        float start = Distance(enemy);
        Host.Run(30f, () => !Player.Alive);

        Assert.False(Player.Alive);
        Assert.True(start > 20, "spawned at " + start);
        Assert.True(Distance(enemy) < 2.5f, "at " + Distance(enemy));
        Assert.Equal(GameStateController.GameState.GameOver, GameStateController.instance.CurrentGameState);
        Assert.Empty(Host.errors);
    }

    [Theory]
    [InlineData(Kinds.EnemyThreatTracker)]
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
}
