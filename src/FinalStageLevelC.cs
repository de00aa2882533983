/*
 * Plays the closing boss animation, then reports level C complete to the FinalStage.
 * doEndGameAnimation disables player control and starts one coroutine. It opens the center through
 * a blend shape, makes the interior eye vanish with particles and sounds, pulls the player into
 * the center, and then closes the center together with a camera overlay. A second coroutine keeps
 * the camera target on the center while isInAnimation is true; the main coroutine sets that flag
 * at its start and clears it before calling LevelCComplete.
 */
using UnityEngine;
using System.Collections;

public class FinalStageLevelC : MonoBehaviour {

    public float openCenterTime;
    public float waitToExplosion;
    public float timeToReachCenter;
    public float closeCenterTime;

    public SkinnedMeshRenderer bossCenter;
    public SkinnedMeshRenderer bossCenterCameraEffect;
    public SkinnedMeshRenderer bossCenterInteriorEye;
    public ParticleSystem bossCenterInteriorDeath;


    public FinalStage finalStage;

    /// <summary>
    /// Shared with fixCameraObjective, whose loop ends when this is cleared.
    /// </summary>
    private bool isInAnimation;

    public void doEndGameAnimation()
    {
        PlayerController player = IAGlobalController.getPlayerController();
        player.playerEnabled = false;
        StartCoroutine(endGameAnimationCorutine(openCenterTime, waitToExplosion, timeToReachCenter, closeCenterTime));
    }

    private IEnumerator endGameAnimationCorutine(float openCenterTime, float waitToExplosion, float timeToReachCenter, float closeCenterTime)
    {
        isInAnimation = true;
        StartCoroutine(fixCameraObjective());
        bossCenterInteriorEye.gameObject.SetActive(true);
        float timer = 0;
        GetComponent<SoundFXController>().playClip("finalBoss_boxOpen");
        while (timer<openCenterTime)
        {
            timer += Time.deltaTime;
            // The weight is the percentage of elapsed time: openCenterTime 2 at 1 s gives 50.
            bossCenter.SetBlendShapeWeight(0, 100*(timer/ openCenterTime));
            yield return null;
        }
        bossCenter.SetBlendShapeWeight(0, 100);
        
        // The eye blend takes the last quarter of waitToExplosion, after a pause of three
        // quarters: 4 s gives a 3 s wait, then 1 s driving the eye weight to 100.
        yield return new WaitForSeconds(waitToExplosion*0.75f);
        timer = 0;
        float time = waitToExplosion * 0.25f;
        while (timer < time)
        {
            timer += Time.deltaTime;
            bossCenterInteriorEye.SetBlendShapeWeight(0, 100 * (timer / time));
            yield return null;
        }
        GetComponent<SoundFXController>().playClip("finalBoss_boxDeath");
        bossCenterInteriorDeath.Play();
        yield return new WaitForSeconds(0.2f);
        bossCenterInteriorEye.gameObject.SetActive(false);

        Transform playerTransform = IAGlobalController.getPlayerTransform();
        Vector3 playerOriginalPosition = playerTransform.position;
        timer = 0;
        while (timer < timeToReachCenter)
        {
            timer += Time.deltaTime;
            // Lerp clamps t at 1, so the last frame puts the player exactly at the center even
            // when the timer overshoots.
            playerTransform.position = Vector3.Lerp(playerOriginalPosition, bossCenter.transform.position, timer/ timeToReachCenter);
            yield return null;
        }

        bossCenterCameraEffect.SetBlendShapeWeight(0, 100);
        bossCenterCameraEffect.transform.position = CameraController.Instance.transform.position;
        bossCenterCameraEffect.gameObject.SetActive(true);

        timer = 0;
        GetComponent<SoundFXController>().playClip("finalBoss_boxClose");
        while (timer < closeCenterTime)
        {
            timer += Time.deltaTime;
            bossCenter.SetBlendShapeWeight(0, 100 *((closeCenterTime - timer) /closeCenterTime));
            bossCenterCameraEffect.SetBlendShapeWeight(0, 100 * ((closeCenterTime - timer) / closeCenterTime));
            yield return null;
        }
        // The last loop frame can overshoot below zero, so both weights are pinned to 0 here.
        bossCenter.SetBlendShapeWeight(0, 0);
        bossCenterCameraEffect.SetBlendShapeWeight(0, 0);
        isInAnimation = false;
        finalStage.LevelCComplete();
    }

    private IEnumerator fixCameraObjective()
    {
        Transform cameraObjective= IAGlobalController.getPlayerTransform().FindChild("CameraCenter").FindChild("CameraWeaponRoation").FindChild("CameraObjective");
        while (isInAnimation)
        {
            cameraObjective.transform.position = bossCenter.transform.position;
            yield return null;
        }
    }
}
