/*
 * Pauses the tutorial when the back input is pressed or when pauseGame is called. The click sound
 * plays and the pause happens only while the game is in the started state.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TutorialGameUIController : MonoBehaviour {

    // Update is called once per frame
    void Update () {
        checkBackButton();
	}

    public void pauseGame()
    {
        if (GameStateController.instance.CurrentGameState.Equals(GameStateController.GameState.GameStarted))
        {
            GetComponent<SoundFXController>().playClip("buttonClick");
            GameStateController.instance.pauseGame();
        }
    }

    private void checkBackButton()
    {
        if (InputController.getInstance().BackButton)
        {
            pauseGame();
        }
    }
}
