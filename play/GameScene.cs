// GameScene: a run. The persistent objects' copies, the game state, the pools, the player with its
// camera, the arena walls, the music loops, the background, the canvas with the HUD, pause,
// game-over, game-finished and Android UIs, and the stage manager that loads "Prefabs/Stages".
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The layers of the project's physics settings.</summary>
public static class Layers
{
    /// <summary>
    /// These numbers have to match the layer indices in the project's physics settings; Walls never
    /// sets a layer, so the walls stay on Default.
    /// </summary>
    public const int Default = 0, Player = 8, PlayerAmmo = 9, Enemy = 10, Item = 11, PickUpRange = 12, EnemySensor = 13;

    /// <summary>The layer pairs that never touch: the pick-up range only meets items, player ammo
    /// only enemies and walls, items neither each other nor enemies, the player's shield and
    /// skill bodies not the player, and an enemy's sensors (an attract range, a stealth zone, a
    /// laser box) only enemies and the player.</summary>
    public static void IgnorePairs()
    {
        // Unity has 32 layers, 0 to 31, so the loop visits every row of the collision matrix; a
        // pair ignored once is ignored both ways, so PlayerAmmo against EnemySensor is simply set
        // twice.
        for (int layer = 0; layer < 32; layer++)
        {
            // Item is the only exception, so the pick-up range also ignores its own layer and the
            // player.
            if (layer != Item) Physics.IgnoreLayerCollision(PickUpRange, layer);
            // Default stays open so that player ammo still stops at the walls.
            if (layer != Enemy && layer != Default) Physics.IgnoreLayerCollision(PlayerAmmo, layer);
            // Sensors keep only two partners, so they also ignore one another, the ammo and the
            // items.
            if (layer != Enemy && layer != Player) Physics.IgnoreLayerCollision(EnemySensor, layer);
        }
        // These pairs involve none of the three layers the loop handled, so they are set
        // separately.
        Physics.IgnoreLayerCollision(Item, Item);
        Physics.IgnoreLayerCollision(Item, Enemy);
        // A layer ignored against itself: everything on the Player layer passes through everything
        // else on it.
        Physics.IgnoreLayerCollision(Player, Player);
    }
}

/// <summary>Blank art and sounds: clips of a length, renderers with a named material, particle
/// systems, sound lists by id.</summary>
public static class Placeholders
{
    public static AudioClip Clip(string name, float seconds)
    {
        // 44100 samples per second, one channel, not streamed: 0.5 seconds gives 22050 samples,
        // and the cast drops any fraction of a sample.
        return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
    }

    public static T Model<T>(GameObject go, string material) where T : Renderer
    {
        // The renderer's shared material is a new one named after the argument, so every call
        // makes its own material.
        return go.Add<T>(r => r.sharedMaterial = new Material(material));
    }

    public static ParticleSystem Particles(string name, Transform parent, float duration = 0.5f)
    {
        // Each system sits on a new child object of parent, not on parent itself; callers keep it
        // through the returned reference.
        return Build.Object(name, parent).Add<ParticleSystem>(p => p.duration = duration);
    }

    /// <summary>A SoundFXController whose items, one a clip id, sit on the same object.</summary>
    public static SoundFXController Sounds(GameObject go, params string[] ids)
    {
        SoundFXItem[] items = new SoundFXItem[ids.Length];
        for (int i = 0; i < ids.Length; i++)
        {
            // Copied into a per-iteration local so each setter keeps its own id rather than
            // sharing the loop counter.
            string id = ids[i];
            // Every item gets a 0.5-second clip named by its id at full volume; with no ids the
            // controller gets an empty array.
            items[i] = go.Add<SoundFXItem>(s => { s.id = id; s.clip = Clip(id, 0.5f); s.volume = 1f; });
        }
        return go.Add<SoundFXController>(s => s.soundFXItems = items);
    }

