/*
 * Abstract base for player shields. initComponents must run before pushEnemies: it stores the
 * player, adds a disabled, zero-radius SphereCollider and hides the light ring. pushEnemies tints
 * the ring and starts a coroutine that grows the collider to 6 units over about 0.2 seconds,
 * optionally scaling and fading the ring along with it, and then disables both.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class Shield : MonoBehaviour
{
	protected PlayerController playerController;
	protected bool shieldActive;
	public int levelMax;
	protected int levelNow;
	public SpriteRenderer lighRing;
	private Vector3 auxVectorLightRing;
	private SphereCollider pushEnemiesCollider;
	private float radiusPushEnemies = 6f;
	private float durationPushEnemies = 0.2f;

	public abstract bool useShield();

	protected abstract void setLevelParameters(int level);

	public virtual void initComponents(PlayerController player)
	{
		playerController = player;
		pushEnemiesCollider = gameObject.AddComponent<SphereCollider>();
		pushEnemiesCollider.radius = 0;
		pushEnemiesCollider.enabled = false;
		lighRing.gameObject.SetActive(false);
		auxVectorLightRing = new Vector3();
	}

	public virtual void setLevel(int level)
	{
		levelNow = level;
		setLevelParameters(level);
	}

	protected void pushEnemies(Color lightRingColor, bool visualEffect)
	{
		lighRing.color = new Color(lightRingColor.r, lightRingColor.g, lightRingColor.b, 1);
		StartCoroutine(pushEnemiesRoutine(visualEffect));
	}

	IEnumerator pushEnemiesRoutine(bool visualEffect)
	{
		float timeCounter = 0;
		pushEnemiesCollider.enabled = true;

		if (visualEffect)
		{
			lighRing.gameObject.SetActive(true);
			auxVectorLightRing.Set(0, 0, 0);
			lighRing.gameObject.transform.localScale = auxVectorLightRing;
		}

		while (pushEnemiesCollider.radius < radiusPushEnemies)
		{
			// timeCounter grows by deltaTime/0.2, so at 0.1 seconds the radius is 3 and the ring
			// scale is 6. The loop ends once Lerp clamps the radius at 6.
			pushEnemiesCollider.radius = Mathf.Lerp(0, radiusPushEnemies, timeCounter);
			if (visualEffect)
			{
				auxVectorLightRing.Set(pushEnemiesCollider.radius, pushEnemiesCollider.radius, pushEnemiesCollider.radius);
				lighRing.gameObject.transform.localScale = auxVectorLightRing * 2;
				lighRing.color = new Color(lighRing.color.r, lighRing.color.g, lighRing.color.b, Mathf.Lerp(1, 0.1f, timeCounter));
			}
			timeCounter += Time.deltaTime * (1 / durationPushEnemies);
			yield return null;
		}

		pushEnemiesCollider.radius = 0;
		pushEnemiesCollider.enabled = false;
		lighRing.gameObject.SetActive(false);
	}
}
