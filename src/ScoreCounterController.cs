using UnityEngine;
using UnityEngine.UI;

/**
* controlls the score UI of the game
*/
public class ScoreCounterController : MonoBehaviour 
{
	private Text scoreText;
	private int score;

	void Awake()
	{
		scoreText = GetComponent<Text>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Shows GameInfoController Level as the score; the text is only rebuilt when the value
		// changes, so nothing shows while it stays 0.
		if(score != GameInfoController.instance.Level)
		{
			score = GameInfoController.instance.Level;
			scoreText.text = score.ToString() ;						
		}
	}


}