    /// <summary>An FXClipController with its AudioSource and clips.</summary>
    public static FXClipController FXClip(GameObject go, params string[] clips)
    {
        AudioClip[] made = new AudioClip[clips.Length];
        for (int i = 0; i < clips.Length; i++) made[i] = Clip(clips[i], 0.5f);
        // The source starts on the first clip, so at least one clip name is needed: made[0] throws
        // on an empty list.
        go.Add<AudioSource>(s => { s.playOnAwake = false; s.clip = made[0]; });
        return go.Add<FXClipController>(f => f.audioClips = made);
    }
}

public static partial class Scenes
{
    static partial void RegisterGameScene()
    {
        // The ignored pairs are global physics settings, set once at registration rather than each
        // time the scene is built.
        Layers.IgnorePairs();
        Host.RegisterScene("GameScene", GameScene);
    }

    static void GameScene()
    {
        // Objects are created in dependency order: the player comes before the camera, walls and
        // canvas that take it, and the canvas before StageManager, which keeps the stage text the
        // canvas returns.
        Build.SavedData();
        Build.Object("PersistentData").Add<PersistentData>();
        MissionCenter();
        BoostCenter();
        Build.Object("AdCenter").Add<AdCenterController>();
        Build.Object("GameState").Add<GameStateController>();
        Build.Object("GameInfo").Add<GameInfoController>();
        Build.Object("AliveAmmoContainer");
        Build.Object("SoundFXCenter").Add<SoundFXCenter>(s => { s.startAudioSources = 10; s.maxAudioSources = 12; });
        GamePools();
        Build.Object("SpawnManager").Add<SpawnManager>();
        PlayerController player = Player();
        MainCamera(player.transform);
        Walls(player.transform);
        MusicLoops();
        GameObject background = Build.Object("Background");
        background.Add<BackgroundController>(b => b.meshRenderer = Placeholders.Model<MeshRenderer>(background, "Background"));
        Text stageText = GameCanvas(player);
        Build.Object("StageManager").Add<StageManager>(s => s.textChangeStage = stageText);
    }

    /// <summary>The scene pools: enemies, the items they drop and the explosions.</summary>
    static void GamePools()
    {
        GameObject pools = Build.Object("PoolsController");
        Pool enemies = Build.Object("EnemyPool", pools.transform).Add<Pool>(p => {
            p.initObjectsAmount = 6;
            p.prefabs = new List<Poolable> { ThreatTracker() };
        });
        Pool items = Build.Object("ItemPool", pools.transform).Add<Pool>(p => {
            p.initObjectsAmount = 10;
            p.prefabs = new List<Poolable> {
                Item<Coin>("Coin", PoolableEnum.Coin, "Coin", c => c.value = 1),
                Item<EnergyObject>("EnergyObject", PoolableEnum.EnergyObject, "Untagged", e => e.energyRefill = 1f)
            };
            // Collectables() appends its prefabs after the coin and the energy object, so these
            // two keep the first positions in the list.
            p.prefabs.AddRange(Collectables());
        });
        // Only these two pools go into poolList; the explosion, boss and enemy-kinds pools are
        // built afterwards under the same parent object.
        pools.Add<PoolsController>(c => c.poolList = new List<Pool> { enemies, items });
        ExplosionPool(pools);
        BossPool(pools);
        EnemyKindsPool(pools);
    }

    /// <summary>What every enemy prefab holds: tag and layer, a body with a collider, the score,
    /// silent sounds by id, the pool type, a "Loot" child and a skinned body.</summary>
    public static GameObject EnemyBase(string name, PoolableEnum type, params string[] sounds)
    {
        GameObject go = Build.Object(name);
        go.tag = "Enemy";
        go.layer = Layers.Enemy;
        // Rotation and height are frozen so the body only slides across the horizontal plane the
        // camera looks down on.
        go.Add<Rigidbody>(r => r.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY);
        go.Add<SphereCollider>(c => c.radius = 1f);
        go.Add<ScorableItem>();
        Placeholders.Sounds(go, sounds);
        go.Add<Poolable>(p => p.poolableType = type);
        // The skinned renderer sits on a Body child with a material named after the enemy; Loot is
        // left as an empty child.
        Placeholders.Model<SkinnedMeshRenderer>(Build.Object("Body", go.transform), name);
        Build.Object("Loot", go.transform);
        return go;
    }

