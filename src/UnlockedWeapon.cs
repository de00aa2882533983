/*
 * A serializable unlocked weapon item that also stores a level, starting at 1.
 */
using UnityEngine;

[System.Serializable]
public class UnlockedWeapon : UnlockedItem
{
	public int level;
	public UnlockedWeapon(string id) : base(id)
	{
		level = 1;
	}
}
