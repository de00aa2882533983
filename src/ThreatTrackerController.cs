using UnityEngine;

/// <summary>
/// Basic tracker that deals contact damage. On death it plays particles and a "die" animation when
/// on screen, or returns to the pool at once when not.
/// </summary>
public class ThreatTrackerController : EnemyTrakerController
{
	private Animator animator;
	private SoundFXController fxController;
	private Collider collider;

	public ParticleSystem psDeathEffect;

	protected override void initStats()
	{
		animator = GetComponent<Animator>();
		fxController = GetComponent<SoundFXController>();
		collider = GetComponent<Collider>();

		base.initStats();
	}

	protected override void resetStats()
	{
		base.resetStats();

		alive = true;

		damageOnCollision = true;

		collider.enabled = true;

		skinedMeshRenderer.enabled = true;

		psDeathEffect.Stop();
	}

	#region OVERRIDE_METHODS //------------------------

	protected override void die() //Llamada cuando el enemigo muere. Inactiva objetos necesarios, pone el estado de alive a false, etc.
	{
		if(alive)
		{
			base.die();
			fxController.playClip("threatTracker_death");
			collider.enabled = false;

			//Si el enemigo esta visible ponemos el psDeathEffect
			if(GetComponentInChildren<Renderer>().isVisible)
			{
				skinedMeshRenderer.enabled = false;
				psDeathEffect.Play();
				// On this path nothing here returns it to the pool; dieAnimationEnded must be
				// called once the "die" animation ends.
				animator.SetTrigger("die");
			}
			else
				dieAnimationEnded();
		}
	} 

	protected override void doDamage(AmmoController ammoInfo) //Llamada cuando el enemigo recibe un ataque. Actualiza la vida del enemigo, timer de invencibilidad y comprueba si realiza algun efecto secundario del ataque recibido
	{
		base.doDamage(ammoInfo);

		if(ammoInfo.getTotalDamage()>0)
		{
			if(life > 0)
				fxController.playClip("enemyHit1", Random.Range(0.8f, 1.1f));
		}
	}

	protected override void doDamageExplosion(ExplosionController explosion) //Llamada cuando el enemigo recibe un ataque. Actualiza la vida del enemigo, timer de invencibilidad y comprueba si realiza algun efecto secundario del ataque recibido
	{
		base.doDamageExplosion(explosion);

		if(explosion.damage>0)
		{
			if(life > 0)
				fxController.playClip("enemyHit1", Random.Range(0.8f, 1.1f));
		}
	}
	#endregion //--------------------------------------

    public void dieAnimationEnded()
    {
		PoolsController.getInstance().putIntoPool(GetComponent<Poolable>());
    }
}
