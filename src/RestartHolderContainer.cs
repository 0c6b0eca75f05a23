/*
 * Plays this object's Animation component whenever GhostAsleep arrives while the object is
 * enabled.
 */
using UnityEngine;

public class RestartHolderContainer : Container
{
    private void OnEnable()
    {
        Messenger.AddListener("GhostAsleep", new Callback(this.Animate));
    }

    private void OnDisable()
    {
        this.RemoveListener("GhostAsleep", new Callback(this.Animate));
    }

    private void Animate()
    {
        Animation animation = base.GetComponent<Animation>();
        animation.Play();
    }
}
