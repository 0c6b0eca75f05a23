/*
 * ScriptableObject asset holding the ghost's mesh animations: one flight clip per direction and,
 * for each situation such as idling, boos, eating or listening, an array of clips. It holds only
 * data; the code that reads the asset decides which entry of an array to play.
 */
using UnityEngine;
using IxneTro;

public class GhostAnimations : ScriptableObject
{
	public MeshAnimationAsset flyRight;
	public MeshAnimationAsset flyLeft;
	
	public MeshAnimationAsset[] idleAnimations;
	public MeshAnimationAsset[] giggleAnimations;
	public MeshAnimationAsset[] booSmallAnimations;
	public MeshAnimationAsset[] booMediumAnimations;
	public MeshAnimationAsset[] booBigAnimations;
	/// <summary>
	/// Plain strings kept beside the big-boo clips; nothing in this type ties their count or order
	/// to booBigAnimations.
	/// </summary>
	public string[] booBigAnimStrings;
	public MeshAnimationAsset[] spottedAnimations;
	public MeshAnimationAsset[] successAnimations;
	public string[] successAnimStrings;
	public MeshAnimationAsset[] openMouthAnimationsStart;
	public MeshAnimationAsset[] openMouthAnimationsLoop;
	public MeshAnimationAsset[] afterMediumBooAnimations;
	public MeshAnimationAsset[] afterBigBooAnimations;
	public MeshAnimationAsset[] eatPlumAnimations;
	public MeshAnimationAsset[] eatChiliAnimations;
	public MeshAnimationAsset[] eatSodaAnimations;
	public MeshAnimationAsset[] plumBooAnimations;
	public MeshAnimationAsset[] chiliBooAnimations;
	public MeshAnimationAsset[] soapBooAnimations;
	public MeshAnimationAsset[] listenAnimations;
	public MeshAnimationAsset[] listenEndAnimations;
}
