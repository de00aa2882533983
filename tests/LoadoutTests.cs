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
        if (shield != null) gear.EquippedShield = "Prefabs/Shields/" + shield;
        if (skill != null) gear.EquippedSkill = "Prefabs/Skills/ActiveSkills/" + skill;
        gear.ShieldLevel = gear.SkillLevel = level;
        Load("GameScene");
        Run(0.5f);
    }

    static PlayerController Player { get { return GameObject.FindWithTag("Player").GetComponent<PlayerController>(); } }

    /// <summary>A tracker from the scene's pool, spawned at an offset from the player.</summary>
    static EnemyController Enemy(float x, float z = 0)
    {
        GameObject go = PoolsController.instance.getFromPool(PoolableEnum.ThreatTracker);
        go.transform.position = Player.transform.position + new Vector3(x, 0, z);
        EnemyController enemy = go.GetComponent<EnemyController>();
        enemy.onSpawn();
        return enemy;
    }

    static void AimRight() { Input.mousePosition = new Vector3(1920, 540, 0); }

    static void RightClick()
    {
        Input.SetMouseButton(1, true);
        Host.Frame();
        Input.SetMouseButton(1, false);
        Host.Frame();
    }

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
        Assert.Equal(weapon, Player.Weapon.GetType().Name);
        AimRight();
        Run(0.3f);
        EnemyController enemy = Enemy(14);
        Input.SetMouseButton(0, true);
        bool fired = false;
        Host.Run(1.5f, () => {
            fired |= Host.Live().Any(go => go.activeInHierarchy && go.CompareTag("PlayerAmmo") && go.GetComponent<AmmoController>() != null);
            return false;
        });
        Input.SetMouseButton(0, false);
        Host.Run(2f, () => Damaged(enemy));

        Assert.True(fired);
        Assert.True(Damaged(enemy), "enemy life " + enemy.life);
        Assert.Empty(Host.errors);
    }

    /// <summary>Lets a tracker come at the player and counts the hits the shield takes, each
    /// followed by a moment of invulnerability, until the player dies or the time is up.</summary>
    static int HitsTaken(float seconds)
    {
        Enemy(3);
        int hits = 0;
        bool was = false;
        Host.Run(seconds, () => {
            if (Player.Invulnerable && !was) hits++;
            was = Player.Invulnerable;
            return !Player.Alive;
        });
        return hits;
    }

    static int OnScreen() { return GameObject.FindGameObjectsWithTag("Spawner").Sum(s => s.GetComponent<Spawner>().OnScreenEnemys.Count); }

    [Fact]
    public void SitmTakesSevenHitsAtLevelOneBeforeThePlayerDies()
    {
        StartRun("IonCannon", "SITM");
        Assert.Equal(7, HitsTaken(30f));
        Assert.False(Player.Alive);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void MagnetoShieldWidensThePickUpRangeAndTakesThreeHits()
    {
        StartRun("IonCannon", "MagnetoShield");
        Assert.Equal(1.8f, Player.pickUpRange.transform.localScale.x, 3);
        Assert.Equal(3, HitsTaken(30f));
        Assert.False(Player.Alive);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void RadarShieldPointsADotAtEachEnemyOnScreenAndTakesFiveHits()
    {
        StartRun("IonCannon", "RadarShield");
        Host.Run(10f, () => OnScreen() > 0);
        Run(0.2f);
        Vector3 player = Player.transform.position;
        Transform[] dots = Host.Live().Where(go => go.activeInHierarchy && go.GetComponent<RadarShieldDot>() != null).Select(go => go.transform.GetChild(0)).ToArray();
        EnemyController[] enemies = GameObject.FindGameObjectsWithTag("Spawner").SelectMany(s => s.GetComponent<Spawner>().OnScreenEnemys).ToArray();
        Assert.Equal(enemies.Length, dots.Length);
        Func<Vector3, Vector3> flat = v => new Vector3(v.x, 0, v.z).normalized;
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
        Host.Run(2f, () => Player.Invulnerable);
        Assert.True(Player.Invulnerable);
        first.Alive = false;
        Input.SetKey(KeyCode.K, true);
        Run(15.5f);
        Input.SetKey(KeyCode.K, false);
        Assert.True(Player.Alive);

        Assert.Equal(1, HitsTaken(5f));
        Assert.False(Player.Alive);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ExplosiveShieldTakesOneHitWithABlastThatDamagesNearbyEnemiesAndComesBack()
    {
        StartRun("IonCannon", "ExplosiveShield");
        Enemy(3);
        Enemy(0, 9);
        Host.Run(2f, () => Player.Invulnerable);
        Run(0.4f);
        Assert.Equal(2, GameInfoController.instance.KilledEnemies);
        Input.SetKey(KeyCode.K, true);
        Run(16.5f);
        Input.SetKey(KeyCode.K, false);
        Assert.True(Player.Alive);

        Enemy(0, 20);
        Assert.Equal(1, HitsTaken(5f));
        Assert.False(Player.Alive);
        Assert.Empty(Host.errors);
    }
}
