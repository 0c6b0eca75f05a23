using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The rooms and the session, as static state that outlives scene loads. The component itself sits
/// in "Base": when Base loads and no room has started the game yet (the play button, a reset), it
/// loads StartRoom additively. Every room's CRoom then registers in LoadedRooms and calls
/// SwitchRoom. A room loaded first loads Base itself (CRoom) and sets setupGame.
/// </summary>
public class RoomsHandler : MonoBehaviour {

	/// <summary>
	/// Rooms by GameObject name, which is also the name of their scene.
	/// </summary>
	public static Dictionary<string, CRoom> LoadedRooms = new Dictionary<string, CRoom>();
	public static string StartRoom = "Attic";

	public static bool isLowMemoryDevice;
	public static bool finishedTutorial;
	/// <summary>
	/// Set once no victim is left to spawn; the next normal room ends the session.
	/// </summary>
	public static bool sessionEnding;
	/// <summary>
	/// True once Base is loaded or loading, so it is loaded only once.
	/// </summary>
	public static bool setupGame;
	public static bool shouldLoadAdjacentRooms;
	public static bool wasReset;
	/// <summary>
	/// A victim that is following the ghost in; no spawner picks it meanwhile.
	/// </summary>
	public static string dontSpawnThisVictim;
	/// <summary>
	/// The Attic's victim; it is the first one met in the house.
	/// </summary>
	public static string tutorialVictimName;

	/// <summary>
	/// A player who has started the game (closed the attic hatch) more than this many times gets no
	/// "DisplayHint" hints.
	/// </summary>
	const int veteranTimesStarted = 3;
	const string tutorialRoom = "Attic";

	public static bool veteranPlayer {
		get { return PlayerPrefs.GetInt("timesStarted", 0) > veteranTimesStarted; }
	}

	private static CRoom currentRoom;
	private static string currentRoomName;
	private static bool enteringThroughDoor;
	/// <summary>
	/// The room each victim was last placed in (the tutorial room is not recorded).
	/// </summary>
	private static Dictionary<string, string> victimRooms = new Dictionary<string, string>();
	/// <summary>
	/// Victims scared away for good this session.
	/// </summary>
	private static List<string> goneVictims = new List<string>();
	private static string forcedNextVictim;

	void Awake() {
		if (!setupGame) {
			setupGame = true;
			Application.LoadLevelAdditiveAsync(StartRoom);
		}
	}

	/// <summary>
	/// Before the first switch: the room that registered first, or else the start room being
	/// loaded. During "Pre Switch Room" it is still the room being left.
	/// </summary>
	public static string CurrentRoomName() {
		if (currentRoomName != null) {
			return currentRoomName;
		}
		foreach (string roomName in LoadedRooms.Keys) {
			return roomName;
		}
		return StartRoom;
	}

	/// <summary>
	/// Null only while a door's target room is loading (the room left is destroyed).
	/// </summary>
	public static CRoom GetCurrentRoom() {
		if (currentRoom != null) {
			return currentRoom;
		}
		CRoom room;
		LoadedRooms.TryGetValue(CurrentRoomName(), out room);
		return room;
	}

	public static bool IsHallway() {
		string roomName = CurrentRoomName();
		return roomName != null && (roomName.StartsWith("Hallway") || roomName.StartsWith("Stairs"));
	}

	/// <summary>
	/// A room victims live in: not a hallway or stairs, not the Attic.
	/// </summary>
	public static bool IsNormalRoom() {
		return !IsHallway() && CurrentRoomName() != tutorialRoom;
	}

	/// <summary>
	/// Lights the room at its base level, tells everyone where the ghost goes ("Pre Switch Room"
	/// while the old room is still current), makes it current and sends "Switched Room". After a
	/// door it also turns the light camera back on; it frees input and fades the screen in.
	/// </summary>
	public static void SwitchRoom(CRoom room) {
		if (shouldLoadAdjacentRooms) {
			room.gameObject.SetActive(true);
		}
		room.SetToBaseLightLevel();
		Messenger.Broadcast<CRoom>("Pre Switch Room", room);
		currentRoom = room;
		currentRoomName = room.name;
		// SwitchRoom.cs turned these off for the door's fade.
		if (enteringThroughDoor) {
			enteringThroughDoor = false;
			LightCamera.EnableRender(true);
		}
		VirtualTouch.inputBusy = false;
		Messenger.Broadcast("Switched Room");
		if (FadeQuadContainer.NeedsToFadeIn()) {
			Messenger.Broadcast<float>("FadeToClear", 1f);
		}
	}

