using UnityEngine;
using System.Collections;

public class FinalBossAttackMortalChase : MonoBehaviour
{
	public float initialWaitTime;
	public float chaseTime;
	public float speed;
	public float distanceFromBoss;

	public FinalBossCenter bossCenter;

	public ParticleSystem chaseParticle;

	public Collider chaseCollider;
	public Rigidbody chaseBody;
	public Transform centerExteriorBoss;

	private bool appeared;
	private float actualChaseTime;

	private void OnEnable ()
	{
		appeared = false;
		actualChaseTime = 0f;
		chaseCollider.enabled = false;
		// The start position is the boss forward direction scaled by the distance, with no boss
		// position added, so it is relative to the world origin.
		transform.position = centerExteriorBoss.forward * distanceFromBoss;
		StartCoroutine (appearCorutine ());
	}

	private void FixedUpdate(){
		if (appeared) {
			actualChaseTime += Time.fixedDeltaTime;
			// A chase that has timed out keeps starting disappear coroutines on each step until
			// appeared is cleared, which happens on the coroutine's first run.
			if(actualChaseTime > chaseTime){
				StartCoroutine (disappearCorutine ());
			}else if(IAGlobalController.targetTransform != null){
				// The chase speed stays constant. Only the direction toward the target is
				// recomputed on each physics step.
				chaseBody.velocity = (IAGlobalController.targetTransform.position - transform.position).normalized * speed;
			}
		}
	} 

	private void OnTriggerEnter(Collider other){
		// If player touches the mortal chase, the boss ends the attack
		if (other.gameObject.CompareTag ("Player")) {
			StartCoroutine (disappearCorutine ());
		}
	}

	// Particles wait and after that, launch the mortal chase.
	private IEnumerator appearCorutine(){
		chaseParticle.Play ();
		yield return new WaitForSeconds (initialWaitTime);
		appeared = true;
		chaseCollider.enabled = true;
	}

	// Stop collider and movement and end particles to hide this game object and call attack finished to the boss.
	private IEnumerator disappearCorutine(){
		appeared = false;
		chaseCollider.enabled = false;
		chaseBody.velocity = Vector3.zero;
		chaseParticle.Stop ();
		yield return new WaitWhile (() => chaseParticle.isPlaying);
		bossCenter.attackFinished();
		gameObject.SetActive (false);
	}
}
