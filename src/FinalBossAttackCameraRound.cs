/*
 * When enabled, follows the player's position while the spawn-point particle systems play. Then it
 * takes one camera-tracker minion from the pool for each spawn point and places it there with a
 * random rotation. Finally it reports the attack finished to the boss center and deactivates
 * itself. The wait ends when the first spawn point stops playing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FinalBossAttackCameraRound : MonoBehaviour
{
	public Pool minionsPool;
	public FinalBossCenter bossCenter;

	public List<ParticleSystem> spawnPoints;

	private void OnEnable ()
	{
		StartCoroutine (spawnMinionsCorutine ());
	}
		
	private IEnumerator spawnMinionsCorutine ()
	{
		transform.position = IAGlobalController.getPlayerTransform ().position;

		// Throw particles from the boss
		for (int i = 0; i < spawnPoints.Count; i++) {
			spawnPoints [i].Play ();
		}

		// Wait till particles end
		while(spawnPoints[0].isPlaying){
			transform.position = IAGlobalController.getPlayerTransform ().position;
			yield return null;
		}
			
		// Spawn minions
		for (int i = 0; i < spawnPoints.Count; i++) {
			
			CameraTrackerMinion minionController = minionsPool.getObjectFromPool (PoolableEnum.CameraTrackerMinion).GetComponent<CameraTrackerMinion> ();
			minionController.onSpawn ();
			minionController.launch (Vector3.zero, minionsPool, null);

			minionController.transform.rotation = Random.rotation;
			minionController.transform.position = spawnPoints[i].transform.position;
		}

		// Finish attack
		bossCenter.attackFinished();
		// Deactivating stops this coroutine, and the next OnEnable starts the whole sequence
		// again.
		gameObject.SetActive (false);
	}
}
