/*
 * Drives the Android on-screen HUD each physics step. It shows each joystick head only while the
 * matching AndroidInputController touch is active, and moves the head to that touch. It refills
 * the dash image as the player's dash cooldown runs down and copies the player's energy onto the
 * cooldown slots. Energy values are cached so the slots are rewritten only when the maximum or
 * current energy changes. On other platforms Awake destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class AndroidSetScreenControls : MonoBehaviour
{
	public Canvas canvas;

	public Image joyLeft;
	public Image joyRight;
	public Image joyHeadLeft;
	public Image joyHeadRight;
	public Image coolDash;

	public Image dashCooldown;

	public ActiveCooldownItem[] activeCooldownItemsArray;

	public PlayerController playerController;
	/// <summary>
	/// These start at -1 so the first checkPlayerEnergy call sees a change and fills every slot,
	/// unless the player reports exactly -1.
	/// </summary>
	private float energyMax = -1.0f;
	private float energyNow = -1.0f;

	void Awake()
	{
		if(Application.platform != RuntimePlatform.Android)
			Destroy(this.gameObject);

		joyHeadLeft.gameObject.SetActive(false);
		joyHeadRight.gameObject.SetActive(false);
	}

	void FixedUpdate()
	{
		joyHeadLeft.gameObject.SetActive(AndroidInputController.touchI.active);
		joyHeadRight.gameObject.SetActive(AndroidInputController.touchD.active);

		if(AndroidInputController.touchI.active)
			joyHeadLeft.rectTransform.position = AndroidInputController.touchI.pos;
		if(AndroidInputController.touchD.active)
			joyHeadRight.rectTransform.position = AndroidInputController.touchD.pos;

		if(playerController.IsDashing)
		{
			coolDash.fillAmount = 0;
		}else if(playerController.NextDashCool > Time.fixedTime && coolDash.fillAmount < 0.81f)
		{
			if(coolDash.fillAmount < 0.78f)
			{
				// The fill climbs as the remaining cooldown shrinks: with dashCoolDown 2 and 1 s
				// left it is 0.80 - 0.5 = 0.30. At 0.78 or above it snaps to 0.81, which also
				// stops further updates because the outer test needs a value below 0.81.
				coolDash.fillAmount = 0.80f -(playerController.NextDashCool - Time.fixedTime)/playerController.dashCoolDown;
			}else
			{
				coolDash.fillAmount = 0.81f;
			}
		}

		checkPlayerEnergy();
	}

	private void checkPlayerEnergy()
	{
		if(playerController.EnergyMax != energyMax)
		{
			energyMax = playerController.EnergyMax;

			for(int i = 0; i<activeCooldownItemsArray.Length; i++)
			{
				// A slot is shown while its index is below the maximum energy, so a maximum of 3
				// shows slots 0 to 2.
				if(i < energyMax)
				{
					activeCooldownItemsArray[i].activate(true);
				}else
				{
					activeCooldownItemsArray[i].activate(false);
				}
			}
		}
		if(playerController.EnergyNow != energyNow)
		{
			energyNow = playerController.EnergyNow;

			// Full slots get 1, the slot holding the fraction gets the remainder and later slots
			// get 0: energy 2.5 over four slots gives 1, 1, 0.5, 0.
			for(int i = 0; i < activeCooldownItemsArray.Length; i++)
			{
				if(i+1 < energyNow)
				{
					activeCooldownItemsArray[i].setEnergyAmount(1.0f);
				}else if(i < energyNow)
				{
					activeCooldownItemsArray[i].setEnergyAmount(energyNow-i);
				}else
				{
					activeCooldownItemsArray[i].setEnergyAmount(0.0f);
				}
			}
		}
	}
}