    static Poolable ThreatTracker()
    {
        // Host.Prefab gets the builder as a delegate; only the Poolable of the object it returns
        // goes into the pool's prefab list.
        return Host.Prefab("ThreatTracker", () => {
            GameObject go = EnemyBase("ThreatTracker", PoolableEnum.ThreatTracker, "threatTracker_death", "enemyHit1");
            // The die clip gets an event at 0.5 seconds that calls dieAnimationEnded, the same
            // time as the death particles' default duration below.
            go.Add<Animator>().AddClipEvent("die", 0.5f, "dieAnimationEnded");
            ParticleSystem death = Placeholders.Particles("PS_DeathEffect", go.transform);
            go.Add<ThreatTrackerController>(t => {
                t.initLife = 3;
                t.type = Spawner.SpawnerType.EnemyThreatTracker;
                t.speed = 7f;
                t.lookAtPlayer = true;
                t.lookSmooth = 5f;
                t.psDeathEffect = death;
            });
            return go;
        }).GetComponent<Poolable>();
    }

    /// <summary>A pick-up: a body on the items' layer, a centre renderer and the pick-up
    /// particles.</summary>
    public static Poolable Item<T>(string name, PoolableEnum type, string tag, System.Action<T> set) where T : Collectable
    {
        return Host.Prefab(name, () => {
            GameObject go = Build.Object(name);
            go.tag = tag;
            go.layer = Layers.Item;
            // The body is kept in a local so the collectable's rigidBody field points at this same
            // component.
            Rigidbody body = go.Add<Rigidbody>(r => r.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY);
            go.Add<SphereCollider>(c => c.radius = 0.5f);
            go.Add<Poolable>(p => p.poolableType = type);
            MeshRenderer center = Placeholders.Model<MeshRenderer>(Build.Object("Center", go.transform), name);
            Placeholders.Particles("ParticlePickUp", go.transform, 0.3f);
            // The caller's set runs last inside the setter, so it fills its own fields (a coin's
            // value, an energy refill) and would override any of the five shared ones it writes.
            go.Add<T>(c => {
                c.speed = 25f;
                c.movementSmooth = 5f;
                c.rigidBody = body;
                c.despawnTime = 10f;
                c.centerRenderer = center;
                set(c);
            });
            return go;
        }).GetComponent<Poolable>();
    }

