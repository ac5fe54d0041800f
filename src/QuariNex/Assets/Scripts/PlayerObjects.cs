/*
 * Holds a player's disguises: changing activeObjIndex runs ChangeObject, which shows only the
 * disguise at that index and spawns a copy of its effect at the player.
 */
using System;
using Mirror;
using UnityEngine;

public class PlayerObjects : NetworkBehaviour
{
	public Object[] objects;

	[SyncVar(hook = nameof(ChangeObject))]
	public int activeObjIndex = -1;

	public int FindObject(Object obj)
	{
		return Array.FindIndex(objects, x => x.id == obj.id);
	}

	private void ChangeObject(int oldIndex, int newIndex)
	{
		for (int i = 0; i < objects.Length; i++)
			objects[i].gameObject.SetActive(i == newIndex);

		Instantiate(objects[newIndex].vfx, transform.position, transform.rotation);
	}
}
