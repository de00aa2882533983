/*
 * A serializable unlocked skin item that adds nothing to UnlockedItem.
 */
using UnityEngine;

[System.Serializable]
public class UnlockedSkin : UnlockedItem
{
	public UnlockedSkin(string id) : base(id)
	{
		
	}
}
