/*
 * Moves the renderer onto the Wave sorting layer at start; Update does nothing.
 */
using UnityEngine;

public class WaveUpdate : MonoBehaviour {

	void Start(){
		GetComponent<Renderer> ().sortingLayerName = "Wave";
	}

	
	// Update is called once per frame
	void Update () {
	}
}
