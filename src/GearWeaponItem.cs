using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One shop entry for a weapon. Its level is 0 when the weapon is not owned, and prices[level] is
/// the cost of the next purchase at that level.
/// </summary>
public class GearWeaponItem : MonoBehaviour {

	public GameObject weaponPrefab;		// Prefab de la arma a la que hace referencia esta entrada
	public string prefabName;			// Nombre del prefab de la arma.

	public string id;					// Identificador unico de este elemento/arma.
	public string weaponName;			// Nombre que tendra esta arma en la tienda.
	public int level;					// Nivel actual en el que se encuentra esta arma.
	/// <summary>
	/// Index 0 is the purchase price and index n is the cost to go from level n to n+1.
	/// loadWeaponItemData shows prices[level] only while level is below WeaponMaxLevel, so such an
	/// owned level must index inside the array.
	/// </summary>
	public int[] prices;				// Precio al que costara cada nivel de cada arma
	public string description;			// Descripcion de los atributos de esta arma.
	/// <summary>
	/// Entry level-1 is read for an owned weapon, so level 1 uses index 0.
	/// </summary>
	public string[] updateDescriptions;	// Array con la lista de descripciones de las actualizaciones de esta arma para cada nivel.
	public string upgradeObjectDescription;	// Descripcion de los objetos que sirven para actualizar esta arma.

	public Image weaponImage;			// Imagen de la arma
	public Text weaponNameText;			// Texto con el nombre de la arma
	public Text levelText;				// Texto con el nivel de la arma
	public Text currentPriceText;		// Texto con el precio del nivel actual de la arma

	public GameObject blackPanel;		// Panel negro con icono de candado para indicar que el item no esta desbloqueado todavia

	public GameObject equippedIcon;		// Icono de que esta arma esta equipada

	public WeaponModalWindow weaponModalView;	// Ventana modal que se abrira al pulsar este boton

	/// <summary>
	/// Copied from the Weapon component on weaponPrefab in Start, so it stays 0 until Start has
	/// run.
	/// </summary>
	private int weaponMaxLevel;					// Nivel maximo al que puede llegar la arma(Guardado por comodidad para evitar multiples llamadas a funciones).
	/// <summary>
	/// Captured in Awake before any red tint can be applied, so it holds the designer's colour.
	/// </summary>
	private Color basePriceColor;				// Color del texto del precio por defecto(Para poder cambiarlo y verlo en rojo cuando no se tenga suficiente dinero para comprarla).

	public int WeaponMaxLevel { get { return weaponMaxLevel; } set { weaponMaxLevel = value; } }


	// Use this for initialization
	void Awake() {

		// Añadimos el prefijo weapon_ delante de la id del weaponItem
		id = "weapon_" + id;

		// Obtenermos el color base del texto para ajustarlo posteriormente dependiendo de si tenemos suficiente dinero comprarlo o no
		basePriceColor = currentPriceText.color;

		// Hacemos que este item reciba una notificacion cada vez que el dinero del jugador cambie
		NotificationCenter.DefaultCenter.AddObserver(this, "moneyValueChanged");
	}

