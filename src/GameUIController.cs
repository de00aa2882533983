using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/**
* controlls the gameplay UI
*/
public class GameUIController : MonoBehaviour 
{
	//money counter variables
	public Text moneyText;
	private Shadow[] moneyCounterShadows;

	private Vector2 auxVec2;
	/// <summary>
	/// Starts at -1 so the first FixedUpdate always differs from the real total and draws it.
	/// </summary>
	private int money = -1;
	private bool isMoneyCounterAnimating = false ;
	private float moneyCounterAnimTime = 0;
	private float moneyCounterAnimMaxTime = 0.3f;

	//temporal money counter variables
	public Text temporalMoneyText;

	private bool isTemporalMoneyCounterActive = false;
	private int recentMoneyTaken;

	private float temporalCounterVanishTime;
	private float temporalCounterDuration = 3f;

	//stage level variables
	public Text levelText;
	private int level = 1;

	private Color auxColor;
	private float auxAnimationCounter;

	//change level text
	public ChangeStageTextController changeStageText;

	/// <summary>
	/// The first difference is the initial load from -1, not a pickup, so activateTemporalCounter
	/// ignores it.
	/// </summary>
	private bool isFirstTime = true;

	//warning animation on stage clear
	public Image warningIcon;

	void Awake()
	{
		moneyCounterShadows = moneyText.gameObject.GetComponents<Shadow> ();
		auxVec2 = new Vector2();

		recentMoneyTaken = 0;
		temporalMoneyText.gameObject.SetActive(false);
		auxColor = temporalMoneyText.color;

		NotificationCenter.DefaultCenter.AddObserver(this, "LevelComplete");
		NotificationCenter.DefaultCenter.AddObserver(this, "StageChanged");
	}

	void Update()
	{
		checkBackButton ();
	}

	void OnEnable()
	{
		// Coroutines stop when the object is disabled, so this restores the plain text, shadow
		// offset and flag that a cut-off animation would leave, and hides the warning icon and the
		// stage banner that a cut-off animation would leave on screen.
		resetMoneyCounter ();
		warningIcon.gameObject.SetActive(false);
		changeStageText.transform.parent.gameObject.SetActive(false);
	}

	void FixedUpdate()
	{
		checkTotalMoney ();
		checkTemporalMoneyCounter ();
	}

	//method that will be called when the pause button is clicked
	public void pauseGame()
	{
		if (GameStateController.instance.CurrentGameState == GameStateController.GameState.GameStarted)
		{
			GetComponent<SoundFXController>().playClip("buttonClick");
			GameStateController.instance.pauseGame();
		}
	}
	//functionality to call when the back button is pressed on android
	private void checkBackButton()
	{
		if (InputController.getInstance().BackButton) 
		{
			pauseGame();
		}
	}

	//functionality to check when the money counter have to change
	//if there is different between the money count in the counter and those in the GameController
	//then we activate the money counter animation and activate the temporal money counter
	private void checkTotalMoney()
	{
		if (money != GameInfoController.instance.TotalMoney) 
		{
			// Must run before money is overwritten, because it works out the gain from the old
			// value.
			activateTemporalCounter();
			// Each change restarts the 0.3 s scramble; the flag keeps a single coroutine running.
			moneyCounterAnimTime = moneyCounterAnimMaxTime;
			money = GameInfoController.instance.TotalMoney;
			if(!isMoneyCounterAnimating)
			{
				isMoneyCounterAnimating = true;

				StartCoroutine(animateMoneyCounter());
			}
		}
	}

	//money counter animation
	private IEnumerator animateMoneyCounter()
	{
		while (moneyCounterAnimTime > 0)
		{
			// Random number with the same digit count as money, e.g. 450 shows values from 100 to
			// 999.
			moneyText.text = Random.Range((int)Mathf.Pow(10, money.ToString().Length-1), (int)Mathf.Pow(10, money.ToString().Length)).ToString(); 
			auxVec2.Set(Random.Range(-5f,5f),Random.Range(-5f, 5f));
			// Needs at least three Shadow components on moneyText.
			moneyCounterShadows[0].effectDistance = auxVec2;
			moneyCounterShadows[1].effectDistance = auxVec2;
			moneyCounterShadows[2].effectDistance = auxVec2;
			// Divided by timeScale to count roughly real seconds when the game is slowed.
			moneyCounterAnimTime -=  (Time.deltaTime / Time.timeScale);
			yield return null;
		}
		moneyText.text = money.ToString();
		auxVec2.Set(1.5f,-1.5f);
		moneyCounterShadows[0].effectDistance = auxVec2;
		moneyCounterShadows[1].effectDistance = auxVec2;
		moneyCounterShadows[2].effectDistance = auxVec2;
		
		isMoneyCounterAnimating = false ;
	}

