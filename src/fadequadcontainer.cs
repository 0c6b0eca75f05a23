/*
 * Fades this object's renderers between the black and clear colors when a "FadeToBlack" or
 * "FadeToClear" message arrives with a duration. After that duration the Lerp timer runs
 * PostLerpDelegate, which hides the renderers after a fade to clear, and broadcasts "DoneFading"
 * with the static isBlack flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FadeQuadContainer : Container
{
    LerpMaterialColor quadFade;
    DisableRenderers hideQuad;
    EnableRenderers showQuad;

    public Color black;
    public Color clear;

    public FadeQuadContainerDelegate PostLerpDelegate;

    public delegate void FadeQuadContainerDelegate();

    void OnEnable()
    {
        myTransform = GetComponent<Transform>();
        quadFade = new LerpMaterialColor(myTransform, false, black, clear, null);
        hideQuad = new DisableRenderers(myTransform);
        showQuad = new EnableRenderers();

        Messenger.AddListener<float>("FadeToBlack", FadeToBlack);
        Messenger.AddListener<float>("FadeToClear", FadeToClear);
    }

    void OnDisable()
    {
        RemoveListener<float>("FadeToBlack", FadeToBlack);
        RemoveListener<float>("FadeToClear", FadeToClear);
    }

    /// <summary>
    /// Static and starting true, so NeedsToFadeIn reports true before any fade has run.
    /// </summary>
    static bool isBlack = true;

    void FadeToBlack(float lerpTime)
    {
        ShowQuad();
        // Drops a pending HideQuad from an earlier clear fade, so it cannot hide the quad that was
        // just shown.
        PostLerpDelegate = null;
        StartFadeCoroutine(lerpTime, true);
        isBlack = true;
    }

    void ShowQuad()
    {
        showQuad.Show(GetComponents<Renderer>());
    }

    void FadeToClear(float lerpTime)
    {
        PostLerpDelegate = HideQuad;
        StartFadeCoroutine(lerpTime, false);
        isBlack = false;
    }

    void StartFadeCoroutine(float lerpTime, bool backwards)
    {
        StartCoroutine(quadFade.DoTheFading(lerpTime, backwards));

        // Started and stopped by name, so only the latest fade's timer runs the delegate and
        // broadcasts.
        StopCoroutine("Lerp");
        StartCoroutine("Lerp", lerpTime);
    }
    void HideQuad()
    {
        hideQuad.Hide(GetComponents<Renderer>());
    }

    IEnumerator Lerp(float lerpTime)
    {
        yield return new WaitForSeconds(lerpTime);

        if (PostLerpDelegate != null)
            PostLerpDelegate();

        Messenger.Broadcast("DoneFading", isBlack);
    }

    public static bool NeedsToFadeIn()
    {
        return isBlack;
    }
}
