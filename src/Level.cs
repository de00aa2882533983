using UnityEngine;
using System.Collections.Generic;

public class Level : MonoBehaviour {
    /// <summary>
    /// The background colors.
    /// </summary>
    public ColorPulse[] backgroundColors;
    /// <summary>
    /// The complete all spawners.
    /// </summary>
    public bool completeAllSpawners;
    /// <summary>
    /// The spawners to complete.
    /// </summary>
    [HideInInspector]
    public int spawnersToComplete;
    /// <summary>
    /// The spawners completed.
    /// </summary>
    private int spawnersCompleted, spawnersWithObjectives;
    /// <summary>
    /// The kill all enemies on finish.
    /// </summary>
    public bool killAllEnemiesOnFinish;

    /// <summary>
    /// The stage.
    /// </summary>
    private int stageNumber;
    private Stage stage;
    public int StageNumber {
        get { return stageNumber; }
    }

    private List<Spawner> spawners = new List<Spawner>();
    public List<Spawner> Spawners {
        get { return spawners; }
    }

    // Initialization
    void Awake() {
        NotificationCenter.DefaultCenter.AddObserver(this, "SpawnerObjectiveComplete");
    }

    public void initComponents(int stageNumber, Stage stage) {
        gameObject.SetActive(true);
        spawners.Clear();
        spawnersCompleted = 0;
        spawnersWithObjectives = 0;
        this.stageNumber = stageNumber;
        this.stage = stage;
        int size = transform.childCount;
        bool hasObjective = false;
        // Children are walked from last to first, so the spawner list holds them in reverse
        // hierarchy order.
        for (int i = size - 1; i >= 0; i--) {
            Spawner spawner = transform.GetChild(i).GetComponent<Spawner>();
            if (spawner != null) {
                spawners.Add(spawner);
                spawner.gameObject.SetActive(true);
				// Leftover enemies of a matching type are handed over once and then removed from
				// the stage, so a second spawner of the same type gets none.
				if (stage.enemysLeftOnScreen.ContainsKey(spawner.spawnerType)) {
					spawner.addInitialEnemys(stage.enemysLeftOnScreen[spawner.spawnerType]);
					stage.enemysLeftOnScreen.Remove(spawner.spawnerType);
				}
                if (spawner.HasAnyObjective) {
                    hasObjective = true;
                    spawnersWithObjectives++;
                }
                spawner.setStage(stageNumber, stage);
                // Avisamos a los demas spawners de que tenemos otro cargado para que no se encuentren
                for (int j = 0; j < spawners.Count; j++) {
                    NotificationCenter.DefaultCenter.PostNotification(spawners[j], "SpawnerTypeEnabled");
                }
            }
        }
        // Without a spawner objective, SpawnerObjectiveComplete is never raised and the level
        // never completes.
        if (!hasObjective) {
            Debug.LogError("Cargado nivel sin objetivos en los spawners (NO se acaba nunca) " + gameObject.name);
        }
        NotificationCenter.DefaultCenter.PostNotification(this, "LevelLoaded");
    }

    // Disparado cuando un spawner ha acabado su objetivo
    private void SpawnerObjectiveComplete(NotificationCenter.Notification notification) {
        spawnersCompleted++;
        bool terminado = false;
        // With completeAllSpawners, spawnersToComplete is ignored; if no spawner has an objective,
        // the count is zero and the first notification completes the level.
        if (completeAllSpawners && spawnersCompleted >= spawnersWithObjectives) {
            NotificationCenter.DefaultCenter.PostNotification(this, "LevelComplete");
            terminado = true;
        } else if (!completeAllSpawners && spawnersCompleted >= spawnersToComplete) {
            NotificationCenter.DefaultCenter.PostNotification(this, "LevelComplete");
            terminado = true;
        }
        if (terminado) { // Matamos todos los spawners (y guardamos los enemigos que quedan vivos para el siguiente nivel en caso de que sea necesario
            // Spawners are disabled before leftovers are saved, so the stage reads them after they
            // stop spawning.
            foreach (Spawner s in spawners) {
                s.disable(killAllEnemiesOnFinish);
            }
            // Leftovers are kept only when enemies survive the finish; otherwise the carried-over
            // table is emptied so the next level starts with none.
            if (!killAllEnemiesOnFinish) {
                stage.setEnemysLeftOnScreen(spawners);
            } else {
                stage.enemysLeftOnScreen.Clear();
            }
        }
    }

    /// <summary>
    /// Serializable class that stores all info regarding the color pulse effect
    /// </summary>
    [System.Serializable]
    public class ColorPulse {
        public Color colorBase;
        public Color colorChips;
        public float stayDuration;
        public float transitionDuration;
    }


}
