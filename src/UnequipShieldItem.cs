using UnityEngine;

/// <summary>
/// Button that removes the equipped shield from the saved gear and from its list.
/// </summary>
public class UnequipShieldItem : MonoBehaviour {

    public void unequipShield() {

        // Se obtiene la referencia a la lista de items de tipos GearShieldItem
        GearShieldList gearShieldList = GetComponentInParent<GearShieldList>();

        // Se ejecuta el sonido
        GetComponent<SoundFXController>().playClip("buttonClick");

        // Comprobamos si hay algun shield equipado
        if (gearShieldList.EquippedGearShieldItem != null) {

            // Se desequipa el shield de la lista de items y se desactiva el icono de equipado de ese item
            gearShieldList.EquippedGearShieldItem.equippedIcon.SetActive(false);
            // Cleared after its icon is turned off, so the icon is reachable only through this
            // reference.
            gearShieldList.EquippedGearShieldItem = null;

            // Se actualiza el controlador de datos para actualizar su shield equipado
            SavedDataController.instance.GearSavedData.EquippedGearShieldItemID = null;
            SavedDataController.instance.GearSavedData.EquippedShield = null;
            // -1 marks an empty shield slot. An equipped shield stores its level of 1 or higher.
            SavedDataController.instance.GearSavedData.ShieldLevel = -1;
            SavedDataController.instance.saveGearSavedData();

            // Notificamos que el shield ha cambiado
            NotificationCenter.DefaultCenter.PostNotification(this, "shieldChanged");

            // Mostramos info por pantalla indicando que el shield ha sido desequipado con exito
            MenuGeneralCanvasController.instance.createInfoModalWindow("Shield unequipped", "Your shield has been unequipped.");

        } else {

            // Mostramos info por pantalla indicando que no hay shield que desequipar
            MenuGeneralCanvasController.instance.createInfoModalWindow("Shield unequipped", "You have no shield equipped!");

        }

    }

}
