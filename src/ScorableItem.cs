/*
 * addScore counts one enemy kill on the global GameInfoController.
 */
using UnityEngine;

public class ScorableItem : MonoBehaviour
{

	public void addScore()
	{
		GameInfoController.instance.enemyKilled();
	}
}
