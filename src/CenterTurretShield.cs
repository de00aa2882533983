using UnityEngine;

/// <summary>
/// Shield that destroys player ammo unless the player is within playerDistance, letting the player
/// shoot from close range.
/// </summary>
public class CenterTurretShield : MonoBehaviour
{
    public float playerDistance;

    Collider shieldCollider;
    Renderer shieldRenderer;
    float playerDistanceSqr;
    bool killBullets;

    private void Awake()
    {
        // The distance is compared squared to avoid a square root every physics step;
        // playerDistance is read only here, so changes after Awake have no effect.
        playerDistanceSqr = playerDistance * playerDistance;
        shieldCollider = GetComponent<Collider>();
        shieldRenderer = GetComponentInChildren<Renderer>();
        killBullets = true;
        shieldCollider.enabled = true;
    }

    //Metodo que comprueba constantemente la visibilidad del escudo y si la visibilidad esta en pantalla comprueba la distancia del jugador, apago el colider en caso de que este cerca.
    private void FixedUpdate()
    {
        // While the shield is off screen its state is frozen at whatever it was last.
        if (shieldRenderer.isVisible)
        {
            if ((IAGlobalController.getPlayerTransform().position - transform.position).sqrMagnitude < playerDistanceSqr)
            {
                if (killBullets)
                {
                    killBullets = false;
                    shieldCollider.enabled = false;
                }
            }
            else if (!killBullets)
            {
                killBullets = true;
                shieldCollider.enabled = true;
            }
        }
    }

    //Metodo que comprueba colisiones con el escudo de accion directa, funciona como un filtro
    private void OnCollisionEnter(Collision collision)
    {
        // Both collision and trigger ammo are handled because ammo may use either kind of
        // collider.
        if (collision.gameObject.tag.Equals("PlayerAmmo") && killBullets)
        {
            collision.gameObject.GetComponent<AmmoController>().kill();
        }
    }

    //Metodo que comprueba colisiones con el escudo de interaccion con triggers
    private void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject.tag.Equals("PlayerAmmo") && killBullets)
        {
            collider.gameObject.GetComponent<AmmoController>().kill();
        }
    }

    //Metodo de debugeo que  permite visualizar en el editor los datos del escudo
    private void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(transform.position, playerDistance);
    }
}
