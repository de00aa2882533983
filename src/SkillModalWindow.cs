using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

/// <summary>
/// Detail window for a skill. It has the same flow as the shield window, with the index rules of
/// that window.
/// </summary>
public class SkillModalWindow : MonoBehaviour {

	// Variables utilizadas para realizar los cálculos en su debido momento
	private string skillID;
	private string skillNameString;
	/// <summary>
	/// Level 0 means not owned. It is the index into skillPrices for the next purchase.
	/// </summary>
	private int skillLevelInt;
	private int[] skillPrices;
	private string[] skillUpdateDescriptions;
	/// <summary>
	/// Source item, used for its max level, its equipped icon, and a refresh after buying.
	/// </summary>
	private GearSkillItem gearSkillItem;

	// Objetos de la UI con los cuales mostrar por pantalla los valores de los atributos de la habilidad seleccionada
	public Image skillImage;
	public Text skillName;
	public Text skillLevel;
	public Text skillPrice;
	public Text description;
	public Text updateDescription;
	public Button buyButton;
	public Text buyButtonText;
	public GameObject equippedIcon;

	/// <summary>
	/// Set in the inspector. The red tint is reset to it whenever the price is affordable.
	/// </summary>
	public Color basePriceColor;                // Color del texto del precio por defecto(Para poder cambiarlo y verlo en rojo cuando no se tenga suficiente dinero para comprarla).

	/// <summary>
	/// Method <c>createSkillModalWindow</c> 
	/// Crea la ventana modal con los datos de la habilidad.
	/// </summary>
	/// <param name="gearSkillItem">
	/// <c>GearSkillItem</c>GearSkillItem con todos los datos necesarios para crear la ventana modal.
	/// </param>
	/// <param name="skillID">
	/// <c>String</c>Identificador de la habilidad que se quiere cargar.
	/// </param>
	/// <param name="skillImage">
	/// <c>Sprite</c>Imagen de la habilidad que se cargará próximamente.
	/// </param>
	/// <param name="title">
	/// <c>String</c>Nombre de la habilidad que se cargará próximamente.
	/// </param>
	/// <param name="level">
	/// <c>Int</c>Nivel de la habilidad que se cargará próximamente.
	/// </param>
	/// <param name="prices">
	/// <c>Int</c>Array con los precios de cada nivel de la habilidad que se cargará próximamente.
	/// </param>
	/// <param name="description">
	/// <c>String</c>Descripcion de la habilidad que se cargará próximamente.
	/// </param>
	/// <param name="updateDescriptions">
	/// <c>String</c>Array con las descripciones de las actualizaciones de la habilidad que se cargará próximamente.
	/// </param>
	public void createSkillModalWindow(GearSkillItem gearSkillItem, string skillID, Sprite skillImage, string title, int level, int[] prices, string description, string[] updateDescriptions) {

		// Cargamos los atributos de la habilidad.
		this.skillID = skillID;
		this.skillNameString = title;
		this.skillLevelInt = level;
		this.skillPrices = prices;
		this.skillUpdateDescriptions = updateDescriptions;

		// Guardamos la referencia de la habilidad
		this.gearSkillItem = gearSkillItem;

		// Cargamos la imagen de esta habilidad
		this.skillImage.sprite = skillImage;

		// Cargamos el nombre de esta habilidad
		skillName.text = title;

		// Y cargamos la descripción de esta habilidad.
		this.description.text = description;

		// The max-level path hides the button, so it is shown again on every open.
		buyButton.gameObject.SetActive (true);
		// Dependiendo del nivel actual de esta habilidad, cargaremos unos datos o de otros
		if (level == 0) {

			// Si la habilidad tiene nivel 0 significa que el jugador no la posee
			this.skillLevel.text = "Not Owned";

			buyButtonText.text = "Buy";

			// For a skill that is not owned, prices[0] is the purchase price.
			this.skillPrice.text = prices [level].ToString ();
			if (SavedDataController.instance.ScoreSavedData.Money < prices [level]) {
				skillPrice.color = new Color (1f, 0f, 0f);
			} else {
				skillPrice.color = basePriceColor;
			}

		} else {

			// Si la habilidad tiene un nivel distinto de 0 significa que el jugador la posee y que esta ventana es para mejorarla
			this.skillLevel.text = "LEVEL: " + level.ToString ();

			// The upgrade price is shown only below SkillMaxLevel, which keeps prices[level]
			// within range.
			if (skillLevelInt < gearSkillItem.SkillMaxLevel) {
				this.buyButtonText.text = "Upgrade";

				this.skillPrice.text = prices [level].ToString ();
				if (SavedDataController.instance.ScoreSavedData.Money < prices [level]) {
					skillPrice.color = new Color (1f, 0f, 0f);
				} else {
					skillPrice.color = basePriceColor;
				}
			} else {
				this.skillPrice.text = "Max. Level";
				skillPrice.color = basePriceColor;
				// Hiding the buy button at max level stops buySkill from running past the last
				// price.
				buyButton.gameObject.SetActive (false);
			}

		}

		// Cargamos la descripcion de la actualizacion solo si la habilidad se posee y no esta en el nivel maximo.
		string tempUpdateDescription;
		// Example: level 1 of 3 shows updateDescriptions[0], while levels 0 and 3 show empty text.
		if (level == 0 || level == gearSkillItem.SkillMaxLevel) {
			tempUpdateDescription = string.Empty;
		} else {
			tempUpdateDescription = updateDescriptions [level - 1];
		}
		this.updateDescription.text = tempUpdateDescription;

		// Mostramos el icono de equipado segun el estado del elemento
		equippedIcon.SetActive(gearSkillItem.equippedIcon.activeSelf);
		// Y por último activamos este objeto para mostrar esta habilidad por pantalla.
		this.gameObject.SetActive (true);
	}

