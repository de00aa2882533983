// The bosses that end the regular stages, their pool in GameScene and the spawner of each stage's
// last level: CubeBoss, MachineGunBoss with its six guns and its bullets, TrickyCheaterBoss with its
// eight parts and its mines, Ramiel with its minions and its lasers.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// Maps each boss stage to the spawner type its BossSpawner uses. Indexing it with any other
    /// stage throws KeyNotFoundException, so BossSpawner suits only these four stages. The same
    /// four types are written again into each boss controller's own type field below.
    /// </summary>
    static readonly Dictionary<StageIDEnum, Spawner.SpawnerType> bosses = new Dictionary<StageIDEnum, Spawner.SpawnerType> {
        { StageIDEnum.CubeBossLevel, Spawner.SpawnerType.BossCube },
        { StageIDEnum.MachineGunBossLevel, Spawner.SpawnerType.BossMachineGun },
        { StageIDEnum.TrickyCheaterBossLevel, Spawner.SpawnerType.BossTrickyCheater },
        { StageIDEnum.RamielBossLevel, Spawner.SpawnerType.BossRamiel }
    };

    /// <summary>The bosses' pool, one of each, joined to the pools' list.</summary>
    static void BossPool(GameObject pools)
    {
        // The four builders run in list order while the list is filled, before the pool is joined
        // to the controller's list.
        Pool pool = Build.Object("BossPool", pools.transform).Add<Pool>(p => {
            p.initObjectsAmount = 1;
            p.prefabs = new List<Poolable> { CubeBoss(), MachineGunBoss(), TrickyCheaterBoss(), RamielBoss() };
        });
        // The pools object must carry a PoolsController. Otherwise GetComponent yields null and
        // the Add call throws.
        pools.GetComponent<PoolsController>().poolList.Add(pool);
    }

    /// <summary>The spawner of a stage's last level: its one boss, whose kill ends the level.</summary>
    static void BossSpawner(Transform level, StageIDEnum stage)
    {
        // Any stage missing from the bosses map throws at the lookup inside this setter.
        Build.Object("BossSpawner", level).Add<Spawner>(s => {
            s.spawnerType = bosses[stage];
            // An empty array rather than null, so a walk over the loot meets no items.
            s.loot = new Spawner.Loot[0];
            // One kill ends the level, with at most one enemy alive at a time: the one boss.
            s.killObjective = 1;
            s.maxPerRound = 0;
            s.maxEnemysSimultaneous = 1;
            s.initialDelay = 3f;
            // The minimum and maximum delays are both 1, so the delay has no range between them.
            s.minDelayBetweenSpawns = 1f;
            s.maxDelayBetweenSpawns = 1f;
            s.failCoolDown = 2f;
            // The money lies between 50 and 100.
            s.minMoneyGiven = 50;
            s.maxMoneyGiven = 100;
            s.lifeIncrement = 5f;
        });
    }

    /// <summary>The cube: its shell and centre meshes under "PhysicalParts", the closed, launch and
    /// open colliders, the appear and death particles and its explosions' values.</summary>
    static Poolable CubeBoss()
    {
        return Host.Prefab("CubeBoss", () => {
            // EnemyBase builds the common body from the type and the eight sound names. Its child
            // 0 is renamed just below.
            GameObject go = EnemyBase("CubeBoss", PoolableEnum.CubeBoss, "cubeBoss_hit", "cubeBoss_open", "cubeBoss_close", "cubeBoss_explosionAttack",
                "cubeBoss_bombardTransform", "cubeBoss_aim", "cubeBoss_bombardAttack", "cubeBoss_death");
            // Child 0 is the body made by EnemyBase. Renaming it gives the centre mesh, made next,
            // a parent named PhysicalParts.
            Transform parts = go.transform.GetChild(0);
            parts.name = "PhysicalParts";
            SkinnedMeshRenderer center = Placeholders.Model<SkinnedMeshRenderer>(Build.Object("Center", parts), "CubeBossCenter");
            Placeholders.FXClip(go, "cubeBoss_bombard");
            // The root's own SphereCollider, found with GetComponent, becomes the open collider,
            // shrunk to 1.5 and disabled. Of the four colliders the boss ends up with, only the
            // 3×3×3 closed box added below starts enabled.
            SphereCollider open = go.GetComponent<SphereCollider>();
            open.radius = 1.5f;
            open.enabled = false;
            go.Add<CubeBoss>(c => {
                c.initLife = 45;
                c.type = Spawner.SpawnerType.BossCube;
                c.rotationSpeed = 0.5f;
                c.distanceFromPlayer = 12f;
                c.rotationSmooth = 2f;
                c.lookAtPlayer = true;
                c.lookSmooth = 5f;
                c.maxLifePerOpen = 15;
                // The closed box spans 3 on each axis around the origin, and it is left enabled.
                c.closedCollider = go.Add<BoxCollider>(b => b.size = new Vector3(3, 3, 3));
                // The launch box is twice as deep as it is wide (2×2×4) and starts disabled.
                c.launchCollider = go.Add<BoxCollider>(b => { b.size = new Vector3(2, 2, 4); b.enabled = false; });
                c.openCollider = open;
                // A 3×1×3 slab centred at y = -1, so it spans y from -1.5 to -0.5 under the
                // origin. It starts disabled.
                c.openCollider_down = go.Add<BoxCollider>(b => { b.size = new Vector3(3, 1, 3); b.center = new Vector3(0, -1, 0); b.enabled = false; });
                c.centerMeshRenderer = center;
                // The three particle objects are children of the root itself, not of
                // PhysicalParts.
                c.particleDeath = Placeholders.Particles("ParticleDeath", go.transform, 2f);
                c.particleAppear = Placeholders.Particles("ParticleAppear", go.transform, 2f);
                c.particleAppearCenter = Placeholders.Particles("ParticleAppearCenter", go.transform, 4f);
                c.explosionDamage = 1;
                c.explosionRange = 6f;
                c.explosionDuration = 0.5f;
                c.appearTime = 4f;
                c.explosionRingColor = new Color(0.2f, 0.5f, 1f);
                // The explosion hurts only the player, with damage 1 over range 6.
                c.explosionType = ExplosionController.ExplosionDamageType.Player;
            });
            return go;
        }).GetComponent<Poolable>();
    }

    /// <summary>The pooled holder of the machine-gun boss and of its bullets' pool, which stays
    /// where the boss was spawned. The boss carries its body, its centre, its shell and centre
    /// colliders, its animator and six slots around it, each slot's up pointing outward and slot1
    /// behind, toward the player it turns its back on.</summary>
    static Poolable MachineGunBoss()
    {
        return Host.Prefab("MachineGunBoss", () => {
            // The holder root carries only the Poolable, and the builder returns this root. The
            // enemy itself is the Boss child, so its tag, layer, body, score and controller all go
            // on go.
            GameObject root = Build.Object("MachineGunBoss");
            root.Add<Poolable>(p => p.poolableType = PoolableEnum.MachineGunBoss);
            GameObject go = Build.Object("Boss", root.transform);
            go.tag = "Enemy";
            go.layer = Layers.Enemy;
            // Rotation and height are frozen, so forces move the boss only across its plane. Drag
            // 5 slows it once it is pushed.
            go.Add<Rigidbody>(r => { r.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY; r.drag = 5f; });
            go.Add<ScorableItem>();
            Placeholders.Sounds(go, "mgBoss_death");
            SkinnedMeshRenderer center = Placeholders.Model<SkinnedMeshRenderer>(Build.Object("Center", go.transform), "MachineGunBossCenter");
            Build.Object("Loot", go.transform);
            // Two sources with playOnAwake off are shared by the five clips of the
            // MultiFXClipController.
            AudioSource[] sources = { go.Add<AudioSource>(s => s.playOnAwake = false), go.Add<AudioSource>(s => s.playOnAwake = false) };
            go.Add<MultiFXClipController>(m => {
                m.audioSources = sources;
                m.audioClips = new[] { Placeholders.Clip("mgBoss_rotation", 1f), Placeholders.Clip("mgBoss_shoot", 0.3f), Placeholders.Clip("mgBoss_shieldsClose", 0.5f),
                    Placeholders.Clip("mgBoss_shieldsOpen", 0.5f), Placeholders.Clip("mgBoss_hit", 0.3f) };
            });
            Animator animator = go.Add<Animator>();
            // When the Die clip reaches time 1, it calls dieAnimationEnded on the Boss object.
            animator.AddClipEvent("Die", 1f, "dieAnimationEnded");
            // The slots hang under Boss/X/Y. Only the inner Y transform is kept as their parent.
            Transform holder = Build.Object("Y", Build.Object("X", go.transform).transform).transform;
            GameObject[] slots = new GameObject[6];
            for (int i = 0; i < slots.Length; i++)
            {
                slots[i] = Build.Object("slot" + (i + 1), holder);
                // Slot i is yawed by 180 + 60i around a circle of radius 3.5. Slot1 (i = 0) sits
                // at (0, 0, -3.5), and slot2 (240°) sits near (-3.03, 0, -1.75).
                slots[i].transform.localPosition = Quaternion.Euler(0, 180 + 60 * i, 0) * new Vector3(0, 0, 3.5f);
                // The 90° pitch turns the slot's up onto its forward. The same yaw as its position
                // then swings that up outward: for slot1 it becomes (0, 0, -1).
                slots[i].transform.localRotation = Quaternion.Euler(90, 180 + 60 * i, 0);
                // Each slot gets its animator, its gun and its shield before the controller is
                // added.
                Gun(slots[i]);
            }
            // The bullet pool is built before the controller, so it can be handed over as
            // bulletPool. It starts with 30 bullets.
            Pool bullets = Build.Object("BulletPool", root.transform).Add<Pool>(p => {
                p.initObjectsAmount = 30;
                p.prefabs = new List<Poolable> { BulletMachineGunBoss() };
            });
            // The controller is added last, once the six slots, the pool, the centre and the
            // animator exist to be assigned.
            go.Add<MachineGunBoss>(m => {
                m.initLife = 30;
                m.type = Spawner.SpawnerType.BossMachineGun;
                m.weaponLife = 8;
                m.slot1 = slots[0];
                m.slot2 = slots[1];
                m.slot3 = slots[2];
                m.slot4 = slots[3];
                m.slot5 = slots[4];
                m.slot6 = slots[5];
                m.bulletPool = bullets;
                m.center = center;
                // Both spheres sit at the Boss origin. The 1.8 shell starts enabled, and the
                // disabled 1.2 centre lies wholly inside it.
                m.shellCollider = go.Add<SphereCollider>(c => c.radius = 1.8f);
                m.centerCollider = go.Add<SphereCollider>(c => { c.radius = 1.2f; c.enabled = false; });
                m.animator = animator;
                // There are three burst lengths (0.4, 0.6 and 0.8). Each burst cycle holds 10
                // bullets with a 0.5 wait.
                m.shortShootTime = 0.4f;
                m.mediumShootTime = 0.6f;
                m.longShootTime = 0.8f;
                m.burstBulletsPerCicle = 10;
                m.burstWaitTime = 0.5f;
            });
            return root;
        }).GetComponent<Poolable>();
    }

    /// <summary>A slot's animator, whose clips switch its "Shield" child, and its gun on a
    /// kinematic body of its own.</summary>
    static void Gun(GameObject slot)
    {
        // The slot's animator reaches its Shield child by name. OpenShield and OpenShieldForever
        // both switch Shield off at 0.3, and !OpenShield passes no flag.
        Animator animator = slot.Add<Animator>();
        animator.AddChildActivation("OpenShield", 0.3f, "Shield", false);
        animator.AddChildActivation("!OpenShield", 0.3f, "Shield");
        animator.AddChildActivation("OpenShieldForever", 0.3f, "Shield", false);
        GameObject gun = Build.Object("MachineGun", slot.transform);
        gun.layer = Layers.Enemy;
        // The gun's kinematic body with a 0.6 trigger lets it report touches without being pushed
        // by physics.
        gun.Add<Rigidbody>(r => r.isKinematic = true);
        gun.Add<SphereCollider>(c => { c.isTrigger = true; c.radius = 0.6f; });
        Placeholders.Model<SkinnedMeshRenderer>(gun, "MachineGunBossWeapon");
        Placeholders.Sounds(gun, "mgBoss_cannonHit", "mgBoss_cannonExplode");
        // Shield is a sibling of MachineGun under the slot, not its child.
        GameObject shield = Build.Object("Shield", slot.transform);
        shield.layer = Layers.Enemy;
        // The shield is a solid 0.8 sphere at the same slot origin as the gun's 0.6 trigger. While
        // active, it encloses the gun.
        shield.Add<SphereCollider>(c => c.radius = 0.8f);
        // The weapon gets the shield object it belongs with.
        gun.Add<MachineGunBossWeapon>(w => w.shield = shield);
    }

    /// <summary>
    /// A pooled bullet of the machine-gun boss. It is a 0.3 trigger held to the plane by its frozen
    /// Y, with speed 12 and a life of at most 5.
    /// </summary>
    static Poolable BulletMachineGunBoss()
    {
        return Host.Prefab("BulletMachineGunBoss", () => {
            GameObject go = Build.Object("BulletMachineGunBoss");
            go.tag = "Enemy";
            go.layer = Layers.Enemy;
            go.Add<Rigidbody>(r => r.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY);
            go.Add<SphereCollider>(c => { c.isTrigger = true; c.radius = 0.3f; });
            Placeholders.Model<MeshRenderer>(go, "BulletMachineGunBoss");
            go.Add<Poolable>(p => p.poolableType = PoolableEnum.BulletMachineGunBoss);
            go.Add<BulletMachineGunBoss>(b => { b.speed = 12f; b.maxTimeAlive = 5f; });
            return go;
        }).GetComponent<Poolable>();
    }

    /// <summary>The tricky boss: child 0 holds eight part pivots, each an arm (the part's trigger on
    /// a kinematic body) with its outer mesh and centre mesh; its animator ends the spawn clip, and
    /// the mines' pool rides with it.</summary>
    static Poolable TrickyCheaterBoss()
    {
        return Host.Prefab("TrickyCheaterBoss", () => {
            GameObject go = Build.Object("TrickyCheaterBoss");
            go.tag = "Enemy";
            go.layer = Layers.Enemy;
            // Parts is created first, so it takes sibling index 0. Adding any child to go before
            // it would shift that index.
            Transform parts = Build.Object("Parts", go.transform).transform;
            for (int i = 0; i < 8; i++)
            {
                // Each pass makes PartN with Arm as its only child. Arm holds the trigger, the
                // part component and Out, and Out holds Center, giving Part/Arm/Out/Center, all at
                // the local origin.
                GameObject arm = Build.Object("Arm", Build.Object("Part" + (i + 1), parts).transform);
                arm.layer = Layers.Enemy;
                arm.Add<Rigidbody>(r => r.isKinematic = true);
                arm.Add<SphereCollider>(c => { c.isTrigger = true; c.radius = 1f; });
                arm.Add<TrickyCheaterBossPart>();
                GameObject outer = Build.Object("Out", arm.transform);
                Placeholders.Model<SkinnedMeshRenderer>(outer, "TrickyCheaterBossPart");
                Placeholders.Model<SkinnedMeshRenderer>(Build.Object("Center", outer.transform), "TrickyCheaterBossPart");
            }
            Build.Object("Loot", go.transform);
            // Eight mines start in the pool, the same count as the parts.
            Pool mines = Build.Object("MinePool", go.transform).Add<Pool>(p => {
                p.initObjectsAmount = 8;
                p.prefabs = new List<Poolable> { MineTrickyCheaterBoss() };
            });
            go.Add<ScorableItem>();
            Placeholders.Sounds(go, "trickyCheaterBoss_spawn", "trickyCheaterBoss_hello", "trickyCheaterBoss_idle", "trickyCheaterBoss_preLaunchReal",
                "trickyCheaterBoss_preLaunchFake", "trickyCheaterBoss_launch1", "trickyCheaterBoss_launch2", "trickyCheaterBoss_launch3",
                "trickyCheaterBoss_getCloseStop", "trickyCheaterBoss_dropMine", "trickyCheaterBoss_mineExplode1", "trickyCheaterBoss_mineExplode2",
                "trickyCheaterBoss_mineExplode3", "trickyCheaterBoss_fakeMineExplode", "trickyCheaterBoss_openForDamage1", "trickyCheaterBoss_openForDamage2",
                "trickyCheaterBoss_openForDamage3", "trickyCheaterBoss_closedForDamage1", "trickyCheaterBoss_closedForDamage2",
                "trickyCheaterBoss_closedForDamage3", "trickyCheaterBoss_hitFalse", "trickyCheaterBoss_hit", "trickyCheaterBoss_death");
            Placeholders.FXClip(go, "trickyCheaterBoss_getClose");
            // When the spawning clip reaches time 1, it calls spawnAnimationEnded on the root.
            go.Add<Animator>().AddClipEvent("spawning", 1f, "spawnAnimationEnded");
            go.Add<Poolable>(p => p.poolableType = PoolableEnum.TrickyCheaterBoss);
            go.Add<TrickyCheaterBoss>(t => {
                t.initLife = 60;
                t.type = Spawner.SpawnerType.BossTrickyCheater;
                t.psDeathEffect = Placeholders.Particles("PS_DeathEffect", go.transform, 2f);
                t.minePool = mines;
                t.launchAttackColorOut = new Color(1f, 0.2f, 0.2f);
                t.launchAttackColorCenter = new Color(1f, 0.6f, 0.2f);
                // The idle state repeats between 1 and 2 times.
                t.idleMinRep = 1;
                t.idleMaxRep = 2;
            });
            return go;
        }).GetComponent<Poolable>();
    }

    /// <summary>A mine: hidden until armed, its death particles five children deep in
    /// renderers.</summary>
    static Poolable MineTrickyCheaterBoss()
    {
        return Host.Prefab("MineTrickyCheaterBoss", () => {
            // EnemyBase builds the mine's body with its three sounds.
            GameObject go = EnemyBase("MineTrickyCheaterBoss", PoolableEnum.MineTrickyCheaterBoss, "stealthMine_death", "stealthMine_explosion", "enemyHit1");
            go.Add<Animator>();
            ParticleSystem death = Placeholders.Particles("PS_DeathEffect", go.transform, 1f);
            // The death system's own renderer uses the MineDeath material.
            death.gameObject.Add<ParticleSystemRenderer>(r => r.sharedMaterial = new Material("MineDeath"));
            // Five children sit under the death system. Each lambda runs inside Add before i moves
            // on, so i = 0 and 1 take purple, i = 2 to 4 take green, and only i = 2 also gets a
            // ParticleSystem.
            for (int i = 0; i < 5; i++)
            {
                GameObject child = Build.Object("Particles" + (i + 1), death.transform);
                child.Add<ParticleSystemRenderer>(r => r.sharedMaterial = new Material(i < 2 ? "MineDeathPurple" : "MineDeathGreen"));
                if (i == 2) child.Add<ParticleSystem>();
            }
            go.Add<TrickyCheaterBossMine>(m => {
                // A life of 1. The explosion hurts only the player, with damage 1 over range 7.
                m.initLife = 1;
                m.psDeathEffect = death;
                m.explosionDamage = 1;
                m.explosionRange = 7f;
                m.explosionDuration = 0.3f;
                m.explosionType = ExplosionController.ExplosionDamageType.Player;
                m.explosionRingColor = new Color(0.8f, 0.1f, 1f);
            });
            return go;
        }).GetComponent<Poolable>();
    }

    /// <summary>Ramiel: its centre under "PhysicalParts"; the idle shell; the laser shell, whose
    /// ring of points draws to its last child, the centre beam (a sensor that hurts on touch,
    /// along the child's x toward the player Ramiel turns its back on) with its charge particle;
    /// eight guns an eighth of a turn apart, each firing along its x from its charge particle; the
    /// centre shield; and the pools of its minions and its lasers.</summary>
    static Poolable RamielBoss()
    {
        return Host.Prefab("RamielBoss", () => {
            // Bare gives the root its tag, layer, score, the eleven sound names, Poolable and Loot
            // as child 0. Every part built below comes after Loot.
            GameObject go = Bare("RamielBoss", PoolableEnum.RamielBoss, "ramiel_hit", "ramiel_hitShield", "ramiel_death", "ramiel_shieldUp",
                "ramiel_shieldDown", "ramiel_shootAttackChangeShape", "ramiel_shootAttackCharge", "ramiel_shootAttack",
                "ramiel_fatShootAttackChangeShape", "ramiel_fatShootAttack", "ramiel_dualLaser");
            go.Add<Rigidbody>(r => r.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY);
            // A solid 2.5 sphere on the root is the boss's body collider.
            go.Add<SphereCollider>(c => c.radius = 2.5f);
            Placeholders.Model<SkinnedMeshRenderer>(Build.Object("Center", Build.Object("PhysicalParts", go.transform).transform), "RamielCenter");
            SkinnedMeshRenderer idle = Placeholders.Model<SkinnedMeshRenderer>(Build.Object("ExteriorShellIdle", go.transform), "RamielShell");
            // Only the idle shell's material is set to full opacity here. The laser shell's is
            // left as it is.
            Opaque(idle);
            SkinnedMeshRenderer laser = Placeholders.Model<SkinnedMeshRenderer>(Build.Object("ExteriorShellLaser", go.transform), "RamielShell");
            // LaserPoint i sits 2 from the shell's centre, turned 60i degrees about z. LaserPoint1
            // is at (0, 2, 0) and LaserPoint2 near (-1.73, 1, 0). Each one gets a LineRenderer
            // with the Laser material.
            for (int i = 0; i < 6; i++)
                Child("LaserPoint" + (i + 1), laser.transform, Quaternion.Euler(0, 0, 60 * i) * Vector3.up * 2f).gameObject.Add<LineRenderer>(r => r.sharedMaterial = new Material("Laser"));
            // Made after the six points, the beam is the shell's seventh and last child. Its 90°
            // yaw turns its x onto the shell's -z.
            GameObject beam = Build.Object("CenterLaser", laser.transform);
            beam.transform.localRotation = Quaternion.Euler(0, 90, 0);
            beam.tag = "EnemyAlwaysCollision";
            // The beam line holds three vertices.
            beam.Add<LineRenderer>(r => { r.sharedMaterial = new Material("Laser"); r.SetVertexCount(3); });
            Sensor<BoxCollider>(beam);
            Placeholders.Particles("Charge", beam.transform, 1f);
            GameObject guns = Build.Object("LaserGuns", go.transform);
            for (int i = 0; i < 8; i++)
            {
                // Gun i sits 2.5 out along the direction 45i degrees around y and takes the same
                // yaw, so its x points outward. Gun1 is at (2.5, 0, 0) and Gun3 at (0, 0, -2.5).
                GameObject gun = Child("Gun" + (i + 1), guns.transform, Quaternion.Euler(0, 45 * i, 0) * Vector3.right * 2.5f).gameObject;
                gun.transform.localRotation = Quaternion.Euler(0, 45 * i, 0);
                Opaque(Placeholders.Model<MeshRenderer>(gun, "RamielGun"));
                // The charge particle sits 0.5 further out along the gun's x. For Gun1 that is 3
                // from the centre at unit scale.
                Placeholders.Particles("PreShoot", gun.transform).transform.localPosition = new Vector3(0.5f, 0, 0);
            }
            // The shield starts inactive at three times its scale.
            GameObject shield = Build.Object("CenterShield", go.transform, false);
            shield.transform.localScale = Vector3.one * 3f;
            Placeholders.Model<MeshRenderer>(shield, "RamielShield");
            Pool minions = Build.Object("MinionsPool", go.transform).Add<Pool>(p => {
                // Four minions start in the pool, matching maxMinionsAlive below.
                p.initObjectsAmount = 4;
                p.prefabs = new List<Poolable> { LaserTrackerMinion() };
            });
            Pool lasers = Build.Object("LaserPool", go.transform).Add<Pool>(p => {
                // The pool holds sixteen lasers, twice the eight guns.
                p.initObjectsAmount = 16;
                p.prefabs = new List<Poolable> { LaserBullet() };
            });
            go.Add<RamielController>(r => {
                r.initLife = 30;
                r.type = Spawner.SpawnerType.BossRamiel;
                r.maxIdleStateRepeats = 2;
                r.minionInitLife = 2;
                r.maxMinionsAlive = 4;
                r.dualLasersLife = 4;
                r.maxDualLasersAlive = 1;
                r.shieldOpenTime = 1f;
                r.waitIdleTime = new Vector2(3, 5);
                r.hologramAppearTime = 0.8f;
                r.miniLaserShootCount = new Vector2(2, 4);
                r.minionsPool = minions;
                r.centerShield = shield.transform;
                r.laserGuns = guns;
                r.exteriorShellIdle = idle;
                r.exteriorShellLaser = laser;
                // The curve is flat at 1 from time 0 to 1.
                r.animationSmoothCruve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));
                r.damageParticle = Placeholders.Particles("DamageParticle", go.transform);
                r.appearParticle = Placeholders.Particles("AppearParticle", go.transform, 3f);
                r.dieParticle = Placeholders.Particles("DieParticle", go.transform, 1.5f);
                // Both loot lists are empty arrays, not null.
                r.minionLoot = new Spawner.Loot[0];
                r.dualLaserLoot = new Spawner.Loot[0];
                r.laserPool = lasers;
            });
            return go;
        }).GetComponent<Poolable>();
    }

    /// <summary>Ramiel's minion: a laser tracker's body and parts; no spawner counts it.</summary>
    static Poolable LaserTrackerMinion()
    {
        // Spawner type None and a life of 2, the same value as minionInitLife in Ramiel's
        // controller.
        return Kind<LaserTrackerMinion>(PoolableEnum.LaserTrackerMinion, Spawner.SpawnerType.None, 2, (go, l) => {
            // Out arguments write the four parts straight into the minion's fields.
            LaserParts(go, out l.lineRenderer, out l.preLaserParticle, out l.centerRenderer, out l.dieParticle);
            l.speed = 6f;
            l.lookAtPlayer = true;
            l.lookSmooth = 5f;
            // Against the regular laser tracker, the minion has range 8 instead of 10 and speed 6
            // instead of 5. Its timings are the same.
            l.laserRadius = 8f;
            l.laserDeviation = 10f;
            l.delayBetweenShoots = 1.5f;
            l.laserChargeTime = 1f;
            l.laserShootTime = 0.5f;
        }, "laserTracker_die", "laserTracker_shoot", "enemyHit1");
    }
}
