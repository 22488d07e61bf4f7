/*
 * Pulses x and y scale between 1 and 1.3, ping-ponging on Time.time over one second each way, with
 * z kept at 1.
 */
using UnityEngine;

public class VideoIconUpdate : MonoBehaviour {
	private Vector3 smallScale, bigScale;
	// Use this for initialization
	void Start () {
		smallScale = new Vector3 (1f, 1f, 1f);
		bigScale = new Vector3 (1.3f, 1.3f, 1f);
	}
	
	// Update is called once per frame
	void Update () {
		float t = Mathf.PingPong (Time.time, 1f);
		transform.localScale = Vector3.Lerp (smallScale, bigScale, t);
	}
}
