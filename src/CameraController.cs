/*
 * Keeps the camera at a fixed height over a point that leads the player according to movement
 * input and weapon aim. It also provides screen shake, a timed glitch image effect, time-scale
 * slowdowns and a scripted move to a point. Three nested children under the player carry the rig:
 * "CameraCenter" is offset by move input, "CameraWeaponRoation" turns toward the weapon rotation,
 * and "CameraObjective", pushed forward while shooting, gives the target position. Each fixed step
 * either runs the scripted move or SmoothDamps toward that target. The slowdown coroutines share
 * flags, so only one slowdown runs at a time and time scale returns to 1 when it ends.
 */
using UnityEngine;
using System.Collections;

public class CameraController : MonoBehaviour
{
    /// <summary>
    /// Offset of the look-ahead point per unit of move input; the shooting value applies instead
    /// while firing.
    /// </summary>
    public float movementDistance = 4f;
    public float movementDistanceShooting = 2f;
    public float shootingDistance = 0.5f;
    public Transform playerTranform;
    public float dampSmoothTime = 0.25f;
    public GlitchEffect glitchCameraEffect;

    private PlayerController player;
    /// <summary>
    /// Fixed camera height; every target position has its y replaced by this value.
    /// </summary>
    private float zoom = 28f;
    public float movementSmooth;
    private Vector3 cameraTransform, smoothDampSpeed, aux;
    private bool trackPlayer;

    public float shakeRadius = 40f;
    private Transform cameraWeaponRotation;
    private Transform cameraCenter;

    private Transform cameraObjective;

    public bool TrackPlayer
    {
        get
        {
            return trackPlayer;
        }

        set
        {
            trackPlayer = value;
        }
    }

    private bool trackRightJoystick;

    public bool TrackRightJoystick
    {
        get
        {
            return trackRightJoystick;
        }

        set
        {
            trackRightJoystick = value;
            // Following the right joystick turns off player tracking, and clearing it turns
            // tracking back on.
            trackPlayer = !value;
        }
    }

    private float lookRightJoyDistance;
    private float movementRightJoySmooth;
    private static CameraController instance;

    public static CameraController Instance
    {
        get
        {
            return instance;
        }
    }

    private void Awake()
    {
        // Caps rendering at 60 frames per second for the whole application.
        Application.targetFrameRate = 60;
        isSlowingDownTime = false;
        isSlowingUpTime = false;
        isTimeSlowed = false;
        player = playerTranform.gameObject.GetComponent<PlayerController>();
        destinationPoint = new Vector3();
        TrackPlayer = true;
        movingToLocation = false;
        movementRightJoySmooth = movementSmooth;
        // Static access returns the camera that ran Awake most recently.
        instance = this;
        aux = Vector3.zero;
        smoothDampSpeed = Vector3.zero;
    }

    // Use this for initialization
    void Start()
    {
        cameraTransform = new Vector3(0, zoom, 0);
        StartCoroutine(doGlitchAnimation(0.5f, 2.0f));
        // Lookups go from parent to child, so the rig must be nested in this order under the
        // player.
        cameraCenter = playerTranform.FindChild("CameraCenter");
        cameraWeaponRotation = cameraCenter.FindChild("CameraWeaponRoation");
        cameraObjective = cameraWeaponRotation.FindChild("CameraObjective");
    }

    private bool movingToLocation;
    private Vector3 destinationPoint;
    private float speed;
    private bool trackPlayerAfterMove;

