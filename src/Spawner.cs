using UnityEngine;
using System.Collections;

/// <summary>
/// Where victims come into a room. When the room is switched to and no victim is in it, the first
/// spawner with spawnVictims picks one (RoomsHandler.ChooseVictim). In the Attic the tutorial
/// victim is there at once; elsewhere the spawner waits until the ghost may listen, sends "Listen",
/// and spawns on the ghost's "DoAutoSpawn". A spawned victim walks in through a victim door at
/// walkInChance percent, else it starts at the spawner.
/// </summary>
public class Spawner : Container {

	/// <summary>
	/// The victim object (tag "Victim"); VictimMetaData.currentVictim tells it who it is.
	/// </summary>
	public GameObject victimPrefab;
	public bool spawnVictims = true;
	public int walkInChance = 100;
	/// <summary>
	/// Seconds between the switch and "Listen", so the screen has faded in.
	/// </summary>
	public float listenDelay = 1f;

	private string victimToSpawn;

	void OnEnable() {
		Messenger.AddListener("Switched Room", OnSwitchedRoom);
		Messenger.AddListener("DoAutoSpawn", Spawn);
	}

	void OnDisable() {
		RemoveListener("Switched Room", OnSwitchedRoom);
		RemoveListener("DoAutoSpawn", Spawn);
	}

	public void SetWalkInChance(int chance) {
		walkInChance = chance;
	}

	void OnSwitchedRoom() {
		StopCoroutine("ArriveInRoom");
		victimToSpawn = null;
		if (spawnVictims) {
			StartCoroutine("ArriveInRoom");
		}
	}

	IEnumerator ArriveInRoom() {
		// A frame later a victim that followed the ghost is placed and the old room's are gone.
		yield return null;
		if (!IsFirstSpawner() || VictimInRoom()) {
			yield break;
		}
		string victim = RoomsHandler.ChooseVictim();
		if (victim == null) {
			yield break;
		}
		victimToSpawn = victim;
		if (RoomsHandler.CurrentRoomName() == "Attic") {
			// The ghost starts hidden in the attic and does not listen.
			Spawn();
			yield break;
		}
		yield return new WaitForSeconds(listenDelay);
		while (GhostContainer.instance == null || !GhostContainer.listenReady) {
			yield return null;
		}
		if (VictimInRoom()) {
			victimToSpawn = null;
			yield break;
		}
		Messenger.Broadcast("Listen");
	}

	/// <summary>
	/// The same spawner VictimContainer.ResetVictim uses.
	/// </summary>
	bool IsFirstSpawner() {
		foreach (Spawner spawner in FindObjectsOfType<Spawner>()) {
			if (spawner.spawnVictims) {
				return spawner == this;
			}
		}
		return false;
	}

	static bool VictimInRoom() {
		return FindObjectsOfType<VictimContainer>().Length > 0;
	}

	void Spawn() {
		if (victimToSpawn == null) {
			return;
		}
		string victim = victimToSpawn;
		victimToSpawn = null;
		VictimMetaData.currentVictim = victim;
		RoomsHandler.SetVictimsInRooms(RoomsHandler.CurrentRoomName(), victim, null);
		GameObject victimObject = (GameObject)Instantiate(victimPrefab, transform.position, Quaternion.identity);
		if (Random.Range(0, 100) < walkInChance) {
			victimObject.GetComponent<VictimContainer>().WalkIn(transform.position);
		}
		Messenger.Broadcast<GameObject>("Spawn", victimObject);
	}
}
