/*
 * A multi-hit shield that also acts as a radar. While active, each FixedUpdate counts the
 * on-screen enemies of the current level's spawners and keeps one pooled dot per enemy, up to
 * maxEnemyDetections. Each dot is aimed from the player toward an enemy. The spawner list is
 * replaced whenever a LevelLoaded notification arrives. Hits spend life and shift the private
 * material from initColor toward endColor. At zero life the radar ring fades out and all dots
 * return to the pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RadarShield : Shield
{

	private int shieldMaxLife;
	private int shieldLife;
	private int[] shieldLifePerLevel;
	private int maxEnemyDetections = 60;

	public Material shieldMaterial;
	public Material mainShieldMaterial;
	private Material myMaterial;
	public ParticleSystem disappearFX;
	
	public Color initColor;
	public Color endColor;
	private Color actualColor;
	private Color nextColor;
	
	public SpriteRenderer radarRing;
	public Pool dotPool;
	public float dotDistance;
	
	private GameObject[] activeDots;

	private int lastAliveEnemies;
	private int aliveEnemies;
	private List<Spawner> spawners;
	private Vector3 dotDistanceVec;

	private int auxCounter;
	
	private SoundFXController fxController;

	public MeshRenderer shieldRenderer;
	
	public void setLife(int life)
	{
		shieldMaxLife = life;
		shieldLife = life;	
	}

	private void Awake()
	{
		shieldActive = true;
		myMaterial = new Material(shieldMaterial);
		// The renderer gets the shared main material plus a private copy, and only the copy's
		// colour changes per hit.
		shieldRenderer.materials = new []{mainShieldMaterial,myMaterial} ;
		disappearFX.startColor = endColor;
		
		activeDots = new GameObject[maxEnemyDetections];
		spawners = new List<Spawner>();
		
		// Dots sit dotDistance along their local x and one unit down; moveDots applies this offset
		// to each dot's first child.
		dotDistanceVec = new Vector3(dotDistance, -1, 0);
		
		fxController = GetComponent<SoundFXController>();
		
		shieldLifePerLevel = new int[] {5, 10, 15, 20, 25};
		
		// The LevelLoaded method below handles this notification and refreshes the spawner list.
		NotificationCenter.DefaultCenter.AddObserver(this, "LevelLoaded");
	}

	private void Start()
	{
		// The radar ring is shown only for a shield attached to a player.
		if (playerController != null)
		{
			StartCoroutine(setRadarVisible());
		}
	}

	void FixedUpdate ()
	{
		if (shieldActive)
		{
			calculateAliveEnemies();
			moveDots();
		}
	}

	public override bool useShield()
	{
		if (shieldActive)
		{
			shieldLife--;
			pushEnemies(myMaterial.color, true);
			if (shieldLife <= 0)
			{
				shieldActive = false;
				
				fxController.playClip("sitm_die");
				disappearFX.Play();
				
				StartCoroutine(setRadarInvisible());
			}
			else
			{
				fxController.playClip("sitm_hit");
			}
			
			changeColor();
			
			return true;
		}
		return false;
	}

	private void changeColor()
	{
		actualColor = myMaterial.color;
		
		if (shieldActive)
		{
			nextColor = Color.Lerp(endColor, initColor,
				(float) (shieldLife - 1) / (float) (shieldMaxLife - 1));
		}
		else
		{
			nextColor = new Color(actualColor.r, actualColor.g, actualColor.b, 0);
		}

		StartCoroutine("changeColorRoutine");
	}

	IEnumerator changeColorRoutine()
	{
		float auxTime = 0;
		
		while (myMaterial.color != nextColor)
		{
			auxTime += Time.deltaTime * 1f;
			myMaterial.SetColor("_Color",Color.Lerp(actualColor, nextColor, auxTime));
			yield return null;
		}

		if (!shieldActive)
		{
			myMaterial.SetFloat("_Strength", 0);
		}
	}
	
	protected override void setLevelParameters(int level)
	{
		if (level > 0 && level <= levelMax)
		{
			shieldMaxLife = shieldLifePerLevel[level-1];
			shieldLife = shieldMaxLife;
		}
	}

	public void setTransparentColor()
	{
		initColor = new Color(0,0,0,0);
		endColor = new Color(0, 0, 0, 0);
		myMaterial.SetColor("_Color",initColor);
	}
	
	// RADAR FUNCIONALITY -----------------------------------------

	private void moveDots()
	{
		auxCounter = 0;
		for (int i = 0; i < spawners.Count; i++)
		{
			for (int j = 0; j < spawners[i].OnScreenEnemys.Count; j++)
			{
				// Enemies past maxEnemyDetections get no dot, matching the cap in
				// calculateAliveEnemies that decides how many dots exist.
				if (auxCounter < maxEnemyDetections)
				{
					activeDots[auxCounter].transform.GetChild(0).localPosition = dotDistanceVec;
					// The dot turns to the yaw toward the enemy minus 90, which points its local x
					// offset at that enemy. For example, an enemy straight ahead on +z gives a yaw
					// of 0, a rotation of -90, and the offset then lies along +z.
					activeDots[auxCounter].transform.rotation =
						Quaternion.Euler(0,
							Quaternion.LookRotation(spawners[i].OnScreenEnemys[j].transform.position -
						                        IAGlobalController.getPlayerTransform().position).eulerAngles.y - 90, 0);
					auxCounter++;
				}
			}
		}
	}

	private void calculateAliveEnemies()
	{
		lastAliveEnemies = aliveEnemies;
		aliveEnemies = 0;
		for (int i = 0; i < spawners.Count; i++)
		{
			aliveEnemies += spawners[i].OnScreenEnemys.Count;
		}
		// The cap keeps every index inside activeDots.
		aliveEnemies = Mathf.Min(aliveEnemies, maxEnemyDetections);

		// Only the difference changes: going from 3 to 5 enemies takes dots 3 and 4 from the pool
		// and fades them in, while going from 5 to 2 returns dots 2, 3 and 4. Dots are not bound
		// to particular enemies; moveDots re-aims them by list position on every step.
		if (lastAliveEnemies < aliveEnemies)
		{
			for (int i = lastAliveEnemies; i < aliveEnemies; i++)
			{
				activeDots[i] = dotPool.getObjectFromPool(PoolableEnum.RadarShieldDot);
				activeDots[i].GetComponent<RadarShieldDot>().enableDot();
			}
		} else if (lastAliveEnemies > aliveEnemies)
		{
			for (int i = aliveEnemies; i < lastAliveEnemies; i++)
			{
				dotPool.putGameObjectIntoPool(activeDots[i].GetComponent<Poolable>());
				activeDots[i] = null;
			}
		}
	}

	IEnumerator setRadarVisible()
	{
		Color auxColor = radarRing.color;
		auxColor.a = 0;
		radarRing.color = auxColor;
		radarRing.gameObject.SetActive(true);
		
		// The ring waits 1.5 seconds, then fades its alpha from 0 to 72/255 over about one second.
		yield return new WaitForSeconds(1.5f);
		
		float timer = 0;
		
		while (timer < 1)
		{
			auxColor.a = Mathf.Lerp(0, 72f/255f, timer);
			radarRing.color = auxColor;
			timer += Time.deltaTime;
			yield return null;
		}
	}

	IEnumerator setRadarInvisible()
	{
		Color auxColorRing = radarRing.color;
		
		yield return new WaitForSeconds(0.5f);
		
		float timer = 0;
		
		// The dots are returned after the 0.5 second delay; FixedUpdate has already stopped moving
		// them because shieldActive is false.
		for (int i = 0; i < activeDots.Length; i++)
		{
			if (activeDots[i] != null)
			{
				dotPool.putGameObjectIntoPool(activeDots[i].GetComponent<Poolable>());
				activeDots[i] = null;
			}
		}
		
		while (timer < 1)
		{
			auxColorRing.a = Mathf.Lerp(72f/255f, 0, timer);
			radarRing.color = auxColorRing;
			timer += Time.deltaTime;
			yield return null;
		}
	}
	
	// NOTIFICATIONS ---------------------------------------------
	private void LevelLoaded(NotificationCenter.Notification notification)
	{
		// The sender must be a Level; its spawners replace the previous list.
		Level level = (Level) notification.sender;
		
		spawners.Clear();
		spawners.AddRange(level.Spawners);
	}
}