    float multiplier;
    public bool shakeWhileShooting = false;
    // Update is called once per frame
    void FixedUpdate()
    {
        if (player.playerEnabled)
        {
            // With the player disabled, the look-ahead offset collapses to zero.
            multiplier = InputController.getInstance().Shooting ? movementDistanceShooting : movementDistance;
        } else
        {
            multiplier = 0;
        }
        // Input x drives z and input y drives negative x: move input (1, 0) with a multiplier of 4
        // gives an offset of (0, 0, 4).
        aux.z = InputController.getInstance().MoveDirection.x * multiplier;
        aux.y = 0;
        aux.x = -InputController.getInstance().MoveDirection.y * multiplier;

        // Closes a fraction movementSmooth * fixedDeltaTime of the remaining gap each step; for
        // example, 5 * 0.02 closes 10% of it.
        cameraCenter.localPosition = Vector3.Lerp(cameraCenter.localPosition, aux, movementSmooth * Time.fixedDeltaTime);
        cameraWeaponRotation.rotation = Quaternion.Slerp(cameraWeaponRotation.rotation, InputController.getInstance().WeaponRotation, movementSmooth * Time.fixedDeltaTime);

        // camera transform
        cameraTransform = cameraObjective.position;

        // the y of the camera should stay the same as the zoom
        cameraTransform.y = zoom;

        // A scripted move overrides tracking until it arrives.
        if (movingToLocation)
        {
            moveToLocationAux();
        } else if (trackPlayer)
        {
            // Change the position of the camera to the player's position with SmoothDamp
            transform.position = Vector3.SmoothDamp(transform.position, cameraTransform, ref smoothDampSpeed, dampSmoothTime);
        }

        if (player.playerEnabled && InputController.getInstance().Shooting)
        {
            // While firing, the objective creeps forward at 1 unit per second up to
            // shootingDistance; otherwise it returns toward 0 at 2 units per second.
            if (cameraObjective.transform.localPosition.z < this.shootingDistance)
            {
                aux.Set(0, 0, cameraObjective.transform.localPosition.z);
                aux.z += 1f * Time.fixedDeltaTime;
                cameraObjective.transform.localPosition = aux;
            }
        } else if (cameraObjective.transform.localPosition.z > 0 && !InputController.getInstance().Shooting)
        {
            aux.Set(0, 0, cameraObjective.transform.localPosition.z);
            aux.z -= 2f * Time.fixedDeltaTime;
            cameraObjective.transform.localPosition = aux;
        }
    }

    public void shakeCameraDamage()
    {
        shakeCameraDamage(0.5f);
    }

    public void shakeCameraDamage(float shakeDistance)
    {
        StartCoroutine(shakeCameraDamageCoroutine(shakeDistance));
        StartCoroutine(doGlitchAnimation(0.05f, 10f));
    }

    public void shakeCameraDamage(float shakeDistance, bool glitchAnimation)
    {
        StartCoroutine(shakeCameraDamageCoroutine(shakeDistance));
        if (glitchAnimation)
        {
            StartCoroutine(doGlitchAnimation(0.05f, 10f));
        }
    }

    private bool isSlowingDownTime, isSlowingUpTime, isTimeSlowed;

    public void slowTime(float slowFactor, float decreaseTime, float increaseTime, float slowTime)
    {
        // A request is dropped while time is already slowed, and isTimeSlowed stays set until a
        // speed-up finishes.
        if (!isTimeSlowed)
        {
            StartCoroutine(slowTimeCoroutine(slowFactor, decreaseTime, increaseTime, slowTime));
        }
    }

    public void slowDownTime(float slowFactor, float decreaseTime)
    {
        if (!isTimeSlowed)
        {
            StartCoroutine(slowDownTimeCoroutine(slowFactor, decreaseTime));
        }
    }

    public void slowUpTime(float increaseTime)
    {
        // Ignored unless a slowdown has happened.
        if (isTimeSlowed)
        {
            StartCoroutine(slowUpTimeCoroutine(increaseTime));
        }
    }

    IEnumerator shakeCameraDamageCoroutine(float shakeDistance)
    {
        int auxInt = 1;
        // Jumps sideways by shakeDistance, alternating sign each frame, while the amplitude decays
        // by 1.5 per second, so an amplitude of 0.5 lasts about a third of a second.
        while (shakeDistance > 0)
        {
            // Frames with zero deltaTime, such as during a pause at time scale 0, neither advance
            // nor move the shake.
            if (Time.deltaTime != 0)
            {
                cameraTransform.Set(cameraTransform.x + shakeDistance * auxInt, cameraTransform.y, cameraTransform.z);
                transform.position = cameraTransform;
                auxInt *= -1;
                shakeDistance -= Time.deltaTime * 1.5f;
            }
            yield return null;
        }
    }

