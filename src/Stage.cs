/*
 * Runs one stage as a sequence of Level objects taken from the children of SelectedPath, ordered
 * by object name. initComponents starts the first level; each LevelComplete notification advances
 * to the next after a one second pause, and StageComplete is posted after the last.
 * setEnemysLeftOnScreen groups the enemies still alive in the given spawners by spawner type.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class Stage : MonoBehaviour {

    
    public StageIDEnum stageID;
    public bool canBeFirstStage;
    public Spawner.Loot[] stageLoot;
    [HideInInspector]
    public Dictionary<Spawner.SpawnerType, List<EnemyController>> enemysLeftOnScreen = new Dictionary<Spawner.SpawnerType, List<EnemyController>>();
    protected int stageNumber;
    protected int currentLevel;
    private List<Level> levels = new List<Level>();
    

    public GameObject SelectedPath { get; set; }
    public int StageNumber
    {
        get
        {
            return stageNumber;
        }
    }

    void Awake()
    {
        NotificationCenter.DefaultCenter.AddObserver(this, "LevelComplete");
    }

    public virtual void initComponents(int stageNumber)
    {
        this.gameObject.SetActive(true);
        SelectedPath.SetActive(true);
        this.stageNumber = stageNumber;
        levels.Clear();
        int childs = SelectedPath.transform.childCount;
		// The loop order does not matter, because the list is sorted by name right after.
		for (int i = childs - 1; i >= 0; i--)
		{
			Level level = SelectedPath.transform.GetChild(i).GetComponent<Level>();
			if (level != null)
			{
				levels.Add(level);
			}
		}
        levels.Sort((Level x, Level y) =>{ return x.gameObject.name.CompareTo(y.gameObject.name); });
        currentLevel = 0;
        // Needs at least one Level child under SelectedPath, or indexing levels[0] fails.
        levels[currentLevel].initComponents(stageNumber,this);
        NotificationCenter.DefaultCenter.PostNotification(new NotificationCenter.Notification(levels[currentLevel], "NewLevelLoaded"));
    }

    /// <summary>
    /// Advances the index first. When it passes the last level, only StageComplete is posted.
    /// </summary>
    private void LevelComplete(NotificationCenter.Notification notification)
    {
        currentLevel++;
        if (currentLevel >= levels.Count)
        {
            NotificationCenter.DefaultCenter.PostNotification(this, "StageComplete");
        }
        else
        {
            StartCoroutine(changeLevelCoroutine());
        }
    }

    private IEnumerator changeLevelCoroutine()
    {
        yield return new WaitForSeconds(1f);
        // Deactivates the level just finished, then starts the next one.
        levels[currentLevel - 1].gameObject.SetActive(false);
        levels[currentLevel].initComponents(stageNumber, this);
        NotificationCenter.DefaultCenter.PostNotification(new NotificationCenter.Notification(levels[currentLevel], "NewLevelLoaded"));
    }

    public void setEnemysLeftOnScreen(List<Spawner> spawners)
    {
        enemysLeftOnScreen.Clear();
        for (int i = 0; i < spawners.Count; i++)
        {
            Spawner spawner = spawners[i];
            if(spawner.OnScreenEnemys.Count > 0)
                {
                    if(!enemysLeftOnScreen.ContainsKey(spawner.spawnerType)){
                        // The first spawner of a type gets a copy of its list. Later spawners of
                        // that type append to that copy.
                        enemysLeftOnScreen.Add(spawner.spawnerType, new List<EnemyController>(spawner.OnScreenEnemys));
                    }else{
                        enemysLeftOnScreen[spawner.spawnerType].AddRange(spawner.OnScreenEnemys);
                    }
                }
        }    
    }
}
