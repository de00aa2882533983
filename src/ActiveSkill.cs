/*
 * Abstract base for player skills: initComponents stores the PlayerController, and setLevel
 * records the level and passes it to each subclass's setLevelParameters. consumeEnergy draws
 * energy from that player.
 */
using UnityEngine;

public abstract class ActiveSkill : MonoBehaviour
{
	public bool isTimeDependant;
	public float internalCooldown;
	protected float nextTimeAvailable;
	public float energyUse;
	protected PlayerController playerController;
	public int levelMax = 5;
	protected int levelNow;

	public abstract void useSkill();

	public abstract float EnergyUse();

	protected abstract void setLevelParameters(int level);
			
	public virtual void initComponents(PlayerController player)
	{
		playerController = player;
	}
	
	/// <summary>
	/// A time-dependant skill is charged energyUse per second, scaled by the frame time (0.15 at
	/// deltaTime 0.02 costs 0.003). If that would go below zero, energy is clamped to 0 and false
	/// is returned. Otherwise the full cost is charged only when enough energy remains.
	/// </summary>
	protected virtual bool consumeEnergy()
	{
		if (isTimeDependant)
		{
			if (playerController.EnergyNow - energyUse * Time.deltaTime >= 0) 
			{
				playerController.EnergyNow -= energyUse * Time.deltaTime;
				return true;
			}
			else
			{
				playerController.EnergyNow = 0;
				return false;
			}
		}
		else
		{
			if (playerController.EnergyNow >= energyUse) 
			{
				playerController.EnergyNow -= energyUse;
				return true;
			}
			return false;
		}
	}

	public virtual void setLevel(int level)
	{
		levelNow = level;
		setLevelParameters(level);
	}
}