    IEnumerator slowTimeCoroutine(float slowFactor, float decreaseTime, float increaseTime, float slowTime)
    {
        StartCoroutine(slowDownTimeCoroutine(slowFactor, decreaseTime));
        while (isSlowingDownTime)
        {
            yield return null;
        }

        // WaitForSeconds counts scaled time, so at time scale 0.5 a slowTime of 2 waits 1 scaled
        // second, which is 2 real seconds.
        yield return new WaitForSeconds(slowTime * Time.timeScale);

        StartCoroutine(slowUpTimeCoroutine(increaseTime));
    }

    /// <summary>
    /// Time scale falls in a line from 1 to slowFactor.
    /// </summary>
    IEnumerator slowDownTimeCoroutine(float slowFactor, float decreaseTime)
    {
        isSlowingDownTime = true;
        isTimeSlowed = true;
        float timer = 0;
        while (timer < decreaseTime)
        {
            timer += Time.deltaTime * Time.timeScale;
            // With a slowFactor of 0.2, halfway through the timer the scale is 1 - 0.8 * 0.5 =
            // 0.6.
            Time.timeScale = 1 - (1 - slowFactor) * timer / decreaseTime;
            yield return null;
        }
        // Snaps to the exact target because the last step can overshoot.
        Time.timeScale = slowFactor;
        isSlowingDownTime = false;
    }

    IEnumerator slowUpTimeCoroutine(float increaseTime)
    {
        isSlowingUpTime = true;

        float timer = 0;
        float initScale = Time.timeScale;
        while (timer < increaseTime)
        {
            timer += Time.deltaTime * Time.timeScale;
            // From a starting scale of 0.2, halfway through the timer the scale is 0.2 + 0.8 * 0.5
            // = 0.6.
            Time.timeScale = initScale + (1f - initScale) * timer / increaseTime;
            yield return null;
        }
        Time.timeScale = 1f;

        isSlowingUpTime = false;
        // Both flags clear only here, so a new slowdown is refused until time scale is back to 1.
        isTimeSlowed = false;
    }

    IEnumerator doGlitchAnimation(float time, float intensity)
    {
        if (glitchCameraEffect != null)
        {
            glitchCameraEffect.enabled = true;
            glitchCameraEffect.intensity = intensity;
            // This wait runs on scaled time, so the effect lasts longer in real time while time is
            // slowed.
            yield return new WaitForSeconds(time);
            glitchCameraEffect.enabled = false;
        }
        else
            yield return null;

    }

    public void doRandomGlitchAnimation(float time)
    {
        // Float Random.Range includes both ends, so the intensity lies from 0 to 10.1.
        StartCoroutine(doGlitchAnimation(time, Random.Range(0f, 10.1f)));
    }

    public void moveToLocation(Vector3 location, float speed, bool trackPlayerAfterMove)
    {
        movingToLocation = true;
        destinationPoint = new Vector3(location.x, location.y, location.z);
        this.speed = speed;
        this.trackPlayerAfterMove = trackPlayerAfterMove;
        // trackPlayerAfterMove decides whether tracking resumes on arrival.
        if (trackPlayer)
        {
            trackPlayer = false;
        }
    }

    private void moveToLocationAux()
    {
        // speed is a distance per fixed step, not per second.
        transform.position = Vector3.MoveTowards(transform.position, destinationPoint, speed);
        // Arrival checks only x and z, each within 0.05; height is ignored.
        if (Mathf.Abs(transform.position.x - destinationPoint.x) <= 0.05)
        {
            if (Mathf.Abs(transform.position.z - destinationPoint.z) <= 0.05)
            {
                movingToLocation = false;
                if (trackPlayerAfterMove)
                {
                    trackPlayer = true;
                }
            }
        }
    }

}
