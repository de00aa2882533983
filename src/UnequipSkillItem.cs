using UnityEngine;

/// <summary>
/// Button that removes the equipped skill from the saved gear and from its list.
/// </summary>
public class UnequipSkillItem : MonoBehaviour {

	public void unequipSkill() {

		// Se obtiene la referencia a la lista de items de tipos GearSkillItem
		GearSkillList gearSkillList = GetComponentInParent<GearSkillList>();

		// Se ejecuta el sonido
		GetComponent<SoundFXController>().playClip("buttonClick");

		// Comprobamos si hay algun skill equipado
		if (gearSkillList.EquippedGearSkillItem != null) {

			// Se desequipa el skill de la lista de items y se desactiva el icono de equipado de ese item
			gearSkillList.EquippedGearSkillItem.equippedIcon.SetActive(false);
			// Cleared after its icon is turned off, since the icon is reached through this
			// reference.
			gearSkillList.EquippedGearSkillItem = null;

			// Se actualiza el controlador de datos para actualizar su skill equipado
			SavedDataController.instance.GearSavedData.EquippedGearSkillItemID = null;
			SavedDataController.instance.GearSavedData.EquippedSkill = null;
			// -1 marks an empty skill slot, the same as for shields.
			SavedDataController.instance.GearSavedData.SkillLevel = -1;
			// The shield version posts a change notification after saving, but this version posts
			// none.
			SavedDataController.instance.saveGearSavedData();

			// Mostramos info por pantalla indicando que el skill ha sido desequipado con exito
			MenuGeneralCanvasController.instance.createInfoModalWindow("Skill unequipped", "Your skill has been unequipped.");

		} else {

			// Mostramos info por pantalla indicando que no hay skill que desequipar
			MenuGeneralCanvasController.instance.createInfoModalWindow("Skill unequipped", "You have no skill equipped!");

		}

	}

}
