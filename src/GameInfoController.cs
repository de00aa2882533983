/*
 * Holds run and lifetime progress: level, best level, money, chips, kills, play time and money
 * multipliers. Start loads the best level, money and chips from saved score data. Collect calls
 * add to both the running total and this game's count. updateTotalMoney and updateTotalChips add
 * this game's amounts to the saved data, and saveGameInfoData writes that data out. A
 * "LevelComplete" notification advances the level.
 */
using UnityEngine;

public class GameInfoController : MonoBehaviour
{
    public static GameInfoController instance;
    public int level = 1;
    private int bestLevel, killedEnemies;
    private int totalMoney, thisGameMoney;
    private int totalChips, thisGameChips;
    private float moneyMultiplier = 1;
    /// <summary>
    /// Extra fraction of this game's money that is added at save time; it is reset to 0 on every
    /// Awake.
    /// </summary>
    private float boostMoneyMultiplier;
    private float timePlayed; //just for statystics, needs to be configure in 0 when storekeeping data

    public int Level
    {
        get
        {
            return level;
        }
    }

    public int BestLevel
    {
        get
        {
            return bestLevel;
        }

        set
        {
            bestLevel = value;
        }
    }

    public int TotalMoney
    {
        get
        {
            return totalMoney;
        }
    }

    public int ThisGameMoney
    {
        get
        {
            return thisGameMoney;
        }
    }

    public int TotalChips
    {
        get
        {
            return totalChips;
        }

        set
        {
            totalChips = value;
        }
    }

    public int ThisGameChips
    {
        get
        {
            return thisGameChips;
        }

        set
        {
            thisGameChips = value;
        }
    }

    public int KilledEnemies
    {
        get
        {
            return killedEnemies;
        }
    }

    public float MoneyMultiplier
    {
        get
        {
            return moneyMultiplier;
        }

        set
        {
            // Zero or negative values are ignored, which keeps the old multiplier.
            if (value > 0)
            {
                moneyMultiplier = value;
            }
        }
    }

    public float TimePlayed
    {
        get
        {
            return timePlayed;
        }

        set
        {
            timePlayed = value;
        }
    }

    public float BoostMoneyMultiplier
    {
        get
        {
            return boostMoneyMultiplier;
        }

        set
        {
            boostMoneyMultiplier = value;
        }
    }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            NotificationCenter.DefaultCenter.AddObserver(this, "LevelComplete");
        }
        // Runs for every copy and resets the first instance's boost multiplier, while only the
        // first copy registers for "LevelComplete".
        instance.boostMoneyMultiplier = 0;
    }

    // Use this for initialization
    void Start()
    {
        bestLevel = SavedDataController.instance.ScoreSavedData.BestLevel;
        totalMoney = SavedDataController.instance.ScoreSavedData.Money;
        totalChips = SavedDataController.instance.ScoreSavedData.Chips;
        UnityEngine.Analytics.Analytics.CustomEvent("gameStarted", null);
    }

    void FixedUpdate()
    {
        // FixedUpdate does not run at time scale 0, so pauses are not counted.
        TimePlayed += Time.deltaTime;
    }

    public bool updateBestLevel()
    {
        // The test is strictly greater, so equalling the record saves nothing; a new record is
        // saved immediately.
        if (level > bestLevel)
        {
            bestLevel = level;
            SavedDataController.instance.ScoreSavedData.BestLevel = bestLevel;
            SavedDataController.instance.saveScoreSavedData();
            return true;
        }
        return false;
    }

    public void increaseLevel()
    {
        level++;
    }

    //Money and chips

    public void collectMoney(int value)
    {
        // Rounds to the nearest integer, with ties going to even: 7 at a multiplier of 1.5 gives
        // 10.5, stored as 10.
        value = Mathf.RoundToInt(value * moneyMultiplier);
        totalMoney += value;
        thisGameMoney += value;
    }

    public void updateTotalMoney()
    {
        // The boost bonus is truncated: 10 money with a multiplier of 0.15 adds 1, giving 11.
        SavedDataController.instance.ScoreSavedData.addMoney(ThisGameMoney + (int)(ThisGameMoney * BoostMoneyMultiplier));
    }

    public void collectChips(int value)
    {
        // Chips take no multiplier.
        totalChips += value;
        thisGameChips += value;
    }

    public void updateTotalChips()
    {
        SavedDataController.instance.ScoreSavedData.addChips(ThisGameChips);
    }

    public void saveGameInfoData()
    {
        SavedDataController.instance.saveScoreSavedData();
    }

    public void enemyKilled()
    {
        killedEnemies++;
    }

    private void LevelComplete()
    {
        increaseLevel();
    }
}
