// The weapon prefabs at "Prefabs/Weapons/NAME": each holds its model, its shot sound and its own
// ammo pool.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    static partial void RegisterWeapons()
    {
        Host.RegisterResource("Prefabs/Weapons/IonCannon", IonCannon);
    }

    static GameObject IonCannon()
    {
        GameObject go = Build.Object("IonCannon");
        go.transform.rotation = Quaternion.Euler(0, 270, 270);
        GameObject model = Build.Object("PhysicalParts", go.transform);
        Placeholders.Model<MeshRenderer>(model, "IonCannon");
        Placeholders.Sounds(go, "ionCannon_shoot");
        Pool pool = Build.Object("AmmoPool", go.transform).Add<Pool>(p => {
            p.initObjectsAmount = 20;
            p.prefabs = new List<Poolable> { IonCannonAmmo() };
        });
        go.Add<IonCannon>(w => {
            w.pyhisicalParts = model;
            w.ammoPool = pool;
            w.weaponAmmo = PoolableEnum.IonCannonAmmo;
            w.distanceFromPlayer = 1.5f;
            w.projectileSpeed = 40f;
            w.turnSmooth = 10f;
            w.playerSpeedReduction = 0.6f;
            w.ammoDesviation = 2f;
        });
        return go;
    }

    static Poolable IonCannonAmmo()
    {
        return Host.Prefab("IonCannonAmmo", () => {
            GameObject go = Build.Object("IonCannonAmmo");
            go.tag = "PlayerAmmo";
            go.layer = Layers.PlayerAmmo;
            go.Add<Rigidbody>();
            go.Add<SphereCollider>(c => { c.isTrigger = true; c.radius = 0.3f; });
            Placeholders.Model<SpriteRenderer>(Build.Object("Sprite", go.transform), "IonCannonAmmo");
            go.Add<Poolable>(p => p.poolableType = PoolableEnum.IonCannonAmmo);
            go.Add<IonCannonAmmo>(a => { a.ammoDamage = 1; a.maxTimeAlive = 2f; });
            return go;
        }).GetComponent<Poolable>();
    }
}
