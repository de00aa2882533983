using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Builds the stage order once: the stages are shuffled, a stage allowed to start is moved to the
/// front, and the final stage is always placed last. Each "StageComplete" notification advances to
/// the next stage.
/// </summary>
public class StageManager : MonoBehaviour
{
    #region members

    #region public

    public BackgroundController backgroundController;
    public Level.ColorPulse[] changeStateAnimColors;
    public Light[] lights;
    public Text textChangeStage;
    #endregion
    #region private
    private List<Stage> stages; //Chapters
    private int currentStage; //Indice del capitulo actual
    private float changeStageAnimDuration = 8f;
    private Outline outlineEffect;
    private bool changeStageAnimationOver = false;
    Material textMat;
    #endregion

    #endregion
    #region methods

    #region unity
    // Use this for initialization
    private void Awake()
    {
        // Works on a copy of the material so that changing it affects only this text and not other
        // Text components that share the material.
        textMat = new Material(textChangeStage.material);
        textChangeStage.material = textMat;
        outlineEffect = textChangeStage.gameObject.GetComponent<Outline>();
        textChangeStage.gameObject.SetActive(false);
        //We subscribe for events on other objects
        NotificationCenter.DefaultCenter.AddObserver(this, "StageComplete");

        //Se empieza con el primero
        currentStage = 1;
        stages = new List<Stage>();
        List<Stage> firstLevels = new List<Stage>();

        //Se cargan los stages
        loadStagePrefabs();

        //Si no se han jugado 15 partidas se pone el stage del cubo
        Achievement killBossAchievement;
        if (AchievementCenterController.instance != null)
        {
            killBossAchievement = AchievementCenterController.instance.getAchievement("killCubeBoss");
        }
        else
        {
            killBossAchievement = null;
        }

        bool boss = killBossAchievement == null ? false : (AchievementCenterController.instance.GamesPlayed < 15 && (killBossAchievement.State == Achievement.AchievementState.Locked || killBossAchievement.State == Achievement.AchievementState.InProgress));

        // The count includes the stages that loadStagePrefabs just parented here. The loop order
        // does not matter because the list is shuffled afterwards.
        int stagesAmount = transform.childCount;
        Stage finalStage = null;

        //Se guardan los hijos en la lista
        for (int i = stagesAmount - 1; i >= 0; i--)
        {
            Stage auxStage = transform.GetChild(i).GetComponent<Stage>();
            if (auxStage != null)
            {
                //El último va al final siempre
                if (auxStage.stageID != StageIDEnum.FinalStageLevel)
                {
                    stages.Add(auxStage);
                }
                else
                {
                    finalStage = auxStage;
                }

                if (boss)
                {
                    if (auxStage.stageID == StageIDEnum.CubeBossLevel)
                    {
                        firstLevels.Add(auxStage);
                    }
                }
                else
                {
                    //Si es del tipo que pueden ser primeros, se guardan en otra lista
                    if (auxStage.canBeFirstStage)
                    {
                        firstLevels.Add(auxStage);
                    }
                }
            }
        }

        //Tiene que haber al menos un stage que pueda ser el primero
        if (firstLevels.Count == 0)
        {
            throw new Exception("Ningún stage tiene marcado \"Can be first stage\"");
        }

        //Se mezclan
        int n = stages.Count;
        // Fisher–Yates shuffle. The int Random.Range excludes its upper bound, so k falls in [0,
        // n]. For 4 stages, n takes the values 3, 2 and 1.
        while (n > 1)
        {
            n--;
            int k = UnityEngine.Random.Range(0, n + 1);
            Stage auxStage = stages[k];
            stages[k] = stages[n];
            stages[n] = auxStage;
        }

        //Se inserta un capítulo que le toque del tipo firstLevel en el principio de la lista para que sea el primero
        int randomIndex = UnityEngine.Random.Range(0, firstLevels.Count);

        // Swaps the chosen first stage with whatever landed at index 0, so every stage still
        // appears exactly once. If the chosen stage is already at index 0, the swap changes
        // nothing.
        Stage changeStage = stages[0];
        stages[stages.IndexOf(firstLevels[randomIndex])] = changeStage;
        stages[0] = firstLevels[randomIndex];

        // Added after the shuffle so it is never moved. It is null if no child has
        // FinalStageLevel.
        stages.Add(finalStage);

        //Se le asigna el camino aleatorio al primer stage
        stages[0].SelectedPath = stages[0].transform.GetChild(UnityEngine.Random.Range(0, stages[0].transform.childCount)).gameObject;
    }

    private void Start()
    {
        //Se envian los primeros datos y se inicializan los componentes del primer stage
        NotificationCenter.DefaultCenter.PostNotification(new NotificationCenter.Notification(stages[0], "StageChanged"));
        // currentStage is 1-based and passed as the stage number. The list index is always
        // currentStage - 1.
        stages[0].initComponents(currentStage);
    }
    #endregion


    #region notifications
    //Notificación de STAGE COMPLETADO
    private void StageComplete(NotificationCenter.Notification notification)
    {
        StartCoroutine(changeStageCoroutine());
    }

    #endregion

    private void loadStagePrefabs()
    {
        GameObject[] stagePrefabs = Resources.LoadAll<GameObject>("Prefabs/Stages");

        foreach (GameObject prefab in stagePrefabs)
        {
            GameObject instance = (GameObject)Instantiate(prefab, transform.position, Quaternion.identity);
            instance.transform.SetParent(this.transform);

        }
    }

    private IEnumerator changeStageCoroutine()
    {
        yield return new WaitForSeconds(1.5f);
        if (currentStage >= stages.Count)
        {
            yield break;
        }
        // Example: the first completion makes currentStage 2, so stages[0] is disabled and
        // stages[1] gets a random path child and is initialized.
        currentStage++;

        //Se desactiva el anterior stage
        stages[currentStage - 2].gameObject.SetActive(false);

        //Se le asigna el camino aleatorio al stage que se va a mostrar del capítulo correspondiente
        stages[currentStage - 1].SelectedPath = stages[currentStage - 1].transform.GetChild(UnityEngine.Random.Range(0, stages[currentStage - 1].transform.childCount)).gameObject;

        //Se activa el nuevo stage y se envían los datos
        stages[currentStage - 1].initComponents(currentStage);
        NotificationCenter.DefaultCenter.PostNotification(new NotificationCenter.Notification(stages[currentStage - 1], "StageChanged"));
    }

    /// <summary>
    /// Shifts the outline's y offset by a random int in [-100, 99] for the given time, then resets
    /// it to 0.
    /// </summary>
    private IEnumerator outlineGlitch(float time)
    {
        outlineEffect.effectDistance = new Vector2(outlineEffect.effectDistance.x, UnityEngine.Random.Range(-100, 100));
        yield return new WaitForSeconds(time);
        outlineEffect.effectDistance = new Vector2(outlineEffect.effectDistance.x, 0);
    }
    #endregion
}
