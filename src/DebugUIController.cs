using UnityEngine;
using UnityEngine.UI;

/**
* controlls the in-game debug tools like fps counter
* */
public class DebugUIController : MonoBehaviour {

	/// <summary>
	/// Each name matches a private handler method of the same name below.
	/// </summary>
	public static string generalDebugString = "penecillo";

	public Text activeBulletsText;
	private int activeBullets;

	//fps counter variables
	public Text fpsCounterText;
	private float auxFPSTimeCount;
	private int auxFPSCount;


	public Text activeEnemiesText;
	private int activeEnemies;


	//general information debug variables
	public Text generalDebugInfo;


	public Toggle toggleSpawnEnemys;
	private bool bSpawnEnemys;
	private float contSpawnEnemys;
	
	
	
	
	//auxiliar members
	private GameObject auxEnemy;
	private GameObject auxObject;
	private Vector3 auxVector;

	// Use this for initialization
	void Awake () 
	{
		auxVector = new Vector3();
		
		//set the notifications
		NotificationCenter.DefaultCenter.AddObserver(this, "IonCannonAmmoShooted");
		NotificationCenter.DefaultCenter.AddObserver(this, "IonCannonAmmoDestroyed");
		NotificationCenter.DefaultCenter.AddObserver(this, "EnemyCreated");
		NotificationCenter.DefaultCenter.AddObserver(this, "EnemyDestroyed");
	}
	
	// Update is called once per frame
	void Update () 
	{
		updateGeneralDebugInfo ();//update the general debug information

		countFPS ();//count the fps

		if (bSpawnEnemys) {
			spawnEnemys();
		}
	}

	//counts the frames and updates the fps info text every half second
	private void countFPS()
	{
		// Averages over the window, e.g. 31 frames in 0.51 s shows "FPS: 60", since the cast
		// truncates 60.78.
		if(auxFPSTimeCount > 0.5)//count the frames every half second passed
		{
			fpsCounterText.text = "FPS: "+((int)(auxFPSCount/auxFPSTimeCount));//update the text
			
			auxFPSCount = 0;//restart the frame counter
			auxFPSTimeCount = 0;//restart the time
		}
		else
		{
			auxFPSTimeCount += Time.deltaTime;//count the time
			auxFPSCount ++;//count the frames
		}
	}



	//spawn a enemy
	public void spawnEnemy()
	{
		// Random spot on the ground plane, x and z each in [-10, 10), y fixed at 0.
		auxVector.Set (Random.Range (-10f, 10f), 0, Random.Range (-10f, 10f));
		
		auxEnemy = PoolsController.getInstance().getFromPool(PoolableEnum.EnergyObject);
		auxEnemy.transform.position = auxVector;
		EnemyCreated ();
	}
	//spawn a couple of enemys periodically for test purposes
	private void spawnEnemys()
	{
		// contSpawnEnemys starts at 0, so the first enemy spawns as soon as spawning is on, then
		// at most one every 0.5 s of fixed time.
		if(contSpawnEnemys < Time.fixedTime)
		{
			contSpawnEnemys = Time.fixedTime+0.5f;
			spawnEnemy();
		}
	}
	public void spawnEnemysToggle(bool b)
	{
		bSpawnEnemys = b;
	}



	//update the general info text in the ui
	private void updateGeneralDebugInfo()
	{
		generalDebugInfo.text = generalDebugString;
	}

	private void IonCannonAmmoShooted()
	{
		// These counters move only through notifications and are never reset, so they show created
		// minus destroyed.
		activeBullets ++;
		activeBulletsText.text = "Balas Activas: "+activeBullets;
	}
	
	private void IonCannonAmmoDestroyed()
	{
		activeBullets --;
		activeBulletsText.text = "Balas Activas: "+activeBullets;
	}



	private void EnemyCreated()
	{
		activeEnemies ++;
		activeEnemiesText.text = "Enemigos: "+activeEnemies;
	}
	
	private void EnemyDestroyed()
	{
		activeEnemies --;
		activeEnemiesText.text = "Enemigos: "+activeEnemies;
	}

}
