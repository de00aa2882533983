/*
 * Reads keyboard and mouse into the shared input state on Windows, polling every check each frame
 * from Update. Movement comes from the Horizontal and Vertical axes, aim from the cursor's
 * position relative to the screen centre, and shooting, dashing and the active item from mouse and
 * key presses. Two debug keys kill all spawned enemies and slow time.
 */
using UnityEngine;

public class WindowsInputController : InputController {

  private Vector3 screenCenter;
  private Vector3 auxMouseInput;
  private float kButtonCoolDown;

  void Awake ()
  {
    initElements ();
  }

  void Update ()
  {
    checkMovementInputs ();
    checkWeaponRotationInputs ();
    checkIsShooting ();
    checkIsDashing ();
    checkIsUsingActive ();
    checkBackButton ();
  }

  protected override void initElements()
  {
    moveDirection = new Vector2 ();
    auxMouseInput = new Vector3 ();
    // Screen y is stored in z so it matches the XZ aim vector built from the mouse.
    screenCenter = new Vector3 (Screen.width * 0.5f, 0f, Screen.height * 0.5f);
    weaponRotation = Quaternion.identity;
  }

  protected override void checkMovementInputs()
  {
    moveDirection.x = Input.GetAxis ("Horizontal");
    moveDirection.y = Input.GetAxis ("Vertical");
    // Diagonal input such as (1,1) has length 1.41 and is scaled to about (0.71, 0.71), so
    // diagonals are no faster.
    if (moveDirection.magnitude > 1f)
      moveDirection.Normalize ();

    // The cooldown starts at zero and, while K is held, the kill repeats at most once every 0.6
    // seconds on each Spawner-tagged object that has a Spawner component.
    if (Input.GetKey (KeyCode.K) && kButtonCoolDown < Time.fixedTime) {
      kButtonCoolDown = Time.fixedTime + 0.6f;
      GameObject[] levelSpawners = GameObject.FindGameObjectsWithTag ("Spawner");
      foreach (GameObject spawnerAux in levelSpawners)
      {
        Spawner spawAux = spawnerAux.GetComponent<Spawner> ();
        if (spawAux != null) {
          spawAux.killAllEnemys (true);
        }
      }
    }

    if (Input.GetKeyDown (KeyCode.X)) {
      CameraController.Instance.slowTime (0.35f, 0.4f, 0.4f, 4f);
      Debug.Log("Slowing time");
    }
  }

  protected override void checkWeaponRotationInputs()
  {
    auxMouseInput.Set (Input.mousePosition.x, 0f, Input.mousePosition.y);
    // Aim points from screen centre to cursor on the XZ plane. For example, cursor (1080,0) with
    // centre (960,540) gives direction (120,0,-540). If the cursor is exactly at the centre, the
    // direction is the zero vector and the aim keeps its last rotation.
    if (auxMouseInput != screenCenter)
      weaponRotation = Quaternion.LookRotation (auxMouseInput - screenCenter);
  
  }
	
  protected override void checkIsShooting()
  {
    // Shooting stays true for as long as the button is held.
    if (Input.GetMouseButton (0)) {
      shooting = true;
    } else {
      shooting = false;
    }
  }
	
  protected override void checkIsDashing()
  {
    // Dashing and UsingActive use down events, so each is true only on the frame of the press.
    if (Input.GetKeyDown (KeyCode.Space)) {
      Dashing = true;
    } else {
      Dashing = false;
    }
  }
	
  protected override void checkIsUsingActive()
  {
    if (Input.GetMouseButtonDown (1)) {
      UsingActive = true;
    } else {
      UsingActive = false;
    }
  }

  protected override void checkBackButton()
  {
    if (Input.GetKeyDown (KeyCode.Escape)) {
      BackButton = true;
    } else {
      BackButton = false;
    }
  }
}
