using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

/// <summary>
/// Detail window for a skin. Skins have one level and are paid in Chips, not Bits.
/// </summary>
public class SkinModalWindow : MonoBehaviour {

	// Variables utilizadas para realizar los cálculos en su debido momento
	private string skinID;
	private string skinNameString;
	/// <summary>
	/// A single price with no levels, charged in Chips.
	/// </summary>
	private int skinPriceInt;
	private GearSkinItem gearSkinItem;

	// Objetos de la UI con los cuales mostrar por pantalla los valores de los atributos de la skin seleccionada
	public Image skinImage;
	public Text skinName;
	public Text skinPrice;
	public Text description;
	public Button buyButton;
	public GameObject equippedIcon;

	/// <summary>
	/// Set in the inspector. The price turns red when Chips are below skinPriceInt.
	/// </summary>
	public Color basePriceColor;                // Color del texto del precio por defecto(Para poder cambiarlo y verlo en rojo cuando no se tenga suficiente dinero para comprarla).

	/// <summary>
	/// Method <c>createSkinModalWindow</c> 
	/// Crea la ventana modal con los datos del parámetro skin.
	/// </summary>
	/// <param name="gearSkinItem">
	/// <c>GearSkinItem</c>GearSkinItem con todos los datos necesarios para crear la ventana modal.
	/// </param>
	/// <param name="skinID">
	/// <c>String</c>Identificador de la skin que se quiere cargar.
	/// </param>
	/// <param name="skinImage">
	/// <c>Sprite</c>Imagen de la skin que se cargará próximamente.
	/// </param>
	/// <param name="title">
	/// <c>String</c>Nombre de la skin que se cargará próximamente.
	/// </param>
	/// <param name="price">
	/// <c>Int</c>Precio de la skin que se cargará próximamente.
	/// </param>
	/// <param name="description">
	/// <c>String</c>Descripcion de la skin que se cargará próximamente.
	/// </param>
	public void createSkinModalWindow(GearSkinItem gearSkinItem, string skinID, Sprite skinImage, string title, int price, string description) {

		// Cargamos los atributos de la skin.
		this.skinID = skinID;
		skinNameString = title;
		skinPriceInt = price;

		// Guardamos la referencia de la skin
		this.gearSkinItem = gearSkinItem;

		// Cargamos la imagen de esta skin
		this.skinImage.sprite = skinImage;

		// Cargamos el nombre de esta skin
		skinName.text = title;

		// Y cargamos la descripción de esta skin.
		this.description.text = description;

		// Comprobamos si el jugador posee ya esta skin, para mostrarla como que esta ya adquirida y ocultar el boton de BUY
		if (SavedDataController.instance.UnlockedItemsSavedData.getUnlockedSkin (skinID) != null) {
			// Ownership is read from the save on every open, not cached in a level field.
			this.skinPrice.text = "Owned";
			skinPrice.color = basePriceColor;
			buyButton.gameObject.SetActive (false);
		} else {
			// Y se actualiza el precio de la skin seleccionada.
			this.skinPrice.text = skinPriceInt.ToString();
			buyButton.gameObject.SetActive (true);
			// Compared against Chips, not Money.
			if (SavedDataController.instance.ScoreSavedData.Chips < skinPriceInt) {
				skinPrice.color = new Color (1f, 0f, 0f);
			} else {
				skinPrice.color = basePriceColor;
			}
		}

		// Mostramos el icono de equipado segun el estado del elemento
		equippedIcon.SetActive(gearSkinItem.equippedIcon.activeSelf);

		// Y por último activamos este objeto para mostrar esta skin por pantalla.
		this.gameObject.SetActive (true);
	}

	/// <summary>
	/// Método <c>closeModalWindow</c> 
	/// Cierra la ventana de estado y de confirmación actual.
	/// </summary>
	public void closeModalWindow() {

		// Se ejecuta el sonido
		GetComponent<SoundFXController> ().playClip ("buttonClick");

		// Only hides the window. The data it holds stays until the next create call.
		this.gameObject.SetActive (false);
	}

