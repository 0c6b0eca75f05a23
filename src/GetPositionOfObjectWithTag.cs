/*
 * Reads the x or y position of one scene object that carries a given tag. When several objects
 * share the tag, it picks one at random on each call, so repeated calls can return different
 * objects.
 */
using UnityEngine;

public class GetPositionOfObjectWithTag : LightComponentBase {
    public GetPositionOfObjectWithTag.SendFloatDelegate SendoHorizontalPosition;
    public GetPositionOfObjectWithTag.SendFloatDelegate SendVerticalPosition;
    public GetPositionOfObjectWithTag()
        : base() {
    }
    public float GetX(string tagName) {
        return this.FindObject(tagName).transform.position.x;
    }
    public float GetY(string tagName) {
        return this.FindObject(tagName).transform.position.y;
    }
    private GameObject FindObject(string tagName) {
        GameObject[] objectsToFind = GameObject.FindGameObjectsWithTag(tagName);
        if (objectsToFind == null || objectsToFind.Length < 1) {
            UnityEngine.Debug.LogError("no objects found with tag " + tagName);
            return null;
        }
        // Integer Random.Range excludes its maximum, so every index from 0 to Length - 1 can be
        // chosen.
        return objectsToFind[UnityEngine.Random.Range(0, objectsToFind.Length)];
    }
    public delegate void SendFloatDelegate(float floatValue);
}
