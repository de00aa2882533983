/*
 * An enemy that keeps its shell closed while the player is moving and opens it while the player
 * stands still or while the target is not the player; only an open shell takes bullet or explosion
 * damage. move reads the input direction on each call: if the player is the target and input is
 * non-zero, it closes the shell and adds a velocity change along the input on top of base
 * movement, otherwise it opens the shell. openShell and closeShell move blend shape 1 between 0
 * and 70 over openTime and share openTimer and isOpening; move starts one only while isOpening is
 * false. dieCoroutine shrinks the body to nothing, then returns it to the pool.
 */
using System.Collections;
using UnityEngine;

public class MovementShellTracker : EnemyTrakerController {

    public float openTime;
    /// <summary>
    /// Scales the player's input into the extra velocity change applied in move.
    /// </summary>
    public float trackSpeed;

    private Collider collider;
    private GameObject deathEffect;

    private bool isOpen;
    /// <summary>
    /// True while either the open or the close animation runs.
    /// </summary>
    private bool isOpening;

    private float openTimer;
    private Vector3 originalScale;
    private SoundFXController fxController;

    protected override void initStats()
    {
        base.initStats();
        collider = GetComponent<Collider>();
        deathEffect = transform.FindChild("PS_DeathEffect").gameObject;
        fxController = GetComponent<SoundFXController>();
        // Saved because dieCoroutine shrinks the body to zero; resetStats puts it back.
        originalScale = gameObject.transform.localScale;
    }

    protected override void resetStats()
    {
        base.resetStats();
        alive = true;
        isOpen = false;
        isOpening = false;
        damageOnCollision = true;
        // Both blend shapes at 0 leave the shell fully closed for the next use.
        skinedMeshRenderer.SetBlendShapeWeight(0, 0);
        skinedMeshRenderer.SetBlendShapeWeight(1, 0);

        gameObject.transform.localScale = originalScale;

    }

    protected override void move()
    {
        // Input is mirrored only when the current target is the player himself.
        if (IAGlobalController.targetTransform != null && IAGlobalController.targetTransform == IAGlobalController.getPlayerTransform())
        {
            if(InputController.getInstance().MoveDirection.x != 0 || InputController.getInstance().MoveDirection.y != 0)
            {
                // A moving player makes an open shell close, unless an animation is already
                // underway.
                if(isOpen && !isOpening)
                {
                    StartCoroutine(closeShell());
                }
                base.move();
                // Overwrites iaMoveDirection after base.move so the extra force follows the input:
                // input (1, 0) with trackSpeed 2 adds a velocity change of (2, 0, 0), with input y
                // mapped to world z.
                iaMoveDirection.Set(InputController.getInstance().MoveDirection.x * trackSpeed, 0, InputController.getInstance().MoveDirection.y * trackSpeed);
                rigidBody.AddForce(iaMoveDirection, ForceMode.VelocityChange);
            } else
            {
                base.move();
                if (!isOpen && !isOpening)
                {
                    StartCoroutine(openShell());
                }
                
            }
        } else
        {
            base.move();
            if (!isOpen && !isOpening)
            {
                StartCoroutine(openShell());
            }
        }
    }

    protected override void doDamage(AmmoController ammoInfo)
    {
        // A closed shell takes no damage and only plays the closed-impact sound.
        if (isOpen)
        {
            base.doDamage(ammoInfo);
            if (ammoInfo.getTotalDamage() > 0 && life > 0)
            {
                fxController.playClip("enemyHit1", Random.Range(0.8f, 1.1f));
            }
        }
        else
        {
            fxController.playClip("movementTracker_impactClosed", Random.Range(0.9f, 1.1f));
        }
    }

    protected override void doDamageExplosion(ExplosionController explosion)
    {
        // Explosions are ignored too while the shell is closed.
        if (isOpen)
        {
            base.doDamageExplosion(explosion);
        }
    }

    protected override void die()
    {
        base.die();
        fxController.playClip("movementTracker_death");
        StartCoroutine(dieCoroutine());
    }

    private IEnumerator openCloseShell(float closeDelay)
    {
        StartCoroutine(openShell());
        yield return new WaitForSeconds(closeDelay);
        StartCoroutine(closeShell());
    }

    private IEnumerator openShell()
    {
        openTimer = 0;
        isOpening = true;
        while (openTimer < openTime)
        {
            openTimer += Time.deltaTime;
            // Adds 70 / openTime per second; with openTime 0.5 that is 140 per second. isOpen
            // turns true above 30, before the motion ends, so damage lands partway through
            // opening.
            skinedMeshRenderer.SetBlendShapeWeight(1, skinedMeshRenderer.GetBlendShapeWeight(1) + (70 / openTime) * Time.deltaTime);
            if (skinedMeshRenderer.GetBlendShapeWeight(1) > 30)
            {
                isOpen = true;
            }
            yield return null;
        }
        // Snaps to the fully open value of 70, removing any overshoot from the last frame.
        skinedMeshRenderer.SetBlendShapeWeight(1, 70);
        isOpening = false;
    }

    private IEnumerator closeShell()
    {
        openTimer = 0;
        isOpening = true;
        while (openTimer < openTime)
        {
            openTimer += Time.deltaTime;
            skinedMeshRenderer.SetBlendShapeWeight(1, skinedMeshRenderer.GetBlendShapeWeight(1) - (70 / openTime) * Time.deltaTime);
            // isOpen turns false only once the weight falls below 40, so a closing shell stays
            // vulnerable for the first part of its motion.
            if (skinedMeshRenderer.GetBlendShapeWeight(1) < 40)
            {
                isOpen = false;
            }
            yield return null;
        }
        skinedMeshRenderer.SetBlendShapeWeight(1, 0);
        isOpening = false;
    }

    private IEnumerator dieCoroutine()
    {
        collider.enabled = false;
        deathEffect.SetActive(true);
        float timer = 0;
        Vector3 auxVec = gameObject.transform.localScale;
        while(timer < 0.3f)
        {
            timer += Time.deltaTime;
            // Linear shrink: at timer 0.15 the scale is half the starting scale, and zero at 0.3
            // s.
            gameObject.transform.localScale = auxVec - (auxVec * timer / 0.3f);
            yield return null;
        }
        skinedMeshRenderer.enabled = false;
        yield return new WaitForSeconds(0.7f);
        deathEffect.SetActive(false);
        PoolsController.getInstance().putIntoPool(GetComponent<Poolable>());
        // Renderer and collider are turned back on after pooling so the next use is visible and
        // solid; resetStats restores the scale.
        skinedMeshRenderer.enabled = true;
        collider.enabled = true;
    }

}
