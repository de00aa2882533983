using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

/// <summary>
/// Detail window for a shield. It is reused for every shield and refilled by
/// createShieldModalWindow each time it opens.
/// </summary>
public class ShieldModalWindow : MonoBehaviour {

    // Variables utilizadas para realizar los cálculos en su debido momento
    private string shieldID;
    private string shieldNameString;
    /// <summary>
    /// Level 0 means not owned. It is used as the index into shieldPrices for the next purchase.
    /// </summary>
    private int shieldLevelInt;
    private int[] shieldPrices;
    private string[] shieldUpdateDescriptions;
    /// <summary>
    /// Source item, used for its max level, its equipped icon, and refreshing after a purchase.
    /// </summary>
    private GearShieldItem gearShieldItem;

    // Objetos de la UI con los cuales mostrar por pantalla los valores de los atributos del escudo seleccionado
    public Image shieldImage;
    public Text shieldName;
    public Text shieldLevel;
    public Text shieldPrice;
    public Text description;
    public Text updateDescription;
    public Button buyButton;
    public Text buyButtonText;
    public GameObject equippedIcon;

    /// <summary>
    /// Set in the inspector, since this window has no text colour to capture at load.
    /// </summary>
    public Color basePriceColor;                // Color del texto del precio por defecto(Para poder cambiarlo y verlo en rojo cuando no se tenga suficiente dinero para comprarla).

