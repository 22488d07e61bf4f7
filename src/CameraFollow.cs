/*
 * Keeps the main camera trailing one hurricane object from a fixed height and offset, and caps the
 * frame rate at 60.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour {
    private GameObject myHurc;
    public GameObject MyHurc{
        get {
            return myHurc;
        }
        set{
            myHurc = value;
            Vector3 hurcPos = myHurc.transform.position;
            transform.position = new Vector3(hurcPos.x, 12, hurcPos.z - 4.3f);
            transform.rotation = Quaternion.Euler(new Vector3(68, 0, 0));
        }
    }

    void Awake(){
        Application.targetFrameRate = 60;
    }

	void Start () {
        // Clears the target, so MyHurc must be assigned after Start has run or the assignment is
        // lost.
        myHurc = null;
    }

    void Update() {
        if (myHurc == null) {
            return;
        }

        Vector3 hurcPos = myHurc.transform.position;
        transform.LookAt (myHurc.transform);
        transform.position = new Vector3 (hurcPos.x, 12, hurcPos.z - 4.3f);
	}
}
