/*
 * Drives the MeshAnimator on the same object with clips loaded from Resources by name plus this
 * object's animationNameEnd suffix, so one animation name picks a per-object variant. Play methods
 * set clip, loop mode and start frame and then play; Set methods load a clip and hold it at frame
 * 0 without playing. A null clip, such as a missing resource, clears the animator's animation. For
 * "_Light" objects the material's "_Intensity" is captured at Awake as the base that
 * SetMaterialMultiplier scales.
 */
using UnityEngine;
using IxneTro;

public class MatchingMeshAnimator : MonoBehaviour
{
    public string animationNameEnd;
    public string animationFolder;
    
    [HideInInspector]
    public MeshAnimator myMeshanimator;

    private Material myMat;
    private float baseIntensity;
    private int intensityId;

    private void Awake()
    {
        // Only "_Light" objects fetch the material; elsewhere myMat stays null, so
        // SetMaterialMultiplier must only be called on "_Light" objects.
        if(animationNameEnd == "_Light")
        {
            myMat = renderer.material;

            if(myMat != null)
            {
                intensityId = Shader.PropertyToID("_Intensity");
                baseIntensity = myMat.GetFloat(intensityId);
            }
        }
    }

    void OnEnable()
    {
        // Fetched on every enable and needed by every Play, Set and speed call.
        myMeshanimator = GetComponent<MeshAnimator>();

        if(myMeshanimator == null)
        {
            Debug.LogError("myMeshanimator can not be null!");
        }
    }

    public void PlayMatchingAnimation(string animationName, bool loop, int frame, float speedMultiplier = 1)
    {
        myMeshanimator.Stop(0);
        myMeshanimator.Animation = null;

        MeshAnimationAsset animationToPlay = LoadAnimation(animationName);

        PlayMatchingAnimation(animationToPlay, loop, frame, speedMultiplier);
    }

    public void PlayMatchingAnimation(MeshAnimationAsset animationToPlay, bool loop, int frame, float speedMultiplier = 1)
    {
        if(animationToPlay != null)
        {
            myMeshanimator.Animation = animationToPlay;

            SetLoop(loop);

            myMeshanimator.Stop(frame);
            myMeshanimator.Play(speedMultiplier);
        }
        else
        {
            myMeshanimator.Animation = null;
        }
    }

    public void SetMatchingAnimation(string animationName)
    {
        myMeshanimator.Stop(0);

        MeshAnimationAsset animationToPlay = LoadAnimation(animationName);

        SetMatchingAnimation(animationToPlay);
    }

    public void SetMatchingAnimation(MeshAnimationAsset animationToPlay)
    {
        if(animationToPlay != null)
        {
            myMeshanimator.Animation = animationToPlay;
            
            SetLoop(false);
        
            myMeshanimator.Stop(0);
        }
        else
        {
            myMeshanimator.Animation = null;
        }
    }

    public MeshAnimationAsset LoadAnimation(string animationName)
    {
        string lowMem = string.Empty;

        if(animationName.Contains("_LowMem"))
        {
            lowMem = "_LowMem";
            // LoadAnimation("Idle_LowMem") with suffix "_Light" loads "Idle_Light_LowMem": the
            // marker moves after the suffix.
            animationName = animationName.Replace("_LowMem", string.Empty);
        }

        string path = animationName + animationNameEnd + lowMem;

        return Resources.Load<MeshAnimationAsset>(path);
    }

    void SetLoop(bool loop)
    {
        if(loop)
        {
            myMeshanimator.Loop = -1;
        }
        else
        {
            myMeshanimator.Loop = 0;
        }
    }

    public void SetMaterialMultiplier(float mult)
    {
        // Scales from the Awake-time base, so calls do not compound: 0.5 always gives half the
        // original intensity.
        myMat.SetFloat(intensityId, baseIntensity*mult);
    }

    public void SetSpeedMultiplier(float speedMultiplier)
    {
        myMeshanimator.SetSpeedMultiplier(speedMultiplier);
    }
}
