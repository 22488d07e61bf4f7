/*
 * Spins its object about its own up axis at 10 degrees per second, independent of frame rate.
 */
using UnityEngine;

public class MenuHurcUpdate : MonoBehaviour {

	void Start () {
		
	}
	
	void Update () {
        transform.Rotate(Vector3.up * 10 * Time.deltaTime);
	}
}
