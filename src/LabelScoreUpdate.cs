/*
 * Shows a floating score label that starts at a world point converted to screen coordinates and
 * moves onto a canvas layer. Once TextColor is set, it drifts upward, fades out and destroys
 * itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class LabelScoreUpdate: MonoBehaviour {
	Vector3 newPosition;
	Text textScore;

	Color textColorBegin;
	Color textColorEnd;

	bool beginAnim = false;

	/// <summary>
	/// Setting the color starts the animation, and the fade target is the same color with alpha
	/// zero.
	/// </summary>
	public Color TextColor{
		set{

			textColorBegin = value;
			textColorEnd = value;
			textColorEnd.a = 0f;
			gameObject.GetComponent<Text>().color = textColorBegin;
			beginAnim = true;
		}
		get{ return textColorBegin; }
	}

	// Use this for initialization
	void Start () {
		textScore = GetComponent<Text>();
		Vector3 followPoint = transform.position;
		followPoint.z += 1f;
		Vector3 newPos = Camera.main.WorldToScreenPoint(followPoint);
		newPosition = newPos;
		// The drift target sits 50 pixels above the starting screen point.
		newPosition.y += 50f;
		transform.SetParent(GameObject.Find("/MainCanvas/Name_layer").transform, false);
		transform.position = newPos;
	}

	// Update is called once per frame
	void Update () {
		if (beginAnim) {
			transform.position = Vector3.Lerp (transform.position, newPosition, Time.deltaTime); 
			textScore.color = Color.Lerp (textScore.color, textColorEnd, Time.deltaTime);
			// Each frame's Lerp covers only a deltaTime fraction, so alpha approaches zero without
			// reaching it. The 0.1 threshold is what ends the animation.
			if (textScore.color.a < .1f) {
				Destroy (gameObject);
			}
		}

	}
}
