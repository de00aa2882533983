/*
 * Tracker enemy whose material cutoff moves between 0.35 when shown and 0.85 when hidden. Each AI
 * tick it runs the base tracker logic and fades a radar overlay in or out. Unless
 * makeInvisibleExternal imposes invisibility, it then picks a visibility target from the target's
 * distance and movement, and finally steps the cutoff toward that target. Hits play a damage
 * blend-shape animation on the center mesh and briefly set the cutoff to 0.65. On death it shows a
 * one-second particle effect if on screen, then returns to the pool.
 */
using UnityEngine;
using System.Collections;

public class StealthTrackerController : EnemyTrakerController, InvisibilableEnemyInterface
{
	private SoundFXController fxController;
	private Collider collider;

	public ParticleSystem psDeathEffect;

	private SkinnedMeshRenderer centerMeshRenderer;

	public float closeRange = 3.0f;
	private float closeRangeSqr;
	private bool visible;
	private bool externalInvisibility;
	public float changeVisibilityTime = 1.0f;
	/// <summary>
	/// Holds the current cutoff, which resetStats sets back to the hidden value 0.85.
	/// </summary>
	private float visibility = 0.85f;
	private float currentAlpha;
	private Material mat;
	private float alphaOnRadar = 0.5f;

	private float auxTimer2;

	protected override void initStats()
	{
		fxController = GetComponent<SoundFXController>();
		collider = GetComponent<Collider>();
		// The center mesh is the second child of the first child and gets the same material copy
		// as the main mesh, so cutoff and alpha changes apply to both.
		centerMeshRenderer =  gameObject.transform.GetChild(0).GetChild(1).GetComponent<SkinnedMeshRenderer>();

		base.initStats();

		mat = new Material(GetComponentInChildren<SkinnedMeshRenderer>().material);
		GetComponentInChildren<SkinnedMeshRenderer>().material = mat;
		centerMeshRenderer.material = mat;
	}

	protected override void resetStats()
	{
		base.resetStats();

		alive = true;

		damageOnCollision = true;

		collider.enabled = true;


		skinedMeshRenderer.enabled = true;
		centerMeshRenderer.enabled = true;
		visibility = 0.85f;
		mat.SetFloat("_Cutoff", visibility);
		mat.SetFloat("_Alpha", 0.0f);
		currentAlpha = 0.0f;

		psDeathEffect.Stop(true);

		closeRangeSqr = closeRange * closeRange;

		externalInvisibility = false;
    }

	#region OVERRIDE_METHODS //------------------------
	protected override void calculateIA()
	{
		base.calculateIA();

		checkRadarActive();
		if(!externalInvisibility)
		{
			if(IAGlobalController.targetTransform != null)
			{
				// Within closeRange of a living target the enemy shows itself; otherwise it hides
				// while the target moves and shows while it stands still. With no target it stays
				// visible.
				if(IAGlobalController.getPlayerController().Alive && Vector3.SqrMagnitude(IAGlobalController.targetTransform.position - transform.position) <= closeRangeSqr)
				{
					setVisible(true);
				}else if(IAGlobalController.getPlayerController().IsMoving)
				{
					setVisible(false);
				}else
				{
					setVisible(true);
				}
			}
			else
			{
				setVisible(true);
			}
		}

		// This runs even under external invisibility, so the cutoff keeps easing toward the hidden
		// value.
		changeVisibility();
	}

	protected override void die() //Llamada cuando el enemigo muere. Inactiva objetos necesarios, pone el estado de alive a false, etc.
	{
		if(alive)
		{
			base.die();
			fxController.playClip("stealthTracker_death");
			collider.enabled = false;

			//Si el enemigo esta visible ponemos el psDeathEffect
			if(GetComponentInChildren<Renderer>().isVisible)
			{
				skinedMeshRenderer.enabled = false;
				centerMeshRenderer.enabled = false;
				StartCoroutine(dieCoroutine());
			}
			else
				dieAnimationEnded();
		}
	} 

	protected override void doDamage(AmmoController ammoInfo) //Llamada cuando el enemigo recibe un ataque. Actualiza la vida del enemigo, timer de invencibilidad y comprueba si realiza algun efecto secundario del ataque recibido
	{
		base.doDamage(ammoInfo);

		if(alive && ammoInfo.getTotalDamage() > 0)
		{
			// While the invincibility timer lies in the future, the earlier damage animation is
			// stopped before a new one starts. Starting is skipped on an inactive object, where
			// Unity cannot run coroutines. Both calls use the string name, so StopCoroutine can
			// find the coroutine.
			if(invencibilityTimer>Time.time)
				StopCoroutine("centerDamageAnimationCoroutine");

			if(gameObject.activeSelf)
				StartCoroutine("centerDamageAnimationCoroutine", invencibilityTime);
		}

		if(ammoInfo.getTotalDamage()>0)
		{
			if(life > 0)
				fxController.playClip("enemyHit1", Random.Range(0.8f, 1.1f));
		}
	}

