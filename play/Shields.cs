// The shield prefabs at "Prefabs/Shields/NAME": each holds its mesh, the light ring of its repel
// pulse, its effects and sounds, and a body of its own so that the pulse shoves enemies without
// counting as the player's contact.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    static partial void RegisterShields()
    {
        Host.RegisterResource("Prefabs/Shields/SITM", SITM);
        Host.RegisterResource("Prefabs/Shields/MagnetoShield", MagnetoShield);
        Host.RegisterResource("Prefabs/Shields/RadarShield", RadarShield);
        Host.RegisterResource("Prefabs/Shields/AntiAntivirus", AntiAntivirus);
        Host.RegisterResource("Prefabs/Shields/ExplosiveShield", ExplosiveShield);
    }

    /// <summary>What every shield holds: a kinematic body on the player's layer, its mesh first among
    /// its renderers, the light ring and five levels.</summary>
    static T ShieldBase<T>(string name) where T : Shield
    {
        GameObject go = Build.Object(name);
        go.layer = Layers.Player;
        go.Add<Rigidbody>(r => r.isKinematic = true);
        Placeholders.Model<MeshRenderer>(Build.Object("ShieldMesh", go.transform), name);
        SpriteRenderer ring = Placeholders.Model<SpriteRenderer>(Build.Object("LightRing", go.transform), "LightRing");
        return go.Add<T>(s => { s.lighRing = ring; s.levelMax = 5; });
    }

    static Material ShieldMaterial(string name, Color color)
    {
        Material material = new Material(name);
        material.color = color;
        return material;
    }

    static GameObject SITM()
    {
        SITM s = ShieldBase<SITM>("SITM");
        Placeholders.Sounds(s.gameObject, "sitm_hit", "sitm_die");
        s.initColor = new Color(0.2f, 0.8f, 1f, 0.6f);
        s.endColor = new Color(1f, 0.2f, 0.2f, 0.6f);
        s.shieldMaterial = ShieldMaterial("SITM", s.initColor);
        s.disappearFX = Placeholders.Particles("DisappearFX", s.transform);
        return s.gameObject;
    }

    static GameObject MagnetoShield()
    {
        MagnetoShield s = ShieldBase<MagnetoShield>("MagnetoShield");
        Placeholders.Sounds(s.gameObject, "sitm_hit", "sitm_die");
        s.initColor = new Color(1f, 0.8f, 0.2f, 0.6f);
        s.endColor = new Color(1f, 0.2f, 0.2f, 0.6f);
        s.shieldMaterial = ShieldMaterial("MagnetoShield", s.initColor);
        s.disappearFX = Placeholders.Particles("DisappearFX", s.transform);
        s.idlePs = Placeholders.Particles("IdlePS", s.transform);
        return s.gameObject;
    }

    /// <summary>The radar's ring and its pool of dots, made while the player stands at the origin
    /// so that the dots sit on the player.</summary>
    static GameObject RadarShield()
    {
        RadarShield s = ShieldBase<RadarShield>("RadarShield");
        Placeholders.Sounds(s.gameObject, "sitm_hit", "sitm_die");
        s.initColor = new Color(0.2f, 1f, 0.4f, 0.6f);
        s.endColor = new Color(1f, 0.2f, 0.2f, 0.6f);
        s.shieldMaterial = ShieldMaterial("RadarShield", s.initColor);
        s.mainShieldMaterial = new Material("RadarShieldMain");
        s.shieldRenderer = s.GetComponentInChildren<MeshRenderer>();
        s.disappearFX = Placeholders.Particles("DisappearFX", s.transform);
        s.radarRing = Placeholders.Model<SpriteRenderer>(Build.Object("RadarRing", s.transform, false), "RadarRing");
        s.dotPool = Build.Object("DotPool", s.transform).Add<Pool>(p => {
            p.initObjectsAmount = 60;
            p.prefabs = new List<Poolable> { RadarShieldDot() };
        });
        s.dotDistance = 3f;
        return s.gameObject;
    }

    static Poolable RadarShieldDot()
    {
        return Host.Prefab("RadarShieldDot", () => {
            GameObject go = Build.Object("RadarShieldDot");
            SpriteRenderer dot = Placeholders.Model<SpriteRenderer>(Build.Object("Dot", go.transform), "RadarShieldDot");
            dot.color = new Color(1f, 0.3f, 0.3f, 0.8f);
            go.Add<Poolable>(p => p.poolableType = PoolableEnum.RadarShieldDot);
            go.Add<RadarShieldDot>(d => d.spriteRenderer = dot);
            return go;
        }).GetComponent<Poolable>();
    }

    static GameObject AntiAntivirus()
    {
        AntiAntivirus s = ShieldBase<AntiAntivirus>("AntiAntivirus");
        Placeholders.FXClip(s.gameObject, "antiAntivirus_start", "antiAntivirus_restore");
        s.shieldMaterial = ShieldMaterial("AntiAntivirus", new Color(0.55f, 0f, 0.56f, 0.6f));
        s.appearFX = Placeholders.Particles("AppearFX", s.transform);
        s.disappearFX = Placeholders.Particles("DisappearFX", s.transform);
        return s.gameObject;
    }

    /// <summary>The mesh is the sphere that swells after the blast.</summary>
    static GameObject ExplosiveShield()
    {
        ExplosiveShield s = ShieldBase<ExplosiveShield>("ExplosiveShield");
        Placeholders.Sounds(s.gameObject, "explosiveShield_hit", "explosiveShield_restore");
        s.shieldMaterial = ShieldMaterial("ExplosiveShield", new Color(1f, 0.5f, 0f, 0.6f));
        s.physicalParts = s.transform.FindChild("ShieldMesh").gameObject;
        return s.gameObject;
    }
}
