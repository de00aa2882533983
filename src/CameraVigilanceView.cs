using UnityEngine;

/// <summary>
/// Relays view-cone trigger hits to the camera controller.
/// </summary>
public class CameraVigilanceView : MonoBehaviour
{
    public CameraVigilance cameraVigilanceController;

    private void OnCollisionEnter(Collision collision)
    {

    }

    //Metodo que ejecutara acciones especificas en caso de que un jugador entre en el cono de vision de la camara
    private void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject.CompareTag("Player"))
        {
            cameraVigilanceController.playerEnteredView();
        }
    }
}
