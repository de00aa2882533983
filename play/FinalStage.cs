// The final stage's three phases, children of its root (play/Stages.cs), around the arena's centre:
// A, the pyramid shield and its four turrets, each with its shield, its orbiter and its spawner of
// camera boxes, and the snakes' spawner; B, the walls, the vigilance cameras and the boss's
// protection of four cubes; C, the boss's centre with its shield, its cameras and its four attacks.
// No Level sits in this tree: each phase ends through FinalStage.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>Phase A: the pyramid at the centre, a turret on each axis 45 away whose laser
    /// reaches the centre, one pool of boxes for the four, and the snakes' spawner, which stands
    /// outside any level and so brings no stage loot.</summary>
    static GameObject FinalLevelA(Transform stage, FinalStage final)
    {
        GameObject level = Build.Object("LevelA", stage);
        level.Add<FinalStageLevelA>();
        // The snakes' spawner is parented to LevelA, and the same object is later handed to the
        // pyramid as snakesSpawner, so it can be reached through the pyramid's component as well
        // as through the hierarchy.
        GameObject snakes = Build.Object("SnakesSpawner", level.transform, false);
        snakes.Add<Spawner>(s => {
            s.spawnerType = Spawner.SpawnerType.EnemyCameraSnake;
            s.ignoreStageLoot = true;
            // Loot is an empty array rather than null, and ignoreStageLoot is set. The only reward
            // values set here are the money range of 5 to 15.
            s.loot = new Spawner.Loot[0];
            // At most two snakes are alive at once. The first spawn waits 1 s, later spawns wait 4
            // to 6 s, and failCoolDown is 2 s.
            s.maxEnemysSimultaneous = 2;
            s.initialDelay = 1f;
            s.minDelayBetweenSpawns = 4f;
            s.maxDelayBetweenSpawns = 6f;
            s.failCoolDown = 2f;
            s.minMoneyGiven = 5;
            s.maxMoneyGiven = 15;
        });

        GameObject piramid = Build.Object("Piramid", level.transform);
        piramid.tag = "FinalBossPiramid";
        GameObject shield = Build.Object("Shield", piramid.transform);
        MeshRenderer shieldRenderer = Placeholders.Model<MeshRenderer>(shield, "PiramidShield");
        // _Strength is set through sharedMaterial, which in Unity is the material the renderer
        // shares rather than a per-renderer instance, so every renderer using that material sees
        // the value 2.
        shieldRenderer.sharedMaterial.SetFloat("_Strength", 2f);
        ParticleSystem[] points = new ParticleSystem[4];
        for (int i = 0; i < 4; i++)
        {
            // Rotating (8,0,0) by -90*i about y places the points at (8,0,0), (0,0,8), (-8,0,0)
            // and (0,0,-8) for i = 0..3. That distance of 8 equals the radius of the shield's
            // collider below.
            GameObject point = Child("Point" + (i + 1), piramid.transform, Quaternion.Euler(0, -90 * i, 0) * new Vector3(8, 0, 0)).gameObject;
            Placeholders.Model<MeshRenderer>(point, "PiramidPoint");
            points[i] = Placeholders.Particles("PointParticle", point.transform, 1f);
        }
        // The particles are handed over in loop order, so Point1 fills pointParticle1. Reordering
        // the loop changes which point each slot names.
        piramid.Add<FinalBossPiramidShield>(p => {
            p.enlargeTime = 1f;
            p.appearTime = 1f;
            p.dieTime = 2f;
            p.piramidShield = shield.transform;
            p.piramidShieldRenderer = shieldRenderer;
            // The SphereCollider is created and stored in one step inside the initializer.
            p.piramidCollider = shield.Add<SphereCollider>(c => c.radius = 8f);
            p.pointParticle1 = points[0];
            p.pointParticle2 = points[1];
            p.pointParticle3 = points[2];
            p.pointParticle4 = points[3];
            p.snakesSpawner = snakes;
            p.finalStage = final;
        });

        // One pool, starting with two objects, serves all four turrets' box spawners. Each spawner
        // allows two boxes alive, so up to eight can be asked of it at once.
        Pool boxes = Build.Object("BoxesPool", level.transform).Add<Pool>(p => {
            p.initObjectsAmount = 2;
            p.prefabs = new List<Poolable> { CameraBoxSpawner() };
        });
        // The pool must exist before this loop, because each turret takes it as an argument.
        for (int i = 0; i < 4; i++) Turret(level.transform, i, boxes);
        return level;
    }

    /// <summary>A turret turned so that its laser runs along its -x to the centre; its shield opens
    /// to a player within 15, its orbiter circles 6 away.</summary>
    static void Turret(Transform level, int index, Pool boxes)
    {
        // Position and facing use the same -90*index yaw. Turret i sits at (45,0,0), (0,0,45),
        // (-45,0,0) or (0,0,-45), and its local -x then points back at the origin, which matches
        // laserTipOriginalXPosition of -45.
        GameObject go = Child("Turret" + (index + 1), level, Quaternion.Euler(0, -90 * index, 0) * new Vector3(45, 0, 0)).gameObject;
        go.transform.rotation = Quaternion.Euler(0, -90 * index, 0);
        go.tag = "Enemy";
        go.layer = Layers.Enemy;
        // The body sphere has radius 2. The shield's trigger sphere below has radius 4 and
        // encloses it.
        Collider body = go.Add<SphereCollider>(c => c.radius = 2f);
        go.Add<ScorableItem>();
        Placeholders.Sounds(go, "enemyHit1", "shieldGenerator_death");
        Build.Object("Loot", go.transform);
        GameObject center = Build.Object("Center", go.transform);
        GameObject eye = Build.Object("Eye", go.transform);
        GameObject shield = Build.Object("Shield", go.transform, false);
        shield.layer = Layers.Enemy;
        // The shield is on the Enemy layer but is a trigger, so Unity reports overlaps with it
        // instead of resolving collisions.
        shield.Add<SphereCollider>(c => { c.isTrigger = true; c.radius = 4f; });
        Placeholders.Model<MeshRenderer>(shield, "TurretShield");
        // playerDistance of 15 is separate from the box spawner's playerActiveDistance of 35.
        shield.Add<CenterTurretShield>(s => s.playerDistance = 15f);
        GameObject spawner = Build.Object("BoxSpawner", go.transform);
        go.Add<CenterTurretBody>(t => {
            t.initLife = 12;
            t.appearTime = 3f;
            t.laserTipOriginalXPosition = -45f;
            t.shield = shield.transform;
            t.lineRenderer = Build.Object("Laser", go.transform).Add<LineRenderer>(r => r.sharedMaterial = new Material("TurretLaser"));
            t.centerRenderer = Placeholders.Model<SkinnedMeshRenderer>(center, "TurretCenter");
            t.eyeRenderer = Placeholders.Model<SkinnedMeshRenderer>(eye, "TurretEye");
            t.centerCollider = body;
            // Orbiter is called inside the initializer with the CenterTurretBody being set up, and
            // it parents the orbiter's object to this turret.
            t.orbiter = Orbiter(t);
            // Boxes spawn 6 to 12 from center, every 5 s plus or minus 1, with at most two alive,
            // and only while the player is within 35. center here is the turret's own transform,
            // not the arena's centre.
            t.spawner = spawner.Add<SpawnerCameraTrackerBox>(s => {
                s.maxEnemysAliveSimultaneous = 2;
                s.delayBetweenSpawns = 5f;
                s.delayBetweenSpawnsDeviation = 1f;
                s.boxesPool = boxes;
                s.minSpawnDistance = 6f;
                s.maxSpawnDistance = 12f;
                s.playerActiveDistance = 35f;
                s.center = go.transform;
            });
            // The eye, center and shield each get an Animator; no controller is assigned here.
            t.eyeAnimator = eye.Add<Animator>();
            t.centerAnimator = center.Add<Animator>();
            t.shieldAnimator = shield.Add<Animator>();
            t.centerDieParticle = Placeholders.Particles("CenterDieParticle", go.transform);
            t.eyeDieParticle = Placeholders.Particles("EyeDieParticle", go.transform);
        });
    }

    /// <summary>The orbiter spins about the turret; its parts and its range, a sensor for the player,
    /// sit 6 out along its x.</summary>
    static CenterTurretOrbiter Orbiter(CenterTurretBody turret)
    {
        GameObject go = Build.Object("Orbiter", turret.transform);
        Placeholders.Sounds(go, "turretOrbiter_explosion");
        Transform parts = Build.Object("PhysicalParts", go.transform).transform;
        // The orbiter takes 1 s to appear, stops 0.5 s before shooting and shoots for 1.5 s, at a
        // rotationSpeed of 60.
        return go.Add<CenterTurretOrbiter>(o => {
            o.distanceFromTurret = 6f;
            o.rotationSpeed = 60f;
            o.appearTime = 1f;
            o.stopBeforeShootTime = 0.5f;
            o.shootTime = 1.5f;
            o.physicalParts = parts;
            o.turret = turret;
            // The range sensor has radius 3, half of the 6 distanceFromTurret.
            o.rangeCollider = Sensor<SphereCollider>(go);
            o.rangeCollider.radius = 3f;
            o.topRenderer = Placeholders.Model<SkinnedMeshRenderer>(Build.Object("Top", parts), "OrbiterTop");
            o.bottomRenderer = Placeholders.Model<SkinnedMeshRenderer>(Build.Object("Bottom", parts), "OrbiterBottom");
            o.chargeParticle = Placeholders.Particles("ChargeParticle", parts);
            o.topDeathParticle = Placeholders.Particles("TopDeathParticle", parts);
            o.bottomDeathPaticle = Placeholders.Particles("BottomDeathParticle", parts);
            // The explosion deals 1 damage within a range of 4 for 0.3 s, with the Player damage
            // type and a light red ring.
            o.explosionDamage = 1;
            o.explosionRange = 4f;
            o.explosionDuration = 0.3f;
            o.explosionRingColor = new Color(1f, 0.3f, 0.3f);
            o.explosionType = ExplosionController.ExplosionDamageType.Player;
        });
    }

    /// <summary>Phase B: four walls 30 from the centre that grow from it, a vigilance camera on
    /// each looking in, their pools of boxes and bullets, and the protection's four cubes around
    /// the centre.</summary>
    static GameObject FinalLevelB(Transform stage, FinalStage final)
    {
        // LevelB, like LevelC, passes false to Build.Object; LevelA is built without that
        // argument.
        GameObject level = Build.Object("LevelB", stage, false);
        Transform walls = Build.Object("Walls", level.transform).transform;
        Transform cameras = Build.Object("Cameras", level.transform).transform;
        // Phase B has its own pool of box spawners, separate from phase A's, starting with two
        // objects shared by the four wall cameras.
        Pool boxes = Build.Object("BoxesPool", level.transform).Add<Pool>(p => {
            p.initObjectsAmount = 2;
            p.prefabs = new List<Poolable> { CameraBoxSpawner() };
        });
        // BulletsPool is called again for phase C, so each phase owns a distinct bullet pool.
        Pool bullets = BulletsPool(level.transform);
        for (int i = 0; i < 4; i++)
        {
            // One yaw sets both position and rotation. For i = 0..3 the walls sit at (0,0,30),
            // (30,0,0), (0,0,-30) and (-30,0,0), each turned so its width runs along a side of the
            // square.
            Quaternion turn = Quaternion.Euler(0, 90 * i, 0);
            GameObject wall = Child("Wall" + (i + 1), walls, turn * new Vector3(0, 0, 30)).gameObject;
            wall.transform.localRotation = turn;
            // The width of 60 along local x is twice the offset of 30, so the walls meet at the
            // corners. For example, the wall at z = 30 spans x from -30 to 30.
            wall.transform.localScale = new Vector3(60, 4, 1);
            Placeholders.Model<MeshRenderer>(wall, "FirewallWall");
            // Cameras sit 2 inside the walls, at 28, and a yaw of 180 + 90*i faces each one
            // inward. Camera 1 at (0,0,28) has yaw 180, so it looks along -z toward the centre.
            Vigilance("Camera" + (i + 1), cameras, turn * new Vector3(0, 0, 28), 180 + 90 * i, boxes, bullets);
        }
        // FinalStageLevelB receives the Walls and Cameras parents rather than the individual
        // objects, with a wall appear time of 2 s.
        level.Add<FinalStageLevelB>(l => { l.wallsAppearTime = 2f; l.wallsTransform = walls; l.camerasTransform = cameras; });

        GameObject protection = Build.Object("BossProtection", level.transform);
        Placeholders.Sounds(protection, "finalBoss_hitShell", "finalBoss_breakShell");
        // The protection holds the life of 24 and the link to FinalStage. Each cube below only
        // links back to this component.
        BossProtection shell = protection.Add<BossProtection>(p => { p.initLife = 24; p.finalStage = final; });
        for (int i = 0; i < 4; i++)
        {
            // The cubes sit 2.5 out at yaws 45, 135, 225 and 315; the first is near (1.77,0,1.77).
            // With an edge of 2.5, each cube spans about 0.52 to 3.02 from the centre on both
            // axes, leaving the origin clear.
            GameObject cube = Child("Cube" + (i + 1), protection.transform, Quaternion.Euler(0, 45 + 90 * i, 0) * new Vector3(0, 0, 2.5f)).gameObject;
            cube.layer = Layers.Enemy;
            cube.Add<BoxCollider>(b => b.size = new Vector3(2.5f, 2.5f, 2.5f));
            Placeholders.Model<SkinnedMeshRenderer>(cube, "BossProtectionCube");
            ParticleSystem die = Placeholders.Particles("DieParticle", cube.transform);
            cube.Add<BossProtectionCube>(c => { c.bossProtection = shell; c.dieParticle = die; });
        }
        return level;
    }

    /// <summary>
    /// Each call builds a new pool of machine-gun boss bullets under the given parent, starting
    /// with ten objects.
    /// </summary>
    static Pool BulletsPool(Transform parent)
    {
        return Build.Object("BulletsPool", parent).Add<Pool>(p => {
            p.initObjectsAmount = 10;
            p.prefabs = new List<Poolable> { BulletMachineGunBoss() };
        });
    }

    /// <summary>A camera turned to the yaw, its body the solid to shoot, its light, its lens (the
    /// muzzle) with the view ahead, off until the camera appears, and the two points its boxes take,
    /// which launch their minions ahead.</summary>
    static CameraVigilance Vigilance(string name, Transform parent, Vector3 at, float yaw, Pool boxes, Pool bullets)
    {
        // The position is local to the parent. Wall cameras pass positions in the Cameras group's
        // space, and the boss's cameras pass positions in its own Cameras child's space.
        GameObject go = Child(name, parent, at).gameObject;
        go.transform.localRotation = Quaternion.Euler(0, yaw, 0);
        go.tag = "Enemy";
        go.layer = Layers.Enemy;
        Collider body = go.Add<SphereCollider>(c => c.radius = 1f);
        go.Add<ScorableItem>();
        Placeholders.Sounds(go, "enemyHit1", "vigilanceCamera_detect", "vigilanceCamera_death", "vigilanceCamera_shoot");
        Placeholders.Model<SkinnedMeshRenderer>(Build.Object("Body", go.transform), "CameraVigilance");
        Build.Object("Loot", go.transform);
        GameObject view = Build.Object("View", Child("Lens", go.transform, new Vector3(0, 0, 1.5f)));
        BoxCollider viewCollider = Sensor<BoxCollider>(view);
        // The box is 8 wide, 2 tall and 30 deep, centred 15 ahead, so it covers z from 0 to 30
        // past the lens, or 1.5 to 31.5 from the camera. A wall camera at 28 therefore sees 3.5
        // past the arena's centre.
        viewCollider.size = new Vector3(8, 2, 30);
        viewCollider.center = new Vector3(0, 0, 15);
        viewCollider.enabled = false;
        Transform point1 = Child("Point1", go.transform, new Vector3(3, 0, 2));
        Transform point2 = Child("Point2", go.transform, new Vector3(-3, 0, 2));
        // A chained assignment gives both points the same 90 yaw. They stand 3 to either side and
        // 2 ahead.
        point1.localRotation = point2.localRotation = Quaternion.Euler(0, 90, 0);
        CameraVigilance camera = go.Add<CameraVigilance>(c => {
            // The camera has a life of 6. It sweeps by 40 at a speed of 30, waits 1 between
            // sweeps, and shoots for 0.6 with 1.5 between shots.
            c.initLife = 6;
            c.rotationAngle = 40f;
            c.rotationSpeed = 30f;
            c.waitTimeBetweenRotation = 1f;
            c.lookSmooth = 3f;
            c.shootTime = 0.6f;
            c.timeBetweenShoots = 1.5f;
            // Both keys have the value 1, at times -1 and 1, so the curve stays flat at 1 across
            // that range.
            c.rotationSmoothCurve = new AnimationCurve(new Keyframe(-1, 1), new Keyframe(1, 1));
            c.boxesPool = boxes;
            c.bulletsPool = bullets;
            c.point1 = point1;
            c.point2 = point2;
            c.spriteRenderer = Build.Object("Light", go.transform).Add<SpriteRenderer>();
            c.bodyCollider = body;
            c.viewCollider = viewCollider;
            c.dieParticle = Placeholders.Particles("DieParticle", go.transform);
        });
        // The view component is added once the camera exists, since it needs the camera; the
        // camera already holds the view's collider.
        view.Add<CameraVigilanceView>(v => v.cameraVigilanceController = camera);
        return camera;
    }

    /// <summary>Phase C: the centre at the arena's middle, the pool of minions its attacks launch,
    /// the four attacks, and the end's camera effect.</summary>
    static GameObject FinalLevelC(Transform stage, FinalStage final)
    {
        GameObject level = Build.Object("LevelC", stage, false);
        Placeholders.Sounds(level, "finalBoss_boxOpen", "finalBoss_boxDeath", "finalBoss_boxClose");
        // The pool starts with six minions, shared by the round and cloud attacks.
        Pool minions = Build.Object("MinionsPool", level.transform).Add<Pool>(p => {
            p.initObjectsAmount = 6;
            p.prefabs = new List<Poolable> { CameraTrackerMinion() };
        });
        // The centre is built first because the level component below reads its centerRenderer.
        // The back link, center.levelC, can only be set once that component exists.
        FinalBossCenter center = BossCenter(level.transform, minions, BulletsPool(level.transform));
        GameObject eye = Build.Object("InteriorEye", center.transform, false);
        GameObject effect = Build.Object("CameraEffect", level.transform, false);
        FinalStageLevelC levelC = level.Add<FinalStageLevelC>(l => {
            l.openCenterTime = 1f;
            l.waitToExplosion = 2f;
            l.timeToReachCenter = 1.5f;
            l.closeCenterTime = 1f;
            l.bossCenter = center.centerRenderer;
            l.bossCenterCameraEffect = Placeholders.Model<SkinnedMeshRenderer>(effect, "CenterCameraEffect");
            l.bossCenterInteriorEye = Placeholders.Model<SkinnedMeshRenderer>(eye, "CenterInteriorEye");
            l.bossCenterInteriorDeath = Placeholders.Particles("InteriorDeath", center.transform);
            l.finalStage = final;
        });
        center.levelC = levelC;

        GameObject round = Build.Object("AttackCameraRound", level.transform, false);
        List<ParticleSystem> roundPoints = new List<ParticleSystem>();
        // Six spawn points sit 8 from the centre at yaws 0, 60 and on up to 300. The first is at
        // (0,0,8).
        for (int i = 0; i < 6; i++)
        {
            roundPoints.Add(Placeholders.Particles("SpawnPoint", round.transform, 1f));
            roundPoints[i].transform.localPosition = Quaternion.Euler(0, 60 * i, 0) * new Vector3(0, 0, 8);
        }
        center.attackCamerasRound = round.Add<FinalBossAttackCameraRound>(a => { a.minionsPool = minions; a.bossCenter = center; a.spawnPoints = roundPoints; });

        GameObject cloud = Build.Object("AttackCameraCloud", level.transform, false);
        List<ParticleSystem> cloudPoints = new List<ParticleSystem>();
        // The five appear particles get no position here. The attack is given a distance of 8 to
        // 18 from the boss and a spawn radius of 4.
        for (int i = 0; i < 5; i++) cloudPoints.Add(Placeholders.Particles("AppearParticle", cloud.transform, 1f));
        center.attackCamerasCloud = cloud.Add<FinalBossAttackCameraCloud>(a => {
            a.minDistanceFromBoss = 8f;
            a.maxDistanceFromBoss = 18f;
            a.spawnRadius = 4f;
            a.minionsPool = minions;
            a.bossCenter = center;
            a.appearParticles = cloudPoints;
        });

        GameObject meteors = Build.Object("AttackMeteors", level.transform, false);
        List<Transform> drops = new List<Transform>();
        // Meteor returns each meteor's transform, so the list holds six children of this attack.
        // The attack is given a distance of 6 to 25 from the boss.
        for (int i = 0; i < 6; i++) drops.Add(Meteor(meteors.transform));
        center.attackMeteors = meteors.Add<FinalBossAttackMeteors>(a => { a.bossCenter = center; a.meteors = drops; a.minDistanceFromBoss = 6f; a.maxDistanceFromBoss = 25f; });

        GameObject chase = Build.Object("AttackMortalChase", level.transform, false);
        // The chase uses the same EnemyAlwaysCollision tag as each meteor's rock.
        chase.tag = "EnemyAlwaysCollision";
        center.attackMortalChase = chase.Add<FinalBossAttackMortalChase>(a => {
            a.initialWaitTime = 1.5f;
            // After a 1.5 s wait, the chase runs for 6 s at a speed of 9, with distanceFromBoss
            // set to 6.
            a.chaseTime = 6f;
            a.speed = 9f;
            a.distanceFromBoss = 6f;
            a.bossCenter = center;
            a.chaseParticle = Placeholders.Particles("ChaseParticle", chase.transform, 10f);
            a.chaseCollider = Sensor<SphereCollider>(chase);
            // Freezing rotation and the Y position keeps the rigidbody moving only across the
            // horizontal plane at its height.
            a.chaseBody = chase.Add<Rigidbody>(r => r.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY);
            // This reads the centerExteriorTransform that BossCenter stored on the centre's
            // component.
            a.centerExteriorBoss = center.centerExteriorTransform;
        });
        return level;
    }

    /// <summary>The centre: its solid body, its box (the end opens it), its exterior that turns to
    /// the player, two shield plates that turn about it and its four cameras, shown as it
    /// appears.</summary>
    static FinalBossCenter BossCenter(Transform level, Pool minions, Pool bullets)
    {
        GameObject go = Build.Object("FinalBossCenter", level);
        go.tag = "Enemy";
        go.layer = Layers.Enemy;
        // The solid body sphere has radius 3.
        go.Add<SphereCollider>(c => c.radius = 3f);
        go.Add<ScorableItem>();
        Placeholders.Sounds(go, "finalBoss_hit", "finalBoss_death", "finalBoss_minions", "finalBoss_meteors", "finalBoss_mortalChase", "shellTracker_impactClosed");
        Build.Object("Loot", go.transform);
        SkinnedMeshRenderer box = Placeholders.Model<SkinnedMeshRenderer>(Build.Object("Center", go.transform), "FinalBossCenter");
        GameObject exterior = Build.Object("Exterior", go.transform);
        Transform shield = Build.Object("Shield", go.transform).transform;
        for (int i = 0; i < 2; i++)
        {
            // The two plates sit opposite each other, at z = 4.5 and z = -4.5, under the transform
            // later given as shieldTransform. Their 5 by 2 by 1 boxes are triggers.
            GameObject plate = Child("Plate" + (i + 1), shield, new Vector3(0, 0, i == 0 ? 4.5f : -4.5f)).gameObject;
            plate.layer = Layers.Enemy;
            plate.Add<BoxCollider>(b => { b.isTrigger = true; b.size = new Vector3(5, 2, 1); });
            Placeholders.Model<MeshRenderer>(plate, "FinalBossShield");
            plate.Add<FinalBossShield>();
        }
        GameObject cameras = Build.Object("Cameras", go.transform, false);
        CameraVigilance[] watch = new CameraVigilance[4];
        // The boss's cameras sit 10 out, and each faces the same yaw as its position, 45 + 90*i,
        // so they look outward. Camera 1 is near (7.07,0,7.07) with yaw 45. They get null for
        // boxes and share phase C's bullet pool.
        for (int i = 0; i < 4; i++) watch[i] = Vigilance("Camera" + (i + 1), cameras.transform, Quaternion.Euler(0, 45 + 90 * i, 0) * new Vector3(0, 0, 10), 45 + 90 * i, null, bullets);
        cameras.Add<FinalBossCameras>(c => {
            c.camera1 = watch[0];
            c.camera2 = watch[1];
            c.camera3 = watch[2];
            c.camera4 = watch[3];
            // The camera check refreshes every 5 s plus or minus 1, and the cameras appear 1 s
            // apart.
            c.cameraCheckRefreshTime = 5f;
            c.cameraCheckRefreshTimeDeviation = 1f;
            c.delayBetweenCamerasAppear = 1f;
        });
        return go.Add<FinalBossCenter>(c => {
            // The centre has a life of 150 and attacks every 5 s plus or minus 1; its shield turns
            // at 60, and playerFarDistance is 20.
            c.initLife = 150;
            c.lookSmooth = 3f;
            c.shieldRotationSpeed = 60f;
            c.delayBetweenAttacks = 5f;
            c.delayBetweenAttacksDeviation = 1f;
            c.playerFarDistance = 20f;
            c.minionsPool = minions;
            c.centerRenderer = box;
            c.centerExteriorRenderer = Placeholders.Model<SkinnedMeshRenderer>(exterior, "FinalBossExterior");
            c.cameras = cameras;
            c.centerExteriorTransform = exterior.transform;
            c.shieldTransform = shield;
        });
    }

    /// <summary>A meteor falls from 30 up onto its aim plane; the falling rock hurts on touch.</summary>
    static Transform Meteor(Transform attack)
    {
        GameObject go = Build.Object("Meteor", attack, false);
        // The origin sits 30 above the meteor's own position, at the height the summary says the
        // rock falls from.
        Transform origin = Child("Origin", go.transform, new Vector3(0, 30, 0));
        GameObject rock = Build.Object("Rock", go.transform);
        rock.tag = "EnemyAlwaysCollision";
        // The rock carries a sensor collider of radius 1.5 under the EnemyAlwaysCollision tag.
        Sensor<SphereCollider>(rock).radius = 1.5f;
        go.Add<FinalBossMeteor>(m => {
            // The drop takes 1.5 s, and disappearing takes 0.5 s.
            m.dropTime = 1.5f;
            m.disappearTime = 0.5f;
            m.meteorOriginalPosition = origin;
            m.aimPlaneRender = Placeholders.Model<SkinnedMeshRenderer>(Build.Object("AimPlane", go.transform), "MeteorAim");
            m.meteorRender = Placeholders.Model<MeshRenderer>(rock, "Meteor");
            m.impactParticle = Placeholders.Particles("ImpactParticle", go.transform);
        });
        return go.transform;
    }
}
