/*
 * Places a victim figure beside a door, loads and plays its mesh animation, and on the
 * fade-to-clear event moves it sideways each frame until it leaves the main camera's view, then
 * destroys it. Initialize must run before that event, because it sets the transform, animator,
 * direction and speed that the routine reads. Animations come from Resources by name, with a
 * "_Light" variant and a low-memory suffix.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using IxneTro;
using UnityEngine;

public class RunOutOfDoorAnimatorContainer : Container
{
    private float doorOffset = 3;
    /// <summary>
    /// Fixed world height and depth for every spawn; only x follows the door.
    /// </summary>
    private float defaultY = -1.651726f;
    private float defaultZ = -1.912931f;

    List<MeshAnimationAsset> _loadedAnimList = new List<MeshAnimationAsset>();
    List<MeshAnimationAsset> _loadedAnimList_Light = new List<MeshAnimationAsset>();
    private AnimateQueued animator;
    private Vector3 direction;
    private float moveSpeed;

    private void OnEnable()
    {
        Messenger.AddListener<float>("FadeToClear", RunOut);
    }

    private void OnDisable()
    {
        RemoveListener<float>("FadeToClear", RunOut);
    }

    public void Initialize(DoorContainer door, float moveSpeed, string animationName, string victimName)
    {
        myTransform = GetComponent<Transform>();

        if (victimName == "woman" || victimName == "twins")
        {
            myTransform.localScale = new Vector3(1.7f, 1.7f, 1.7f);
        }
        animator = CreateAnimateQueued(victimName + "_" + animationName);

        this.moveSpeed = moveSpeed;

        // A door at x 5 puts the figure at x 2, moving right; a door at x -5 puts it at x -2,
        // moving left.
        if (door.transform.position.x > 0)
        {
            myTransform.position = new Vector3(door.transform.position.x - doorOffset, defaultY, defaultZ);
            direction = Vector3.right;
        }
        else
        {
            myTransform.position = new Vector3(door.transform.position.x + doorOffset, defaultY, defaultZ);
            direction = Vector3.left;
        }
        animator.Animate(0);
    }

    private void RunOut(float ignore)
    {
        StartCoroutine(RuntOutRoutine());
    }

    IEnumerator RuntOutRoutine()
    {
        while (true)
        {
            myTransform.position += direction * moveSpeed*Time.deltaTime;

            // Tests the first child renderer's bounds against the main camera frustum each frame.
            if (!GeometryUtility.TestPlanesAABB(GeometryUtility.CalculateFrustumPlanes(Camera.main) , GetComponentInChildren<Renderer>().bounds)) 
            {
                Destroy(gameObject);
            }

            yield return null;
        }
    }

    public AnimateQueued CreateAnimateQueued(string animationString)
    {
        GetAnimationFromResources(animationString);
        return new AnimateQueued(_loadedAnimList, _loadedAnimList_Light, null, myTransform, false);
    }

    private void GetAnimationFromResources(string loadAssetString)
    {
        // Both lists start as null so each load begins empty; a list whose asset isn't found stays
        // null when handed to AnimateQueued.
        _loadedAnimList = null;
        _loadedAnimList_Light = null;
        GetAnimation(ref _loadedAnimList, loadAssetString);
        GetAnimation(ref _loadedAnimList_Light, loadAssetString + "_Light");
    }

    private bool GetAnimation(ref List<MeshAnimationAsset> animations, string loadAssetString)
    {
        // On low-memory devices "woman_run" loads as "woman_run_LowMem" and its light variant as
        // "woman_run_Light_LowMem".
        var afterLoadAnim = Resources.Load<MeshAnimationAsset>(loadAssetString + GetLowMemExtension());

        if (afterLoadAnim != null)
        {
            if (animations == null)
            {
                animations = new List<MeshAnimationAsset>();
            }
            animations.Add(afterLoadAnim);
            return true;
        }
        return false;
    }
    private string GetLowMemExtension()
    {
        return RoomsHandler.isLowMemoryDevice ? "_LowMem" : String.Empty;
    }
}