    static PlayerController Player()
    {
        GameObject go = Build.Object("Player");
        go.tag = "Player";
        go.layer = Layers.Player;
        // Starts turned 90 degrees about the vertical axis; the frozen rotation below stops
        // physics from turning it afterwards.
        go.transform.rotation = Quaternion.Euler(0, 90, 0);
        go.Add<Rigidbody>(r => r.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY);
        go.Add<SphereCollider>(c => c.radius = 1f);
        go.Add<Animator>();
        Placeholders.Sounds(go, "virus_landing", "virus_dash", "virus_death", "coin_taken", "item_taken");
        go.Add<IAGlobalController>(ia => ia.playerTransformAux = go.transform);

        Transform parts = Build.Object("PhysicalParts", go.transform).transform;
        // The eye renderer carries two materials, Eye then Iris, in that order of material slots.
        Build.Object("Eye", parts).Add<MeshRenderer>(r => r.materials = new[] { new Material("Eye"), new Material("Iris") });
        Transform lids = Build.Object("Lids", parts).transform;
        Placeholders.Model<MeshRenderer>(Build.Object("Lid1", lids), "Lid");
        Placeholders.Model<MeshRenderer>(Build.Object("Lid2", lids), "Lid");
        GameObject gear = Build.Object("Gear", go.transform);
        gear.Add<Animator>();
        gear.Add<SpringJoint>();
        Placeholders.Model<MeshRenderer>(Build.Object("GearModel", gear.transform), "Gear");
        // Three nested empty objects: CameraObjective under CameraWeaponRoation under
        // CameraCenter, the last a direct child of the player.
        Build.Object("CameraObjective", Build.Object("CameraWeaponRoation", Build.Object("CameraCenter", go.transform).transform).transform);
        GameObject range = Build.Object("PickUpRange", go.transform);
        range.tag = "ItemPickUpRange";
        range.layer = Layers.PickUpRange;
        // A trigger of radius 7 on the PickUpRange layer, which meets only the Item layer, so it
        // overlaps items within 7 units without ever pushing them.
        range.Add<SphereCollider>(c => { c.isTrigger = true; c.radius = 7f; });
        GameObject radar = Build.Object("RadarEffect", go.transform);
        radar.Add<SpriteRenderer>();

        return go.Add<PlayerController>(p => {
            p.weaponAnchor = Build.Object("WeaponAnchor", go.transform);
            p.gear = gear;
            p.pickUpRange = range;
            // The two upgrade particle objects are created inactive; the dash, invisible and
            // speed-up ones are particle systems on active children.
            p.particleUpgradeLevel = Build.Object("ParticleUpgradeLevel", go.transform, false);
            p.particleUpgradeEnergy = Build.Object("ParticleUpgradeEnergy", go.transform, false);
            p.physicalParts = parts;
            p.particleDash = Placeholders.Particles("ParticleDash", go.transform);
            p.particleInvisible = Placeholders.Particles("ParticleInvisible", go.transform);
            p.particleSpeedUp = Placeholders.Particles("ParticleSpeedUp", go.transform);
            p.materialEyeInvisible = new Material("EyeInvisible");
            p.materialGearInvisible = new Material("GearInvisible");
            p.radarEffect = radar;
            p.movementSmooth = 10f;
            p.dashCoolDown = 1f;
            p.dashSpeed = 2.5f;
            p.dashDuration = 0.2f;
            p.energy = 3f;
        });
    }

    /// <summary>The camera above the player, which follows it and bounds what is visible.</summary>
    static void MainCamera(Transform player)
    {
        GameObject camera = Build.Object("Main Camera");
        // 28 units up and pitched 90 degrees, so it looks straight down at the plane where every
        // body here is held at a fixed height.
        camera.transform.position = new Vector3(0, 28, 0);
        camera.transform.rotation = Quaternion.Euler(90, 0, 0);
        // The glitch effect starts disabled and is handed to the camera controller as
        // glitchCameraEffect.
        GlitchEffect glitch = camera.Add<GlitchEffect>(g => g.enabled = false);
        camera.Add<CameraController>(c => { c.playerTranform = player; c.movementSmooth = 5f; c.glitchCameraEffect = glitch; });
        Host.viewCamera = camera.transform;
    }

    /// <summary>The arena's four walls at ±100, lit as the player comes near.</summary>
    static void Walls(Transform player)
    {
        for (int i = 0; i < 4; i++)
        {
            // i 0 and 1 build the walls running along X at z = 100 and z = -100; i 2 and 3 build
            // the ones running along Z at x = 100 and x = -100.
            bool alongX = i < 2;
            float side = i % 2 == 0 ? 100f : -100f;
            GameObject wall = Build.Object("Wall" + (i + 1));
            wall.tag = "Wall";
            wall.transform.position = alongX ? new Vector3(0, 0, side) : new Vector3(side, 0, 0);
            // A wall centred at 100 with thickness 2 spans 99 to 101; a length of 204 spans -102
            // to 102, past the 101 outer faces of the two crossing walls, so the corners are
            // closed.
            wall.Add<BoxCollider>(b => b.size = alongX ? new Vector3(204, 10, 2) : new Vector3(2, 10, 204));
            wall.Add<WallController>();
            GameObject image = Build.Object("Image", wall.transform);
            Placeholders.Model<MeshRenderer>(image, "Wall");
            image.Add<WallImageController>();
            GameObject light = Build.Object("Light", wall.transform);
            light.Add<SpriteRenderer>();
            light.Add<WallLightController>(l => { l.playerTransform = player; l.horizontalAxis = alongX; l.maxDistance = 30f; l.minDistiance = 5f; });
        }
    }

