using UnityEngine;

/// <summary>
/// Component with no behaviour of its own.
/// </summary>
public class ScoreCenter : MonoBehaviour
{

	// Use this for initialization
	void Start () {
		
	}
}