	/// <summary>
	/// Método <c>closeModalWindow</c> 
	/// Cierra la ventana de estado y de confirmación actual.
	/// </summary>
	public void closeModalWindow() {

		// Se ejecuta el sonido
		GetComponent<SoundFXController> ().playClip ("buttonClick");

		this.gameObject.SetActive (false);
	}

	/// <summary>
	/// Método <c>buyButtonPressed</c> 
	/// Compra la habilidad si se posee dinero suficiente.
	/// </summary>
	public void buyButtonPressed() {

		// Se ejecuta el sonido
		GetComponent<SoundFXController> ().playClip ("buttonClick");

		// Comprobamos si el personaje dispone de dinero suficiente para comprar esta habilidad
		if (SavedDataController.instance.ScoreSavedData.Money - skillPrices [skillLevelInt] >= 0) {

			// Comprobamos si el jugador ya posee esta habilidad, si no la posee preguntamos si quiere comprarla, si la posee preguntaremos si quiere actualizarla
			string titleMessage = "Purchase confirmation";
			string bodyMessage;
			if (skillLevelInt == 0) {
				// The price comes from the level held when the window opened.
				bodyMessage = "Do you want to spend " + skillPrices [skillLevelInt] + " Bits to buy " + skillNameString + "?";
			} else {
				bodyMessage = "Do you want to spend " + skillPrices [skillLevelInt] + " Bits to upgrade " + skillNameString + "?";
			}

			// Abrirmos la ventana modal preguntando si quiere comprar o actualizar la habilidad
			MenuGeneralCanvasController.instance.createModalWindow(titleMessage, bodyMessage, delegate{ buySkill(); }, null, true);

		} else {

			// Comprobamos si el jugador ya posee esta habilidad para indicar si no puede comprarla o actualizarla
			string titleMessage = "Purchase error";
			string bodyMessage;
			if (skillLevelInt == 0) {
				bodyMessage = "You don't have enough Bits to purchase " + skillNameString;
			} else {
				bodyMessage = "You don't have enough Bits to upgrade " + skillNameString;
			}

			// Mostramos informacion en la pantalla
			MenuGeneralCanvasController.instance.createInfoModalWindow(titleMessage, bodyMessage);
		}

	}

