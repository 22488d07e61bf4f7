/*
 * Drives one destructible city block: it picks a random footprint and material, takes damage each
 * frame from every hurricane inside its trigger, and bursts into particles when its life runs out.
 * Drawing and damage stop while the block is farther than MainManager.FAR_FROM_ME_DIST_STUFF from
 * the local player's hurricane. On destruction the first hurricane in the list after sorting with
 * MainManager.hurcComparerClass is credited, with score only when that hurricane belongs to this
 * client; a second later the block decrements MainManager.countObjCityBlock and destroys itself.
 */
using System;
using UnityEngine;
using System.Collections;

public class CityBlockUpdate : MonoBehaviour {
    private MainManager mainManager;
    private float initPosX;
    private Vector3 randomScale;
    public bool updateFinish;
    private Color crashColor;
    private bool isFarFromMe;
    private ArrayList hurcList = new ArrayList();
    private float stuffLife = 100.0f;

    // Use this for initialization
    void Awake(){
        // Width and depth scale fall in 0.06–0.2 and life grows with them: x 0.1 and z 0.15 give
        // 100 × 1.25 = 125.
        randomScale = new Vector3(UnityEngine.Random.Range(0.06f, 0.2f), 1.0f, UnityEngine.Random.Range(0.06f, 0.2f));
        crashColor = Color.gray;
        stuffLife *= 1 + randomScale.x + randomScale.z;
    }

    void Start () {
        isFarFromMe = false;
        mainManager = Camera.main.GetComponent<MainManager>();
        initPosX = transform.position.x;
        // With worldPositionStays false, the old coordinates become local coordinates under the
        // west half when x is negative, otherwise under the east half.
        transform.SetParent(initPosX < 0 ? mainManager.earthWest.transform : mainManager.earthEast.transform, false);
        transform.localScale = randomScale;
        transform.position = new Vector3(transform.position.x, UnityEngine.Random.Range (-0.4f, -0.16f), transform.position.z);
    }

    void Update() {
        if (updateFinish) {
            return;
        }

        if (mainManager.mineHurc != null) {
            float distance = Vector3.Distance(transform.position, mainManager.mineHurc.transform.position);
            // The renderer is switched only when the near/far state changes, not every frame.
            if (distance > MainManager.FAR_FROM_ME_DIST_STUFF) {
                if (!isFarFromMe) {
                    GetComponent<MeshRenderer>().enabled = false;
                    isFarFromMe = true;
                }
            } else {
                if (isFarFromMe) {
                    GetComponent<MeshRenderer>().enabled = true;
                    isFarFromMe = false;
                }
            }
        }

        if (isFarFromMe) {
            return;
        }

        // sendDestroy sets updateFinish itself, so later frames and trigger events return early.
        if (stuffLife <= 0) {
            sendDestroy();
            updateFinish = true;
            return;
        }

        if (hurcList.Count > 0) {
            for (int i = 0; i < hurcList.Count; i++) {
                if ((GameObject)hurcList[i] != null) {
                    HurcUpdate hu = ((GameObject)hurcList[i]).GetComponent<HurcUpdate>();
                    // Per-frame damage from one hurricane: windSpeed 80 with hurcProperty.z 0.5
                    // removes 80 / 800 × 1.5 = 0.15.
                    stuffLife -= hu.windSpeed / 800f * (1 + hu.hurcProperty.z);
                } else {
                    // Destroyed hurricanes compare equal to null; stepping i back keeps the next
                    // entry from being skipped after the removal.
                    hurcList.RemoveAt(i);
                    i--;
                }
            }
        }
    }

    /// <summary>
    /// Initials the block.
    /// </summary>
    public void initBlock(int cityMC)
    {
        Material mat = Resources.Load("Materials/mat_city_" + (UnityEngine.Random.Range(0, 2) == 0 ? "0" : "00"), typeof(Material)) as Material;
        // Integer Random.Range excludes 16, giving 0–15; only 1–5 swap in a numbered material,
        // otherwise the randomly chosen base material stays, and its color later tints the debris.
        cityMC = UnityEngine.Random.Range(0, 16);
        if (cityMC > 0 && cityMC < 6){
            mat = Resources.Load("Materials/mat_city_" + cityMC, typeof(Material)) as Material;
        }
        GetComponent<MeshRenderer>().material = mat;
        crashColor = mat.color;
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

    /// <summary>
    /// Sends the destroy.
    /// </summary>
    private void sendDestroy() {
        updateFinish = true;
        ParticleSystemRenderer psr = GetComponentInChildren<ParticleSystemRenderer>();
        psr.material.color = crashColor;
        ParticleSystem ps = GetComponentInChildren<ParticleSystem>();
        ps.Play();
        GetComponentInChildren<MeshRenderer>().enabled = false;

        if (hurcList.Count > 0) {
            hurcList.Sort(new MainManager.hurcComparerClass());
            if ((GameObject)hurcList[0] != null) {
                PhotonView owner = ((GameObject)hurcList[0]).GetComponent<PhotonView>();
                if (owner != null && owner.isMine){
                    if (UnityEngine.Random.Range(0, 2) == 0)
                    {
                        AudioFX.Instance.stuffBroken();
                    }
                    else
                    {
                        AudioFX.Instance.stuffBrokenB();
                    }

                    // Score follows footprint size: x 0.1 and z 0.15 give (int)(120 × 0.25) = 30.
                    int score = (int)(120 * (randomScale.x + randomScale.z));
                    mainManager.addScore(score);
                    Transform score_item = Instantiate(mainManager.preLabelScore, transform.position, Quaternion.identity).transform;
                    score_item.GetComponent<UnityEngine.UI.Text>().text = "+" + score;
                    score_item.GetComponent<LabelScoreUpdate>().TextColor = crashColor;
                }
            }
        }

        StartCoroutine(needDestroy());
    }

    private IEnumerator needDestroy(){
        // The delay lets the debris particles play before the object is removed.
        yield return new WaitForSeconds(1.0f);
        mainManager.countObjCityBlock--;
        Destroy (this.gameObject);
    }
}
