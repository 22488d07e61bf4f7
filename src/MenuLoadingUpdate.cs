using UnityEngine;

/// <summary>
/// Spins the loading indicator at 80 degrees per second about its forward axis.
/// </summary>
public class MenuLoadingUpdate : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		transform.Rotate(Vector3.forward * 80 * Time.deltaTime);
	}
}