    /// <summary>One music loop per stage, each a base and a lead layer; the lead joins at the
    /// third level.</summary>
    static void MusicLoops()
    {
        GameObject center = Build.Object("MusicCenter");
        center.Add<MusicCenterController>();
        center.Add<GameMusicController>(g => g.fadeOutBetweenLoops = 3f);
        // Five stages give five loops, with IDs 1 to 5 in this order.
        StageIDEnum[] stages = { StageIDEnum.CubeBossLevel, StageIDEnum.MachineGunBossLevel, StageIDEnum.TrickyCheaterBossLevel, StageIDEnum.RamielBossLevel, StageIDEnum.FinalStageLevel };
        for (int i = 0; i < stages.Length; i++)
        {
            GameObject loop = Build.Object("Loop" + stages[i], center.transform);
            // both reuses the base controller from one instead of a second copy, so the base layer
            // is a single object shared by all six level entries.
            AudioClipController[] one = { MusicLayer(loop, stages[i] + "_base", 0) };
            AudioClipController[] both = { one[0], MusicLayer(loop, stages[i] + "_lead", 1) };
            // id and stage are copied per iteration so the setter below captures the values of
            // this pass.
            int id = i + 1;
            StageIDEnum stage = stages[i];
            loop.Add<LoopController>(l => {
                l.loopID = id;
                l.loopName = stage.ToString();
                l.associatedStageID = stage;
                // Indexes 0 and 1 get only the base, indexes 2 to 5 the pair; the entries share
                // the same two arrays rather than copies.
                l.audioClipsPerLevel = new AudioClipsArray[6];
                for (int k = 0; k < 6; k++) l.audioClipsPerLevel[k] = new AudioClipsArray { audioClips = k < 2 ? one : both };
            });
        }
    }

    static AudioClipController MusicLayer(GameObject loop, string name, int layer)
    {
        GameObject go = Build.Object(name, loop.transform);
        // A 16-second loop, 705600 samples at 44100 Hz, that does not start on its own.
        go.Add<AudioSource>(s => { s.clip = Placeholders.Clip(name, 16f); s.loop = true; s.playOnAwake = false; });
        // The name doubles as clipName, for instance CubeBossLevel_lead on layer 1, because the
        // stage enum turns into text when concatenated.
        return go.Add<AudioClipController>(a => { a.clipName = name; a.layer = layer; });
    }

