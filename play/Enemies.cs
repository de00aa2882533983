// The enemy kinds the stages' spawners take from the scene's pools, after the ThreatTracker: each
// on the common body (EnemyBase) or a bare root, with the children, tags and layers its class
// reads, its inspector values and the clip events its animations held.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>The pool of the other regular kinds, joined to the pools' list.</summary>
    static void EnemyKindsPool(GameObject pools)
    {
        // Seventeen builders run in list order as the list is filled. The pool is joined to the
        // controller's list only after that.
        Pool pool = Build.Object("EnemyKindsPool", pools.transform).Add<Pool>(p => {
            p.initObjectsAmount = 1;
            p.prefabs = new List<Poolable> {
                KamiTracker(), ShellTracker(), Pointer(), DataGun(), MovementTracker(), ShieldTracker(),
                CheatTracker(), StealthTracker(), StealthMine(), StealthStation(),
                LaserTracker(), DualLaserOrbit(), CristalLaserAmplifier(), CristalLaserShooter(),
                CameraTracker(), CameraBoxSpawner(), CameraSnake()
            };
        });
        // The pools object must carry a PoolsController. Otherwise GetComponent returns null and
        // the Add throws.
        pools.GetComponent<PoolsController>().poolList.Add(pool);
    }

    /// <summary>A kind on EnemyBase ("Body", child 0, holds its skinned mesh; "Loot" is child 1)
    /// with its controller, life and spawner type; the rest is the kind's own.</summary>
    static Poolable Kind<T>(PoolableEnum type, Spawner.SpawnerType spawner, int life, System.Action<GameObject, T> set, params string[] sounds) where T : EnemyController
    {
        // type.ToString() is used as both the prefab's name and the root object's name.
        return Host.Prefab(type.ToString(), () => {
            GameObject go = EnemyBase(type.ToString(), type, sounds);
            // The controller gets its life and spawner type before set runs. So set can hand the
            // controller to the kind's parts, as CheatTracker does, or overwrite either value.
            T enemy = go.Add<T>(e => { e.initLife = life; e.type = spawner; });
            set(go, enemy);
            return go;
        }).GetComponent<Poolable>();
    }

    /// <summary>A root with no body of its own: tag and layer, score, sounds, pool type and "Loot".</summary>
    static GameObject Bare(string name, PoolableEnum type, params string[] sounds)
    {
        // Loot is the only child Bare makes, so it ends up as child 0 of a bare root.
        GameObject go = Build.Object(name);
        go.tag = "Enemy";
        go.layer = Layers.Enemy;
        go.Add<ScorableItem>();
        Placeholders.Sounds(go, sounds);
        go.Add<Poolable>(p => p.poolableType = type);
        Build.Object("Loot", go.transform);
        return go;
    }

    /// <summary>
    /// Child 0 is the body only on EnemyBase roots. On a Bare root the first child is Loot, so this
    /// would return Loot there.
    /// </summary>
    static Transform Body(GameObject go) { return go.transform.GetChild(0); }

    /// <summary>The body's material with the opacity the fades start from.</summary>
    static void Opaque(Renderer r) { r.sharedMaterial.SetFloat("_Alpha", 1f); }

    static Transform Child(string name, Transform parent, Vector3 at)
    {
        // Build.Object parents with SetParent(parent, false), so at is kept as a position relative
        // to parent.
        Transform t = Build.Object(name, parent).transform;
        t.localPosition = at;
        return t;
    }

    /// <summary>A trigger on the sensors' layer.</summary>
    static T Sensor<T>(GameObject go) where T : Collider
    {
        // The layer is set and then the trigger is added. The collider is returned so callers can
        // size it, as CristalLaserAmplifier sets radius 15.
        go.layer = Layers.EnemySensor;
        return go.Add<T>(c => c.isTrigger = true);
    }

    static Poolable KamiTracker()
    {
        return Kind<KamiTracker>(PoolableEnum.KamiTracker, Spawner.SpawnerType.EnemyKamiTracker, 2, (go, k) => {
            // When the die clip reaches 0.5, it calls dieAnimationEnded.
            go.Add<Animator>().AddClipEvent("die", 0.5f, "dieAnimationEnded");
            k.speed = 9f;
            k.lookAtPlayer = true;
            k.lookSmooth = 5f;
            k.explosionPS = Placeholders.Particles("PS_Explosion", go.transform);
            // Damage type All, unlike the bosses' Player-only explosions: 3 damage over range 4
            // for 0.3.
            k.explosionType = ExplosionController.ExplosionDamageType.All;
            k.explosionDamage = 3;
            k.explosionRange = 4f;
            k.explosionDuration = 0.3f;
            k.explosionRingColor = new Color(1f, 0.4f, 0.1f);
        }, "kamiTracker_death", "enemyHit1");
    }

    static Poolable ShellTracker()
    {
        return Kind<ShellTrackerController>(PoolableEnum.ShellTracker, Spawner.SpawnerType.EnemyShellTracker, 3, (go, s) => {
            go.Add<Animator>().AddClipEvent("die", 0.5f, "dieAnimationEnded");
            s.speed = 6f;
            s.lookAtPlayer = true;
            s.lookSmooth = 5f;
            // The body, child 0 of the EnemyBase root, is handed over as physicalParts.
            s.physicalParts = Body(go).gameObject;
            s.closeRange = 6f;
            s.openSpeed = 200f;
        }, "shellTracker_death", "shellTracker_impactClosed", "enemyHit1");
    }

    static Poolable Pointer()
    {
        return Kind<Pointer>(PoolableEnum.PointerEnemy, Spawner.SpawnerType.EnemyPointer, 2, (go, p) => {
            // The death effect is an inactive child holding only a ParticleSystem.
            Build.Object("PS_DeathEffect", go.transform, false).Add<ParticleSystem>();
            p.speed = 22f;
            p.lookSmooth = 6f;
            p.aimTime = 1f;
            p.chargeTime = 0.6f;
            p.fullSpeedTime = 0.6f;
            p.brakingTime = 0.5f;
        }, "pointer_launch", "pointer_death", "enemyHit1");
    }

    /// <summary>Orbits at 12 ± 3 and fires its three bullets, kept inactive under the muzzle on
    /// the side it turns to the player.</summary>
    static Poolable DataGun()
    {
        return Kind<DataGunEnemy>(PoolableEnum.DataGunEnemy, Spawner.SpawnerType.EnemyDataGun, 3, (go, d) => {
            Build.Object("PS_DeathEffect", go.transform, false).Add<ParticleSystem>();
            // The muzzle sits 1.5 behind the root along its -z.
            Transform muzzle = Child("Muzzle", go.transform, new Vector3(0, 0, -1.5f));
            // All three bullets are made inactive under the same muzzle, in the order Bullet1 to
            // Bullet3.
            d.bullet1 = Bullet("Bullet1", muzzle);
            d.bullet2 = Bullet("Bullet2", muzzle);
            d.bullet3 = Bullet("Bullet3", muzzle);
            d.rotationSpeed = 0.6f;
            d.distanceFromPlayer = 12f;
            d.rotationSmooth = 2f;
            d.lookAtPlayer = true;
            d.lookSmooth = 5f;
            // The orbit radius is changed every 2 to 4.
            d.distanceDeviation = 3f;
            d.changeRadiusMinTime = 2f;
            d.changeRadiusMaxTime = 4f;
            d.shootRefreshTime = 1f;
            d.shootProbability = 0.6f;
            d.preShootTime = 0.5f;
            d.shootTime = 0.3f;
        }, "dataGun_death", "dataGun_shoot", "dataGun_preShoot", "enemyHit1");
    }

    static BasicEnemyBullet Bullet(string name, Transform muzzle)
    {
        // Each bullet starts inactive under the muzzle, on a non-kinematic body with a solid 0.3
        // sphere. It keeps that muzzle as its parent field.
        GameObject go = Build.Object(name, muzzle, false);
        go.tag = "Enemy";
        go.layer = Layers.Enemy;
        go.Add<Rigidbody>();
        go.Add<SphereCollider>(c => c.radius = 0.3f);
        Placeholders.Model<MeshRenderer>(go, "EnemyBullet");
        return go.Add<BasicEnemyBullet>(b => { b.speed = 18f; b.parent = muzzle; });
    }

    static Poolable MovementTracker()
    {
        return Kind<MovementShellTracker>(PoolableEnum.MovementTracker, Spawner.SpawnerType.EnemyMovementTracker, 3, (go, m) => {
            Build.Object("PS_DeathEffect", go.transform, false).Add<ParticleSystem>();
            m.speed = 5f;
            m.lookAtPlayer = true;
            m.lookSmooth = 5f;
            // Opening takes 0.4. Tracking runs at 6 against a normal speed of 5.
            m.openTime = 0.4f;
            m.trackSpeed = 6f;
        }, "movementTracker_death", "movementTracker_impactClosed", "enemyHit1");
    }

    /// <summary>The shield's trigger meets the player's body (radius 1) at the 9.5 the class closes
    /// it again from.</summary>
    static Poolable ShieldTracker()
    {
        return Kind<ShieldGeneratorTracker>(PoolableEnum.ShieldTracker, Spawner.SpawnerType.EnemyShieldTracker, 3, (go, s) => {
            GameObject shield = Build.Object("Shield", go.transform);
            shield.layer = Layers.Enemy;
            Placeholders.Model<MeshRenderer>(shield, "Shield");
            s.shield = shield;
            // The shield trigger is 8.5 in radius, on an Enemy-layer child that also shows the
            // shield mesh.
            s.shieldCollider = shield.Add<SphereCollider>(c => { c.isTrigger = true; c.radius = 8.5f; });
            // GetComponent looks only on the root, so the shield child's sphere is not picked up
            // as the centre collider.
            s.centerCollider = go.GetComponent<Collider>();
            s.physicalParts = Body(go).gameObject;
            // The death effect is an inactive empty object handed over as-is.
            s.deathEffect = Build.Object("PS_DeathEffect", go.transform, false);
            s.speed = 4f;
            s.lookAtPlayer = true;
            s.lookSmooth = 5f;
            s.openSpeed = 150f;
        }, "shieldTracker_death", "enemyHit1");
    }

    /// <summary>The body turns the real part's trigger (+x) and the decoy's (-x) to either side;
    /// its fourth child is the decoy's mesh.</summary>
    static Poolable CheatTracker()
    {
        return Kind<CheatTrackerController>(PoolableEnum.CheatTracker, Spawner.SpawnerType.EnemyCheatTracker, 3, (go, c) => {
            Transform parts = Body(go);
            // Real and fake parts sit 2.4 apart on the body's x. Their 0.8 triggers span 1.6
            // together, so they never overlap.
            GameObject real = Child("RealPart", parts, new Vector3(1.2f, 0, 0)).gameObject;
            real.layer = Layers.Enemy;
            c.realPartCollider = real.Add<SphereCollider>(s => { s.isTrigger = true; s.radius = 0.8f; });
            // Each part points back at the controller, which Kind added before this setter ran.
            real.Add<CheatTrackerRealPart>(r => r.cheatTracker = c);
            GameObject fake = Child("FakePart", parts, new Vector3(-1.2f, 0, 0)).gameObject;
            fake.layer = Layers.Enemy;
            c.fakePartCollider = fake.Add<SphereCollider>(s => { s.isTrigger = true; s.radius = 0.8f; });
            fake.Add<CheatTrackerFakePart>(f => f.cheatTracker = c);
            // The order of these four children fixes their sibling indices: RealPart 0, FakePart
            // 1, Center 2, Decoy 3.
            Build.Object("Center", parts);
            // The decoy mesh sits at the same -1.2 as the fake part's trigger.
            Placeholders.Model<SkinnedMeshRenderer>(Child("Decoy", parts, new Vector3(-1.2f, 0, 0)).gameObject, "CheatTracker");
            c.physicalParts = parts.gameObject;
            c.psDeathEffect = Placeholders.Particles("PS_DeathEffect", go.transform);
            c.speed = 6f;
            c.lookAtPlayer = true;
            c.lookSmooth = 5f;
            c.changeVisibilityTime = 0.5f;
        }, "cheatTracker_death", "enemyHit1");
    }

    static Poolable StealthTracker()
    {
        return Kind<StealthTrackerController>(PoolableEnum.StealthTracker, Spawner.SpawnerType.EnemyStealthTracker, 3, (go, s) => {
            // Shell and Center both go under the body, child 0.
            Build.Object("Shell", Body(go));
            Placeholders.Model<SkinnedMeshRenderer>(Build.Object("Center", Body(go)), "StealthTrackerCenter");
            s.psDeathEffect = Placeholders.Particles("PS_DeathEffect", go.transform);
            s.speed = 6f;
            s.lookAtPlayer = true;
            s.lookSmooth = 5f;
            s.closeRange = 4f;
            s.changeVisibilityTime = 1f;
        }, "stealthTracker_death", "enemyHit1");
    }

    /// <summary>Its death burst has five parts, the first two purple, the third with its own
    /// system.</summary>
    static Poolable StealthMine()
    {
        return Kind<StealthMineController>(PoolableEnum.StealthMine, Spawner.SpawnerType.EnemyStealthMine, 2, (go, m) => {
            go.Add<Animator>();
            Placeholders.FXClip(go, "stealthMine_armed");
            // The burst's own renderer uses MinePurple.
            ParticleSystem burst = Placeholders.Particles("PS_DeathEffect", go.transform);
            Placeholders.Model<ParticleSystemRenderer>(burst.gameObject, "MinePurple");
            // As with the boss mine, each lambda runs before i moves on. Burst1 and Burst2 are
            // purple, Burst3 to Burst5 are green, and only Burst3 gets its own ParticleSystem.
            for (int i = 0; i < 5; i++)
            {
                GameObject part = Build.Object("Burst" + (i + 1), burst.transform);
                Placeholders.Model<ParticleSystemRenderer>(part, i < 2 ? "MinePurple" : "MineGreen");
                if (i == 2) part.Add<ParticleSystem>();
            }
            m.psDeathEffect = burst;
            // The mine activates within 4, waits 2 and then explodes over 5 with damage 6, hitting
            // everything.
            m.activationRange = 4f;
            m.explosionTimer = 2f;
            m.explosionDamage = 6;
            m.explosionRange = 5f;
            m.explosionDuration = 0.3f;
            m.explosionType = ExplosionController.ExplosionDamageType.All;
            m.explosionRingColor = new Color(0.4f, 1f, 0.3f);
            m.maxTimeOutScreen = 6f;
            m.changeVisibilityTime = 1f;
        }, "stealthMine_death", "stealthMine_explosion", "enemyHit1");
    }

    /// <summary>Its zone is a sensor with its own visible mesh.</summary>
    static Poolable StealthStation()
    {
        return Kind<StealthStationController>(PoolableEnum.StealthStation, Spawner.SpawnerType.EnemyStealthStation, 4, (go, s) => {
            Build.Object("Base", Body(go));
            Placeholders.Model<SkinnedMeshRenderer>(Build.Object("Center", Body(go)), "StealthStationCenter");
            GameObject zone = Build.Object("StealthZone", go.transform);
            // The zone's sphere trigger sits on the sensor layer. Its mesh renderer and zone
            // component share the same object.
            s.stealthZoneCollider = Sensor<SphereCollider>(zone);
            zone.Add<StealthStationSZone>();
            s.stealthZoneMesh = Placeholders.Model<MeshRenderer>(zone, "StealthZone");
            s.psDeathEffect = Placeholders.Particles("PS_DeathEffect", go.transform);
            // The station is out of range past 30 for at most 3, and keeps a close distance
            // between 8 and 16.
            SemiStatic(s, 30f, 3f, 8f, 16f);
            s.timeBetweenMove = 1f;
            s.changeVisibilityTime = 1f;
        }, "stealthStation_death", "stealthStation_appear", "enemyHit1");
    }

    /// <summary>
    /// The arguments map in order to the four EnemySemiStaticController fields, with the close
    /// range given as its minimum and then its maximum.
    /// </summary>
    static void SemiStatic(EnemySemiStaticController e, float outOfRange, float maxTime, float minClose, float maxClose)
    {
        e.outOfRangeDistance = outOfRange;
        e.maxTimeOutOfRange = maxTime;
        e.minCloseDistance = minClose;
        e.maxCloseDistance = maxClose;
    }

    static Poolable LaserTracker()
    {
        return Kind<LaserTracker>(PoolableEnum.LaserTracker, Spawner.SpawnerType.EnemyLaserTracker, 3, (go, l) => {
            // The out arguments assign the controller's four fields directly.
            LaserParts(go, out l.lineRenderer, out l.preLaserParticle, out l.centerRenderer, out l.dieParticle);
            l.speed = 5f;
            l.lookAtPlayer = true;
            l.lookSmooth = 5f;
            // The tracker moves at 10 instead of 5 when on a crystal amplifier.
            l.onCristalAmpSpeed = 10f;
            l.laserRadius = 10f;
            l.laserDeviation = 10f;
            l.delayBetweenShoots = 1.5f;
            l.laserChargeTime = 1f;
            l.laserShootTime = 0.5f;
        }, "laserTracker_die", "laserTracker_shoot", "enemyHit1");
    }

    /// <summary>A laser tracker's parts (Ramiel's minions have them too): the laser turns with its
    /// line; the beam's box is a sensor that hurts on touch.</summary>
    static void LaserParts(GameObject go, out LineRenderer line, out ParticleSystem preLaser, out Renderer center, out ParticleSystem die)
    {
        // The body, child 0, must carry a Renderer. Its shared material is set to full opacity,
        // which reaches every renderer sharing that material.
        Opaque(Body(go).GetComponent<Renderer>());
        GameObject laser = Build.Object("Laser", go.transform);
        // The laser line starts disabled and uses the Laser material.
        line = laser.Add<LineRenderer>(r => { r.enabled = false; r.sharedMaterial = new Material("Laser"); });
        // PreLaser is a child of Laser, so it follows Laser's transform.
        GameObject beam = Build.Object("PreLaser", laser.transform);
        beam.tag = "EnemyAlwaysCollision";
        Sensor<BoxCollider>(beam);
        preLaser = beam.Add<ParticleSystem>();
        // Center hangs from the root, not from the body.
        center = Placeholders.Model<MeshRenderer>(Build.Object("Center", go.transform), "LaserTrackerCenter");
        die = Placeholders.Particles("DieParticle", go.transform, 1f);
    }

    /// <summary>Two parts on either side of a bare root whose only collider is the laser between
    /// them; the line starts at part A and runs along the root's z.</summary>
    static Poolable DualLaserOrbit()
    {
        return Host.Prefab("DualLaserOrbit", () => {
            GameObject go = Bare("DualLaserOrbit", PoolableEnum.DualLaserOrbit, "dualLaser_die", "enemyHit1");
            go.Add<Rigidbody>(r => r.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY);
            // The laser box is a disabled trigger at its default size and is the only collider on
            // the root.
            BoxCollider laser = go.Add<BoxCollider>(b => { b.isTrigger = true; b.enabled = false; });
            Placeholders.FXClip(go, "dualLaser_charge", "dualLaser_shoot");
            GameObject[] parts = new GameObject[2];
            for (int i = 0; i < 2; i++)
            {
                // Each part builds Model first and then Center, so Center is child 1. The lookups
                // below rely on that.
                parts[i] = Build.Object(i == 0 ? "PartA" : "PartB", go.transform);
                parts[i].layer = Layers.Enemy;
                parts[i].Add<SphereCollider>(c => c.radius = 1f);
                Opaque(Placeholders.Model<SkinnedMeshRenderer>(Build.Object("Model", parts[i].transform), "DualLaserPart"));
                Placeholders.Model<MeshRenderer>(Build.Object("Center", parts[i].transform), "DualLaserCenter");
            }
            GameObject line = Build.Object("Line", go.transform);
            // The -90° yaw maps the line's x onto the root's +z.
            line.transform.localRotation = Quaternion.Euler(0, -90, 0);
            go.Add<DualLaserOrbitController>(d => {
                d.initLife = 4;
                d.type = Spawner.SpawnerType.EnemyDualLaserOrbit;
                d.partA = parts[0];
                d.partB = parts[1];
                d.partACollider = parts[0].GetComponent<Collider>();
                d.partBCollider = parts[1].GetComponent<Collider>();
                // GetChild(1) is the Center made second in the loop. The die particle added
                // further below becomes child 2, so it does not shift this index.
                d.partACenterRender = parts[0].transform.GetChild(1).GetComponent<Renderer>();
                d.partBCenterRender = parts[1].transform.GetChild(1).GetComponent<Renderer>();
                d.lineRenderer = line.Add<LineRenderer>(r => r.sharedMaterial = new Material("Laser"));
                d.preLaserParticle = Placeholders.Particles("PreLaser", line.transform);
                d.particleDieA = Placeholders.Particles("ParticleDieA", parts[0].transform).gameObject;
                d.particleDieB = Placeholders.Particles("ParticleDieB", parts[1].transform).gameObject;
                d.laserCollider = laser;
                d.movementSmooth = 1f;
                // The parts are kept 8 apart and turn at 60. The laser charges for 1 and fires for
                // 1, every 4.
                d.distanceBetweenParts = 8f;
                d.rotationSpeed = 60f;
                d.timeBetweenShoots = 4f;
                d.laserChargeTime = 1f;
                d.laserShootTime = 1f;
            });
            return go;
        }).GetComponent<Poolable>();
    }

    /// <summary>Its attract range is a sensor scaled 0 while it fades.</summary>
    static Poolable CristalLaserAmplifier()
    {
        return Kind<CristalLaserAmplifier>(PoolableEnum.CristalLaserAmplifier, Spawner.SpawnerType.EnemyCristalLaserAmplifier, 5, (go, c) => {
            c.appearEffect = Placeholders.Particles("AppearEffect", go.transform);
            c.dieEffect = Placeholders.Particles("DieEffect", go.transform, 2.5f);
            c.centerRenderer = Placeholders.Model<MeshRenderer>(Build.Object("Center", go.transform), "CristalCenter");
            c.centerCollider = go.GetComponent<Collider>();
            GameObject range = Build.Object("AttractRange", go.transform);
            // The attract range is a 15-radius sphere trigger on the sensor layer, on its own
            // child with its particle.
            Sensor<SphereCollider>(range).radius = 15f;
            c.attractRange = range;
            c.attractRangeParticle = Placeholders.Particles("AttractRangeParticle", range.transform);
            // Out of range past 35 for at most 4, with a close distance between 10 and 18.
            SemiStatic(c, 35f, 4f, 10f, 18f);
        }, "laserAmplifier_die", "laserAmplifier_appear", "enemyHit1");
    }

    /// <summary>Four guns a quarter turn apart, each firing along its x from its charge particle,
    /// and its own pool of lasers.</summary>
    static Poolable CristalLaserShooter()
    {
        return Kind<CristalLaserShooter>(PoolableEnum.CristalLaserShooter, Spawner.SpawnerType.EnemyCristalLaserShooter, 5, (go, c) => {
            Opaque(Body(go).GetComponent<Renderer>());
            // The pool holds four lasers, one for each gun.
            c.laserBulletsPool = Build.Object("LaserBulletsPool", go.transform).Add<Pool>(p => {
                p.initObjectsAmount = 4;
                p.prefabs = new List<Poolable> { LaserBullet() };
            });
            Transform guns = Build.Object("LaserGuns", go.transform).transform;
            ParticleSystem[] charges = new ParticleSystem[4];
            for (int i = 0; i < 4; i++)
            {
                GameObject gun = Build.Object("Gun" + (i + 1), guns);
                // Gun i is yawed 90i, so its x points along the root's +x, -z, -x and +z in turn.
                gun.transform.localRotation = Quaternion.Euler(0, 90 * i, 0);
                Placeholders.Model<MeshRenderer>(gun, "LaserGun");
                charges[i] = Placeholders.Particles("PreShoot", gun.transform);
                // Each charge particle sits 1.5 out along its gun's x.
                charges[i].transform.localPosition = new Vector3(1.5f, 0, 0);
            }
            c.laserGuns = guns;
            c.preShootParticle1 = charges[0];
            c.preShootParticle2 = charges[1];
            c.preShootParticle3 = charges[2];
            c.preShootParticle4 = charges[3];
            // Center is an empty child handed over as a transform.
            c.center = Build.Object("Center", go.transform).transform;
            c.dieEffect = Placeholders.Particles("DieEffect", go.transform, 2.5f);
            c.rotationTime = 1f;
            // The rotation curve is flat at 1 from time 0 to 1.
            c.rotationCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));
            c.shootTime = 0.6f;
            c.waitTime = 1f;
            c.appearTime = 0.5f;
            c.disappearTime = 0.5f;
            SemiStatic(c, 35f, 4f, 10f, 18f);
        }, "laserShooter_die", "laserShooter_appear", "laserShooter_shoot", "enemyHit1");
    }

    static Poolable LaserBullet()
    {
        // A pooled laser with a solid 0.3 sphere on a non-kinematic body. Its look is a sprite on
        // a child, and it moves at speed 14 for at most 4.
        return Host.Prefab("LaserBullet", () => {
            GameObject go = Build.Object("LaserBullet");
            go.tag = "Enemy";
            go.layer = Layers.Enemy;
            go.Add<Rigidbody>();
            go.Add<SphereCollider>(c => c.radius = 0.3f);
            Placeholders.Model<SpriteRenderer>(Build.Object("Sprite", go.transform), "LaserBullet");
            go.Add<Poolable>(p => p.poolableType = PoolableEnum.LaserBullet);
            go.Add<LaserBullet>(l => { l.speed = 14f; l.maxTimeAlive = 4f; });
            return go;
        }).GetComponent<Poolable>();
    }

    static Poolable CameraTracker()
    {
        // No sound names are passed, so the sounds array is empty.
        return Kind<CameraTrackerController>(PoolableEnum.CameraTracker, Spawner.SpawnerType.EnemyCameraTracker, 3, (go, c) => {
            // The camera collider is the root's own collider, found with GetComponent.
            c.cameraCollider = go.GetComponent<Collider>();
            c.deathParticle = Placeholders.Particles("DeathParticle", go.transform);
            c.speed = 7f;
            c.lookAtPlayer = true;
            c.lookSmooth = 5f;
            c.appearTime = 1.5f;
            c.dieTime = 0.6f;
        });
    }

    /// <summary>Launches its minions from its pool on its -x side; the spawner gives its money.</summary>
    static Poolable CameraBoxSpawner()
    {
        return Kind<CameraTrackerSpawnerBox>(PoolableEnum.CameraBoxSpawner, Spawner.SpawnerType.EnemyCameraBoxSpawner, 6, (go, b) => {
            b.shields = Build.Object("Shields", go.transform).transform;
            Placeholders.Model<MeshRenderer>(b.shields.gameObject, "BoxShields");
            // The minion pool sits 1.5 along the root's -x. Its three minions match
            // maxNumberOfMinions.
            b.minionsPool = Child("MinionsPool", go.transform, new Vector3(-1.5f, 0, 0)).gameObject.Add<Pool>(p => {
                p.initObjectsAmount = 3;
                p.prefabs = new List<Poolable> { CameraTrackerMinion() };
            });
            b.dieParticle = Placeholders.Particles("DieParticle", go.transform);
            b.loot = new Spawner.Loot[0];
            // A money chance of 0 and an empty loot array.
            b.moneyChance = 0f;
            b.delayBetweenspawns = 2.5f;
            // Spawns come every 2.5 ± 0.5, within 60 of the player.
            b.delayDeviationBetweenSpawns = 0.5f;
            b.maxPlayerDistance = 60f;
            b.maxNumberOfMinions = 3;
            b.dieTime = 0.5f;
        }, "cameraSpawner_death", "enemyHit1");
    }

    /// <summary>No spawner counts it; it rolls its own coins.</summary>
    static Poolable CameraTrackerMinion()
    {
        return Kind<CameraTrackerMinion>(PoolableEnum.CameraTrackerMinion, Spawner.SpawnerType.None, 1, (go, m) => {
            m.cameraCollider = go.GetComponent<Collider>();
            m.deathParticle = Placeholders.Particles("DeathParticle", go.transform);
            m.speed = 8f;
            m.lookAtPlayer = true;
            m.lookSmooth = 5f;
            m.appearTime = 1f;
            m.dieTime = 0.4f;
            m.loot = new Spawner.Loot[0];
            // Half the kills drop money, between 1 and 3.
            m.moneyChance = 0.5f;
            m.minMoneyGiven = 1;
            m.maxMoneyGiven = 3;
        }, "cameraTracker_death", "enemyHit1");
    }

    /// <summary>The head moves on its own body, an enemy that the game's end kills as well, so it
    /// holds a score and a "Loot" of its own; the five pieces, each on a kinematic body that
    /// keeps its hits to itself, hang one behind the other from it, clear of the head as the
    /// joints held them, and kill the ammo that touches them.</summary>
    static Poolable CameraSnake()
    {
        return Host.Prefab("CameraSnake", () => {
            GameObject go = Bare("CameraSnake", PoolableEnum.CameraSnake, "snakeTracker_death", "enemyHit1");
            // The head is a child of the bare root, with its own tag, layer and body. Freezing its
            // rotation and height keeps it on the plane.
            GameObject head = Build.Object("Head", go.transform);
            head.tag = "Enemy";
            head.layer = Layers.Enemy;
            Rigidbody headBody = head.Add<Rigidbody>(r => r.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY);
            Collider headCollider = head.Add<SphereCollider>(c => c.radius = 1f);
            Placeholders.Model<SkinnedMeshRenderer>(head, "CameraSnakeHead");
            head.Add<ScorableItem>();
            Build.Object("Loot", head.transform);
            ParticleSystem headDeath = Placeholders.Particles("ParticleDeath", head.transform);
            Renderer[] renderers = new Renderer[5];
            Collider[] colliders = new Collider[5];
            ParticleSystem[] deaths = new ParticleSystem[5];
            // Each piece is parented to the one before, so the offsets add up down the chain.
            Transform previous = head.transform;
            for (int i = 0; i < 5; i++)
            {
                // Each piece sits 1.8 behind its parent, so Body5 ends up 9 behind the head. The
                // head (1) and Body1 (0.7) span 1.7 under that 1.8, and neighbouring pieces (1.4)
                // leave a gap of 0.4.
                GameObject piece = Child("Body" + (i + 1), previous, new Vector3(0, 0, -1.8f)).gameObject;
                piece.layer = Layers.Enemy;
                // The kinematic bodies keep the pieces from being moved by physics pushes.
                piece.Add<Rigidbody>(r => r.isKinematic = true);
                colliders[i] = piece.Add<SphereCollider>(c => c.radius = 0.7f);
                renderers[i] = Placeholders.Model<MeshRenderer>(piece, "CameraSnakeBody");
                piece.Add<InmortalEntity>();
                deaths[i] = Placeholders.Particles("ParticleDeath", piece.transform);
                previous = piece.transform;
            }
            // The controller is made before the head's controller, which needs it.
            CameraSnakeController snake = go.Add<CameraSnakeController>(s => {
                s.initLife = 8;
                s.type = Spawner.SpawnerType.EnemyCameraSnake;
                s.head = head;
                s.headRigidBody = headBody;
                s.headCollider = headCollider;
                s.headParticleDeath = headDeath;
                // The three arrays are spread into the controller's five numbered fields each.
                s.bodyRenderer1 = renderers[0]; s.bodyRenderer2 = renderers[1]; s.bodyRenderer3 = renderers[2]; s.bodyRenderer4 = renderers[3]; s.bodyRenderer5 = renderers[4];
                s.body1Collider = colliders[0]; s.body2Collider = colliders[1]; s.body3Collider = colliders[2]; s.body4Collider = colliders[3]; s.body5Collider = colliders[4];
                s.body1ParticleDeath = deaths[0]; s.body2ParticleDeath = deaths[1]; s.body3ParticleDeath = deaths[2]; s.body4ParticleDeath = deaths[3]; s.body5ParticleDeath = deaths[4];
                s.speed = 6f;
                s.lookSmooth = 3f;
                s.changeDirectionFrequency = 2f;
                s.changeDirectionFrequencyDeviation = 0.5f;
                // Each piece takes 0.3 to die. Direction changes come every 2 ± 0.5.
                s.dieTimeOfPiece = 0.3f;
            });
            // The head's controller points back at the snake controller on the root.
            head.Add<CameraSnakeHeadController>(h => h.snakeController = snake);
            return go;
        }).GetComponent<Poolable>();
    }
}
