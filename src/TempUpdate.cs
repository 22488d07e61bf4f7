/*
 * Spins the object about its own z axis at rotateSpeed degrees per second, independent of frame
 * rate.
 */
using UnityEngine;

public class TempUpdate : MonoBehaviour {
	public float rotateSpeed = 200.0f;

	
	// Update is called once per frame
	void Update () {
		transform.Rotate(Vector3.forward * rotateSpeed * Time.deltaTime);
	}
}