    /// <summary>
    /// Method <c>createShieldModalWindow</c> 
    /// Crea la ventana modal con los datos del escudo.
    /// </summary>
    /// <param name="gearShieldItem">
    /// <c>GearShieldItem</c>GearShieldItem con todos los datos necesarios para crear la ventana modal.
    /// </param>
    /// <param name="shieldID">
    /// <c>String</c>Identificador del escudo que se quiere cargar.
    /// </param>
    /// <param name="shieldImage">
    /// <c>Sprite</c>Imagen del escudo que se cargará próximamente.
    /// </param>
    /// <param name="title">
    /// <c>String</c>Nombre del escudo que se cargará próximamente.
    /// </param>
    /// <param name="level">
    /// <c>Int</c>Nivel del escudo que se cargará próximamente.
    /// </param>
    /// <param name="prices">
    /// <c>Int</c>Array con los precios de cada nivel del escudo que se cargará próximamente.
    /// </param>
    /// <param name="description">
    /// <c>String</c>Descripcion del escudo que se cargará próximamente.
    /// </param>
    /// <param name="updateDescriptions">
    /// <c>String</c>Array con las descripciones de las actualizaciones del escudo que se cargará próximamente.
    /// </param>
    public void createShieldModalWindow(GearShieldItem gearShieldItem, string shieldID, Sprite shieldImage, string title, int level, int[] prices, string description, string[] updateDescriptions) {

        // Cargamos los atributos del escudo.
        this.shieldID = shieldID;
        this.shieldNameString = title;
        this.shieldLevelInt = level;
        this.shieldPrices = prices;
        this.shieldUpdateDescriptions = updateDescriptions;

        // Guardamos la referencia del escudo
        this.gearShieldItem = gearShieldItem;

        // Cargamos la imagen de este escudo
        this.shieldImage.sprite = shieldImage;

        // Cargamos el nombre de este escudo
        shieldName.text = title;

        // Y cargamos la descripción de este escudo.
        this.description.text = description;

        // Re-enabled on every open because the max-level path hides the button.
        buyButton.gameObject.SetActive (true);
        // Dependiendo del nivel actual de este escudo, cargaremos unos datos o de otros
        if (level == 0) {

            // Si el escudo tiene nivel 0 significa que el jugador no lo posee
            this.shieldLevel.text = "Not Owned";

            buyButtonText.text = "Buy";

            // For a shield that is not owned, prices[0] is the purchase price.
            this.shieldPrice.text = prices [level].ToString ();
            if (SavedDataController.instance.ScoreSavedData.Money < prices [level]) {
                shieldPrice.color = new Color (1f, 0f, 0f);
            } else {
                shieldPrice.color = basePriceColor;
            }

        } else {

            // Si el escudo tiene un nivel distinto de 0 significa que el jugador lo posee y que esta ventana es para mejorarlo
            this.shieldLevel.text = "LEVEL: " + level.ToString ();

            // Reads ShieldMaxLevel from the item, so it relies on the item having finished Start.
            if (shieldLevelInt < gearShieldItem.ShieldMaxLevel) {
                this.buyButtonText.text = "Upgrade";

                this.shieldPrice.text = prices [level].ToString ();
                if (SavedDataController.instance.ScoreSavedData.Money < prices [level]) {
                    shieldPrice.color = new Color (1f, 0f, 0f);
                } else {
                    shieldPrice.color = basePriceColor;
                }
            } else {
                this.shieldPrice.text = "Max. Level";
                shieldPrice.color = basePriceColor;
                // Hiding the button at max level prevents buyButtonPressed from indexing past the
                // price array.
                buyButton.gameObject.SetActive (false);
            }

        }

        // Cargamos la descripcion de la actualizacion solo si el escudo se posee y no esta en el nivel maximo.
        string tempUpdateDescription;
        // Level 2 of a shield with max level 3 shows updateDescriptions[1]. A level above the max
        // would still read the array.
        if (level == 0 || level == gearShieldItem.ShieldMaxLevel) {
            tempUpdateDescription = string.Empty;
        } else {
            // Update descriptions are indexed by level-1, while prices are indexed by level.
            tempUpdateDescription = updateDescriptions [level - 1];
        }
        this.updateDescription.text = tempUpdateDescription;

        // Mostramos el icono de equipado segun el estado del elemento
        equippedIcon.SetActive(gearShieldItem.equippedIcon.activeSelf);
        // Y por último activamos este objeto para mostrar este escudo por pantalla.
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
    /// Compra el escudo si se posee dinero suficiente.
    /// </summary>
    public void buyButtonPressed() {

        // Se ejecuta el sonido
        GetComponent<SoundFXController> ().playClip ("buttonClick");

        // Comprobamos si el personaje dispone de dinero suficiente para comprar este escudo
        if (SavedDataController.instance.ScoreSavedData.Money - shieldPrices [shieldLevelInt] >= 0) {

            // Comprobamos si el jugador ya posee este escudo, si no lo posee preguntamos si quiere comprarlo, si lo posee preguntaremos si quiere actualizarlo
            string titleMessage = "Purchase confirmation";
            // Compares using the price at the level held when the window opened. The balance is
            // checked again only when the button is pressed.
            string bodyMessage;
            if (shieldLevelInt == 0) {
                bodyMessage = "Do you want to spend " + shieldPrices [shieldLevelInt] + " Bits to buy " + shieldNameString + "?";
            } else {
                bodyMessage = "Do you want to spend " + shieldPrices [shieldLevelInt] + " Bits to upgrade " + shieldNameString + "?";
            }

            // Abrirmos la ventana modal preguntando si quiere comprar o actualizar el escudo
            MenuGeneralCanvasController.instance.createModalWindow(titleMessage, bodyMessage, delegate{ buyShield(); }, null, true);

        } else {

            // Comprobamos si el jugador ya posee este escudo para indicar si no puede comprarlo o actualizarlo
            string titleMessage = "Purchase error";
            string bodyMessage;
            if (shieldLevelInt == 0) {
                bodyMessage = "You don't have enough Bits to purchase " + shieldNameString;
            } else {
                bodyMessage = "You don't have enough Bits to upgrade " + shieldNameString;
            }

            // Mostramos informacion en la pantalla
            MenuGeneralCanvasController.instance.createInfoModalWindow(titleMessage, bodyMessage);
        }

    }

    /// <summary>
    /// Method <c>buyShield</c> 
    /// Compra o mejora el escudo y se lo guarda al jugador.
    /// </summary>
    public void buyShield() {

        // Level 0 adds a new unlock, and any other level raises the stored level by one.
        if (shieldLevelInt == 0) {

            // Guardamos el escudo a los items desbloqueados del personaje.
            SavedDataController.instance.UnlockedItemsSavedData.addUnlockedShield(shieldID);

			// Analytics
			string eventName = "shieldBought";
			Dictionary<string, object> parameters = new Dictionary<string, object>() {
				{ "shield", shieldID }
			};
			Analytics.CustomEvent(eventName, parameters);

        } else {

            // Saves level+1, which matches the shieldLevelInt++ below.
            SavedDataController.instance.UnlockedItemsSavedData.updateUnlockedShield(shieldID, shieldLevelInt+1);

			// Analytics
			string eventName = "shieldUpgrade";
			Dictionary<string, object> parameters = new Dictionary<string, object>() {
				{ "shield", shieldID },
				{ "level", shieldLevelInt + 1 }
			};
			Analytics.CustomEvent(eventName, parameters);

        }
        // The unlock is saved before the money is withdrawn. A failure between the two steps
        // leaves the item granted without payment.
        SavedDataController.instance.saveUnlockedItemsSavedData();

        // Y le restamos el dinero del escudo
        SavedDataController.instance.ScoreSavedData.withdrawMoney(shieldPrices[shieldLevelInt]);
        // This must read shieldLevelInt before the increment below, or the next level's price
        // would be charged.
        SavedDataController.instance.saveScoreSavedData();

        // Notificamos el cambio de dinero
        NotificationCenter.DefaultCenter.PostNotification(this, "moneyValueChanged");

        // Cambiamos el texto del nivel y mostramos UPGRADE en vez de COMPRAR en caso de que todavia no este en nivel máximo
        shieldLevelInt++;
        // Incremented after the charge, so the fields now describe the new level.
        this.shieldLevel.text = "LEVEL: " + shieldLevelInt.ToString ();
        if (shieldLevelInt < gearShieldItem.ShieldMaxLevel) {
            this.shieldPrice.text = shieldPrices [shieldLevelInt].ToString ();
            // For the new level n, the description is updateDescriptions[n-1].
            updateDescription.text = shieldUpdateDescriptions [shieldLevelInt - 1];
            buyButtonText.text = "Upgrade";
            // Only the red state is set here. The colour otherwise keeps the value it had when the
            // window opened.
            if (SavedDataController.instance.ScoreSavedData.Money < shieldPrices [shieldLevelInt]) {
                shieldPrice.color = new Color (1f, 0f, 0f);
            }
        } else {
            shieldPrice.text = "Max. Level";
            // Resets any red tint left from an unaffordable price.
            shieldPrice.color = basePriceColor;

            updateDescription.text = string.Empty;

            // Finalmente ocultamos el boton de BUY
            buyButton.gameObject.SetActive (false);
        }
            

        // Actualizamos los datos del escudo pertinente
        gearShieldItem.loadShieldItemData ();

    }

    /// <summary>
    /// Method <c>equipShield</c> 
    /// Equipa el escudo en el jugador.
    /// </summary>
    public void equipShield() {

        // Se ejecuta el sonido
        GetComponent<SoundFXController> ().playClip ("buttonClick");

        // Comprobamos que el item este desbloqueado
        if (shieldLevelInt > 0) {

            // Llamamos al gear shield seleccionado para que se equipe a si mismo en los datos guardados
            gearShieldItem.equipShield();

            // Only shieldLevelInt greater than 0 is checked. The owned state cached when the
            // window opened is trusted.
            string titleString = "Shield equipped";
            string bodyString = shieldNameString + " equipped!";

            // This turns the window's icon on. The item's own equipShield decides the list icons.
            equippedIcon.SetActive (true);

            // Mostramos info por pantalla indicando que el escudo ha sido equipado con exito
            MenuGeneralCanvasController.instance.createInfoModalWindow(titleString, bodyString);

        } else {

            string titleString = "Equip error";
            string bodyString = "You don't own " + shieldNameString;

            MenuGeneralCanvasController.instance.createInfoModalWindow(titleString, bodyString);

        }

    }


}
