/*
 * On every pre-switch room event, destroys the camera object kept from the previous switch, keeps
 * this one in its place, and asks for a camera resize.
 */
using UnityEngine;

public class RoomCameraContainer : Container
{
    /// <summary>
    /// Static, so every instance shares one slot: the camera kept at one switch is destroyed at the
    /// next.
    /// </summary>
    private static GameObject removeCam;

    private void Awake()
    {
        transform.parent = null;
    }

    private void OnEnable()
    {
        Messenger.AddListener<CRoom>("Pre Switch Room", DestroyOldCam);
    }

    private void OnDisable()
    {
        RemoveListener<CRoom>("Pre Switch Room", DestroyOldCam);
    }

    private void DestroyOldCam(CRoom ignore)
    {
        if (removeCam != null)
        {
            Destroy(removeCam);
        }

        removeCam = gameObject;
        Messenger.Broadcast("Resize Camera");
    }
}
