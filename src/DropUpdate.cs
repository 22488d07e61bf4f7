/*
 * Drives one collectible drop. It picks a random size, drift direction and colour (red, green or
 * blue), grows from nothing to its size, and drifts across the map. It wraps at the edges and
 * switches between the west and east earth halves. It hides itself when far from the local storm.
 * On contact with a storm it gives the owning player wind speed or colour plus score, shows
 * first-time tips once, and removes itself from the manager's count.
 */
using UnityEngine;

public class DropUpdate : MonoBehaviour
{
    Vector3 randomScale;
    Vector3 moveDirection;
    float   initPosX;
    MainManager mainManager;
    int dropKind;
    bool isFarFromMe;
    void Awake()
    {
        float randScale = Random.Range(0.1f, 0.5f);
        randomScale = new Vector3(randScale, randScale, randScale);
        moveDirection = new Vector3(Random.Range(-1.0f, 1.0f), 0.0f, Random.Range(-1.0f, 1.0f));
    }

    // Use this for initialization
    void Start()
    {							
        isFarFromMe = false;
    	// Integer Random.Range excludes the upper bound, so kind is 0, 1 or 2, matching red, green
    	// and blue.
    	dropKind = Random.Range(0, 3);		// 颜色编号
        if (dropKind == 0) {
            GetComponent<MeshRenderer>().material = Resources.Load("Materials/mat_drop_red", typeof(Material)) as Material;
        } else if (dropKind == 1) {
            GetComponent<MeshRenderer>().material = Resources.Load("Materials/mat_drop_green", typeof(Material)) as Material;
        } else {
            GetComponent<MeshRenderer>().material = Resources.Load("Materials/mat_drop_blue", typeof(Material)) as Material;
        }
    	mainManager = Camera.main.GetComponent<MainManager>();
    	transform.localScale = Vector3.zero;

        
        // Local x chooses the parent half: negative goes west, otherwise east. Because
        // worldPositionStays is false, the random coordinates are taken as local to that half.
        Vector3 randompos = new Vector3(Random.Range(-MainManager.HalfEarthWidth, MainManager.HalfEarthWidth), randomScale.y/2.0f, Random.Range(-MainManager.LimitEarthHeight, MainManager.LimitEarthHeight));
        initPosX = randompos.x;
        transform.SetParent(initPosX < 0? mainManager.earthWest.transform : mainManager.earthEast.transform, false);
        transform.localPosition = randompos;
    }

    // Update is called once per frame
    void Update()
    {
        // 如果离开我的狂热距离过远，就不渲染
        
        if (!V3Equal(transform.localScale, randomScale)){
    		// Lerp by deltaTime closes a share of the remaining gap each frame, about 1/60 at 60
    		// fps, so growth slows down. V3Equal ends it once the scale is within about 0.03.
    		transform.localScale = Vector3.Lerp(transform.localScale, randomScale, 1.0f * Time.deltaTime);
        }

        if (mainManager.mineHurc != null){
            float dist = Vector3.Distance(transform.position, mainManager.mineHurc.transform.position);
            if (dist > MainManager.FAR_FROM_ME_DIST_STUFF) {
                // The flag makes the renderer switch only when the drop crosses the distance
                // threshold, not every frame.
                if (!isFarFromMe) {
                    GetComponent<Renderer>().enabled = false;
                    isFarFromMe = true;
                }
            } else if (isFarFromMe) {
                GetComponent<Renderer>().enabled = true;
                isFarFromMe = false;
            }
        }

        
        transform.Translate(moveDirection * Random.Range(0.01f, 0.03f), Space.World);

        Vector3 pos = transform.localPosition;
        // Leaving past one edge puts the drop on the opposite edge. For example, x =
        // -HalfEarthWidth - 0.02 becomes +HalfEarthWidth.
        if (Mathf.Abs(pos.x) > MainManager.HalfEarthWidth){
            pos.x = pos.x < 0 ? MainManager.HalfEarthWidth : -MainManager.HalfEarthWidth;
            transform.localPosition = pos;
        }

        if (Mathf.Abs(pos.z) > MainManager.LimitEarthHeight){
            pos.z = pos.z < 0 ? MainManager.LimitEarthHeight : -MainManager.LimitEarthHeight;
            transform.localPosition = pos;
        }

        // When local x changes sign, the drop moves to the other half with its local coordinates
        // unchanged. initPosX takes the new sign, so this fires once per crossing.
        if (initPosX < 0) {
            if (transform.localPosition.x >= 0) {
                transform.SetParent(mainManager.earthEast.transform, false);
                initPosX = transform.localPosition.x;
            }
        } else {
            if (transform.localPosition.x < 0) {
                transform.SetParent(mainManager.earthWest.transform, false);
                initPosX = transform.localPosition.x;
            }
        }
    }

    bool V3Equal(Vector3 a, Vector3 b){
        return Vector3.SqrMagnitude(a - b) < 0.001f; 
    }

    void OnTriggerEnter(Collider other){
    	if (other.gameObject.tag == "TAG_HURC"){
            // Effects apply only for the storm this client owns, but any storm still consumes the
            // drop below.
            if (other.gameObject.GetComponent<PhotonView>() != null && other.gameObject.GetComponent<PhotonView>().isMine == true) {
                AudioFX.Instance.sucking();
        		HurcUpdate hu = other.gameObject.GetComponent<HurcUpdate>();
                Vector3 hurcProp = hu.hurcProperty;
                // A hurcProperty channel at 1 means that colour is full, so a matching drop adds
                // wind speed instead. Otherwise the channel grows by scale/12; for example, a 0.3
                // red drop adds (0.025, 0, 0).
                if ((dropKind == 0 && hurcProp.x == 1) || 
                   (dropKind == 1 && hurcProp.y == 1) || 
                   (dropKind == 2 && hurcProp.z == 1)) {
                    hu.addWindSpeed(randomScale.x);
                    hu.addWindHudColorTip();
                } else {
                    float deltaColor = randomScale.x / 12;
                    hu.addHurcProperty(new Vector3(dropKind == 0 ? deltaColor : 0,
                                                  dropKind == 1 ? deltaColor : 0,
                                                  dropKind == 2 ? deltaColor : 0));
                }
                mainManager.addScore(1);

                // Each tip shows once: the flag is cleared and saved as 0 in PlayerPrefs.
                if (mainManager.isFirstPlayRed && dropKind == 0) {
                    mainManager.showTips(LocalizationManager.instance.GetLocalizedValue("tips_redball"), 2.0f);
                    mainManager.isFirstPlayRed = false;
                    PlayerPrefs.SetInt("hurc_prefs_firstplay_red", 0);
                }
                if (mainManager.isFirstPlayGreen && dropKind == 1) {
                    mainManager.showTips(LocalizationManager.instance.GetLocalizedValue("tips_greenball"), 2.0f);
                    mainManager.isFirstPlayGreen = false;
                    PlayerPrefs.SetInt("hurc_prefs_firstplay_green", 0);
                }
                if (mainManager.isFirstPlayBlue && dropKind == 2) {
                    mainManager.showTips(LocalizationManager.instance.GetLocalizedValue("tips_blueball"), 2.0f);
                    mainManager.isFirstPlayBlue = false;
                    PlayerPrefs.SetInt("hurc_prefs_firstplay_blue", 0);
                }
            }
    		mainManager.countObjDrop -= 1;
    		Destroy(this.gameObject);
    	}
    }

    void OnTriggerExit(Collider other)
    {

    }
}
