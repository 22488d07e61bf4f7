/*
 * Manages one pickup coin: it counts itself in MainManager.countObjCoin from Start until
 * OnDestroy, spins while near the local hurricane, and is claimed by the first hurricane to touch
 * it. The claim hides the coin's mesh, but only when that hurricane belongs to this client does it
 * play the sound and add the coin; two seconds later the master client removes it over the
 * network.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CoinUpdate : MonoBehaviour {

    private GameObject coinOwner;
    private MainManager mainManager;
    private float initPosX;
    private bool isFarFromMe;
    

    void Start () {
        coinOwner = null;
        isFarFromMe = false;
        mainManager = Camera.main.GetComponent<MainManager>();
        initPosX = transform.position.x;
        transform.SetParent(initPosX < 0 ? mainManager.earthWest.transform : mainManager.earthEast.transform, false);
        mainManager.countObjCoin++;
    }

    void Update() {
        if (mainManager.mineHurc != null) {
            float distance = Vector3.Distance(transform.position, mainManager.mineHurc.transform.position);
            if (distance > MainManager.FAR_FROM_ME_DIST_STUFF) {
                if (!isFarFromMe) {
                    isFarFromMe = true;
                }
            } else {
                if (isFarFromMe) {
                    isFarFromMe = false;
                }
            }
        }

        // When far, only the spin is skipped; the coin stays visible.
        if (!isFarFromMe) {
            transform.Rotate(Vector3.forward * 200 * Time.deltaTime);
        }
	}

    private void OnTriggerEnter(Collider other){
        // Setting coinOwner makes later triggers ignore a coin that is already claimed.
        if (coinOwner == null && other.gameObject.tag == "TAG_HURC"){
            coinOwner = other.gameObject;

            if (!isFarFromMe) {
                ParticleSystem ps = GetComponentInChildren<ParticleSystem>();
                ps.Play();
            }

            GetComponentInChildren<MeshRenderer>().enabled = false;

            if (coinOwner != null && mainManager != null && coinOwner.GetComponent<PhotonView>() != null && coinOwner.GetComponent<PhotonView>().isMine) {
                AudioFX.Instance.gotCoin();
                mainManager.addCoin(1);
            }

            StartCoroutine(needDestroy());
        }
    }

    private IEnumerator needDestroy(){
        yield return new WaitForSeconds(2.0f);
        if(PhotonNetwork.isMasterClient){
            PhotonNetwork.Destroy(this.gameObject);
        }
    }

    void OnDestroy(){
        if (mainManager != null)
        {
            mainManager.countObjCoin--;
        }
    }
}