	/// <summary>
	/// Método <c>buyButtonPressed</c> 
	/// Compra la skin si se posee dinero suficiente.
	/// </summary>
	public void buyButtonPressed() {

		// Se ejecuta el sonido
		GetComponent<SoundFXController> ().playClip ("buttonClick");

		// Comprobamos si el personaje dispone de dinero suficiente para comprar esta skin
		if (SavedDataController.instance.ScoreSavedData.Chips - skinPriceInt >= 0) {

			// Preguntamos si quiere comprar esta skin
			string titleMessage = "Purchase confirmation";
			// Ownership is not checked here. The hidden buy button keeps owned skins from reaching
			// this.
			string bodyMessage = "Do you want to spend "+ skinPriceInt + " Chips to buy "+ skinNameString + "?";

			// Abrirmos la ventana modal preguntando si queremos comprar esta skin
			MenuGeneralCanvasController.instance.createModalWindow(titleMessage, bodyMessage, delegate{ buySkin(); }, null, true);

		} else {

			// Mostramos info por pantalla indicando que el jugador dispone de dinero insuficiente
			string titleMessage = "Purchase error";
			string bodyMessage = "You don't have enough Chips to purchase " + skinNameString;

			MenuGeneralCanvasController.instance.createInfoModalWindow(titleMessage, bodyMessage);
		}

	}

	/// <summary>
	/// Method <c>buySkin</c> 
	/// Compra la skin y se la guarda al jugador.
	/// </summary>
	public void buySkin() {

		// Guardamos la skin a los items desbloqueados del personaje.
		SavedDataController.instance.UnlockedItemsSavedData.addUnlockedSkin(skinID);
		// Saves the unlock before the Chips are withdrawn.
		SavedDataController.instance.saveUnlockedItemsSavedData();

		// Y le restamos el dinero de la skin
		SavedDataController.instance.ScoreSavedData.withdrawChips(skinPriceInt);
		SavedDataController.instance.saveScoreSavedData();

		// Notificamos el cambio de dinero
		NotificationCenter.DefaultCenter.PostNotification(this, "chipsValueChanged");

		// Cambiamos el precio de la skin a la skin a comprar y ocultamos el boton de BUY(que no será necesario si posee la skin ya)
		skinPrice.text = "Owned";
		// The price now reads "Owned", so any red tint is cleared.
		skinPrice.color = basePriceColor;
		buyButton.gameObject.SetActive (false);

		// Analytics
		string eventName = "skinBought";
		Dictionary<string, object> parameters = new Dictionary<string, object>() {
			{ "skin", skinID }
		};
		// Sent after the save, so the event reflects a purchase that has been stored.
		Analytics.CustomEvent(eventName, parameters);

		// Actualizamos los datos de la skin pertinente
		gearSkinItem.loadSkinItemData ();

	}

	/// <summary>
	/// Method <c>equipSkin</c> 
	/// Equipa la skin en el jugador.
	/// </summary>
	public void equipSkin() {

		// Se ejecuta el sonido
		GetComponent<SoundFXController> ().playClip ("buttonClick");

		// Comprobamos que el item este desbloqueado
		if (SavedDataController.instance.UnlockedItemsSavedData.getUnlockedSkin(skinID) != null) {

			// Equipamos la skin
			gearSkinItem.equipSkin();

			// Ownership is read from the save at the moment of equipping.
			string titleString = "Skin equipped";
			string bodyString = skinNameString + " equipped!";

			equippedIcon.SetActive (true);

			// Mostramos info por pantalla indicando que la skin ha sido equipada con exito
			MenuGeneralCanvasController.instance.createInfoModalWindow(titleString, bodyString);

		} else {

			string titleString = "Equip error";
			string bodyString = "You don't own " + skinNameString;

			MenuGeneralCanvasController.instance.createInfoModalWindow(titleString, bodyString);

		}

	}


}
