/*
 * Each time it is enabled, picks a random point around the boss center, scatters and plays the
 * appear particles around it, then spawns one pooled minion at each particle, tells the boss the
 * attack finished and deactivates itself. calculateNewPosition draws x and z within
 * maxDistanceFromBoss of the boss, pushes z outward when x lands closer than minDistanceFromBoss,
 * and mirrors any coordinate outside the range of -100 to 100 about the center.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FinalBossAttackCameraCloud : MonoBehaviour
{
    public float minDistanceFromBoss;
    public float maxDistanceFromBoss;
    public float spawnRadius;

    public Pool minionsPool;

    public FinalBossCenter bossCenter;

    public List<ParticleSystem> appearParticles;

    private void OnEnable()
    {
        StartCoroutine(spawnMinions());
    }

    protected Vector3 calculateNewPosition(Transform center)
    {
        Vector3 newPosition = new Vector3();
        newPosition.x = Random.Range(center.position.x - maxDistanceFromBoss, center.position.x + maxDistanceFromBoss);
        if (newPosition.x <= -100f || newPosition.x >= 100f)
        {
            // Mirrored about the center: center x 80 and x 110 give 50.
            newPosition.x = center.position.x * 2 - newPosition.x;
        }
        if (Mathf.Abs(newPosition.x - center.position.x) < minDistanceFromBoss)
        {
            if (Random.value > 0.5f)
            {
                // The lower bound is a square root of minDistanceFromBoss squared minus the
                // squared difference of the absolute x values; min 10, center at the origin and x
                // 6 give z between 8 and maxDistanceFromBoss.
                newPosition.z = Random.Range(center.position.z + Mathf.Sqrt(Mathf.Pow(minDistanceFromBoss, 2) - Mathf.Pow((Mathf.Abs(newPosition.x) - Mathf.Abs(center.position.x)), 2)),
                            center.position.z + maxDistanceFromBoss);
            }
            else
            {
                newPosition.z = Random.Range(center.position.z - Mathf.Sqrt(Mathf.Pow(minDistanceFromBoss, 2) - Mathf.Pow((Mathf.Abs(newPosition.x) - Mathf.Abs(center.position.x)), 2)),
                            center.position.z - maxDistanceFromBoss);
            }
        }
        else
        {
            newPosition.z = Random.Range(center.position.z - maxDistanceFromBoss, center.position.z + maxDistanceFromBoss);
        }
        if (newPosition.z <= -100f || newPosition.z >= 100f)
        {
            newPosition.z = center.position.z * 2 - newPosition.z;
        }
        return newPosition;
    }

    private IEnumerator spawnMinions()
    {
        Vector3 center = calculateNewPosition(bossCenter.transform);
        for (int i = 0; i < appearParticles.Count; i++)
        {
            // Flattening y puts the particles in a disc of spawnRadius around the point.
            Vector3 position = center + Random.insideUnitSphere * spawnRadius;
            position.y = 0f;
            appearParticles[i].transform.position = position;
            appearParticles[i].Play();
        }
        // Only the first particle is awaited before the minions appear.
        yield return new WaitWhile(() => appearParticles[0].isPlaying);
        for (int i = 0; i < appearParticles.Count; i++)
        {
            CameraTrackerMinion minionController = minionsPool.getObjectFromPool(PoolableEnum.CameraTrackerMinion).GetComponent<CameraTrackerMinion>();
            minionController.onSpawn();

            minionController.launch(Vector3.zero, minionsPool, null);
            minionController.transform.rotation = Random.rotation;
            minionController.transform.position = appearParticles[i].transform.position;
        }
        // Deactivating here lets the next enable run a fresh attack.
        bossCenter.attackFinished();
        gameObject.SetActive(false);
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(bossCenter.transform.position, minDistanceFromBoss);
        Gizmos.DrawWireSphere(bossCenter.transform.position, maxDistanceFromBoss);


        Gizmos.color = Color.red;
        // Draws 200 sampled positions to preview the spread in the editor.
        for (int i = 0; i < 200; i++)
        {
            
            Gizmos.DrawWireSphere(calculateNewPosition(bossCenter.transform), 0.4f);
        }   
    }
}
