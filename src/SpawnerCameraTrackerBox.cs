using UnityEngine;

public class SpawnerCameraTrackerBox : MonoBehaviour
{
	public int maxEnemysAliveSimultaneous;
	public float delayBetweenSpawns;
	public float delayBetweenSpawnsDeviation;
	public Pool boxesPool;
	public float minSpawnDistance;
	public float maxSpawnDistance;
	public float playerActiveDistance;
	public Transform center;

	/// <summary>
	/// Enabled starts false in Awake, so spawning waits for external code to set it.
	/// </summary>
	public bool Enabled{ get; set;}

	private int curentBoxesAlive;
	private float sqrPlayerActiveDistance;
	private float nextSpawn;

	private void Awake ()
	{
		sqrPlayerActiveDistance = playerActiveDistance * playerActiveDistance;
		nextSpawn = 0;
		curentBoxesAlive = 0;
		Enabled = false;
	}
		
	private void FixedUpdate ()
	{
		if (Enabled) {
			// Spawn boxes around the center on every nextSpawn time (sapwn time with random offset) while the player is near
			if ((IAGlobalController.getPlayerTransform ().position - center.position).sqrMagnitude < sqrPlayerActiveDistance
				&& nextSpawn < Time.fixedTime) {
				// The timer restarts even when the box cap blocks a spawn, so spawns stay spaced
				// at least one delay apart.
				nextSpawn = Time.fixedTime + delayBetweenSpawns + Random.Range (-delayBetweenSpawnsDeviation, delayBetweenSpawnsDeviation);
				// If the alive boxes are less than the max alive, spawn a new box around the center.
				if (curentBoxesAlive < maxEnemysAliveSimultaneous) {
					CameraTrackerSpawnerBox newBox = boxesPool.getObjectFromPool (PoolableEnum.CameraBoxSpawner).GetComponent<CameraTrackerSpawnerBox> ();
					newBox.PoolToReturn = boxesPool;
					newBox.transform.position = calculateNewPosition (center);
					// The death callback keeps the alive count correct. Each box must invoke it
					// exactly once when it dies.
					newBox.Callback = boxDeath;
					newBox.onSpawn ();
					curentBoxesAlive++;
				}
			}
		}
	}

	private void boxDeath ()
	{
		curentBoxesAlive--;
	}

	// Get a random position in the circle defined by the min and max distances around the target.
	protected Vector3 calculateNewPosition (Transform target)
	{
		Vector3 res = new Vector3 ();

		res.x = Random.Range (target.position.x - maxSpawnDistance, target.position.x + maxSpawnDistance);
		// Coordinates beyond -100..100 are mirrored across the target. For example, a target at x
		// -95 with a pick of -102 gives -88.
		if (res.x <= -100f || res.x >= 100f) {
			res.x = target.position.x * 2 - res.x;
		}

		// This code is for don't spawn boxes inside the min distance around the target.
		if (Mathf.Abs (res.x - target.position.x) < minSpawnDistance) {
			if (Random.value > 0.5f) {
				res.z = Random.Range (target.position.z + Mathf.Sqrt (Mathf.Pow (minSpawnDistance, 2) - Mathf.Pow (Mathf.Abs (res.x) - Mathf.Abs (target.position.x), 2)), target.position.z + maxSpawnDistance);
			} else {
				res.z = Random.Range (target.position.z - Mathf.Sqrt (Mathf.Pow (minSpawnDistance, 2) - Mathf.Pow (Mathf.Abs (res.x) - Mathf.Abs (target.position.x), 2)), target.position.z - maxSpawnDistance);
			}
		} else {
			res.z = Random.Range (target.position.z - maxSpawnDistance, target.position.z + maxSpawnDistance);
		}
		if (res.z <= -100f || res.z >= 100f) {
			res.z = target.position.z * 2 - res.z;
		}
		return res;
	}

	private void OnDrawGizmosSelected ()
	{
		// Draws circles for show in editor the possible positions of the boxes.
		Gizmos.color = Color.blue;
		Gizmos.DrawWireSphere (center.position, minSpawnDistance);
		Gizmos.DrawWireSphere (center.position, maxSpawnDistance);

		Gizmos.color = Color.green;
		Gizmos.DrawWireSphere (center.position, playerActiveDistance);


		Gizmos.color = Color.red;
		// This draws 80 sample spawn positions in the editor.
		for (int i = 0; i < 80; i++) {
			Gizmos.DrawWireSphere (calculateNewPosition (center), 0.4f);
		}
	}
}
