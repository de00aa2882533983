// The active skill prefabs at "Prefabs/Skills/ActiveSkills/NAME": each holds its effects, its
// sounds and its energy use; the toggles spend theirs per second, the others per use.
using UnityEngine;

public static partial class Scenes
{
    static partial void RegisterSkills()
    {
        Host.RegisterResource("Prefabs/Skills/ActiveSkills/GreedyVirus", GreedyVirus);
        Host.RegisterResource("Prefabs/Skills/ActiveSkills/LogicBomb", LogicBomb);
        Host.RegisterResource("Prefabs/Skills/ActiveSkills/Overclock", Overclock);
        Host.RegisterResource("Prefabs/Skills/ActiveSkills/ShakeWave", ShakeWave);
        Host.RegisterResource("Prefabs/Skills/ActiveSkills/TrojanStealth", TrojanStealth);
        Host.RegisterResource("Prefabs/Skills/ActiveSkills/TrojanSustitute", TrojanSustitute);
    }

    /// <summary>What every skill holds: its sounds, and either a use's energy or the per-second
    /// drain of a toggle.</summary>
    static T SkillBase<T>(string name, bool toggle, params string[] sounds) where T : ActiveSkill
    {
        GameObject go = Build.Object(name);
        Placeholders.Sounds(go, sounds);
        return go.Add<T>(s => {
            s.isTimeDependant = toggle;
            s.energyUse = 1f;
            s.internalCooldown = 0.5f;
        });
    }

    static GameObject GreedyVirus()
    {
        GreedyVirus s = SkillBase<GreedyVirus>("GreedyVirus", true, "greedyVirus_enable", "greedyVirus_disable");
        s.moneyParticle = Placeholders.Particles("MoneyParticle", s.transform);
        return s.gameObject;
    }

    /// <summary>The bomb flies on the ammo's layer as a trigger that meets enemies and walls.</summary>
    static GameObject LogicBomb()
    {
        LogicBomb s = SkillBase<LogicBomb>("LogicBomb", false, "logicBomb_use", "logicBomb_throw", "logicBomb_explode");
        s.gameObject.layer = Layers.PlayerAmmo;
        s.gameObject.Add<Rigidbody>(r => r.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY);
        s.gameObject.Add<SphereCollider>(c => { c.isTrigger = true; c.radius = 0.6f; });
        s.physicalParts = Build.Object("PhysicalParts", s.transform);
        Placeholders.Model<MeshRenderer>(s.physicalParts, "LogicBomb");
        s.psExplosion = Placeholders.Particles("PSExplosion", s.transform);
        s.speed = 25f;
        s.maxTimeAlive = 1.5f;
        s.explosionRingColor = new Color(0.2f, 1f, 0.2f);
        s.turnSmooth = 5;
        return s.gameObject;
    }

    static GameObject Overclock()
    {
        Overclock s = SkillBase<Overclock>("Overclock", true, "overclock_activate", "overclock_deactivate");
        s.psSpeedUp = Placeholders.Particles("PSSpeedUp", s.transform);
        s.speedIncreasement = 5.5f;
        return s.gameObject;
    }

    /// <summary>The wave's sphere is added at run time on a kinematic body of the player's layer,
    /// so that it shoves enemies without counting as the player's contact.</summary>
    static GameObject ShakeWave()
    {
        ShakeWave s = SkillBase<ShakeWave>("ShakeWave", false, "shakeWave");
        s.gameObject.layer = Layers.Player;
        s.gameObject.Add<Rigidbody>(r => r.isKinematic = true);
        s.particleSys = Placeholders.Particles("ParticleSys", s.transform);
        s.internalCooldown = 1f;
        return s.gameObject;
    }

    static GameObject TrojanStealth()
    {
        TrojanStealth s = SkillBase<TrojanStealth>("TrojanStealth", true, "trojanStealth");
        s.materialOjoInvisible = new Material("EyeStealth");
        s.materialGearInvisible = new Material("GearStealth");
        s.particulaInvisibilidad = Placeholders.Particles("ParticleInvisible", s.transform);
        s.invisibilityDelay = 0.2f;
        return s.gameObject;
    }

    /// <summary>The decoy's body: a collider that meets enemies once it is out, and the parts the
    /// enemies chase.</summary>
    static GameObject TrojanSustitute()
    {
        TrojanSustitute s = SkillBase<TrojanSustitute>("TrojanSustitute", false, "trojanSubstitute_use", "trojanSubstitute_reuse");
        s.gameObject.layer = Layers.Player;
        s.gameObject.Add<Rigidbody>(r => r.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY);
        s.gameObject.Add<SphereCollider>(c => c.radius = 1f);
        s.physicalParts = Build.Object("PhysicalParts", s.transform);
        s.sustitute = Build.Object("Sustitute", s.transform);
        Placeholders.Model<MeshRenderer>(s.sustitute, "Sustitute");
        s.particleSustitute = Placeholders.Particles("ParticleSustitute", s.transform);
        s.particleSustituteAppear = Placeholders.Particles("ParticleSustituteAppear", s.transform);
        s.invisibilityDelay = 0.2f;
        s.maxSustituteTimeAlive = 3f;
        return s.gameObject;
    }
}
