/*
 * Plays GameScene runs through the PlayTest base and checks what coins, dropped items, explosions
 * and ad boosts do to the player, the score and the saved data. A few helpers drive the simulated
 * input. Fight aims the mouse at the nearest live enemy and fires while it is close. Carry decides
 * what every live spawner's enemies drop. Take counts items as they appear inside the player's
 * pick-up range. Each test begins with StartRun, which can change saved data before GameScene
 * loads, and most tests end by asserting that Host recorded no errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class PickupTests : PlayTest
{
    /// <summary>
    /// Only enemies whose EnemyController reports Alive are candidates, so the result is null
    /// whenever no live enemy exists; callers check for that before aiming.
    /// </summary>
    static GameObject NearestEnemy()
    {
        // The player position is read once, so every distance in the ordering is measured from the
        // same point.
        Vector3 p = Player.transform.position;
        return GameObject.FindGameObjectsWithTag("Enemy").Where(e => e.GetComponent<EnemyController>().Alive)
            .OrderBy(e => (e.transform.position - p).magnitude).FirstOrDefault();
    }

    /// <summary>Every spawner's enemies carry one item of each type and no coins.</summary>
    static void Carry(params PoolableEnum[] items)
    {
        // Only spawners live in the Host world at this moment are changed.
        foreach (Spawner s in Live<Spawner>())
        {
            s.loot = items.Select(item => new Spawner.Loot { loot = item, probability = 1f }).ToArray();
            // Together with a zero moneyChance, this limits drops to the listed items, which is
            // what lets Take and the item tests expect a single kind of pickup.
            s.ignoreStageLoot = true;
            s.moneyChance = 0f;
        }
    }

    /// <summary>Stands still and shoots the nearest enemy whenever it comes close, until the
    /// condition holds.</summary>
    static void Fight(float seconds, Func<bool> until)
    {
        Host.Run(seconds, () => {
            // The target is chosen again on every frame, so the player switches targets once the
            // current enemy dies.
            GameObject enemy = NearestEnemy();
            if (enemy != null)
            {
                Vector3 d = enemy.transform.position - Player.transform.position;
                // The offset maps to pixels around the screen point (960, 540) at ten pixels per
                // world unit, with world z as screen y. For example, an enemy 3 right and 2 ahead
                // gives (990, 560).
                Input.mousePosition = new Vector3(960 + d.x * 10, 540 + d.z * 10, 0);
                // Fire is held only while the target is under 9 units away: 8.9 fires and 9.0 does
                // not.
                Input.SetMouseButton(0, d.magnitude < 9);
            }
            return until();
        });
        // Released after the run because input set here otherwise stays as set for later steps.
        Input.SetMouseButton(0, false);
    }

    /// <summary>Fights until the player has taken that many items of the class, each seen on the
    /// player as it is used.</summary>
    static void Take<T>(int count) where T : Collectable
    {
        // An item is counted when it first shows up among the pick-up range's children.
        // IntersectWith then forgets items that have left, so a pooled object that comes back
        // counts again. For example, frames seeing {A}, {}, {A} give taken = 2.
        int taken = 0;
        HashSet<T> onPlayer = new HashSet<T>();
        Fight(30f, () => {
            T[] now = Player.pickUpRange.transform.GetComponentsInChildren<T>();
            foreach (T item in now) if (onPlayer.Add(item)) taken++;
            onPlayer.IntersectWith(now);
            return taken >= count;
        });
        // Fight can also stop at its 30 second limit, so the count is asserted here and reported
        // in the message.
        Assert.True(taken >= count, typeof(T).Name + " taken " + taken + " times");
    }

    static void Explode(Vector3 at, ExplosionController.ExplosionDamageType type)
    {
        // Takes a pooled explosion and fires it at the point. Only the position and damage type
        // vary between calls.
        PoolsController.instance.getFromPool(PoolableEnum.Explosion).GetComponent<ExplosionController>().createExplosion(at, 1, 3f, 0.15f, Color.red, type);
    }

    /// <summary>
    /// Looks for any AudioSource on SoundFXCenter that is playing a clip with that name, so it must
    /// be checked while the pickup sound is still going.
    /// </summary>
    static bool Playing(string clip) { return SoundFXCenter.instance.GetComponents<AudioSource>().Any(s => s.isPlaying && s.clip.name == clip); }

    [Fact]
    public void KilledEnemiesDropCoinsThatPayWithTheMoneyMultiplier()
    {
        StartRun();
        // Setting min and max to 1 makes every coin worth exactly 1, so the multiplier of 2 below
        // must give a total of 1 × 2 = 2.
        foreach (Spawner s in Live<Spawner>()) { s.minMoneyGiven = s.maxMoneyGiven = 1; s.ignoreStageLoot = true; }
        GameInfoController.instance.MoneyMultiplier = 2f;
        // Stops at the first money, so exactly one coin has been paid by the time of the assert.
        Fight(20f, () => GameInfoController.instance.TotalMoney > 0);

        Assert.Equal(2, GameInfoController.instance.TotalMoney);
        Assert.True(Playing("coin_taken"));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void AChipFromTheStageLootAddsAChip()
    {
        // Starts with 3 saved chips, so one chip from the stage loot gives 1 for this game and 3 +
        // 1 = 4 in total.
        StartRun(s => s.ScoreSavedData.addChips(3));
        foreach (Spawner s in Live<Spawner>()) s.moneyChance = 0f;
        // Every live stage drops a chip with probability 1, while moneyChance 0 above rules out
        // coins.
        foreach (Stage stage in Live<Stage>()) stage.stageLoot = new[] { new Spawner.Loot { loot = PoolableEnum.Chip, probability = 1f } };
        Fight(20f, () => GameInfoController.instance.ThisGameChips > 0);

        Assert.Equal(1, GameInfoController.instance.ThisGameChips);
        Assert.Equal(4, GameInfoController.instance.TotalChips);
        Assert.True(Playing("item_taken"));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void AnUpgradeObjectUpgradesTheWeaponUpToItsLevel()
    {
        // The saved weapon level of 2 is the ceiling that the upgrades below are measured against.
        StartRun(s => s.GearSavedData.WeaponLevel = 2);
        Carry(PoolableEnum.UpgradeObject);
        Take<UpgradeObject>(1);

        Assert.Equal(2, Player.Weapon.UpgradeLevel);
        Assert.True(Player.particleUpgradeLevel.activeSelf);
        // A second upgrade leaves the level at 2, which shows the saved level caps the upgrade.
        Take<UpgradeObject>(1);
        Assert.Equal(2, Player.Weapon.UpgradeLevel);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ASpeedObjectSpeedsThePlayerForItsDuration()
    {
        StartRun();
        Carry(PoolableEnum.SpeedObject);
        Fight(20f, () => Player.speed > Player.baseSpeed);

        // Compares to 3 decimal places, the expected value being 1.3 times base speed.
        Assert.Equal(Player.baseSpeed * 1.3f, Player.speed, 3);
        Assert.True(Player.particleSpeedUp.isPlaying);
        // Records the pickup time, then switches drops to chips so that no further speed object
        // can renew the effect.
        float taken = Time.time;
        Carry(PoolableEnum.Chip);
        Fight(30f, () => Player.speed == Player.baseSpeed);
        // The lower bound of 7.95 s shows the speed lasted close to eight seconds and did not end
        // early.
        Assert.True(Time.time - taken >= 7.95f, "back to base speed after " + (Time.time - taken));
        Run(0.1f);
        Assert.Equal(Player.baseSpeed, Player.speed);
        Assert.False(Player.particleSpeedUp.isPlaying);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ARadarObjectShowsTheRadarForItsDuration()
    {
        StartRun();
        Carry(PoolableEnum.RadarObject);
        Fight(20f, () => Player.radarEffect.activeSelf);

        Assert.True(IAGlobalController.isRadarActive());
        float taken = Time.time;
        Carry(PoolableEnum.Chip);
        // The global radar flag must stay on for at least about ten seconds. The player's
        // radarEffect is still active after that and switches off later.
        Fight(40f, () => !IAGlobalController.isRadarActive());
        Assert.True(Time.time - taken >= 9.95f, "radar off after " + (Time.time - taken));
        Assert.True(Player.radarEffect.activeSelf);
        Fight(40f, () => !Player.radarEffect.activeSelf);
        Assert.False(Player.radarEffect.activeSelf);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ABombObjectExplodesAgainstEnemiesOnly()
    {
        StartRun();
        Carry(PoolableEnum.BombObject);
        // Waits for any active explosion. Single below then also fails if more than one is active.
        Fight(20f, () => Live<ExplosionController>().Any(e => e.gameObject.activeInHierarchy));

        ExplosionController explosion = Live<ExplosionController>().Single(e => e.gameObject.activeInHierarchy);
        Assert.Equal(ExplosionController.ExplosionDamageType.Enemies, explosion.explosionDamageType);
        Assert.Equal(5, explosion.damage);
        Assert.True(Playing("bombObject"));
        // After 0.5 s the explosion is gone, and a player still alive confirms that the Enemies
        // type spared the player.
        Run(0.5f);
        Assert.False(explosion.gameObject.activeInHierarchy);
        Assert.True(Player.Alive);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void WithoutASkillTheEnergyItemsAreTakenAndGiveNoEnergy()
    {
        StartRun();
        // With no equipped skill, both kinds of item are still picked up, yet energy stays at 0.
        Carry(PoolableEnum.EnergyObject, PoolableEnum.MaxEnergyAmplifier);
        Take<EnergyObject>(1);
        Take<MaxEnergyAmplifier>(1);

        Assert.Equal(0f, Player.EnergyMax);
        Assert.Equal(0f, Player.EnergyNow);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void WithASkillTheEnergyItemsRefillAndRaiseTheMaximum()
    {
        StartRun(s => {
            // Equipping ShakeWave at skill level 1 is what gives the energy maximum of 3 asserted
            // below.
            s.GearSavedData.EquippedSkill = "Prefabs/Skills/ActiveSkills/ShakeWave";
            s.GearSavedData.SkillLevel = 1;
        });
        Run(0.1f);
        Assert.Equal(3f, Player.EnergyMax);
        // Energy is set below the maximum so that the refill is visible: from 1 it must reach at
        // least 2.
        Player.EnergyNow = 1f;
        Carry(PoolableEnum.EnergyObject);
        Take<EnergyObject>(1);
        Assert.True(Player.EnergyNow >= 2f);

        // Starting full at 5/5, the amplifier must raise both the maximum and the current energy
        // to 6.
        Player.EnergyMax = 5f;
        Player.EnergyNow = 5f;
        Carry(PoolableEnum.MaxEnergyAmplifier);
        Take<MaxEnergyAmplifier>(1);
        Assert.Equal(6f, Player.EnergyMax);
        Assert.Equal(6f, Player.EnergyNow);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void AnItemDriftsOnlyInsideThePickUpRangeAndDespawnsOffScreen()
    {
        StartRun();
        Run(0.1f);
        GameObject near = PoolsController.instance.getFromPool(PoolableEnum.Chip);
        // Three chips are placed at different distances. This one, 3 units from the spawn point,
        // lies inside the pick-up range, so it is drawn in and taken within a second.
        near.transform.position = new Vector3(0, 0, -3);
        GameObject far = PoolsController.instance.getFromPool(PoolableEnum.Chip);
        // At 15 units it lies outside the range. Its x must stay within 10 to 20, and it must
        // still be active later, because it does not drift and is not despawned.
        far.transform.position = new Vector3(15, 0, 0);
        GameObject away = PoolsController.instance.getFromPool(PoolableEnum.Chip);
        // Off screen. It is still active 9.5 s after placement and gone by 10.5 s.
        away.transform.position = new Vector3(80, 0, 80);
        Run(1f);

        Assert.Equal(1, GameInfoController.instance.ThisGameChips);
        Assert.False(near.activeSelf);
        Assert.InRange(far.transform.position.x, 10f, 20f);
        Run(8.5f);
        Assert.True(away.activeSelf);
        Run(1f);
        Assert.False(away.activeSelf);
        Assert.True(far.activeSelf);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void AnItemTakenAfterTimeOffScreenHasItsWholeOffScreenTimeWhenReused()
    {
        StartRun();
        Run(0.1f);
        GameObject chip = PoolsController.instance.getFromPool(PoolableEnum.Chip);
        chip.transform.position = new Vector3(80, 0, 80);
        Run(8f);
        // Moved into range after 8 s off screen, then taken.
        chip.transform.position = Player.transform.position + new Vector3(0, 0, -3);
        Run(1f);
        Assert.False(chip.activeSelf);

        GameObject again;
        // Draws chips from the pool, placing each one off screen, until the pool hands back the
        // same object that was taken.
        do
        {
            again = PoolsController.instance.getFromPool(PoolableEnum.Chip);
            again.transform.position = new Vector3(80, 0, 80);
        } while (again != chip);
        // Still active after 9 s and gone by 10.5 s: the off-screen time counts again from zero,
        // with none of the earlier 8 s carried over.
        Run(9f);
        Assert.True(chip.activeSelf);
        Run(1.5f);
        Assert.False(chip.activeSelf);
        Assert.Empty(Host.errors);
    }

    [Theory]
    [InlineData(ExplosionController.ExplosionDamageType.Enemies, false, true)]
    [InlineData(ExplosionController.ExplosionDamageType.Player, true, false)]
    [InlineData(ExplosionController.ExplosionDamageType.All, true, true)]
    public void AnExplosionHurtsTheSidesItsTypeNames(ExplosionController.ExplosionDamageType type, bool hurtsPlayer, bool hurtsEnemies)
    {
        StartRun();
        // Waits up to 10 s for a live enemy to exist.
        Host.Run(10f, () => NearestEnemy() != null);
        EnemyController enemy = NearestEnemy().GetComponent<EnemyController>();
        int life = enemy.life;
        // One blast lands on the enemy and one on the player, so both sides are exposed whatever
        // the type.
        Explode(enemy.transform.position, type);
        Explode(Player.transform.position, type);
        Run(0.5f);

        // A hurt player is dead, so hurtsPlayer must equal !Alive. For example, the Player row
        // expects death and an unchanged enemy life.
        Assert.Equal(hurtsPlayer, !Player.Alive);
        Assert.Equal(hurtsEnemies ? life - 1 : life, enemy.life);
        // After 0.5 s both explosions must be inactive.
        Assert.DoesNotContain(Live<ExplosionController>(), e => e.gameObject.activeInHierarchy);
        Assert.Empty(Host.errors);
    }

    /// <summary>Runs until the player is caught and the game-over screen is up.</summary>
    static void GameOver()
    {
        // Nothing is pressed, so the run ends when the player is caught. The 2 s that follow give
        // the game-over screen time to show.
        Host.Run(30f, () => !Player.Alive);
        Run(2f);
        Assert.NotNull(Text("Canvas/GameOverUI/LevelText"));
    }

    [Fact]
    public void TheBoostButtonWithNoVideoReadySaysTheLimitIsReached()
    {
        StartRun();
        GameOver();
        ScriptRunner.Click("boostAdRewardPressed");

        Assert.Equal("Canvas/InfoModalWindow/Title: Boost Reward", Text("Canvas/InfoModalWindow/Title"));
        Assert.Equal("Canvas/InfoModalWindow/Description: You've reached the advertisement limit. Try again later.", Text("Canvas/InfoModalWindow/Description"));
        // No video is ready, so the info window opens and the boost button is hidden.
        Assert.False(GameObject.Find("Canvas").transform.FindChild("GameOverUI").FindChild("boostAdRewardPressed").gameObject.activeSelf);
        ScriptRunner.Click("okButtonPressed");
        Assert.Null(Text("Canvas/InfoModalWindow/Title"));
        Assert.Null(Text("Canvas/GameOverUI/BoostsPanel/Title"));
        // Dismissing the window leaves no boost saved, no boost panel and no ad analytics event.
        Assert.Null(SavedDataController.instance.GearSavedData.BoostID);
        Assert.DoesNotContain("boostAdVideoSeen", UnityEngine.Analytics.Analytics.events);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void AWatchedVideoRunsTheRouletteAndTheNextRunUsesTheBoostOnce()
    {
        StartRun(s => s.SettingsSavedData.TutorialDone = true);
        GameOver();
        // A ready video that reports Finished counts as watched. The random seed of 2 then makes
        // the roulette land on boostSpeedUp, as asserted below.
        Advertisement.MakeReadyForTest(ShowResult.Finished);
        UnityEngine.Random.InitState(2);
        ScriptRunner.Click("boostAdRewardPressed");

        Assert.Equal("boostSpeedUp", SavedDataController.instance.GearSavedData.BoostID);
        // A placeholder title shows while the roulette spins; the real title and description
        // appear after 5 s.
        Assert.Equal("Canvas/GameOverUI/BoostsPanel/Title: ????????", Text("Canvas/GameOverUI/BoostsPanel/Title"));
        Run(5f);
        Assert.Equal("Canvas/GameOverUI/BoostsPanel/Title: Speed Up", Text("Canvas/GameOverUI/BoostsPanel/Title"));
        Assert.Equal("Canvas/GameOverUI/BoostsPanel/Description: You will move 15% faster in your next game!", Text("Canvas/GameOverUI/BoostsPanel/Description"));
        Assert.Equal("boostSpeedUp", GameObject.Find("BoostIcon").GetComponent<UnityEngine.UI.Image>().sprite.name);
        Assert.Contains("boostAdVideoSeen", UnityEngine.Analytics.Analytics.events);
        ScriptRunner.Click("exitBoostPanel");
        Assert.Null(Text("Canvas/GameOverUI/BoostsPanel/Title"));

        ScriptRunner.Click("mainMenu");
        Host.Run(2f, () => Host.activeScene == "MainMenu");
        GameObject.Find("BetaCenter").SetActive(false);
        Host.Frame();
        // The main menu shows the pending boost's icon.
        Assert.Equal("boostSpeedUp", GameObject.Find("BoostIcon").GetComponent<UnityEngine.UI.Image>().sprite.name);

        ScriptRunner.Click("StartGame");
        Host.Run(5f, () => Host.activeScene == "GameScene");
        Run(1f);
        Assert.Equal("Canvas/PopUpNotification/Frame/Text: Speed Up: +15% speed!", Text("Canvas/PopUpNotification/Frame/Text"));
        // At 1 s into the run the boost is announced but not yet applied. By 1.6 s speed is 1.15
        // times base and the pending BoostID has been cleared.
        Assert.Equal(Player.baseSpeed, Player.speed);
        Run(0.6f);
        Assert.Equal(Player.baseSpeed * 1.15f, Player.speed, 3);
        Assert.Null(SavedDataController.instance.GearSavedData.BoostID);
        Assert.Empty(Host.errors);

        // Reloading from the data folder shows that the cleared BoostID was saved.
        Restart("Copyright");
        Assert.Null(SavedDataController.instance.GearSavedData.BoostID);
    }

    static float Boosted(string id)
    {
        switch (id)
        {
            // Maps each boost id to the value it changes. The default case covers
            // boostUpgradeObject.
            case "boostBits": return GameInfoController.instance.BoostMoneyMultiplier;
            case "boostDashCooldown": return Player.dashCoolDown;
            default: return Player.Weapon.UpgradeLevel;
        }
    }

    [Theory]
    [InlineData("boostBits", 0f, 0.2f)]
    [InlineData("boostDashCooldown", 1f, 0.7f)]
    [InlineData("boostUpgradeObject", 1f, 2f)]
    public void APendingBoostTakesEffectOneAndAHalfSecondsIntoTheRun(string id, float before, float after)
    {
        // WeaponLevel 2 lets the upgrade boost raise the weapon from 1 to 2.
        StartRun(s => { s.GearSavedData.BoostID = id; s.GearSavedData.WeaponLevel = 2; });
        // The value is unchanged at 1.4 s and changed at 1.6 s, when the pending id is also
        // cleared. For example, boostDashCooldown goes from 1 to 0.7.
        Run(1.4f);
        Assert.Equal(before, Boosted(id), 3);
        Assert.Equal(id, SavedDataController.instance.GearSavedData.BoostID);
        Run(0.2f);
        Assert.Equal(after, Boosted(id), 3);
        Assert.Null(SavedDataController.instance.GearSavedData.BoostID);
        Assert.Empty(Host.errors);
    }
}
