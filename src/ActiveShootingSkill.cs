/*
 * Adds a public turnSmooth value and a settable internal offset vector to ActiveSkill.
 */
using UnityEngine;

public abstract class ActiveShootingSkill: ActiveSkill
{
	public int turnSmooth;

	private Vector3 internalDistance;
	
	public Vector3 InternalDistance
	{
		get
		{
			return internalDistance;
		}
		set
		{
			internalDistance = value;
		}
	}
}