	// Use this for initialization
	void Start () {

		// Obtenemos el nivel maximo al que puede llegar este arma
		WeaponMaxLevel = weaponPrefab.GetComponent<Weapon>().levelMax;

		// Cargamos los valores del item de tienda
		loadWeaponItemData();
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// This runs before Start, so level still holds its serialized value rather than the saved one.
	/// At max level there is no next price, so the base colour is kept.
	/// </summary>
	void OnEnable ()
	{

		// Si existe el controlador de datos y no se tiene suficiente dinero para comprar el item se muestra el precio en rojo, en otro caso con su color base.
		if (SavedDataController.instance != null && level < WeaponMaxLevel && SavedDataController.instance.ScoreSavedData.Money < prices [level]) {
			// Red marks a price the player cannot afford.
			currentPriceText.color = new Color (1f, 0f, 0f);
		} else {
			currentPriceText.color = basePriceColor;
		}
	}

	/// <summary>
	/// Method <c>loadWeaponItemData</c> 
	/// Carga los datos del elemento dependiendo de si el usuario posee o no el arma en cuestion.
	/// </summary>
	public void loadWeaponItemData() {

		// Comprobamos si los argumentos obligatorios han sido metidos correctamente(id y nombre)
		if (checkValidArguments()) {

			// Cargamos el nombre del arma
			weaponNameText.text = weaponName;

			// Comprobamos si el usuario posee el arma o no
			UnlockedWeapon weapon = SavedDataController.instance.UnlockedItemsSavedData.getUnlockedWeapon (id);
			// A null result means the weapon is not owned. That branch shows level 0 and the first
			// price.
			if (weapon != null) {

				// Se oculta el panel negro
				blackPanel.SetActive (false);

				// Se asigna el nivel actual de la arma para mayor comodidad a la hora de realizar comprobaciones posteriormente
				level = weapon.level;

				// Se carga el nivel actual en el que se encuentra el arma
				levelText.text = "LEVEL: " + weapon.level;

				// Se carga el precio actual del arma si no es el nivel maximo
				if (level < WeaponMaxLevel) {
					// Only reached below max level, so a max-level weapon never reads past the
					// last price.
					currentPriceText.text = prices [level].ToString ();
					// There is no else branch that restores basePriceColor. A price that was red
					// stays red until OnEnable or moneyValueChanged resets it.
					if (SavedDataController.instance.ScoreSavedData.Money < prices [level]) {
						currentPriceText.color = new Color (1f, 0f, 0f);
					}
				} else {
					// Reached once level equals or passes WeaponMaxLevel, and it replaces the
					// price.
					currentPriceText.text = "(Max. Level)";
				}

			} else {

				// Se asigna el nivel cero a la arma y lo mostramos para indicar que el jugador no la posee
				level = 0;
				// The black lock panel is not changed on this path, so it keeps its scene state.
				levelText.text = "Not Owned";

				// Se muestra el precio a pagar por la arma
				currentPriceText.text = prices [0].ToString ();
				// level was just set to 0, so this compares against the same prices[0] shown
				// above.
				if (SavedDataController.instance.ScoreSavedData.Money < prices [level]) {
					currentPriceText.color = new Color (1f, 0f, 0f);
				}
			}

			// Comprobaremos si el arma esta equipada o no para mostrar el icono
			if (SavedDataController.instance.GearSavedData.EquippedGearWeaponItemID == id) {
				// equipWeapon also writes the equipped data back to the save and posts
				// weaponChanged. Loading an equipped item therefore re-saves it.
				equipWeapon ();
			} else {
				// Only this item's icon is cleared, so other items keep their own state.
				equippedIcon.SetActive (false);
			}

			// Añadimos esta arma a la lista global de elementos de armas que hay en la escena!
			GetComponentInParent<GearWeaponList>().WeaponItemsList.Add(this);
		}

	}

	/// <summary>
	/// Method <c>checkValidArguments</c> 
	/// Comprueba que que los elementos obligatorios para crear un item de tienda han sido añadidos correctamente.
	/// </summary>
	/// <returns>
	/// Devuelve TRUE si todos los elementos obligatorios son correctos o FALSE en caso de que haya
	/// algun elemento incorrecto(ya sea una string sin valor o un array vacio).
	/// </returns>
	private bool checkValidArguments() {

		// Awake has already prefixed id with "weapon_", so after Awake this check cannot fail on
		// an empty id.
		if (id == null || id.Equals (string.Empty)) {
			Debug.Log ("ERROR: El item de tienda " + gameObject.name + " no tiene ninguna ID asignada");
			return false;
		}

		if (weaponName == null || weaponName.Equals (string.Empty)) {
			Debug.Log ("ERROR: El item de tienda " + gameObject.name + " no tiene ningún nombre asignado");
			return false;
		}

		// A null prices array would throw here rather than log an error.
		if (prices.Length == 0) {
			Debug.Log ("ERROR: El item de tienda " + gameObject.name + " no tiene ningun precio asignado");
			return false;
		}

		return true;
	}


	/// <summary>
	/// Method <c>openWeaponModalWindow</c> 
	/// Abre una ventana modal con los datos de esta arma.
	/// </summary>
	public void openWeaponModalWindow() {

		// Se ejecuta el sonido
		GetComponent<SoundFXController> ().playClip ("buttonClick");

		// Pedimos la ventana modal que cree una ventana modal con los datos de esta arma.
		weaponModalView.createWeaponModalWindow(this, id, weaponImage.sprite, weaponName, level, prices, description, updateDescriptions, upgradeObjectDescription);
	}

	/// <summary>
	/// Method <c>equipWeapon</c> 
	/// Equipa el arma en la nave del jugador.
	/// </summary>
	public void equipWeapon() {

		// Nos guardamos la referencia del GearWeaponList que tiene este item
		GearWeaponList gearWeaponList = GetComponentInParent<GearWeaponList>();

		// Si hay algun weapon item equipado se desequipa
		if (gearWeaponList.EquippedGearWeaponItem != null) {
			// The previous item's icon is turned off before this one's is turned on, so only one
			// weapon shows as equipped.
			gearWeaponList.EquippedGearWeaponItem.equippedIcon.SetActive (false);
		}

		// Se equipa esta weapon y se guarda su referencia en la lista
		equippedIcon.SetActive (true);
		gearWeaponList.EquippedGearWeaponItem = this;

		// Se actualiza el controlador de datos para actualizar su arma equipada
		SavedDataController.instance.GearSavedData.EquippedGearWeaponItemID = id;
		// Stored as a resource path under Prefabs/Weapons, built from prefabName and not from id.
		SavedDataController.instance.GearSavedData.EquippedWeapon = "Prefabs/Weapons/" + prefabName;
		// Stores the level at equip time. Upgrading later does not change this value unless
		// equipWeapon runs again.
		SavedDataController.instance.GearSavedData.WeaponLevel = level;
		SavedDataController.instance.saveGearSavedData ();

		// Posted after the save, so listeners read the updated GearSavedData.
		NotificationCenter.DefaultCenter.PostNotification (this, "weaponChanged");

	}

	/// <summary>
	/// Method <c>moneyValueChanged</c> 
	/// Recibe una notificacion sobre el cambio del dinero del jugador y muestra en el elemento el precio en rojo si no se posee suficiente dinero para comprar el elemento.
	/// </summary>
	private void moneyValueChanged() {

		// Se comprueba si no ha llegado al nivel maximo para poner el texto en rojo en caso de no tener dinero
		if (level < WeaponMaxLevel) {

			// Se muestra el texto del color dependiendo de si se tiene el dinero suficiente para comprarlo o no
			if (SavedDataController.instance.ScoreSavedData.Money < prices [level]) {
				currentPriceText.color = new Color (1f, 0f, 0f);
			} else {
				currentPriceText.color = basePriceColor;
			}

		} else {

			// Si esta arma esta en el nivel maximo no mostramos el texto en rojo
			currentPriceText.color = basePriceColor;
		}

	}
}
