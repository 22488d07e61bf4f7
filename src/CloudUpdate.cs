/*
 * Moves a networked cloud that hurricanes absorb. Only the master client moves, shrinks, wraps and
 * destroys it: with no hurricane inside it drifts along MainManager.WindyDirection at the speed
 * from its instantiation data, and with hurricanes inside it slides toward their average position
 * and shrinks faster the more there are. Once its rendered width falls under 1 it collapses to
 * zero and is removed with PhotonNetwork.Destroy. Every client prunes destroyed hurricanes from
 * its list and keeps the cloud parented to the earth half that matches the sign of its local x.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class CloudUpdate : Photon.PunBehaviour {

    private float scaleRate;
    private bool needDestroy;
    private MainManager mainManager;
    private float moveSpeed;
    private float initPosX;
    private System.Collections.ArrayList hurcList = new ArrayList();
    private bool updateFinish;

    void Awake() {
        GetComponent<Renderer>().sortingLayerName = "Cloud";
    }

	void Start () {
        needDestroy = false;
        updateFinish = false;
        // Width-to-depth ratio keeps the shape while shrinking: x 2 and z 1 give 2, so with three
        // hurricanes inside x loses 0.006 and z 0.003 per frame.
        scaleRate = transform.localScale.x / transform.localScale.z;

        mainManager = Camera.main.GetComponent<MainManager>();

        // Each client picks its own random start position and scale here.
        Vector3 thisPos = new Vector3(UnityEngine.Random.Range(-MainManager.HalfEarthWidth, MainManager.HalfEarthWidth),
            0.2f, UnityEngine.Random.Range(-MainManager.LimitEarthHeight, MainManager.LimitEarthHeight));

        Vector3 thisScale = transform.localScale;
        float randomScale = UnityEngine.Random.Range(5f, 6f);
        thisScale.x *= randomScale;
        thisScale.z *= randomScale;

        initPosX = thisPos.x;
        transform.SetParent(initPosX < 0 ? mainManager.earthWest.transform : mainManager.earthEast.transform, false);
        transform.localPosition = thisPos;
        transform.localScale = thisScale;
    }

    void Update() {
        if (updateFinish) {
            return;
        }

        if (PhotonNetwork.isMasterClient) {
            if (needDestroy) {
                transform.localScale = Vector3.MoveTowards(transform.localScale, Vector3.zero, 0.012f);
                // MoveTowards reaches Vector3.zero exactly, so this check succeeds once the shrink
                // completes.
                if (Mathf.Approximately(transform.localScale.x, 0)) {
                    PhotonNetwork.Destroy(this.gameObject);
                    updateFinish = true;
                }
            } else {
                if (hurcList.Count > 0){
                    transform.position = Vector3.MoveTowards(transform.position, findCenterPoint(hurcList), 0.006f);

                    Vector3 newScale = transform.localScale;
                    newScale.x -= 0.001f * hurcList.Count * scaleRate;
                    newScale.z -= 0.001f * hurcList.Count;
                    transform.localScale = newScale;
                    if (GetComponent<Renderer>().bounds.size.x < 1.0f) {
                        // Clearing the list stops the pull, and the needDestroy branch takes over
                        // from the next frame.
                        hurcList.Clear();
                        needDestroy = true;
                    }
                }else{
                    // Moves a fixed step per frame, not scaled by Time.deltaTime.
                    transform.Translate(MainManager.WindyDirection * moveSpeed, Space.World);
                }
            }

            Vector3 verifyPos = transform.localPosition;
            if (Mathf.Abs(verifyPos.x) > MainManager.HalfEarthWidth) {
                // Crossing a side edge reappears at the opposite edge: x of -HalfEarthWidth - 0.1
                // becomes +HalfEarthWidth.
                verifyPos.x = verifyPos.x < 0 ? MainManager.HalfEarthWidth : -MainManager.HalfEarthWidth;
                transform.localPosition = verifyPos;
            }

            if(Mathf.Abs (verifyPos.z) > MainManager.LimitEarthHeight){
                verifyPos.z = verifyPos.z < 0 ? MainManager.LimitEarthHeight : -MainManager.LimitEarthHeight;
                transform.localPosition = verifyPos;
            }
        }

        if (hurcList.Count > 0) {
            for (int i = 0; i < hurcList.Count; i++) {
                if ((GameObject)hurcList[i] == null){
                    hurcList.RemoveAt(i);
                    i--;
                }
            }
        }

		// Reparenting with worldPositionStays false keeps the local position, and initPosX then
		// records which half owns the cloud.
		if (initPosX < 0 && transform.localPosition.x >= 0) {
			transform.SetParent(mainManager.earthEast.transform, false);
			initPosX = transform.localPosition.x;
		} else if (initPosX >= 0 && transform.localPosition.x < 0) {
			transform.SetParent(mainManager.earthWest.transform, false);
			initPosX = transform.localPosition.x;
		}
    }

    private void OnTriggerEnter(Collider other){
        if (other.gameObject.tag == "TAG_HURC") {
            hurcList.Add(other.gameObject);
        }
    }

    private void OnTriggerExit(Collider other){
        if (other.gameObject.tag == "TAG_HURC") {
            hurcList.Remove(other.gameObject);
        }
    }

    private Vector3 findCenterPoint(ArrayList hurcList){
        if (hurcList.Count == 0) {
            return this.transform.position;
        }else if (hurcList.Count == 1){
            if ((GameObject)hurcList[0] != null) {
                return ((GameObject)hurcList[0]).transform.position;
            } else {
                return this.transform.position;
            }
        }else{
            Vector3 totalPos = Vector3.zero;
            float count = 0;
            for (int i = 0; i < hurcList.Count; i++){
                if ((GameObject)hurcList[i] != null) {
                    totalPos += ((GameObject)hurcList[i]).transform.position;
                    count++;
                }
            }

            if (count > 0){
                // Averages only live hurricanes; if every entry is destroyed, the cloud's own
                // position is returned so it stays put.
                return totalPos / count;
            }else{
                return this.transform.position;
            }
        }
    }

    public override void OnPhotonInstantiate(PhotonMessageInfo info){
        // Expects instantiationData[0] as a float speed and [1] as a float yaw in degrees; other
        // types make the casts throw.
        moveSpeed = (float) this.photonView.instantiationData [0];
        transform.localEulerAngles = new Vector3 (0, (float) this.photonView.instantiationData [1], 0);
    }
}
