using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FinalBossAttackMeteors : MonoBehaviour
{
	public FinalBossCenter bossCenter;

	public List<Transform> meteors;

	public float minDistanceFromBoss;
	public float maxDistanceFromBoss;

	private void OnEnable(){
		StartCoroutine (dropMeteors ());
	}

	protected Vector3 calculateNewPosition (Transform center)
	{
		// Calculate a position in a circle around the boss center, to avoid too close meteors.
		Vector3 res = new Vector3 ();

		res.x = Random.Range (center.position.x - maxDistanceFromBoss, center.position.x + maxDistanceFromBoss);
		// Positions outside -100..100 on an axis are mirrored across the center. For example,
		// center x 90 and pick 105 become 75.
		if (res.x <= -100f || res.x >= 100f) {
			res.x = center.position.x * 2 - res.x;
		}

		// When x falls inside the inner radius, z is pushed past the inner circle on a random
		// side, so the point lands outside minDistanceFromBoss.
		if (Mathf.Abs (res.x - center.position.x) < minDistanceFromBoss) {
			if (Random.value > 0.5f) {
				res.z = Random.Range (center.position.z + Mathf.Sqrt (Mathf.Pow (minDistanceFromBoss, 2) - Mathf.Pow (Mathf.Abs (res.x) - Mathf.Abs (center.position.x), 2)), center.position.z + maxDistanceFromBoss);
			} else {
				res.z = Random.Range (center.position.z - Mathf.Sqrt (Mathf.Pow (minDistanceFromBoss, 2) - Mathf.Pow (Mathf.Abs (res.x) - Mathf.Abs (center.position.x), 2)), center.position.z - maxDistanceFromBoss);
			}
		} else {
			res.z = Random.Range (center.position.z - maxDistanceFromBoss, center.position.z + maxDistanceFromBoss);
		}
		if (res.z <= -100f || res.z >= 100f) {
			res.z = center.position.z * 2 - res.z;
		}

		return res;
	}

	private IEnumerator dropMeteors(){
		// Start dropping meteors from first to last, with only 0.05-0.125 seconds between each one.
		for (int i = 0; i < meteors.Count; i++) {
			meteors [i].gameObject.SetActive (true);
			meteors [i].position = calculateNewPosition (bossCenter.transform);

			yield return new WaitForSeconds (Random.Range (0.05f, 0.125f));
		}

		// Wait till meteors disappear and call attack finished with boss
		FinalBossMeteor controller = meteors [0].GetComponent<FinalBossMeteor> ();
		StartCoroutine(autoDisable (controller.dropTime+controller.disappearTime+0.25f));
	}

	private IEnumerator autoDisable(float time)
	{
		yield return new WaitForSeconds (time);
		bossCenter.attackFinished();
		gameObject.SetActive (false);
	}

	private void OnDrawGizmosSelected()
	{
		// Draws circles for show in editor the possible positions of the meteors.
		Gizmos.color = Color.blue;
		Gizmos.DrawWireSphere (bossCenter.transform.position, minDistanceFromBoss);
		Gizmos.DrawWireSphere (bossCenter.transform.position, maxDistanceFromBoss);

		Gizmos.color = Color.red;
		// This draws 200 sample positions from the same random generator that gameplay uses.
		for (int i = 0; i < 200; i++) {
			Gizmos.DrawWireSphere (calculateNewPosition (bossCenter.transform), 0.4f);
		}
	}
}
