/*
 * Runs the tutorial as one coroutine of tasks in sequence. Each step shows an info window and
 * holds the player disabled while it is open. It then re-enables the player and polls until a goal
 * is met: distance walked, dashes done, enemies killed or Logic Bombs exploded. Two handler
 * methods increment the private counters that the coroutine reads. The spawner on the same object
 * stays off until the shooting steps. After the final window the tutorial is marked done in saved
 * settings, and TutorialCanvasController fades out and loads the main menu.
 */
using UnityEngine;
using System.Collections;

public class TutorialController : MonoBehaviour {

    #region public
    public PlayerController player;
    public float moveTaskDistance;
    public int dashTask;
    public int killEnemyTask;
    public int skillTask;
    #endregion

    #region private
    private int enemiesKilled;
    private int logicBombExplodedInt;
    private Spawner spawner;
    private string currentTask;
    #endregion

    void Awake()
    {
        spawner = GetComponent<Spawner>();
        // Kept off through the movement and dash steps, so no enemies appear before shooting is
        // taught.
        spawner.enabled = false;

        // Each logicBombExploded notification raises the counter that the skill step waits on.
        NotificationCenter.DefaultCenter.AddObserver(this, "logicBombExploded");
    }

	// Use this for initialization
	void Start () {
        StartCoroutine(tutorialTask());
    }

