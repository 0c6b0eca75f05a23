using UnityEngine;

/// <summary>
/// Destroys its gameObject when switching rooms.
/// </summary>
public class TempCameraContainer : Container
{
    private void OnEnable()
    {
        Messenger.AddListener<CRoom>("Pre Switch Room", Die);
    }

    private void OnDisable()
    {
        RemoveListener<CRoom>("Pre Switch Room", Die);
    }

    /// <summary>
    /// Every temporary camera is removed before a room switch.
    /// </summary>
    private void Die(CRoom ignore)
    {
        Destroy(gameObject);
    }
}