    /// <summary>The canvas and its UIs; returns the stage text StageManager keeps.</summary>
    static Text GameCanvas(PlayerController player)
    {
        GameObject canvas = Build.UI("Canvas");
        // The Canvas component is kept so it can be handed to the Android controls.
        Canvas canvasComponent = canvas.Add<Canvas>();

        GameObject inGame = Build.UI("InGameUI", canvas.transform);
        Text money = Build.Text("MoneyText", inGame.transform, "0");
        money.gameObject.Add<Shadow>();
        money.gameObject.Add<Shadow>();
        money.gameObject.Add<Outline>();
        Text gain = Build.Text("TemporalMoneyText", inGame.transform);
        Text level = Build.Text("LevelText", inGame.transform, "1");
        // The time text starts at 00:00:00 and gets its own TimeCounterController rather than a
        // field on GameUIController.
        Build.Text("TimeText", inGame.transform, "00:00:00").gameObject.Add<TimeCounterController>();
        Image warning = Build.Image("WarningIcon", inGame.transform, false);
        // The banner is created inactive with an Animator, and its text plays glitch1 to glitch3
        // through an FXClipController.
        GameObject banner = Build.UI("ChangeStage", inGame.transform, false);
        banner.Add<Animator>();
        GameObject bannerText = Build.Text("ChangeStageText", banner.transform).gameObject;
        Placeholders.FXClip(bannerText, "glitch1", "glitch2", "glitch3");
        ChangeStageTextController change = bannerText.Add<ChangeStageTextController>();
        // TextChangeStage is separate from the banner's text: it is the one returned for
        // StageManager, with its own material and outline.
        Text stageText = Build.Text("TextChangeStage", inGame.transform);
        stageText.material = new Material("StageText");
        stageText.gameObject.Add<Outline>();
        GameUIController ui = inGame.Add<GameUIController>(u => {
            u.moneyText = money;
            u.temporalMoneyText = gain;
            u.levelText = level;
            u.changeStageText = change;
            u.warningIcon = warning;
        });
        Placeholders.Sounds(inGame, "buttonClick", "alarm");
        // The pause button calls pauseGame on GameUIController; the pause menu below wires
        // continue, restart and main menu the same way.
        Build.Button(inGame.transform, ui, "pauseGame");

        GameObject pause = Build.UI("PauseUI", canvas.transform);
        Build.Text("Title", pause.transform, "Pause");
        Image pauseFade = Build.Image("BlackBG", pause.transform, false);
        PauseMenuController menu = pause.Add<PauseMenuController>(p => p.blackBG = pauseFade);
        Placeholders.Sounds(pause, "buttonClick");
        Build.Button(pause.transform, menu, "continueGame");
        Build.Button(pause.transform, menu, "restartGameButton");
        Build.Button(pause.transform, menu, "mainMenuButton");

        // GameOverUI and GameFinishedUI are built inactive; their text fields are created inside
        // the setters, each as a child of its panel.
        GameObject over = Build.UI("GameOverUI", canvas.transform, false);
        Text best = Build.Text("BestLevelText", over.transform);
        best.gameObject.Add<Animator>();
        Button boost = Build.UI("boostAdRewardPressed", over.transform).Add<Button>();
        GameOverController overController = over.Add<GameOverController>(g => {
            g.levelText = Build.Text("LevelText", over.transform);
            g.bestLevelText = best;
            g.moneyText = Build.Text("MoneyText", over.transform);
            g.moneyBoostValue = Build.Text("MoneyBoostValue", over.transform);
            g.enemiesText = Build.Text("EnemiesText", over.transform);
            g.chipsText = Build.Text("ChipsText", over.transform);
            g.boostRewardbutton = boost;
            g.blackBG = Build.Image("BlackBG", over.transform, false);
            g.boostPanel = BoostsPanel(over.transform);
        });
        ButtonPassingItself(over.transform, overController, "restartGame");
        ButtonPassingItself(over.transform, overController, "mainMenu");

        GameObject finished = Build.UI("GameFinishedUI", canvas.transform, false);
        GameFinishedUIController finishedController = finished.Add<GameFinishedUIController>(f => {
            f.moneyText = Build.Text("MoneyText", finished.transform);
            f.enemiesText = Build.Text("EnemiesText", finished.transform);
            f.chipsText = Build.Text("ChipsText", finished.transform);
            f.blackBG = Build.Image("BlackBG", finished.transform, false);
        });
        ButtonPassingItself(finished.transform, finishedController, "creditsMenu");

        // The modal window is built before the messages because GameMessages takes it; PopUpBar
        // takes only the canvas transform.
        GenericModalWindow window = ModalWindow(canvas.transform);
        PopUpBar(canvas.transform);
        GameMessages(canvas, window);

        GameObject android = AndroidControls(canvas.transform, canvasComponent, player);
        GameObject debug = Build.UI("DebugUI", canvas.transform);
        Toggle toggle = Build.UI("toggleSpawnEnemys", debug.transform).Add<Toggle>();
        DebugUIController debugController = debug.Add<DebugUIController>(d => {
            d.activeBulletsText = Build.Text("ActiveBullets", debug.transform);
            d.fpsCounterText = Build.Text("FPSCounter", debug.transform);
            d.activeEnemiesText = Build.Text("ActiveEnemies", debug.transform);
            d.generalDebugInfo = Build.Text("GeneralDebugInfo", debug.transform);
            d.toggleSpawnEnemys = toggle;
        });
        // Changing the toggle's value calls spawnEnemysToggle on the debug controller through a
        // persistent listener.
        toggle.onValueChanged.AddPersistentListener(debugController, "spawnEnemysToggle");
        Build.Text("FPS", debug.transform).gameObject.Add<FPSDisplay>();

        // Created last among the canvas's children, so it draws over every other UI; it is opaque
        // black and becomes the canvas controller's blackBG.
        Image cover = Build.Image("BlackBG", canvas.transform);
        cover.color = Color.black;
        canvas.Add<GameCanvasController>(c => {
            c.inGameUI = inGame;
            c.gameOverUI = over;
            c.androidUI = android;
            c.pauseUI = pause;
            c.gameFinishedUI = finished;
            c.blackBG = cover;
            c.modalWindow = window;
        });
        return stageText;
    }

