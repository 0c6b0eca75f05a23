/*
 * Static lookup data for victims: names, animation clip name strings, per-victim movement speeds,
 * scare counts, special animations, and the animation sets used per room. Most tables are static
 * and keyed by victim name, so keys must match the entries in victimNames.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class VictimMetaData : ScriptableObject
{
	/// <summary>
	/// Keys used by all the dictionaries below.
	/// </summary>
	public string[] victimNames = { "oldman", "woman", "teenager", "twins", "boy" };
	/// <summary>
	/// Victims listed here are meant to be left out when the device is low-memory.
	/// </summary>
	public List<String> lowMemForbiddenVictims = new List<String>() { "twins" };

	/// <summary>
	/// The values, not the constant names, are the clip names; some differ, such as SLEEP_START =
	/// "BedStart" and PANTING = "Breathing".
	/// </summary>
	public const string IDLE = "Idle";
	public const string IDLE_NERVOUS_LOOP = "IdleNervousLoop";
	public const string WALKING_RIGHT = "WalkingRight";
	public const string WALKING_LEFT = "WalkingLeft";
	public const string WALKING_TOWARDS = "WalkingTowards";
	public const string WALKING_AWAY = "WalkingAway";
	public const string SCARED_SMALL = "ScaredSmall";
	public const string SCARED_MEDIUM = "ScaredMedium";
	public const string SCARED_LARGE = "ScaredLarge";
	public const string DISCOVER_RIGHT = "DiscoverRight";
	public const string DISCOVER_LEFT = "DiscoverLeft";
	public const string SIT = "Sit";
	public const string SIT_PROFILE_LEFT = "SitProfileLeft";
	public const string SITTING_IDLE = "SittingIdle";
	public const string SITTING_IDLE_PROFILE_LEFT = "SittingIdleProfileLeft";
	public const string SITTING_IDLE_NERVOUS = "SittingIdleNervous";
	public const string SITTING_IDLE_PROFILE_NERVOUS_LEFT = "SittingIdleProfileNervousLeft";
	public const string STAND = "Stand";
	public const string STAND_PROFILE_LEFT = "StandProfileLeft";
	public const string LOOKING = "Looking";
	public const string REACTION = "Reaction";
	public const string RUNNING_TOWARDS = "RunningTowards";
	public const string RUNNING_AWAY = "RunningAway";
	public const string RUNNING_RIGHT = "RunningRight";
	public const string RUNNING_LEFT = "RunningLeft";
	public const string TURN_RIGHT = "TurnRight";
	public const string TURN_LEFT = "TurnLeft";
	public const string STOP_WALK_RIGHT = "StopWalkRight";
	public const string STOP_WALK_LEFT = "StopWalkLeft";
	public const string LIGHT_SWITCH = "LightSwitch";
	public const string LIGHT_SWITCH_LOW = "LightSwitchLow";
	public const string WASHING_HANDS_LOOP = "WashingHandsLoop";
	public const string WASHING_HANDS_START = "WashingHandsStart";
	public const string WASHING_HANDS_END = "WashingHandsEnd";
	public const string DANCING = "Dancing";
	public const string ROCKINGHORSE = "RockingHorse";
	public const string SLEEP_START = "BedStart";
	public const string SLEEP_LOOP = "BedLoop";
	public const string SLEEP_END = "BedEnd";
	public const string PANTING = "Breathing";
	public const string BRUSHING_TEETH = "BrushingTeeth";

	/// <summary>
	/// Static slot for an instance; nothing in this class assigns it.
	/// </summary>
	public static VictimMetaData vmdInstance;

	/// <summary>
	/// Starts empty until a victim is chosen.
	/// </summary>
	public static string currentVictim = string.Empty;

	/// <summary>
	/// Walking speed on x per victim; reading a name not listed here throws KeyNotFoundException.
	/// </summary>
	public static Dictionary<string, float> walkSpeedXDictionary = new Dictionary<string, float> {
		{"oldman" , 	0.85f	},
		{"woman" , 		0.475f	},
		{"teenager" , 	0.27f	},
		{"twins" , 		0.24f	},
		{"boy" , 		0.385f	} };

	public static Dictionary<string, float> walkSpeedYDictionary = new Dictionary<string, float> {
		{"oldman" , 	0.225f	},
		{"woman" , 		0.2f	},
		{"teenager" , 	0.15f	},
		{"twins" , 		0.24f	},
		{"boy" , 		0.225f	} };

	/// <summary>
	/// Running speeds are several times the walking ones, e.g. oldman 3.25 running against 0.85
	/// walking on x.
	/// </summary>
	public static Dictionary<string, float> runSpeedXDictionary = new Dictionary<string, float> {
		{ "oldman", 	3.25f	},
		{ "woman", 		3.2f	},
		{ "teenager", 	2.2f	},
		{ "twins", 		1.4f	},
		{ "boy", 		1.3f	} };

	public static Dictionary<string, float> runSpeedYDictionary = new Dictionary<string, float> {
		{ "oldman", 	2f		},
		{ "woman", 		0.7f	},
		{ "teenager", 	0.65f	},
		{ "twins", 		0.6f	},
		{ "boy", 		0.75f	} };

	/// <summary>
	/// The boy's count is 3; every other victim's is 4.
	/// </summary>
	public static Dictionary<string, int> bigScareAmounts = new Dictionary<string, int> {
		{ "oldman", 4	},
		{ "woman", 4	},
		{ "teenager", 4	},
		{ "twins", 4	},
		{ "boy", 3	} };

	/// <summary>
	/// Special animations per victim; teenager has an empty list rather than no entry, so lookups
	/// for it still succeed.
	/// </summary>
	public static Dictionary<string, List<string>> specialAnims = new Dictionary<string, List<string>>{
		{"oldman", new List<string>(){ROCKINGHORSE, DANCING, SLEEP_START, SLEEP_END}},
		{"woman", new List<string>(){DANCING, SLEEP_START, SLEEP_END}},
		{"teenager", new List<string>(){}},
		{"twins", new List<string>(){DANCING}},
		{"boy", new List<string>(){ROCKINGHORSE, DANCING, SLEEP_START, SLEEP_END}}};

	/// <summary>
	/// Shared animation set for all rooms; the room arrays below list the extra clips per room, and
	/// each room array includes SCARED_LARGE.
	/// </summary>
	public static string[] animationNames = new string[] { REACTION, SCARED_MEDIUM, IDLE_NERVOUS_LOOP,
															RUNNING_RIGHT, RUNNING_LEFT, RUNNING_TOWARDS,
															RUNNING_AWAY, IDLE, DISCOVER_RIGHT, DISCOVER_LEFT,
															WALKING_RIGHT, WALKING_LEFT, WALKING_TOWARDS, WALKING_AWAY, PANTING };

	public static string[] nurseryAnimationNames = new string[] { LIGHT_SWITCH, LIGHT_SWITCH_LOW, DANCING, ROCKINGHORSE, SCARED_LARGE };
	public static string[] bedRoomAnimationNames = new string[] { LIGHT_SWITCH_LOW, SLEEP_LOOP , SITTING_IDLE_PROFILE_LEFT, SITTING_IDLE_PROFILE_NERVOUS_LEFT, SLEEP_START, SLEEP_END, SIT_PROFILE_LEFT, STAND_PROFILE_LEFT, SCARED_LARGE };
	public static string[] kitchenAnimationNames = new string[] { LIGHT_SWITCH, SITTING_IDLE_PROFILE_LEFT, SITTING_IDLE_PROFILE_NERVOUS_LEFT, WASHING_HANDS_LOOP, SIT_PROFILE_LEFT, STAND_PROFILE_LEFT, WASHING_HANDS_START, WASHING_HANDS_END, SCARED_LARGE };
	public static string[] livingRoomAnimationNames = new string[] { LIGHT_SWITCH_LOW, SITTING_IDLE, SITTING_IDLE_NERVOUS, SIT, STAND, SCARED_LARGE };
	public static string[] toiletAnimationNames = new string[] { WASHING_HANDS_LOOP, SITTING_IDLE, SITTING_IDLE_NERVOUS, SIT, STAND, WASHING_HANDS_START, WASHING_HANDS_END, BRUSHING_TEETH, SCARED_LARGE };
	public static string[] atticAnimationNames = new string[] { SCARED_LARGE };
}