	/// <summary>
	/// Method <c>buySkill</c> 
	/// Compra o mejora la habilidad y se la guarda al jugador.
	/// </summary>
	public void buySkill() {

		if (skillLevelInt == 0) {

			// Guardamos la habilidad a los items desbloqueados del personaje.
			SavedDataController.instance.UnlockedItemsSavedData.addUnlockedSkill(skillID);

			// Analytics
			string eventName = "skillBought";
			Dictionary<string, object> parameters = new Dictionary<string, object>() {
				{ "skill", skillID }
			};
			Analytics.CustomEvent(eventName, parameters);

		} else {

			// Saves level+1 to match the skillLevelInt++ done after the charge.
			SavedDataController.instance.UnlockedItemsSavedData.updateUnlockedSkill(skillID, skillLevelInt+1);

			// Analytics
			string eventName = "skillUpgrade";
			Dictionary<string, object> parameters = new Dictionary<string, object>() {
				{ "skill", skillID },
				{ "level", skillLevelInt + 1 }
			};
			Analytics.CustomEvent(eventName, parameters);

		}
		// Unlocks are saved before the money is withdrawn.
		SavedDataController.instance.saveUnlockedItemsSavedData();

		// Y le restamos el dinero de la habilidad
		SavedDataController.instance.ScoreSavedData.withdrawMoney(skillPrices[skillLevelInt]);
		SavedDataController.instance.saveScoreSavedData();

		// Notificamos el cambio de dinero
		NotificationCenter.DefaultCenter.PostNotification(this, "moneyValueChanged");

		// Cambiamos el texto del nivel y mostramos UPGRADE en vez de COMPRAR en caso de que todavia no este en nivel máximo
		skillLevelInt++;
		this.skillLevel.text = "LEVEL: " + skillLevelInt.ToString ();
		if (skillLevelInt < gearSkillItem.SkillMaxLevel) {
			this.skillPrice.text = skillPrices [skillLevelInt].ToString ();
			// For the new level n, the description is updateDescriptions[n-1].
			updateDescription.text = skillUpdateDescriptions [skillLevelInt - 1];
			buyButtonText.text = "Upgrade";
			// There is no else branch, so the previous colour remains when the new price is
			// affordable.
			if (SavedDataController.instance.ScoreSavedData.Money < skillPrices [skillLevelInt]) {
				skillPrice.color = new Color (1f, 0f, 0f);
			}
		} else {
			skillPrice.text = "Max. Level";
			// Clears any red tint once the maximum is reached.
			skillPrice.color = basePriceColor;

			updateDescription.text = string.Empty;

			// Finalmente ocultamos el boton de BUY
			buyButton.gameObject.SetActive (false);
		}


		// Actualizamos los datos de la habilidad pertinente
		gearSkillItem.loadSkillItemData ();

	}

	/// <summary>
	/// Method <c>equipSkill</c> 
	/// Equipa la habilidad en el jugador.
	/// </summary>
	public void equipSkill() {

		// Se ejecuta el sonido
		GetComponent<SoundFXController> ().playClip ("buttonClick");

		// Comprobamos que el item este desbloqueado
		if (skillLevelInt > 0) {

			// Llamamos al gear skill seleccionado para que se equipe a si mismo en los datos guardados
			gearSkillItem.equipSkill();

			// The ownership check uses skillLevelInt cached when the window opened.
			string titleString = "Skill equipped";
			string bodyString = skillNameString + " equipped!";

			equippedIcon.SetActive (true);

			// Mostramos info por pantalla indicando que la habilidad ha sido equipada con exito
			MenuGeneralCanvasController.instance.createInfoModalWindow(titleString, bodyString);

		} else {

			string titleString = "Equip error";
			string bodyString = "You don't own " + skillNameString;

			MenuGeneralCanvasController.instance.createInfoModalWindow(titleString, bodyString);

		}

	}


}
