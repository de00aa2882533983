using UnityEngine;
using UnityEngine.UI;


/**
* controls the state of the active cooldown UI item,
* they are the icons in the sides of the esc key that indicates the avaialbility of using an active.
*/
public class ActiveCooldownItem : MonoBehaviour
{
	public Image activeCooldwonIn;
	public Image activeCooldwonOut;

	public void activate(bool active)
	{
		gameObject.SetActive(active);
	}

	public void setEnergyAmount(float amount)
	{
		// fillAmount is clamped to 0..1, so amount is read as a fraction of a full charge.
		activeCooldwonIn.fillAmount = amount;
	}
}