    /// <summary>The yes/no window, hidden until a question is asked.</summary>
    static GenericModalWindow ModalWindow(Transform canvas)
    {
        GameObject modal = Build.UI("ModalWindow", canvas, false);
        GenericModalWindow window = modal.Add<GenericModalWindow>(w => {
            w.titleText = Build.Text("Title", modal.transform);
            w.descriptionText = Build.Text("Description", modal.transform);
        });
        Placeholders.Sounds(modal, "buttonClick");
        // Both answers go to the window's own methods, and the click sound sits on the same object
        // as the window.
        Build.Button(modal.transform, window, "yesButtonPressed");
        Build.Button(modal.transform, window, "noButtonPressed");
        return window;
    }

    /// <summary>A button that passes its own object to the method and plays its own clip.</summary>
    static void ButtonPassingItself(Transform parent, Object target, string method)
    {
        // The button object takes the method's name, and its click sound plays through FXClip on
        // that same object.
        Button button = Build.UI(method, parent).Add<Button>();
        Placeholders.FXClip(button.gameObject, "buttonClick");
        // The listener passes the button's own GameObject as the argument, so the method receives
        // the object that was clicked.
        button.onClick.AddPersistentListener(target, method, button.gameObject);
    }

    /// <summary>The touch sticks, the dash cooldown and the energy slots; off Android the overlay
    /// removes itself.</summary>
    static GameObject AndroidControls(Transform canvas, Canvas canvasComponent, PlayerController player)
    {
        GameObject android = Build.UI("AndroidControls", canvas);
        Image joyLeft = Build.Image("JoyLeft", android.transform);
        // 1620 is 1920 minus 300, so on a 1920-wide space the two sticks sit 300 in from opposite
        // edges, both 300 up and each 300 square.
        joyLeft.rectTransform.position = new Vector3(300, 300, 0);
        joyLeft.rectTransform.sizeDelta = new Vector2(300, 300);
        Image joyRight = Build.Image("JoyRight", android.transform);
        joyRight.rectTransform.position = new Vector3(1620, 300, 0);
        joyRight.rectTransform.sizeDelta = new Vector2(300, 300);
        // Six slots, Energy1 to Energy6; slot is declared inside the loop, so each setter captures
        // its own object.
        ActiveCooldownItem[] slots = new ActiveCooldownItem[6];
        for (int i = 0; i < slots.Length; i++)
        {
            GameObject slot = Build.UI("Energy" + (i + 1), android.transform);
            slots[i] = slot.Add<ActiveCooldownItem>(a => { a.activeCooldwonIn = Build.Image("In", slot.transform); a.activeCooldwonOut = Build.Image("Out", slot.transform); });
        }
        android.Add<AndroidSetScreenControls>(a => {
            a.canvas = canvasComponent;
            a.joyLeft = joyLeft;
            a.joyRight = joyRight;
            a.joyHeadLeft = Build.Image("JoyHeadLeft", android.transform);
            a.joyHeadRight = Build.Image("JoyHeadRight", android.transform);
            a.coolDash = Build.Image("CoolDash", android.transform);
            a.dashCooldown = Build.Image("DashCooldown", android.transform);
            a.activeCooldownItemsArray = slots;
            a.playerController = player;
        });
        return android;
    }
}