    //Esta corutina va haciendo las tareas para completar la tutorial
    IEnumerator tutorialTask()
    {
        yield return new WaitForSeconds(1.4f);
        player.CanShoot = false;
        player.dashCoolDown = 2f;
        string description = "Welcome to G.L.I.T.C.H. tutorial! You're here to learn the basics about harassment. Are you ready?";

        TutorialCanvasController.instance.createInfoModalWindow("Tutorial", description);

        // PlayerEnabled is set false on every frame while the window's GameObject stays active,
        // not just once; the loop ends when that GameObject becomes inactive.
        while (TutorialCanvasController.instance.infoModalWindow.gameObject.activeSelf)
        {
            player.PlayerEnabled = false;
            yield return null;
        }

        description = "Use the left joystick (purple) to move yourself. Try taking a walk!";
        TutorialCanvasController.instance.createInfoModalWindow("Movement", description);

        while (TutorialCanvasController.instance.infoModalWindow.gameObject.activeSelf)
        {
            player.PlayerEnabled = false;
            yield return null;
        }

        float distanceCounter = 0;
        // Starts at the origin, so the first sample also counts half of the player's absolute x
        // and z offset from the origin.
        Vector2 lastPosition = new Vector2(0, 0);
        player.PlayerEnabled = true;

        while (distanceCounter < moveTaskDistance)
        {
            // Distance is approximated as half the sum of the x and z changes, sampled every 0.2
            // seconds; moving from (0,0) to (4,2) adds 2 + 1 = 3.
            distanceCounter += (Mathf.Abs(player.transform.position.x - lastPosition.x) / 2);
            distanceCounter += (Mathf.Abs(player.transform.position.z - lastPosition.y) / 2);

            lastPosition.Set(player.transform.position.x, player.transform.position.z);

            yield return new WaitForSeconds(0.2f);
        }

        description = "Nice! Now double click and hold the left joystick to dash. Try dashing " + dashTask + " times.";
        TutorialCanvasController.instance.createInfoModalWindow("Dash", description);

        while (TutorialCanvasController.instance.infoModalWindow.gameObject.activeSelf)
        {
            player.PlayerEnabled = false;
            yield return null;
        }

        player.PlayerEnabled = true;

        int dashesDone = 0;

        while (dashesDone < dashTask)
        {
            // After a dash is counted, the 2 second wait matches the dashCoolDown set above, so
            // one dash is not counted again on the following frames while IsDashing stays true.
            if (player.IsDashing)
            {
                dashesDone++;
                yield return new WaitForSeconds(2f);
            }
            yield return null;
        }

        description = "That is! Now use the right joystick (green) to shoot. Try to kill 3 enemies, but watch out, shooting makes you slower!";
        TutorialCanvasController.instance.createInfoModalWindow("Shooting", description);

        while (TutorialCanvasController.instance.infoModalWindow.gameObject.activeSelf)
        {
            player.PlayerEnabled = false;
            yield return null;
        }

        player.PlayerEnabled = true;
        player.CanShoot = true;

        spawner.enabled = true;
        // The spawner's own current type is applied again after the component is enabled and
        // before isEnabled is set.
        spawner.setSpawnerType(spawner.spawnerType);
        spawner.isEnabled = true;

        while (enemiesKilled < killEnemyTask)
        {
            yield return null;
        }

        // Spawning is switched off once the kill goal is met, before the skill windows appear.
        spawner.isEnabled = false;

        description = "Great! Now double click and hold the right joystick to active your skill. Then release it to drop a Logic Bomb. Try using it " + skillTask + " times.";
        TutorialCanvasController.instance.createInfoModalWindow("Skills", description);

        while (TutorialCanvasController.instance.infoModalWindow.gameObject.activeSelf)
        {
            player.PlayerEnabled = false;
            yield return null;
        }

        description = "Keep in mind that some skills can be used just by double clicking the right joystick.";
        TutorialCanvasController.instance.createInfoModalWindow("Skill", description);

        while (TutorialCanvasController.instance.infoModalWindow.gameObject.activeSelf)
        {
            player.PlayerEnabled = false;
            yield return null;
        }

        player.PlayerEnabled = true;
        // The Logic Bomb skill is given, and its energy use is set to zero below so that repeated
        // practice uses spend no energy.
        player.setSkill("Prefabs/Skills/ActiveSkills/LogicBomb", 3);

        player.ActiveSkill.energyUse = 0;

        while (logicBombExplodedInt < skillTask)
        {
            yield return null;
        }

        yield return new WaitForSeconds(2f);

        description = "Excelent! Note that you will spend energy to use your skills, but don't worry, some enemies will drop items that restore your energy when they die.";
        TutorialCanvasController.instance.createInfoModalWindow("Skill", description);

        while (TutorialCanvasController.instance.infoModalWindow.gameObject.activeSelf)
        {
            player.PlayerEnabled = false;
            yield return null;
        }

        description = "Sometimes you will find Weapon Upgrade Items, which improve your weapon for the rest of the game depending on weapon level. Let's try it! Kill 3 enemies.";
        TutorialCanvasController.instance.createInfoModalWindow("Weapon Upgrade Item", description);

        while (TutorialCanvasController.instance.infoModalWindow.gameObject.activeSelf)
        {
            player.PlayerEnabled = false;
            yield return null;
        }

        player.PlayerEnabled = true;

        //Se tira el objeto de mejora
        PoolsController.instance.getFromPool(PoolableEnum.UpgradeObject).transform.position = player.transform.position + (Vector3.forward * 7);
        spawner.enabled = true;
        spawner.setSpawnerType(spawner.spawnerType);
        spawner.isEnabled = true;

        // The counter is reset so this step needs another killEnemyTask kills, separate from the
        // earlier shooting step.
        enemiesKilled = 0;

        while (enemiesKilled < killEnemyTask)
        {
            yield return null;
        }

        spawner.isEnabled = false;

        description = "Congrats! Now you know all that you need to harass the system!";
        TutorialCanvasController.instance.createInfoModalWindow("Skill", description);

        while (TutorialCanvasController.instance.infoModalWindow.gameObject.activeSelf)
        {
            player.PlayerEnabled = false;
            yield return null;
        }

        // The settings are marked and written before endTutorial starts the fade and scene load.
        SavedDataController.instance.SettingsSavedData.TutorialDone = true;
        SavedDataController.instance.saveSettingsSavedData();

        TutorialCanvasController.instance.endTutorial();
    }

    #region notifications
    //Aumenta el contador de enemigos matados
    void EnemyDestroyed(NotificationCenter.Notification notification)
    {
        enemiesKilled++;
    }

    #endregion

    //Recibe que se ha explotado una logica y aumenta el contador
    void logicBombExploded()
    {
        logicBombExplodedInt++;
    }
}
