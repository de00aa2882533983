using UnityEngine;

/*              Input Controller
 * - Clase que se ocupará de recoger las entradas de teclado, ratón, joysticks, ... En plataformas móviles
 * - Factory Method para instanciar el controlador correcto según la plataforma de ejecución
 * - Almacena el input recibido de manera que quede disponible en cualquier momento para que sea leído por los scripts necesarios
*/

public abstract class InputController : MonoBehaviour {
  /// <summary>
  /// Single shared controller, set only by initializeInputController.
  /// </summary>
  private static InputController instance;

  protected Vector2 moveDirection;
  protected Quaternion weaponRotation;
  protected bool shooting;
  protected bool dashing;
  protected bool usingActive;
  protected bool backButton;

  protected abstract void initElements();
  protected abstract void checkMovementInputs();
  protected abstract void checkWeaponRotationInputs();
  protected abstract void checkIsShooting();
  protected abstract void checkIsDashing();
  protected abstract void checkIsUsingActive();
  protected abstract void checkBackButton();

  public Vector2 MoveDirection { get { return moveDirection; } }
  public Quaternion WeaponRotation { get { return weaponRotation; } }
  public bool Shooting { get { return shooting; } }
  /// <summary>
  /// These setters let subclasses raise and clear the one-frame action flags.
  /// </summary>
  public bool Dashing { get { return dashing; } set { dashing = value; } }
  public bool UsingActive { get { return usingActive; } set { usingActive = value; } }
  public bool BackButton { get { return backButton; } set { backButton = value; } }


  /// <summary>
  /// Returns null until initializeInputController has run, and also on platforms it does not
  /// handle.
  /// </summary>
  public static InputController getInstance()
  {
    return instance;
  }

  // Inicialización del controlador dependiendo de la plataforma
  public static void initializeInputController ()
  {
    // Only Android and Windows get a controller; on any other platform the instance stays null.
    if (Application.platform == RuntimePlatform.Android)
      instance = new GameObject ("InputController").AddComponent<AndroidInputController> ();
    else if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
      instance = new GameObject ("InputController").AddComponent<WindowsInputController> ();
 }
}
