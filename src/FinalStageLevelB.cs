using UnityEngine;
using System.Collections;

/// <summary>
/// The walls grow out in X and Z when the phase is enabled, and shrink in Y when it ends. The
/// shrink then hands back to FinalStage.
/// </summary>
public class FinalStageLevelB : MonoBehaviour {
    /*
     *      Información para los editores
     * Para este level utilizare el valor de la escala en y como se si el level sea iniciado o terminado
     * si el valor es 0 es que no ha iniciado, 1 completamente iniciado y se empieza a animar y es terminado
     * si la animación lo hace volver a 0
     */

    public float wallsAppearTime;
    public Transform wallsTransform;
    public Transform camerasTransform;

    private FinalStage finalStage;

    private void OnEnable()
    {
        StartCoroutine(enlargeWalls(wallsAppearTime));
    }


    public void endLevel(FinalStage finalStage)
    {
        this.finalStage = finalStage;
        StartCoroutine(shrinkWalls(wallsAppearTime));
    }

    private IEnumerator enlargeWalls(float appearTime)
    {
        // Starts at scale (0,1,0): full height and no width.
        Vector3 localSize = Vector3.up;
        wallsTransform.localScale = localSize;
        Vector3 actualSize = localSize;
        float timer = 0;
        while (timer < appearTime)
        {
            timer += Time.deltaTime;
            actualSize.x = timer / appearTime;
            actualSize.z = timer / appearTime;
            wallsTransform.localScale = actualSize;
            yield return null;
        }
        // Set exactly, since the last frame's timer can pass appearTime.
        wallsTransform.localScale = Vector3.one;

        int camquantity = camerasTransform.childCount;
        for (int i = 0; i < camquantity;i++)
        {
            // Cameras start only once the walls are fully grown; every child must have a
            // CameraVigilance.
            camerasTransform.GetChild(i).GetComponent<CameraVigilance>().onSpawn();
        }
    }

    private IEnumerator shrinkWalls(float appearTime)
    {
        Vector3 localSize = Vector3.one;
        wallsTransform.localScale = localSize;
        Vector3 actualSize = localSize;
        float timer = appearTime;
        while (timer > 0f)
        {
            timer -= Time.deltaTime;
            actualSize.y = timer / appearTime;
            wallsTransform.localScale = actualSize;
            yield return null;
        }
        // Has no effect on the transform; the walls object is hidden right after.
        actualSize.y = 0f;
        wallsTransform.gameObject.SetActive(false);
        // Must run after the shrink, since FinalStage starts phase C from this call.
        finalStage.levelBEndedAnimation();
    }
}
