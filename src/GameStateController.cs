/*
 * Tracks the game state and broadcasts each change through NotificationCenter. Starting posts
 * "GameStarted" and ending posts "gameOver"; pausing freezes time scale and music, and unpausing
 * restores both. A "GameFinished" notification marks every tagged enemy dead, and losing
 * application focus during play pauses the game.
 */
using UnityEngine;

public class GameStateController : MonoBehaviour
{
    public enum GameState
    {
        GameStarted, GameOver, GamePaused, GameFinished
    }
    private GameState currentGameState;
    public static GameStateController instance;

    public GameState CurrentGameState
    {
        get
        {
            return currentGameState;
        }
        set
        {
            currentGameState = value;
        }
    }

    void Awake()
    {
        NotificationCenter.DefaultCenter.AddObserver(this, "GameFinished");
    }

    // Use this for initialization
    void Start()
    {
        // instance is set in Start, so it is not available to other objects' Awake.
        instance = this;
        // Posting from Start lets observers that register in Awake, such as the boost center,
        // receive "GameStarted".
        startGame();
    }

    public void startGame()
    {
        CurrentGameState = GameState.GameStarted;
        NotificationCenter.DefaultCenter.PostNotification(this, "GameStarted");
    }

    public void endGame()
    {
        CurrentGameState = GameState.GameOver;
        NotificationCenter.DefaultCenter.PostNotification(this, "gameOver");
    }

    public void pauseGame()
    {
        CurrentGameState = GameState.GamePaused;
        // Time scale 0 stops physics steps and scaled timers until unpause sets it back to 1.
        Time.timeScale = 0;
        MusicCenterController.instance.pauseMusic();
        NotificationCenter.DefaultCenter.PostNotification(this, "gamePaused");
        NotificationCenter.DefaultCenter.PostNotification(this, "gamePausedFXClip");
    }

    public void unpauseGame()
    {
        CurrentGameState = GameState.GameStarted;
        Time.timeScale = 1;
        MusicCenterController.instance.unpauseMusic();
        NotificationCenter.DefaultCenter.PostNotification(this, "gameUnpaused");
    }

    private void GameFinished()
    {
        GameObject[] enemys = GameObject.FindGameObjectsWithTag("Enemy");
        EnemyController temp;
        foreach (GameObject go in enemys)
        {
            temp = go.GetComponent<EnemyController>();
            if (temp != null)
            {
                // Objects tagged "Enemy" that have no EnemyController are skipped.
                temp.Alive = false;
            }
        }
        CurrentGameState = GameState.GameFinished;
    }

    private void OnApplicationFocus(bool focusStatus)
    {
        if (focusStatus == false)
        {
            // Pauses only from the running state, so an already paused or ended game is left
            // alone.
            if (currentGameState == GameState.GameStarted)
            {
                pauseGame();
            }
        }
    }
}