	protected override void doDamageExplosion(ExplosionController explosion) //Llamada cuando el enemigo recibe un ataque. Actualiza la vida del enemigo, timer de invencibilidad y comprueba si realiza algun efecto secundario del ataque recibido
	{
		base.doDamageExplosion(explosion);

		if(alive)
		{
			if(invencibilityTimer>Time.time)
				StopCoroutine("centerDamageAnimationCoroutine");

			if(gameObject.activeSelf)
				StartCoroutine("centerDamageAnimationCoroutine", invencibilityTime);
		}

		if(explosion.damage>0)
		{
			if(life > 0)
				fxController.playClip("enemyHit1", Random.Range(0.8f, 1.1f));
		}
	}
	#endregion //--------------------------------------

	private void setVisible(bool newVisible)
	{
		visible = newVisible;
	}

	private void changeVisibility()
	{
		// External invisibility blocks this branch, and makeInvisibleExternal also clears visible,
		// so the second branch fades the enemy out.
		if(visible && !externalInvisibility && visibility != 0.35f)
		{
			// The cutoff moves by deltaTime/changeVisibilityTime per tick and is clamped at the
			// end: with changeVisibilityTime 1, going from 0.85 to 0.35 takes half a second.
			if(visibility>0.35f)
			{
				mat.SetFloat("_Cutoff", visibility);
				visibility -= Time.deltaTime/changeVisibilityTime;
			}else
			{
				visibility = 0.35f;
				mat.SetFloat("_Cutoff", visibility);
			}

		}else if(!visible && visibility != 0.85f)
		{
			if(visibility<0.85f)
			{
				mat.SetFloat("_Cutoff", visibility);
				visibility += Time.deltaTime/changeVisibilityTime;
			}else
			{
				visibility = 0.85f;
				mat.SetFloat("_Cutoff", visibility);
			}
		}
	}

	private void checkRadarActive()
	{
		// The overlay alpha moves at 2 per second and caps at 0.5, so it fully appears in a
		// quarter second; the collider is not touched here.
		if(IAGlobalController.isRadarActive() && currentAlpha < alphaOnRadar)
		{
			currentAlpha += Time.deltaTime/0.5f;
			if(currentAlpha>alphaOnRadar) currentAlpha = alphaOnRadar;

			mat.SetFloat("_Alpha", currentAlpha);
		}
		else if(!IAGlobalController.isRadarActive() && currentAlpha > 0.0f)
		{
			currentAlpha -= Time.deltaTime/0.5f;
			if(currentAlpha<0.0f) currentAlpha = 0.0f;

			mat.SetFloat("_Alpha", currentAlpha);
		}
	}



	#region CORRUTINAS //------------------------

	private IEnumerator centerDamageAnimationCoroutine(float recoverTime)
	{
		auxTimer2 = 0.0f;
		// The blend shape is set to full, then lowered each frame by 100/recoverTime per second,
		// measured from the main mesh's weight at the same index.
		centerMeshRenderer.SetBlendShapeWeight(blendShapeDamageIndex, 100);

		if(!externalInvisibility)
		{
			visibility = 0.65f;
			mat.SetFloat("_Cutoff", visibility);
		}

		while(auxTimer2 < recoverTime)
		{
			auxTimer2 += Time.deltaTime;
			centerMeshRenderer.SetBlendShapeWeight(blendShapeDamageIndex, skinedMeshRenderer.GetBlendShapeWeight(blendShapeDamageIndex)-(100/recoverTime)*Time.deltaTime);

			yield return null;
		}

		if(alive)
			centerMeshRenderer.SetBlendShapeWeight(blendShapeDamageIndex, 0);
	}

	private IEnumerator dieCoroutine()
	{
		psDeathEffect.Play(true);
		yield return new WaitForSeconds(1.0f);

		psDeathEffect.Stop(true);
		dieAnimationEnded();
	}

	#endregion //--------------------------------------

    public void dieAnimationEnded()
    {
		PoolsController.getInstance().putIntoPool(GetComponent<Poolable>());
    }

	public void makeInvisibleExternal(bool invisibleState)
	{
		// While true, calculateIA leaves visibility alone and damage flashes skip the cutoff
		// change; false lets the next tick choose visibility again.
		externalInvisibility = invisibleState;
		if(invisibleState)
		{
			setVisible(false);
		}
	}
}
