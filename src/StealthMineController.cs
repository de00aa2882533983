/*
 * Hidden mine enemy that stays frozen with a partly cut-away material until the target comes
 * within activationRange. It then reveals itself, spins up and flashes red for explosionTimer
 * seconds, and spawns a pooled explosion at its position if still alive. While the radar is active
 * it fades in a translucent overlay and enables its collider. It despawns without dying if it
 * stays off screen too long, and killing, exploding and despawning all end in dieAnimationEnded,
 * which pools the object.
 */
using UnityEngine;
using System.Collections;

public class StealthMineController : EnemyTrakerController
{
	private SoundFXController fxController;
	private Collider collider;
	private Animator animator;

	public ParticleSystem psDeathEffect;

	public float activationRange = 3.0f;
	public bool isActivated;
	/// <summary>
	/// Holds the square of activationRange, computed in resetStats so the proximity test compares
	/// squared lengths without a square root.
	/// </summary>
	private float activationRangeSqr;

	public float explosionTimer = 3.0f;
	public int explosionDamage = 6;
	public float explosionRange = 3.0f;
	public float explosionDuration = 0.2f;
	public ExplosionController.ExplosionDamageType explosionType;
	private float changeColorTime = 1.0f;
	private float explodeRotationSpeed = 8.0f;
	public Color explosionRingColor;

	public float changeVisibilityTime = 1.0f;
	private Color idleColor;
	private Color explodeColorBright;
	private Color explodeColorDark;
	private float startVisibility = 0.64f;
	private float visibility;
	private float currentAlpha;
	private Material mat;
	private Material psGreenMat;
	private Material psPurpleMat;
	private float alphaOnRadar = 0.4f;
	public float maxTimeOutScreen = 3.0f;
	private float currentTimeOutScreen;

	private FXClipController fxClipController;

	private float auxTimerExplode;
	private float auxTimerPingPong;

	protected override void initStats()
	{
		fxController = GetComponent<SoundFXController>();
		fxClipController = GetComponent<FXClipController>();
		collider = GetComponent<Collider>();
		animator = GetComponent<Animator>();

		idleColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		explodeColorBright = new Color(1.0f, 0.0f, 0.0f, 1.0f);
		explodeColorDark = new Color(0.353f, 0.0f, 0.0f, 1.0f);

		base.initStats();

		// The renderer gets a new copy of its material, so SetFloat and SetColor calls made
		// through mat change only this mine.
		mat = new Material(GetComponentInChildren<SkinnedMeshRenderer>().material);
		GetComponentInChildren<SkinnedMeshRenderer>().material = mat;

		// Particle children 0 and 1 share the root's purple copy and children 2 to 4 share a green
		// copy, so dieCoroutine can tint each group with one call.
		psPurpleMat = new Material(psDeathEffect.GetComponent<ParticleSystemRenderer>().material);
		psDeathEffect.GetComponent<ParticleSystemRenderer>().material = psPurpleMat;
		psDeathEffect.transform.GetChild(0).GetComponent<ParticleSystemRenderer>().material = psPurpleMat;
		psDeathEffect.transform.GetChild(1).GetComponent<ParticleSystemRenderer>().material = psPurpleMat;

		psGreenMat = new Material(psDeathEffect.transform.GetChild(2).GetComponent<ParticleSystemRenderer>().material);
		psDeathEffect.transform.GetChild(2).GetComponent<ParticleSystemRenderer>().material = psGreenMat;
		psDeathEffect.transform.GetChild(3).GetComponent<ParticleSystemRenderer>().material = psGreenMat;
		psDeathEffect.transform.GetChild(4).GetComponent<ParticleSystemRenderer>().material = psGreenMat;
	}

