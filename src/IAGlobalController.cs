/*
 * Static access to the player and the AI target. Start copies the inspector transform into static
 * fields and caches its PlayerController. targetTransform can be redirected and later restored to
 * the player.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class IAGlobalController : MonoBehaviour
{
    public static Transform targetTransform;
    public Transform playerTransformAux;
    private static PlayerController playerController;
    private static Transform playerTransform;

    // Use this for initialization
    void Start()
    {
        targetTransform = playerTransformAux;
        playerTransform = playerTransformAux;
        playerController = playerTransform.GetComponent<PlayerController>();
    }

    public static void changeTarget(Transform newTarget)
    {
        targetTransform = newTarget;
    }

    public static void changeTargetBackToPlayer()
    {
        targetTransform = playerTransform;
    }

    public static Transform getPlayerTransform()
    {
        Transform t;
        if (playerTransform != null)
        {
            t = playerTransform;
        } else
        {
            // Before Start has run, falls back to a tag lookup and caches the result.
            t = GameObject.FindGameObjectWithTag("Player").transform;
            playerTransform = t;
        }
        return t;
    }

    public static PlayerController getPlayerController()
    {
        return playerController;
    }

    public static bool isRadarActive()
    {
        // RadarCurrentDuration is compared with Time.time, so it holds the moment the radar ends.
        if (Time.time <= playerController.RadarCurrentDuration)
        {
            return true;
        }

        return false;
    }
}
