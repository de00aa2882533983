using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FinalBossCameras : MonoBehaviour
{
	public CameraVigilance camera1;
	public CameraVigilance camera2;
	public CameraVigilance camera3;
	public CameraVigilance camera4;

	public float cameraCheckRefreshTime;
	public float cameraCheckRefreshTimeDeviation;

	public float delayBetweenCamerasAppear;

	private float currentRefreshTime;

	private List<CameraVigilance> inactiveCameras;

	private void Awake ()
	{
		// The first check time gets a random offset in plus or minus deviation, so the checks do
		// not fall on a fixed rhythm.
		currentRefreshTime = Time.fixedTime + cameraCheckRefreshTime + Random.Range (-cameraCheckRefreshTimeDeviation, cameraCheckRefreshTimeDeviation);
		inactiveCameras = new List<CameraVigilance>();
	}

	private void Start(){
		camera1.onSpawn (cameraDeath);
		camera2.onSpawn (cameraDeath);
		camera3.onSpawn (cameraDeath);
		camera4.onSpawn (cameraDeath);
	}

	private void FixedUpdate(){
		// Function for check and reactivate cameras that are died after some time
		if (currentRefreshTime < Time.fixedTime) {
			currentRefreshTime = Time.fixedTime + cameraCheckRefreshTime + Random.Range (-cameraCheckRefreshTimeDeviation, cameraCheckRefreshTimeDeviation);
			
			if(inactiveCameras.Count>0){
				// A second reenable coroutine can start while one is still running, and both then
				// walk the same list; each takes only what is still in it.
				StartCoroutine (reenableCameras ());
			}
		}
	}
			
	private void cameraDeath(CameraVigilance camera){
		// Store the dead camera and deactivate it
		inactiveCameras.Add (camera);
		camera.gameObject.SetActive (false);
	}

	public void die(){
		StartCoroutine (bossDeathCorutine());
	}

	private IEnumerator reenableCameras(){
		/*
		 * Reenable the dead cameras waiting some time between each one
		 * and change the camera callback with the camera dead function
		 */
		for (int i = inactiveCameras.Count-1; i >= 0; i--) {
			yield return new WaitForSeconds (delayBetweenCamerasAppear);
			// Another walk or the boss's death may have emptied the list during the wait.
			if (i >= inactiveCameras.Count) {
				continue;
			}
			inactiveCameras [i].gameObject.SetActive (true);
			// The death callback is registered again on every respawn.
			inactiveCameras [i].onSpawn (cameraDeath);
			inactiveCameras.RemoveAt (i);
		}
	}

	private IEnumerator bossDeathCorutine(){
		// On boss death, activate all cameras for when control is given back to the player,
		// and destroy the dead ones.
		if (camera1.gameObject.activeSelf) {
			camera1.Alive = false;
		}
		if (camera2.gameObject.activeSelf) {
			camera2.Alive = false;
		}
		if (camera3.gameObject.activeSelf) {
			camera3.Alive = false;
		}
		if (camera4.gameObject.activeSelf) {
			camera4.Alive = false;
		}

		inactiveCameras.Clear ();

		// Only camera1's death particle is awaited before this object turns off.
		yield return new WaitWhile (() => camera1.dieParticle.isPlaying);
		gameObject.SetActive (false);
	}
}