	//resef the money counter
	private void resetMoneyCounter()
	{
		moneyText.text = money.ToString();
		auxVec2.Set(1.5f,-1.5f);
		moneyCounterShadows[0].effectDistance = auxVec2;
		moneyCounterShadows[1].effectDistance = auxVec2;
		moneyCounterShadows[2].effectDistance = auxVec2;
		
		isMoneyCounterAnimating = false ;
	}

	//functionality that will be called when the player complete a level
	private void LevelComplete()
	{
		// The label shows 2 to 20, then "!" at 21, where level stops.
		if (level < 20) {
			level++;
			levelText.text = level.ToString ();
		} else if (level == 20) {
			level++;
			levelText.text = "!";		
		}
		// The warning appears on reaching 5, 10, 15 and 20; level stays at 21 after that.
		if (level % 5 == 0) {
			StartCoroutine(warningIconCoroutine(7f));
		}
	}

	private void StageChanged()
	{
		changeStageText.StageChanged ();
	}

	//enables a icon if the next level will be a secret area
	private IEnumerator warningIconCoroutine(float duration)
	{
		float timer = 0;
		Color auxColor = new Color (1, 0, 0, 0);
		warningIcon.color = auxColor;

		warningIcon.gameObject.SetActive(true);

		GetComponent<SoundFXController>().playClip("alarm");

		while (timer < duration)
		{
			timer += Time.deltaTime;
			
			// The first and last 10% fade in and out, e.g. 0.7 s each for a 7 s warning.
			if (timer < duration * 0.1f)
			{
				auxColor.a = Mathf.Lerp(0, 1, timer/(duration*0.1f));
			}
			else if (timer > duration*0.9f)
			{
				auxColor.a = Mathf.Lerp(1, 0, (timer-duration*0.9f)/(duration*0.1f));
			}
			
			// Red pulses between 0.9 and 0.3 with a period of 0.8 s.
			auxColor.r = Mathf.Lerp(0.9f, 0.3f, Mathf.PingPong(timer*2.5f, 1));
			warningIcon.color = auxColor;
			
			yield return null;
			
		}
		
		warningIcon.gameObject.SetActive(false);
	}

	//animation of the temporal money counter (text that shows up when the player recover money)
	private void checkTemporalMoneyCounter()
	{
		if (isTemporalMoneyCounterActive) 
		{
			temporalMoneyText.text = "+ " + recentMoneyTaken;

			// Fades out over the last 0.7 s; before that, alpha rises in steps until it passes
			// 0.7.
			if (Time.time + 0.7f >= temporalCounterVanishTime) {
				auxAnimationCounter -= Time.deltaTime/0.7f;
				auxColor.a = auxAnimationCounter;
				temporalMoneyText.color = auxColor;
			} else if (auxAnimationCounter < 0.7f) {
				auxAnimationCounter += Time.deltaTime/0.7f ;
				auxColor.a = auxAnimationCounter;
				temporalMoneyText.color = auxColor;
			}
			if(Time.time >= temporalCounterVanishTime)
			{
				isTemporalMoneyCounterActive = false;
				temporalMoneyText.gameObject.SetActive(false);
				recentMoneyTaken = 0;
			}
		}
	}

	//set the temporal money counter to true when the player picks a money up
	private void activateTemporalCounter()
	{
		if(isFirstTime)
		{
			isFirstTime = false;
			return;
		}

		// Pickups within 3 s of each other add up into one "+ N" and push the vanish time back.
		recentMoneyTaken += GameInfoController.instance.TotalMoney - money;
		temporalCounterVanishTime = Time.time + temporalCounterDuration ;

		if (!isTemporalMoneyCounterActive) {
			isTemporalMoneyCounterActive = true;
			auxColor.a = 0;
			temporalMoneyText.color = auxColor;
			auxAnimationCounter = 0;
			temporalMoneyText.gameObject.SetActive(true);
		}

	}
}