	/// <summary>
	/// Loads a door's target room; its CRoom switches to it when it starts. The room left (destroyed
	/// by the door) is forgotten, so it can register again when the ghost comes back.
	/// </summary>
	public static void ForceLoadRoom(string levelName) {
		LoadedRooms.Remove(CurrentRoomName());
		enteringThroughDoor = true;
		Application.LoadLevelAdditiveAsync(levelName);
	}

	/// <summary>
	/// Forgets the rooms and the victims before a new session; callers set StartRoom and the flags.
	/// </summary>
	public static void Reset() {
		LoadedRooms.Clear();
		currentRoom = null;
		currentRoomName = null;
		setupGame = false;
		enteringThroughDoor = false;
		victimRooms.Clear();
		goneVictims.Clear();
		forcedNextVictim = null;
		dontSpawnThisVictim = null;
		tutorialVictimName = null;
	}

	public static void SetVictimsInRooms(string toRoom, string victimName, string fromRoom) {
		SetVictimsInRooms(toRoom, victimName, fromRoom, null);
	}

	/// <summary>
	/// With toRoom: the victim is now in that room. Without: it left fromRoom scared and is gone for
	/// the session (the Attic's tutorial victim is not). forcedNext (debug) is the next victim to
	/// spawn. sessionEnding is set when the last victim is gone.
	/// </summary>
	public static void SetVictimsInRooms(string toRoom, string victimName, string fromRoom, string forcedNext) {
		if (!string.IsNullOrEmpty(forcedNext)) {
			forcedNextVictim = forcedNext;
		}
		if (string.IsNullOrEmpty(victimName)) {
			return;
		}
		if (toRoom != null) {
			if (toRoom != tutorialRoom) {
				victimRooms[victimName] = toRoom;
			}
			return;
		}
		victimRooms.Remove(victimName);
		if (fromRoom != tutorialRoom && !goneVictims.Contains(victimName)) {
			goneVictims.Add(victimName);
		}
		List<string> left = VictimsLeft();
		if (left != null && left.Count == 0) {
			sessionEnding = true;
		}
	}

	/// <summary>
	/// The victim for a spawner in the current room, or null: the debug-forced current victim, then
	/// the forced next one, the one placed in this room, the tutorial victim, a random one. Victims
	/// placed in another room, gone, or following the ghost in are skipped.
	/// </summary>
	public static string ChooseVictim() {
		List<string> left = VictimsLeft();
		if (left == null) {
			return null;
		}
		if (!string.IsNullOrEmpty(ForceVictimDebug.currentForceVictim) && DecompressionHandler.GetVictimsLoadDict().ContainsKey(ForceVictimDebug.currentForceVictim)) {
			return ForceVictimDebug.currentForceVictim;
		}
		string room = CurrentRoomName();
		List<string> free = new List<string>();
		foreach (string victim in left) {
			string placedIn;
			if (victim != dontSpawnThisVictim && (!victimRooms.TryGetValue(victim, out placedIn) || placedIn == room)) {
				free.Add(victim);
			}
		}
		if (free.Contains(forcedNextVictim)) {
			string next = forcedNextVictim;
			forcedNextVictim = null;
			return next;
		}
		foreach (string victim in free) {
			if (victimRooms.ContainsKey(victim)) {
				return victim;
			}
		}
		if (free.Contains(tutorialVictimName)) {
			return tutorialVictimName;
		}
		if (free.Count == 0) {
			return null;
		}
		return free[Random.Range(0, free.Count)];
	}

	/// <summary>
	/// The victims whose bundles are there and that are not gone (nor left out on a low-memory
	/// device); null without victim metadata.
	/// </summary>
	static List<string> VictimsLeft() {
		Dictionary<string, string> loadDict = DecompressionHandler.GetVictimsLoadDict();
		if (loadDict == null) {
			return null;
		}
		List<string> left = new List<string>();
		foreach (string victim in loadDict.Keys) {
			if (goneVictims.Contains(victim)) {
				continue;
			}
			if (isLowMemoryDevice && VictimMetaData.vmdInstance.lowMemForbiddenVictims.Contains(victim)) {
				continue;
			}
			left.Add(victim);
		}
		return left;
	}
}
