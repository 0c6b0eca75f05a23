/*
 * Moves the object moveDir times moveSpeed per second, using the global time scale that Start
 * sets, which also scales Time.deltaTime.
 */
using UnityEngine;

public class Walker : MonoBehaviour {
	public Vector3 moveDir;
	public float moveSpeed;
    public float timeScale = 1f;
    
    void Start(){
        Time.timeScale = timeScale;
    }

	void Update () {
		transform.position += moveDir * moveSpeed * Time.deltaTime;
	}
}
