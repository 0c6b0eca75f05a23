/*
 * Returns one randomly chosen loaded object of type T, or logs an error and returns null when
 * there is none.
 */
using UnityEngine;

public class GetRandomObjectOfType : LightComponentBase {
    public GetRandomObjectOfType()
        : base() {
    }
    public T FindRandomObject<T>() where T : UnityEngine.Object {
        T[] objectsToFind = Object.FindObjectsOfType<T>();
        if (objectsToFind == null || objectsToFind.Length < 1) {
            UnityEngine.Debug.LogError("No objects of type " + typeof(T).ToString() + " found");
            return null;
        }
        // Integer Random.Range excludes its maximum, so every object found can be picked.
        return objectsToFind[UnityEngine.Random.Range(0, objectsToFind.Length)];
    }
}
