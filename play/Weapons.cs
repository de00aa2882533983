// The weapon prefabs at "Prefabs/Weapons/NAME": each holds its model, its shot sound and its own
// ammo pool.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    static partial void RegisterWeapons()
    {
        Host.RegisterResource("Prefabs/Weapons/IonCannon", IonCannon);
        Host.RegisterResource("Prefabs/Weapons/FlameThrower", FlameThrower);
        Host.RegisterResource("Prefabs/Weapons/IonBlaster", IonBlaster);
        Host.RegisterResource("Prefabs/Weapons/LaserCannon", LaserCannon);
        Host.RegisterResource("Prefabs/Weapons/GrenadeLauncher", GrenadeLauncher);
    }

    /// <summary>What every weapon holds: its base turn, its model, its sounds and a pool of its
    /// ammo.</summary>
    static T WeaponBase<T>(string name, Vector3 turn, Poolable ammo, int amount, params string[] sounds) where T : BasicShootWeapon
    {
        GameObject go = Build.Object(name);
        // The base turn goes on the root, so the model, the ammo pool and the weapon component
        // below it all inherit it; each weapon here passes 270 on Y and 270 on Z, except the
        // FlameThrower's 180 on Z.
        go.transform.rotation = Quaternion.Euler(turn);
        GameObject model = Build.Object("PhysicalParts", go.transform);
        Placeholders.Model<MeshRenderer>(model, name);
        // Sound names are optional: the FlameThrower passes none, so this step is skipped for it
        // and it adds its own AudioSource instead.
        if (sounds.Length > 0) Placeholders.Sounds(go, sounds);
        // Each weapon owns a private pool holding a single ammo prefab, pre-filled with `amount`
        // copies, for example 20 for the IonCannon and 3 for the IonBlaster.
        Pool pool = Build.Object("AmmoPool", go.transform).Add<Pool>(p => {
            p.initObjectsAmount = amount;
            p.prefabs = new List<Poolable> { ammo };
        });
        // The weapon component is added last, so the model and the pool it is given already exist.
        // Its `weaponAmmo` is read from the ammo's own `poolableType`, which keeps it equal to the
        // type of the pool's only prefab.
        return go.Add<T>(w => {
            w.pyhisicalParts = model;
            w.ammoPool = pool;
            w.weaponAmmo = ammo.poolableType;
            w.distanceFromPlayer = 1.5f;
        });
    }

    static GameObject IonCannon()
    {
        // `ammoDesviation` and `playerSpeedReduction` are plain numbers handed to the IonCannon
        // component; this builder does not use them.
        IonCannon w = WeaponBase<IonCannon>("IonCannon", new Vector3(0, 270, 270), IonCannonAmmo(), 20, "ionCannon_shoot");
        w.projectileSpeed = 40f;
        w.turnSmooth = 10f;
        w.playerSpeedReduction = 0.6f;
        w.ammoDesviation = 2f;
        return w.gameObject;
    }

    /// <summary>The flame's sound loops by hand between 0.4 s and 1.8 s of its clip.</summary>
    static GameObject FlameThrower()
    {
        // The FlameThrower's pool is the largest at 40 because each flame stays alive and grows
        // after firing.
        FlameThrower w = WeaponBase<FlameThrower>("FlameThrower", new Vector3(0, 270, 180), FlameThrowerAmmo(), 40);
        // `playOnAwake` is off so the flame sound starts only when the weapon itself plays the 2.5
        // s clip.
        w.gameObject.Add<AudioSource>(s => { s.clip = Placeholders.Clip("flameThrower_shoot", 2.5f); s.playOnAwake = false; s.volume = 0.8f; });
        w.projectileSpeed = 18f;
        w.playerSpeedReduction = 0.6f;
        w.ammoDesviation = 8f;
        return w.gameObject;
    }

    /// <summary>The charge clip, the charging particles and the barrel whose blend shape opens by
    /// upgrade.</summary>
    static GameObject IonBlaster()
    {
        IonBlaster w = WeaponBase<IonBlaster>("IonBlaster", new Vector3(0, 270, 270), IonBlasterAmmo(), 3, "ionBlaster_shoot");
        // The barrel is placed under `pyhisicalParts`, the model object that WeaponBase has
        // already assigned.
        Placeholders.Model<SkinnedMeshRenderer>(Build.Object("Barrel", w.pyhisicalParts.transform), "IonBlasterBarrel");
        Placeholders.Particles("PS_charging", w.transform, 1f);
        Placeholders.FXClip(w.gameObject, "ionBlaster_charge");
        w.turnSmooth = 6f;
        w.playerSpeedReduction = 0.5f;
        w.chargeTime = 1f;
        // The IonBlaster sets no `projectileSpeed` or `ammoDesviation` here, unlike the other
        // weapons.
        w.bulletLifeWhileCharging = 30f;
        return w.gameObject;
    }

    static GameObject LaserCannon()
    {
        LaserCannon w = WeaponBase<LaserCannon>("LaserCannon", new Vector3(0, 270, 270), LaserCannonAmmo(), 15, "laserCannon_shoot");
        w.projectileSpeed = 50f;
        w.turnSmooth = 10f;
        w.playerSpeedReduction = 0.7f;
        w.ammoDesviation = 1.5f;
        // `burstFireSpeed` is set only for the LaserCannon.
        w.burstFireSpeed = 0.08f;
        return w.gameObject;
    }

    static GameObject GrenadeLauncher()
    {
        GrenadeLauncher w = WeaponBase<GrenadeLauncher>("GrenadeLauncher", new Vector3(0, 270, 270), GrenadeLauncherAmmo(), 10, "grenadeLauncher_shoot");
        w.projectileSpeed = 25f;
        // `fireSpeed` is set only for the GrenadeLauncher.
        w.fireSpeed = 0.7f;
        w.turnSmooth = 8f;
        w.playerSpeedReduction = 0.7f;
        w.ammoDesviation = 3f;
        return w.gameObject;
    }

    /// <summary>What every ammo holds: the tag and layer, a body, a sphere collider on the root, its
    /// model and its pool type.</summary>
    static GameObject Ammo<R>(string name, PoolableEnum type, float radius, bool trigger) where R : Renderer
    {
        GameObject go = Build.Object(name);
        go.tag = "PlayerAmmo";
        // The tag and the layer are set on the root only; the Model child keeps its defaults.
        go.layer = Layers.PlayerAmmo;
        go.Add<Rigidbody>();
        // `trigger` decides whether the sphere overlaps or collides: every ammo except the grenade
        // passes true.
        go.Add<SphereCollider>(c => { c.isTrigger = trigger; c.radius = radius; });
        // The Model object is the first child that Ammo creates, which IonBlasterAmmo relies on
        // when it reads GetChild(0).
        Placeholders.Model<R>(Build.Object("Model", go.transform), name);
        // Poolable is added last, after the body and the collider, and each ammo builder reads it
        // back from the built object.
        go.Add<Poolable>(p => p.poolableType = type);
        return go;
    }

    static Poolable IonCannonAmmo()
    {
        // Host.Prefab builds the object under its name from the lambda; GetComponent then returns
        // the Poolable that Ammo added, which is the form that Pool.prefabs takes.
        return Host.Prefab("IonCannonAmmo", () => {
            GameObject go = Ammo<SpriteRenderer>("IonCannonAmmo", PoolableEnum.IonCannonAmmo, 0.3f, true);
            go.Add<IonCannonAmmo>(a => { a.ammoDamage = 1; a.maxTimeAlive = 2f; });
            return go;
        }).GetComponent<Poolable>();
    }

    /// <summary>A flame is scaled 6 to 18 when fired and keeps growing, so its sphere is small.</summary>
    static Poolable FlameThrowerAmmo()
    {
        return Host.Prefab("FlameThrowerAmmo", () => {
            // `PoolableEnum.FlameThowerAmmo` is the enum member exactly as it is named.
            GameObject go = Ammo<SpriteRenderer>("FlameThrowerAmmo", PoolableEnum.FlameThowerAmmo, 0.08f, true);
            go.Add<FlameThrowerAmmo>(a => { a.isPersistent = true; a.doDamageOverTime = true; a.sizePerSecond = 9f; });
            return go;
        }).GetComponent<Poolable>();
    }

    /// <summary>The ball's collider and sphere start at nothing and grow while it charges.</summary>
    static Poolable IonBlasterAmmo()
    {
        return Host.Prefab("IonBlasterAmmo", () => {
            // A radius of 0 means the collider starts with no size; IonBlasterAmmo gets the sphere
            // it scales from the Model child.
            GameObject go = Ammo<MeshRenderer>("IonBlasterAmmo", PoolableEnum.IonBlasterAmmo, 0f, true);
            go.Add<IonBlasterAmmo>(a => { a.bulletSphereTransform = go.transform.GetChild(0); a.isPersistent = true; a.doDamageOverTime = true; });
            return go;
        }).GetComponent<Poolable>();
    }

    static Poolable LaserCannonAmmo()
    {
        return Host.Prefab("LaserCannonAmmo", () => {
            GameObject go = Ammo<SpriteRenderer>("LaserCannonAmmo", PoolableEnum.LaserCannonAmmo, 0.2f, true);
            go.Add<LaserCannonAmmo>(a => a.maxTimeAlive = 1.5f);
            return go;
        }).GetComponent<Poolable>();
    }

    /// <summary>A solid grenade that the drag slows until it explodes.</summary>
    static Poolable GrenadeLauncherAmmo()
    {
        return Host.Prefab("GrenadeLauncherAmmo", () => {
            // A non-trigger sphere lets the grenade bounce off and rest against colliders; the
            // Rigidbody that Ammo added carries it.
            GameObject go = Ammo<SpriteRenderer>("GrenadeLauncherAmmo", PoolableEnum.GrenadeLauncherAmmo, 0.4f, false);
            go.GetComponent<Rigidbody>().drag = 2f;
            // The explode sound sits on the ammo itself, so it plays where the grenade is, not at
            // the weapon.
            Placeholders.Sounds(go, "grenadeLauncher_explode");
            go.Add<GrenadeLauncherAmmo>();
            return go;
        }).GetComponent<Poolable>();
    }
}