	protected override void resetStats()
	{
		base.resetStats();

		alive = true;

		damageOnCollision = false;

		// The collider starts off on every reuse; only the radar or explode turn it back on.
		collider.enabled = false;

		skinedMeshRenderer.enabled = true;
		// The mine starts cut away at 0.64 with no radar overlay, and setVisible later lowers the
		// cutoff to 0.35.
		mat.SetFloat("_Cutoff", startVisibility);
		mat.SetColor("_Color", idleColor);
		mat.SetFloat("_Alpha", 0.0f);
		currentAlpha = 0.0f;
		currentTimeOutScreen = 0.0f;
		animator.speed = 1.0f;

		psDeathEffect.Stop(true);

		isActivated = false;
		activationRangeSqr = activationRange * activationRange;

		rigidBody.constraints = RigidbodyConstraints.FreezeAll;
    }

	#region OVERRIDE_METHODS //------------------------
	protected override void calculateIA()
	{
		checkRadarActive();
		// Once activated, the despawn timer and proximity check stop and the explode coroutine
		// takes over.
		if(!isActivated)
		{
			checkDespawnTime();

			if(IAGlobalController.targetTransform != null)
			{
				checkDistanceFromPlayer();
			}
		}
	}
		
	protected override void die() //Llamada cuando el enemigo muere. Inactiva objetos necesarios, pone el estado de alive a false, etc.
	{
		if(alive)
		{
			// Only rotation and height stay frozen, so during death the body can move along X and
			// Z.
			rigidBody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionY;
			base.die();
			fxController.playClip("stealthMine_death");

			collider.enabled = false;

			//Si la mina está visible ponemos el psDeathEffect
			if(GetComponentInChildren<Renderer>().isVisible)
			{
				// On screen the mesh is hidden and particles play for a second before the object
				// is pooled; off screen it is pooled at once.
				skinedMeshRenderer.enabled = false;
				StartCoroutine(dieCoroutine());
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
			// The hit sound, pitched randomly between 0.8 and 1.1, plays only if the hit left some
			// life.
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

	private IEnumerator setVisible()
	{
		float timer = 0.0f;
		visibility = startVisibility;

		while(visibility > 0.35f)
		{
			// The previous value is written before the next one is interpolated, and the lines
			// after the loop set exactly 0.35. With changeVisibilityTime 1, the cutoff falls from
			// 0.64 to 0.35 in about a second.
			mat.SetFloat("_Cutoff", visibility);

			visibility = Mathf.Lerp(startVisibility, 0.35f, timer/changeVisibilityTime);

			timer += Time.deltaTime;
			yield return null;
		}

		visibility = 0.35f;
		mat.SetFloat("_Cutoff", visibility);
	}

	private void checkDespawnTime()
	{
		if(GetComponentInChildren<Renderer>().isVisible)
		{
			// Any frame on screen resets the count, so only maxTimeOutScreen seconds of unbroken
			// absence despawn the mine.
			currentTimeOutScreen = 0;
		}else
		{
			currentTimeOutScreen += Time.deltaTime;
			if(currentTimeOutScreen >= maxTimeOutScreen)
			{
				// ignoreDeath is set before EnemyDestroyed is posted. The Loot children then go
				// back to the pool from the last index down to 0, before the mine itself is
				// pooled.
				ignoreDeath = true;
				NotificationCenter.DefaultCenter.PostNotification(this,"EnemyDestroyed");

				Transform loot = transform.FindChild("Loot");
				int numLootChildren = loot.childCount;
				while(numLootChildren>0)
				{
					PoolsController.getInstance().putIntoPool(loot.GetChild(numLootChildren-1).gameObject.GetComponent<Poolable>());
					numLootChildren--;
				}

				dieAnimationEnded();
			}
		}
	}

	private void checkDistanceFromPlayer()
	{

		// With activationRange 3, the mine triggers once the squared distance is at most 9, that
		// is, within 3 units.
		if(Vector3.SqrMagnitude(IAGlobalController.targetTransform.position - transform.position) <= activationRangeSqr)
		{
			// The flag is set before the coroutine starts so calculateIA stops this check and
			// explode runs only once.
			isActivated = true;
			StartCoroutine(explode());
		}
	}

	private IEnumerator explode()
	{
		collider.enabled = true;
		StartCoroutine(setVisible());
		auxTimerExplode = 0.0f;
		auxTimerPingPong = 0.0f;

		fxClipController.playClip (0);

		while(auxTimerExplode < explosionTimer)
		{
			auxTimerExplode += Time.deltaTime;
			// For the first changeColorTime second, the color moves from white to bright red and
			// the animator speed from 1 to 8; after that it flickers between bright and dark red.
			if(auxTimerExplode/changeColorTime < 1.0f)
			{
				mat.SetColor("_Color",Color.Lerp(idleColor, explodeColorBright, auxTimerExplode/changeColorTime));
				animator.speed = Mathf.Lerp(1, explodeRotationSpeed, auxTimerExplode/changeColorTime);
			}
			else
			{
				// PingPong of four times the elapsed time rises from 0 to 1 in 0.25 s and falls
				// back in 0.25 s, so each flicker lasts half a second.
				mat.SetColor("_Color",Color.Lerp(explodeColorBright, explodeColorDark, Mathf.PingPong(auxTimerPingPong*4, 1.0f)));
				auxTimerPingPong += Time.deltaTime;
			}

			yield return null;
		}

		// If the mine was killed during the fuse, die has already done the cleanup and no
		// explosion spawns.
		if(alive)
		{
			// The pooled explosion gets this mine's damage, range, duration, ring color and target
			// type; with the defaults it grows to range 3 in 0.2 s.
			ExplosionController explosionController = PoolsController.instance.getFromPool(PoolableEnum.Explosion).GetComponent<ExplosionController>();
			explosionController.createExplosion(transform.position, explosionDamage, explosionRange, explosionDuration, explosionRingColor, explosionType);

			ignoreDeath = true;
			NotificationCenter.DefaultCenter.PostNotification(this,"EnemyDestroyed");

			Transform loot = transform.FindChild("Loot");
			for(int numLootChildren = loot.childCount;numLootChildren>0;numLootChildren--)
			{
				PoolsController.getInstance().putIntoPool(loot.GetChild(numLootChildren-1).gameObject.GetComponent<Poolable>());
			}

			fxController.playClip("stealthMine_explosion");
			collider.enabled = false;

			skinedMeshRenderer.enabled = false;

			StartCoroutine(dieCoroutine());
		}

		yield return null;
	}
		
	private void checkRadarActive()
	{
		// With the radar on, the overlay alpha rises at 2 per second to 0.4, taking about 0.2 s,
		// and the collider is enabled so the mine can be hit.
		if(IAGlobalController.isRadarActive() && currentAlpha < alphaOnRadar)
		{
			currentAlpha += Time.deltaTime/0.5f;
			if(currentAlpha>alphaOnRadar) currentAlpha = alphaOnRadar;

			if(!collider.enabled) {
				collider.enabled = true;
			}
			mat.SetFloat("_Alpha", currentAlpha);
		}
		else if(!IAGlobalController.isRadarActive() && currentAlpha > 0.0f)
		{
			currentAlpha -= Time.deltaTime/0.5f;
			if(currentAlpha<0.0f) currentAlpha = 0.0f;

			// When the radar is off, the collider is disabled again only if the mine has not
			// armed, so an armed mine stays hittable.
			if(collider.enabled && !isActivated) {
				collider.enabled = false;
			}

			mat.SetFloat("_Alpha", currentAlpha);
		}
	}

	private IEnumerator dieCoroutine()
	{
		fxClipController.stopClip(0);
		// The death particles are tinted by the mine's current color, so a mine killed mid-fuse
		// bursts in red tones and an idle one in its plain particle colors.
		psPurpleMat.SetColor("_EmisColor", psDeathEffect.startColor * mat.GetColor("_Color"));
		psGreenMat.SetColor("_EmisColor", psDeathEffect.transform.GetChild(2).GetComponent<ParticleSystem>().startColor * mat.GetColor("_Color"));
		psDeathEffect.Play(true);
		yield return new WaitForSeconds(1.0f);

		psDeathEffect.Stop(true);
		dieAnimationEnded();
	}

    public void dieAnimationEnded()
    {
		// This is the shared end of death, despawn and explosion, and it hands the object back to
		// the pool.
		PoolsController.getInstance().putIntoPool(GetComponent<Poolable>());
    }
    

}
