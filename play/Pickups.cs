// The pick-ups enemies drop (besides the coin and the energy refill in GameScene's item pool), the
// stages' loot table, the Explosion pool, the boosts under BoostCenter, GameScene's boost panel
// and its info window for the ads' messages.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>The other items of the item pool.</summary>
    static List<Poolable> Collectables()
    {
        // Six pool entries are built through Item, each with its PoolableEnum value and the tag
        // "Untagged".
        return new List<Poolable> {
            Item<Chip>("Chip", PoolableEnum.Chip, "Untagged", c => c.value = 1),
            Item<MaxEnergyAmplifier>("MaxEnergyAmplifier", PoolableEnum.MaxEnergyAmplifier, "Untagged", m => { }),
            Item<UpgradeObject>("UpgradeObject", PoolableEnum.UpgradeObject, "Untagged", u => { }),
            Item<SpeedObject>("SpeedObject", PoolableEnum.SpeedObject, "Untagged", s => { s.speedIncrease = 0.3f; s.duration = 8f; }),
            Item<RadarObject>("RadarObject", PoolableEnum.RadarObject, "Untagged", r => r.duration = 10f),
            Item<BombObject>("BombObject", PoolableEnum.BombObject, "Untagged", b => {
                // The bomb's sound is attached to the bomb's own object.
                Placeholders.Sounds(b.gameObject, "bombObject");
                b.damage = 5;
                b.explosionDuration = 0.3f;
                b.explosionRange = 10f;
                // The bomb has damage 5, a range of 10 and lasts 0.3. Its colour is orange (1,
                // 0.5, 0.1).
                b.explosionColor = new Color(1f, 0.5f, 0.1f);
            })
        };
    }

    /// <summary>What a regular stage's enemies may carry besides their coins.</summary>
    static Spawner.Loot[] StageLoot()
    {
        // The chances total 0.26: 0.08 + 0.04 + 0.04 + 0.03 + 0.03 + 0.02 + 0.02. Energy is the
        // likeliest at 0.08, twice the upgrade and speed entries and four times the chip and
        // amplifier entries.
        return new[] {
            new Spawner.Loot { loot = PoolableEnum.EnergyObject, probability = 0.08f },
            new Spawner.Loot { loot = PoolableEnum.UpgradeObject, probability = 0.04f },
            new Spawner.Loot { loot = PoolableEnum.SpeedObject, probability = 0.04f },
            new Spawner.Loot { loot = PoolableEnum.RadarObject, probability = 0.03f },
            new Spawner.Loot { loot = PoolableEnum.BombObject, probability = 0.03f },
            new Spawner.Loot { loot = PoolableEnum.Chip, probability = 0.02f },
            new Spawner.Loot { loot = PoolableEnum.MaxEnergyAmplifier, probability = 0.02f }
        };
    }

    /// <summary>The Explosion pool, joined to the pools' list: a trigger sphere tagged
    /// "Explosion" with its ring.</summary>
    static void ExplosionPool(GameObject pools)
    {
        // The prefab is built from this function and the pool keeps its Poolable component.
        Poolable explosion = Host.Prefab("Explosion", () => {
            GameObject go = Build.Object("Explosion");
            go.tag = "Explosion";
            // The trigger sphere starts with a radius of 0. ExplosionController receives this
            // collider along with the ring sprite.
            SphereCollider sphere = go.Add<SphereCollider>(c => { c.isTrigger = true; c.radius = 0f; });
            SpriteRenderer ring = Placeholders.Model<SpriteRenderer>(Build.Object("Ring", go.transform), "ExplosionRing");
            go.Add<Poolable>(p => p.poolableType = PoolableEnum.Explosion);
            go.Add<ExplosionController>(e => { e.explosionCollider = sphere; e.explosionRing = ring; });
            return go;
        }).GetComponent<Poolable>();
        // The pool creates 5 explosions up front from its single prefab.
        Pool pool = Build.Object("ExplosionPool", pools.transform).Add<Pool>(p => {
            p.initObjectsAmount = 5;
            p.prefabs = new List<Poolable> { explosion };
        });
        // pools must already carry a PoolsController whose poolList exists, or this line fails.
        pools.GetComponent<PoolsController>().poolList.Add(pool);
    }

    /// <summary>The BoostCenter object with one boost a child; their chances add up to 1.</summary>
    static void BoostCenter()
    {
        // The chances add up as 0.3 + 0.2 + 0.15 + 0.2 + 0.15 = 1.0, so the bits boost is the
        // likeliest. Changing one value means rebalancing the others.
        GameObject center = Build.Object("BoostCenter");
        center.Add<BoostCenterController>();
        // amountPercent is a fraction, so 0.2 matches the "20%" in the text. Change the number and
        // the text together.
        Boost<BoostBits>(center, "boostBits", "Bits Boost", 0.3f, "You will earn 20% more Bits in your next game!", "Bits Boost: +20% Bits this game!", b => b.amountPercent = 0.2f);
        Boost<BoostDashCooldwon>(center, "boostDashCooldown", "Quick Dash", 0.2f, "Your dash will cool down 30% faster in your next game!", "Quick Dash: faster dash cooldown!", b => b.amountPercent = 0.3f);
        // The energy boost and the upgrade boost set a whole-number amount of 1 instead of a
        // percentage.
        Boost<BoostEnergyAmplifier>(center, "boostEnergyAmplifier", "Energy Amplifier", 0.15f, "You will start your next game with 1 more energy!", "Energy Amplifier: +1 energy!", b => b.amount = 1);
        Boost<BoostSpeedUp>(center, "boostSpeedUp", "Speed Up", 0.2f, "You will move 15% faster in your next game!", "Speed Up: +15% speed!", b => b.amountPercent = 0.15f);
        Boost<BoostUpgradeObject>(center, "boostUpgradeObject", "Weapon Upgrade", 0.15f, "Your weapon will start upgraded in your next game!", "Weapon Upgrade: your weapon is upgraded!", b => b.amount = 1);
    }

    /// <summary>
    /// Sets the shared fields first and the boost-specific ones last through set, so a setter could
    /// override a shared field. The icon is a new Sprite named after the id.
    /// </summary>
    static void Boost<T>(GameObject center, string id, string name, float probability, string descriptionGet, string descriptionUse, System.Action<T> set) where T : Boost
    {
        Build.Object(id, center.transform).Add<T>(b => {
            b.id = id;
            b.nameBoost = name;
            b.icon = new Sprite { name = id };
            b.probabilty = probability;
            b.descriptionGet = descriptionGet;
            b.descriptionUse = descriptionUse;
            set(b);
        });
    }

    /// <summary>The game-over roulette panel, hidden until a video is watched.</summary>
    static BoostsPanelController BoostsPanel(Transform gameOver)
    {
        // The panel is built hidden under the game-over object.
        GameObject panel = Build.UI("BoostsPanel", gameOver, false);
        Placeholders.Sounds(panel, "boostRoulette", "boostGet");
        Image black = Build.Image("BlackBackground", panel.transform);
        Text title = Build.Text("Title", panel.transform);
        Text description = Build.Text("Description", panel.transform);
        Image icon = Build.Image("BoostIcon", panel.transform);
        // The controller receives both particle systems in one array.
        ParticleSystem[] particles = { Placeholders.Particles("Particles1", panel.transform), Placeholders.Particles("Particles2", panel.transform) };
        BoostsPanelController controller = panel.Add<BoostsPanelController>(b => {
            b.title = title;
            b.description = description;
            b.boostIcon = icon;
            b.blackBackground = black;
            b.particleSystems = particles;
        });
        // The back button is created after the controller, so it can call the controller's
        // exitBoostPanel, with its own object passed as the third argument. The controller gets
        // the reference to this button afterwards.
        Button back = Build.UI("exitBoostPanel", panel.transform).Add<Button>();
        Placeholders.Sounds(back.gameObject, "buttonClick");
        back.onClick.AddPersistentListener(controller, "exitBoostPanel", back.gameObject);
        controller.backButton = back;
        return controller;
    }

    /// <summary>The shared windows' access point on GameScene's canvas: its generic window and an
    /// info window, for the ads' messages.</summary>
    static void GameMessages(GameObject canvas, GenericModalWindow window)
    {
        // The generic window comes from the caller; only the info window is built here. Both are
        // then linked on the canvas, the same way the main menu's canvas links them.
        InfoModalWindow info = InfoWindow(canvas.transform);
        canvas.Add<MenuGeneralCanvasController>(c => { c.modalWindow = window; c.infoModalWindow = info; });
    }

    /// <summary>The one-button info window, hidden until a message is shown.</summary>
    static InfoModalWindow InfoWindow(Transform canvas)
    {
        // This matches the main menu's inline info window: it is hidden, plays the click sound and
        // has a title, a description and an ok button.
        GameObject infoModal = Build.UI("InfoModalWindow", canvas, false);
        Placeholders.Sounds(infoModal, "buttonClick");
        InfoModalWindow info = infoModal.Add<InfoModalWindow>(w => { w.titleText = Build.Text("Title", infoModal.transform); w.descriptionText = Build.Text("Description", infoModal.transform); });
        Build.Button(infoModal.transform, info, "okButtonPressed");
        return info;
    }
}
