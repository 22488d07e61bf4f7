/*
 * Drives one destructible tree: a small random size, one of two materials, damage each frame from
 * every hurricane inside its trigger, and removal once its life reaches zero. Like a city block it
 * stops drawing and taking damage beyond MainManager.FAR_FROM_ME_DIST_STUFF from the local
 * hurricane, but it gives no score, plays no effect and changes no MainManager counter.
 */
using System;
using UnityEngine;
using System.Collections;

public class CityTreeUpdate : MonoBehaviour {
    private MainManager mainManager;
    private float initPosX;
    private Color crashColor;
    private Vector3 randomScale;
    public bool updateFinish;
    private bool isFarFromMe;
    private ArrayList hurcList = new ArrayList();
    private float stuffLife = 100.0f;

    // Use this for initialization
    void Awake(){
        float scaleXZ = UnityEngine.Random.Range(0.01f, 0.02f);
        // Height is tied to width: scaleXZ 0.015 gives y = 0.015 / 0.2 = 0.075, and life 100 ×
        // 1.03 = 103.
        randomScale = new Vector3(scaleXZ, 1f * (scaleXZ / 0.2f), scaleXZ);
        stuffLife *= 1 + randomScale.x + randomScale.z;
    }

    void Start () {
        isFarFromMe = false;
        mainManager = Camera.main.GetComponent<MainManager>();

        Material mat;
        if (UnityEngine.Random.Range(0, 2) == 0)
        {
            mat = Resources.Load("Materials/mattree1", typeof(Material)) as Material;
        }
        else
        {
            mat = Resources.Load("Materials/mattree2", typeof(Material)) as Material;
        }
        transform.GetChild(0).GetComponent<MeshRenderer>().material = mat;

        initPosX = transform.position.x;
        transform.SetParent(initPosX < 0 ? mainManager.earthWest.transform : mainManager.earthEast.transform, false);
        transform.localScale = randomScale;
        transform.position = new Vector3(transform.position.x, randomScale.y/2, transform.position.z);
    }

    void Update() {
        if (updateFinish) {
            return;
        }

        if (mainManager.mineHurc != null) {
            float distance = Vector3.Distance(transform.position, mainManager.mineHurc.transform.position);
            if (distance > MainManager.FAR_FROM_ME_DIST_STUFF) {
                if (!isFarFromMe) {
                    // Both the root renderer and the first child's renderer are toggled, since the
                    // material sits on child 0.
                    transform.GetChild(0).GetComponent<MeshRenderer>().enabled = false;
                    GetComponent<MeshRenderer>().enabled = false;
                    isFarFromMe = true;
                }
            } else {
                if (isFarFromMe) {
                    transform.GetChild(0).GetComponent<MeshRenderer>().enabled = true;
                    GetComponent<MeshRenderer>().enabled = true;
                    isFarFromMe = false;
                }
            }
        }

        if (isFarFromMe) {
            return;
        }

        if (stuffLife <= 0) {
            // Destroy takes effect after the current frame, so updateFinish makes the trigger
            // handlers ignore events in the meantime.
            Destroy(this.gameObject);
            updateFinish = true;
        } else if (hurcList.Count > 0) {
            for (int i = 0; i < hurcList.Count; i++) {
                if ((GameObject)hurcList[i] != null) {
                    HurcUpdate hu = ((GameObject)hurcList[i]).GetComponent<HurcUpdate>();
                    // Divisor 400 makes a tree lose life twice as fast as a city block under the
                    // same wind: windSpeed 80 and z 0 remove 0.2 per frame.
                    stuffLife -= hu.windSpeed / 400f * (1 + hu.hurcProperty.z);
                } else {
                    // Null entries are hurricanes destroyed while inside; i-- keeps the following
                    // entry from being skipped.
                    hurcList.RemoveAt(i);
                    i--;
                }
            }
        }
    }

    private void OnTriggerEnter(Collider other){
        if (updateFinish) {
            return;
        }

        if (other.gameObject.tag == "TAG_HURC") {
            hurcList.Add(other.gameObject);
        }
    }

    private void OnTriggerExit(Collider other){
        if (updateFinish) {
            return;
        }

        if (other.gameObject.tag == "TAG_HURC") {
            hurcList.Remove(other.gameObject);
        }
    }
}
