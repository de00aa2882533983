using UnityEngine;
using System.Collections;

/// <summary>
/// Decoy skill: leaves a body that draws enemies for up to maxSustituteTimeAlive seconds, then
/// returns to the player. It can be relaunched up to "uses" times before the player becomes visible
/// again.
/// </summary>
public class TrojanSustitute : ActiveSkill {

    /*
     * Public variables
     */
    public float invisibilityDelay;
    public float maxSustituteTimeAlive;

    /*
     * Elementos auxiliares para animar el cuerpo (todo):
     * physicalParts: piezas físicas del cuerpo a las que poner animaciones. No son efímeras.
     * sustitute: objeto que contiene el cuerpo a desaparecer (prefab).
     */
    public GameObject physicalParts;
    public GameObject sustitute;
    public ParticleSystem particleSustitute;
    public ParticleSystem particleSustituteAppear;

    /*
     * Private variables
     */
    private bool isAttachedToPlayer;
    private bool forceReturnSustitute;

    private Collider sustituteCollider;
    private Rigidbody sustituteRigidBody;

    /*
     * Habilidad: Permitir multiples usos de invisibilidad de acuerdo con el lvl.
     */
    private int uses;
    private int usesNow;

    private int[] usesPerLevel;

    private SoundFXController fxController;


    /*
     * End private variables
     */

    public override void initComponents(PlayerController player)
    {
        base.initComponents(player);

        sustituteCollider = GetComponent<Collider>();
        sustituteRigidBody = GetComponent<Rigidbody>();

        fxController = this.GetComponent<SoundFXController>();

        physicalParts.SetActive(true);
        sustitute.SetActive(false);
        particleSustitute.gameObject.SetActive(true);
        particleSustituteAppear.gameObject.SetActive(true);
        sustituteCollider.enabled = false;

        /*
         * Al empezar el nivel siempre nos encontraremos con un avatar y no con el generador activo.
         */
        isAttachedToPlayer = true;

        /* 
         * Se especifica el numero de veces que puede invisualizarse el usuario.
         */
        usesPerLevel = new int[] { 1, 2, 3, 4, 5 };
    }

    public override float EnergyUse()
    {
        return energyUse;
    }

    public override void useSkill()
    {
        // Same as Time.time >= nextTimeAvailable. Unlike the other skills this uses Time.time, not
        // Time.fixedTime.
        if (!(nextTimeAvailable > Time.time))
        {
            nextTimeAvailable = Time.time + internalCooldown;
            // Energy and cooldown are spent on every call that passes the cooldown, including the
            // recall.
            consumeEnergy();

            // Only a fresh launch: usesNow is 0 and the body is on the player. A press during the
            // short return gap between relaunches, when the body is attached but usesNow is above
            // 0, does nothing.
            if (isAttachedToPlayer && usesNow == 0)
            {
                playerController.makeInvisible(invisibilityDelay);
                StartCoroutine(sustituteAppear());
                fxController.playClip("trojanSubstitute_use");
            }
            /*
             * Con esto se regresa el dummy antes de haber transcurrido el tiempo de expiracion.
             */
            else if (!isAttachedToPlayer)
            {
                // Read by the sustituteAppear loop, which then ends the decoy's life early.
                forceReturnSustitute = true;
            }
        }
    }

    protected override void setLevelParameters(int level)
    {
        if (level > 0 && level <= levelMax)
        {
            uses = usesPerLevel[level - 1];
        }
    }

    /*
     * Efecto del cuerpo del sustituto al colisionar con los enemigos
     */
    private void OnCollisionEnter(Collision collider)
    {
        // The flag is only read while the decoy is out; the repeated sound on Stay plays every
        // frame of contact.
        if(collider.gameObject.tag.Equals("Enemy") && !isAttachedToPlayer)
        {
            forceReturnSustitute = true;
            fxController.playClip("trojanSubstitute_reuse");
        }
    }

    private void OnCollisionStay(Collision collider)
    {
        if (collider.gameObject.tag.Equals("Enemy") && !isAttachedToPlayer)
        {
            forceReturnSustitute = true;
            fxController.playClip("trojanSubstitute_reuse");
        }
    }

    private IEnumerator sustituteAppear()
    {
        // Set before the first yield so a second useSkill during the 0.25 s lead-in takes the
        // recall branch instead of launching again.
        isAttachedToPlayer = false;
        // Kinematic while it is moved onto the player, so physics does not push it.
        sustituteRigidBody.isKinematic = true;

        /* 
         * Damos posiciones iguales y lanzamos las particulas del sustituto.
         */
        this.transform.position = IAGlobalController.getPlayerTransform().position;
        particleSustituteAppear.Play();
        yield return new WaitForSeconds(0.25f);

        /*
         * Ahora si, sacamos el sustituto del personaje.
         */
        IAGlobalController.changeTarget(physicalParts.transform);
        // Unparented so the decoy stays where it was dropped while the player moves on.
        this.transform.SetParent(null);
        sustituteRigidBody.isKinematic = false;

        sustitute.SetActive(true);

        sustituteCollider.enabled = true;

        /*
         * Unicamente el sustituto es el rígido.
         */

        float timer = 0.0f;
        while (timer < maxSustituteTimeAlive && !forceReturnSustitute)
        {
            timer += Time.deltaTime;
            yield return null;
        }
        // Counted before the uses check, so with uses 1 the player becomes visible after the first
        // return.
        usesNow++;
        // Cleared so an enemy hit or recall does not end the next relaunch at once.
        forceReturnSustitute = false;
        sustituteCollider.enabled = false;

        /* 
         * Habilidad especial con los multiples usos. 
         * Se le aplica a la particula del cuerpo del sustituto. Se retorna y se reproduce la particula.
         */
        particleSustitute.Play();
        yield return new WaitForSeconds(0.1f);
        // While more relaunches remain the player stays invisible across the return gap.
        if (usesNow >= uses)
        {
            playerController.makeVisible(invisibilityDelay);
        }
        

        IAGlobalController.changeTargetBackToPlayer();

        // Parented back so the next appearance starts from the player.
        this.transform.SetParent(playerController.transform);
        sustitute.SetActive(false);
        yield return new WaitForSeconds(0.4f);

        if (usesNow < uses)
        {
            /*
             * Relanzamos el sustituto el número de veces que el historial de usos lo indique.
             */
            StartCoroutine(sustituteAppear());
            fxController.playClip("trojanSubstitute_reuse");
        }
        else
        {
            isAttachedToPlayer = true;
            // Back to the state useSkill needs for a fresh launch.
            usesNow = 0;
        }
    }
}
