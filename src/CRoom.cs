/*
 * Registers a room under its GameObject name. The first room to start additively loads the Base
 * scene and then becomes current. Later rooms also become current unless adjacent rooms are being
 * loaded, in which case they stay inactive. The room keeps a light level and a separate effect
 * level, pushes both to LightCamera, and scales each mesh animator whose animationNameEnd is
 * "_Light".
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class CRoom : Container
{
	[HideInInspector]
	public List<string>	ConnectedRooms = new List<string >();
	public float		baseLightLevel = 1.0f;

	float				currentLightLevel;
	float				currentEffectLevel = 1.0f;

	MatchingMeshAnimator[] lightAnimators;
	
	
	// Use this for initialization
	IEnumerator Start ()
	{
		RoomsHandler.LoadedRooms.Add(gameObject.name, this);
		if( RoomsHandler.setupGame == false )
		{
			RoomsHandler.setupGame = true;
			AsyncOperation op = Application.LoadLevelAdditiveAsync("Base");
			// SwitchRoom runs only after the Base load completes and the temporary camera is
			// removed.
			yield return op;

			GameObject tempCam = GameObject.Find("TempCamera");
			if( tempCam != null )
				Destroy( tempCam );
			RoomsHandler.SwitchRoom( this );
		}
		else if( RoomsHandler.shouldLoadAdjacentRooms == false)
		{
			RoomsHandler.SwitchRoom( this );
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	public void UpdateLightLevel( float amount )
	{
		currentLightLevel +=  amount;
		LightCamera.AffectBaseLighting( currentLightLevel );
	}

	public float SetLightLevel( float level )
	{
		// Returns the previous level so the caller can restore it later.
		float oldLev = currentLightLevel;
		currentLightLevel = level;
		LightCamera.AffectBaseLighting( currentLightLevel );
		return oldLev;
	}

	public void OverrideBaseLightLevel( float level )
	{
		// Only the stored base changes here; the lighting follows on the next SetToBaseLightLevel.
		baseLightLevel	=	level;
	}

	public void SetToBaseLightLevel()
	{
		currentLightLevel	=	baseLightLevel;
		currentEffectLevel = 1.0f;
		LightCamera.LightingEffect( currentEffectLevel );
		FindTheLightAnimators();
		foreach( MatchingMeshAnimator match in lightAnimators )
		{
			match.SetMaterialMultiplier( currentEffectLevel );
		}
		LightCamera.AffectBaseLighting( currentLightLevel );
	}


	void FindTheLightAnimators()
	{
		int count = 0;
		// This searches the whole scene, not just this room. The first pass counts matches to size
		// the array, and the second pass fills it.
		MatchingMeshAnimator[] allMeshAnimators = (MatchingMeshAnimator[])FindObjectsOfType( typeof(MatchingMeshAnimator) );
		for( int i = 0; i < allMeshAnimators.Length; ++i )
		{
			if( allMeshAnimators[i].animationNameEnd == "_Light" )
				count += 1;
		}

		lightAnimators = new MatchingMeshAnimator[ count ];
		count = 0;
		for( int i = 0; i < allMeshAnimators.Length; ++i )
		{
			if( allMeshAnimators[i].animationNameEnd == "_Light" )
			{
				lightAnimators[ count ]	=	allMeshAnimators[i];
				count += 1;
			}
		}

	}

	public float GetLightLevel()
	{
		return currentLightLevel;
	}

	float		lightEffectEndVal;
	float		lightEffectLerpTime;
	public void LerpLightingEffect(float endValue, float lerpTime )
	{
		// The coroutine is started by name with no arguments, so its target and duration are
		// passed through these fields. Stopping any running lerp first makes the new one start
		// from the current effect level.
		lightEffectEndVal		=	endValue;
		lightEffectLerpTime 	=	lerpTime;
		StopCoroutine("DoLerpLightingEffect");
		StartCoroutine("DoLerpLightingEffect");

	}

	IEnumerator DoLerpLightingEffect()
	{
		float startLightLev	=	currentEffectLevel;
		float currentLerpValue = 0.0f;

		FindTheLightAnimators();

		while( currentLerpValue < 1.0f )
		{
			// Progress grows by deltaTime/lerpTime. For example, a lerpTime of 2 at 60 fps adds
			// about 0.0083 per frame, so the lerp takes about 120 frames. The clamp makes the last
			// frame land exactly on the end value.
			currentLerpValue += ((1.0f/lightEffectLerpTime) * Time.deltaTime);
			currentLerpValue = Mathf.Min( currentLerpValue, 1.0f );
			currentEffectLevel = Mathf.Lerp( startLightLev, lightEffectEndVal, currentLerpValue );
			LightCamera.LightingEffect( currentEffectLevel );
			LightCamera.AffectBaseLighting( currentLightLevel );

			foreach( MatchingMeshAnimator match in lightAnimators )
			{
				match.SetMaterialMultiplier( currentEffectLevel );
			}

			yield return null;
		}
	}


}
