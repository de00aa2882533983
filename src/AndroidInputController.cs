/*
 * Turns up to two on-screen touches into the shared input state on Android, treating a left and a
 * right circular stick area. Each frame Update first clears the one-frame Dashing and UsingActive
 * flags, then reads the touches, then reads the back key. Each stick owns one CustomTouch slot, so
 * a finger claims a slot by starting in or sliding into its circle and gives it up when lifted. A
 * finger that starts a second tap on a stick shortly after the first sets Dashing or UsingActive.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class AndroidInputController : InputController {

  /// <summary>
  /// Screen-space centres of the left and right joystick images, read from their RectTransform
  /// positions in initElements.
  /// </summary>
  public Vector2 centroI;
  public Vector2 centroD;
  public int unidad;
  public int radio;

  /// <summary>
  /// One slot per stick, where an id of -1 means that no finger owns the slot.
  /// </summary>
  public static CustomTouch touchI;
  public static CustomTouch touchD;

  private Vector3 vAux;
  private Touch auxTouch;

  public class CustomTouch
  {
    public Vector2 pos;
    public int id;
    public bool active;
    public int touchCount;
    /// <summary>
    /// Only set on a Began touch and never cleared by reset, so the time of the last tap survives
    /// lifting the finger, which the double-tap checks need.
    /// </summary>
    public float lastBegan;
    public CustomTouch()
    {
      pos = new Vector2 ();
      id = -1;
      active = false;
      touchCount = 0;
    }
    public void reset()
    {
      pos = Vector2.zero;
      id = -1;
      active = false;
      touchCount = 0;
    }
    public void convertFromTouch(Touch t)
    {
      pos = t.position;
      id = t.fingerId;
      // Ended or Canceled touches give an inactive slot.
      active = (t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled) ? true : false;
    }
    override public string ToString()
    {
      return id+" / "+pos.x+"-"+pos.y+" / "+touchCount+"/"+lastBegan+"/"+active;
    }
  }

  protected override void initElements()
  {
    moveDirection = new Vector2 ();
    weaponRotation = Quaternion.identity;
    touchI = new CustomTouch ();
    touchD = new CustomTouch ();
    vAux = new Vector3 ();
    unidad = Screen.width / 16;
    // Needs an object named AndroidControls with an AndroidSetScreenControls component to exist
    // when Awake runs.
    Image img = GameObject.Find ("AndroidControls").GetComponent<AndroidSetScreenControls> ().joyLeft;
    centroI = new Vector2(img.gameObject.GetComponent<RectTransform>().position.x,img.gameObject.GetComponent<RectTransform>().position.y);
    img = GameObject.Find ("AndroidControls").GetComponent<AndroidSetScreenControls> ().joyRight;
    centroD = new Vector2(img.gameObject.GetComponent<RectTransform>().position.x,img.gameObject.GetComponent<RectTransform>().position.y);
    // Both circles use this radius, taken from half the right image's width scaled by Screen.width
    // / 1080; for example a width of 300 on a 2160-pixel screen gives 150 * 2160 / 1080 = 300.
    radio = (int)(((img.gameObject.GetComponent<RectTransform>().sizeDelta.x / 2)) * Screen.width / 1080);
  }

	void Awake ()
  {
    initElements ();
  }

  void Update ()
  {
    // Clearing first means the flags set during this frame's touch handling stay true for exactly
    // this frame.
    resetButtons ();
    checkMovementInputs();
    checkBackButton ();
  }

  protected override void checkMovementInputs()
  {
    /* Evento toque principio */
    if (Input.touchCount == 0) {
      touchI.active = false;
      touchD.active = false;
      shooting = false;
      moveDirection.x = 0;
      moveDirection.y = 0;
    } else {
      // Any touches after the first two are ignored.
      for (int i = 0; i < Input.touchCount && i < 2; ++i) {
        auxTouch = Input.touches [i];

        if (auxTouch.phase == TouchPhase.Began) {
          if (Math.Pow (auxTouch.position.x - centroI.x, 2) + Math.Pow (auxTouch.position.y - centroI.y, 2) < Math.Pow (radio, 2)) {
            if (!touchI.active) {
              touchI.convertFromTouch (auxTouch);
              // DASHING
              checkIsDashing ();
              touchI.lastBegan = Time.time;
            }
          }
          else if (Math.Pow (auxTouch.position.x - centroD.x, 2) + Math.Pow (auxTouch.position.y - centroD.y, 2) < Math.Pow (radio, 2)) {
            if (!touchD.active) {
              touchD.convertFromTouch (auxTouch);
              // ACTIVE
              checkIsUsingActive ();
              touchD.lastBegan = Time.time;
            }
          }
        }
				else if (auxTouch.phase == TouchPhase.Moved)
        {
          // A finger sliding into a free stick's circle takes that slot and releases the other
          // stick's slot if it held it, which moves the stick to the new area.
          if (Math.Pow (auxTouch.position.x - centroI.x, 2) + Math.Pow (auxTouch.position.y - centroI.y, 2) < Math.Pow (radio, 2)) {
            if (!touchI.active) {
              touchI.convertFromTouch (auxTouch);
              if (touchD.active && touchD.id == auxTouch.fingerId) {
                touchD.reset ();
              }
            }
            
          }
          else if (Math.Pow (auxTouch.position.x - centroD.x, 2) + Math.Pow (auxTouch.position.y - centroD.y, 2) < Math.Pow (radio, 2)) {
            if (!touchD.active) {
              touchD.convertFromTouch (auxTouch);
              if (touchI.active && touchI.id == auxTouch.fingerId) {
                touchI.reset ();
              }
            }
          }
        }
        else if (auxTouch.phase == TouchPhase.Ended || auxTouch.phase == TouchPhase.Canceled)
        {
          if (touchI.id == auxTouch.fingerId) {
            //En caso de no existir reseteamos
            touchI.reset ();

          } else if (touchD.id == auxTouch.fingerId) {
            //En caso de no existir reseteamos
            touchD.reset ();
          }
        }
        // Once a slot is claimed, its finger is tracked even outside the circle, and the direction
        // is always unit length; a touch at centre plus (30,40) gives atan2(40,30), so the
        // direction is (0.6, 0.8).
        if (touchI.active) {
          if (auxTouch.fingerId == touchI.id) {
            touchI.pos = auxTouch.position;
            float angulo = Mathf.Atan2 (touchI.pos.y - centroI.y, touchI.pos.x - centroI.x);
            moveDirection.x = (float)Math.Cos (angulo);
            moveDirection.y = (float)Math.Sin (angulo);
          }

        } else {
          moveDirection.x = 0;
          moveDirection.y = 0;
        }

        if (touchD.active) {
          if (auxTouch.fingerId == touchD.id) {
            touchD.pos = auxTouch.position;
            // Screen x and y map to world x and z, so the weapon faces along the ground plane.
            vAux.x = touchD.pos.x - centroD.x;
            vAux.y = 0;
            vAux.z = touchD.pos.y - centroD.y;
            weaponRotation = Quaternion.LookRotation (vAux);
            shooting = true;
          }
        } else {
          shooting = false;
        }
      }
    }
  }

  protected override void checkIsDashing()
  {
    // With the last tap at 5.0 and a new one at 5.15, the gap of 0.15 is under 0.2, so the count
    // reaches 1 and Dashing is set.
    if ((Time.fixedTime - touchI.lastBegan) < 0.2f) {
      touchI.touchCount++;
      if (touchI.touchCount >= 1) {
        Dashing = true;
        touchI.touchCount = 0;
        touchI.lastBegan = 0f;
      }

    } else {
      touchI.touchCount = 0;
    }
  }

  protected override void checkIsUsingActive()
  {
    if ((Time.fixedTime - touchD.lastBegan) < 0.2f) {
      touchD.touchCount++;
      if (touchD.touchCount >= 1) {
        UsingActive = true;
        touchD.touchCount = 0;
        touchD.lastBegan = 0f;
      }

    } else {
      touchD.touchCount = 0;
    }
  }

  protected override void checkWeaponRotationInputs()
  {
    //NO LO NECESITAMOS
  }
	
  protected override void checkIsShooting()
  {
    //NO LO NECESITAMOS
  }
	
	//Eventos
  private void resetButtons()
  {
    Dashing = false;
    UsingActive = false;
  }

  protected override void checkBackButton()
  {
    // Unity reports the Android back key as Escape, so this is true only on the frame it is
    // pressed.
    if (Input.GetKeyDown (KeyCode.Escape)) {
      BackButton = true;
    } else {
      BackButton = false;
    }
  }
}
