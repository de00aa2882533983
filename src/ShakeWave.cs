/*
 * Active skill that pushes enemies by growing a sphere collider on this object from zero to a
 * radius that depends on the level, over durationPushEnemies, with a camera shake, a sound and
 * particles. useSkill fires only once the cooldown has passed, then spends energy. Between uses
 * the collider is disabled and reset to zero.
 */
using UnityEngine;
using System.Collections;

public class ShakeWave : ActiveSkill {

    /*
     * Public variables
     */
    public float durationPushEnemies = 0.2f; //Duration stay pushing enemies

    public ParticleSystem particleSys;
    /*
     * Private variables
     */
    private SphereCollider pushEnemiesCollider;

    private SoundFXController fxController;

    //Skill parameteres
    private float[] radiusPerLevel;

    private float shakeWaveRadius;

    public override void initComponents(PlayerController player)
    {
        base.initComponents(player);
        //Preparing pushEnemiesCollider
        this.pushEnemiesCollider = this.gameObject.AddComponent<SphereCollider>();
        // Starts at zero radius and disabled, so it pushes nothing until pushEnemiesRoutine runs.
        this.pushEnemiesCollider.radius = 0;
        this.pushEnemiesCollider.enabled = false;

        fxController = GetComponent<SoundFXController>();

        radiusPerLevel = new float[] { 12, 14, 16, 18, 20 };
    }

    public override float EnergyUse()
    {
        return energyUse;
    }

    public override void useSkill()
    {
        if (Time.fixedTime >= nextTimeAvailable)
        {
            CameraController.Instance.shakeCameraDamage();
            fxController.playClip("shakeWave");
            StartCoroutine(pushEnemiesRoutine());
            nextTimeAvailable = Time.fixedTime + internalCooldown;
            consumeEnergy();
        }
    }

    /*
     * Used as a coroutine that activates the collider for pushing enemies. 
     */
    private IEnumerator pushEnemiesRoutine()
    {
        float timeCounter = 0;
        this.pushEnemiesCollider.enabled = true;
        // Particles cover the full radius in the push duration: radius 16 over 0.2 s gives a speed
        // of 80.
        particleSys.startSpeed = (shakeWaveRadius / durationPushEnemies);
        particleSys.Play();
        while (pushEnemiesCollider.radius < shakeWaveRadius)
        {
            // timeCounter grows by 1/durationPushEnemies per second, so the radius reaches its
            // target once timeCounter hits 1, about durationPushEnemies seconds in. A duration of
            // 0.2 s gives a rate of 5 per second.
            pushEnemiesCollider.radius = Mathf.Lerp(0, shakeWaveRadius, timeCounter);
            timeCounter += Time.deltaTime*(1/durationPushEnemies);
            yield return null;
        }
        particleSys.Stop();
        pushEnemiesCollider.radius = 0;
        this.pushEnemiesCollider.enabled = false;
    }

    protected override void setLevelParameters(int level)
    {
        if (level > 0 && level <= levelMax)
        {
            shakeWaveRadius = radiusPerLevel[level - 1];
        }
    }
}
