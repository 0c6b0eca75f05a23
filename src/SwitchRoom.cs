/*
 * Sends the player from the room that holds this transform to another level after a delay. The
 * constructor climbs to the hierarchy root, records the target level in that root's CRoom and
 * keeps the room. SwitchRoomDelayed, run as a coroutine, blocks input, optionally broadcasts the
 * delay, waits, then clears victims, tears down the current room and points ghosts at the target
 * door. It finally force-loads the level or switches to it once preloaded.
 */
using UnityEngine;
using System.Collections;

public class SwitchRoom : LightComponentBase
{
	string levelToLoad, goToThisTransformName, messageOnSwitchRoom;
	float delay;
	CRoom myRoom;

	public SwitchRoom(Transform tran,
		string levelToLoad,
		string goToThisTransformName,
		float delay,
		string messageOnSwitchRoom
	)
		: base(tran)
	{
		this.levelToLoad = levelToLoad;
		this.goToThisTransformName = goToThisTransformName;
		this.delay = delay;
		this.messageOnSwitchRoom = messageOnSwitchRoom;
		// Must follow the field assignments, since it reads levelToLoad.
		AssignToRoom();
	}

	public IEnumerator SwitchRoomDelayed(Transform[] transforms)
	{
		VirtualTouch.inputBusy = true;
		if (!string.IsNullOrEmpty(messageOnSwitchRoom))
			Messenger.Broadcast<float>(messageOnSwitchRoom, delay);
		yield return new WaitForSeconds(delay);
		ClearVictims();
		// Without adjacent preloading the room is destroyed and rendering stopped until
		// ForceLoadRoom, otherwise it is only hidden.
		if (!RoomsHandler.shouldLoadAdjacentRooms)
		{
			Object.Destroy(myRoom.gameObject);
			LightCamera.EnableRender(false);
		}
		else
		{
			myRoom.gameObject.SetActive(false);
		}
		foreach (Transform tran in transforms)
		{
			GhostContainer ghost = tran.GetComponent<GhostContainer>();
			if (ghost != null)
			{
				ghost.UpdateDoorName(goToThisTransformName);
			}
		}
		if (!RoomsHandler.shouldLoadAdjacentRooms)
		{
			RoomsHandler.ForceLoadRoom(levelToLoad);
		}
		else
		{
			// Polls every 0.1 s until the adjacent level appears, waiting indefinitely.
			while (!RoomsHandler.LoadedRooms.ContainsKey(levelToLoad))
				yield return new WaitForSeconds(0.1f);
			RoomsHandler.SwitchRoom(RoomsHandler.LoadedRooms[levelToLoad]);
		}
	}

	static void ClearVictims()
	{
		VictimContainer[] victims = GameObject.FindObjectsOfType<VictimContainer>();
		foreach (VictimContainer victim in victims)
		{
			// Victims already running out of the room are kept.
			if (!victim.IsRunningOutFromRoom())
			{
				GameObject.Destroy(victim.gameObject);
			}
		}
	}

	void AssignToRoom()
	{
		Transform parent = myTransform.parent;
		Transform previous = myTransform;
		// With no parent, previous stays myTransform itself.
		while (parent != null)
		{
			previous = parent;
			parent = parent.parent;
		}
		CRoom room = previous.GetComponent<CRoom>();
		room.ConnectedRooms.Add(levelToLoad);
		myRoom = room;
	}
}
