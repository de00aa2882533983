/*
 * Adds up frame time while counting is on and shows it as zero-padded hh:mm:ss. It stores the raw
 * seconds in GameInfoController each frame. A gameOver notification freezes it.
 */
using UnityEngine;
using UnityEngine.UI;

/**
* controlls the timer of the game
* */
public class TimeCounterController : MonoBehaviour 
{
	private Text timeText;
	private float timeElapsed;
	private int seconds, minutes, hours;
	private string secondsString, minutesString, hoursString;

	private bool counting = true;

	void Awake()
	{
		timeText = GetComponent<Text>();

		NotificationCenter.DefaultCenter.AddObserver (this, "gameOver");
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (counting) {
			timeElapsed += Time.deltaTime;
			// For example, 3725.4 s truncates to 3725, giving 1 h, 2 min and 5 s, shown as
			// 01:02:05.
			seconds = (int)timeElapsed%60;
			minutes = (int)timeElapsed/60%60;
			hours = (int)timeElapsed/60/60;
			
			if(seconds<10){
				secondsString = "0"+seconds;
			}else{
				secondsString = seconds.ToString();
			}
			
			if(minutes<10){
				minutesString = "0"+minutes;
			}else{
				minutesString = minutes.ToString();
			}
			
			// Hours never wrap, so from 100 on they simply show more digits.
			if(hours<10){
				hoursString = "0"+hours;
			}else{
				hoursString = hours.ToString();
			}
			
			timeText.text = hoursString + ":"+ minutesString + ":" + secondsString;
			
			GameInfoController.instance.TimePlayed = timeElapsed;
		}
	}

	public void setCounting(bool count)
	{
		counting = count;
	}

	private void gameOver()
	{
		setCounting(false);
	}
}
