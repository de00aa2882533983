using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Places the weapon entries in a vertical list, clamps the scroll range, and tracks which entry is
/// equipped.
/// </summary>
public class GearWeaponList : MonoBehaviour {

    /// <summary>
    /// Not read by the code in this class.
    /// </summary>
    public string defaultWeaponID;  // Identificador unico del arma por defecto de la lista.

    private GearWeaponItem equippedGearWeaponItem;  // Weapon Item que este actualmente equipado.

	public RectTransform content;	// RectTransform del content de la lista.
	/// <summary>
	/// Upper limit for content.localPosition.y, applied in listMooved.
	/// </summary>
	public float maxHeight;			// Altura máxima que puede alcanzar esta lista.
	/// <summary>
	/// Lower limit for content.localPosition.y.
	/// </summary>
	public float minHegith;			// Altura mínima a la que puede bajar esta lista.
	private Vector3 auxVec;			// Vector 3 auxiliar para colocar los elementos de la lista.

	private List<GearWeaponItem> weaponItemsList = new List<GearWeaponItem> ();		// Lista de items de tipo GearWeaponItem que esta lista contiene.

	/// <summary>
	/// Example: the children sit at y = 105, 20, -65, -150 and so on, 85 units apart.
	/// </summary>
	private float firstElementPos = 105f;					// Posicion en eje Y del primer elemento de la lista.
	private float distanceBetweenElements = 85f;			// Distancia en el eje Y entre cada uno de los elementos de esta lista.

	public GearWeaponItem EquippedGearWeaponItem { get { return equippedGearWeaponItem; } set { equippedGearWeaponItem = value; } }
	public List<GearWeaponItem> WeaponItemsList { get { return weaponItemsList; } set { weaponItemsList = value; } }
	

	// Use this for initialization
	void Start () {

		// Inicializamos las variables
		auxVec = new Vector3();

		// Ordenamos los elementos de la lista
		sortElements ();

	}

	/// <summary>
	/// Method <c>sortElements</c> 
	/// Ordena los elementos de la lista.
	/// </summary>
	private void sortElements() {

		// Places children in hierarchy order, ignoring their current positions, with the first
		// child at the top.
		float auxY = firstElementPos;

		// Every child needs a RectTransform, or GetComponent returns null and the assignment
		// throws.
		for (int i = 0; i < content.transform.childCount; i++) {
			auxVec.Set (0f, auxY, 0f);
			content.transform.GetChild (i).GetComponent<RectTransform> ().anchoredPosition = auxVec;
			auxY -= distanceBetweenElements;
		}
	}

	/// <summary>
	/// Method <c>listMooved</c> 
	/// Recibe la llamada cuando el scrollRect de la lista se ha movido(es llamado por el propio scrollRect).
	/// </summary>
	/// <param name="vec">
	/// Vector2 que indica hacia donde se ha movido el rect.
	/// </param>
	public void listMooved(Vector2 vec) {

		// Comprobamos que la lista este dentro de los parametros aceptables y la desplazamos en caso contrario
		if (content.localPosition.y > maxHeight) {
			// Only y is clamped, while x and z keep their current values.
			auxVec.Set (content.localPosition.x, maxHeight, content.localPosition.z);
			content.localPosition = auxVec;
		} else if (content.localPosition.y < minHegith) {
			auxVec.Set (content.localPosition.x, minHegith, content.localPosition.z);
			content.localPosition = auxVec;
		}
	}
}
