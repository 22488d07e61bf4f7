/*
 * Runs one networked hurricane. On the owning client it moves the storm, shifts three earth copies
 * so travel seems endless, and turns the clouds, land and rival hurricanes gathered by the trigger
 * callbacks into one wind-speed change per frame; that change grows the storm while slowing its
 * spin and travel. On other clients the storm stays hidden until a network position and scale
 * arrive, then eases toward them and switches between the west and east earth parents as it
 * crosses x = 0. Photon RPCs carry fight state, stealth and game over to every copy. Coroutines
 * refresh the property particles, sounds, HUD tints and skill timers.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// 飓风移动更新
/// </summary>
public class HurcUpdate : MonoBehaviour
{
    /// <summary>
    /// Start finds these three copies by scene path, and the owner's Update slides them along x.
    /// Remote hurricanes are parented under MainManager's earthWest and earthEast references, not
    /// under these fields.
    /// </summary>
    protected GameObject earth;                                     /// Obj:earth
    protected GameObject earthWest;                                 /// Obj:左边earth
    protected GameObject earthEast;                                 /// Obj:右边earth

    public GameObject preLabelName;     /// Obj:标识文本Prefab
    /// <summary>
    /// Created from preLabelName under the canvas name layer rather than under this object, so
    /// OnDestroy has to destroy it separately. Update projects it above the storm each frame while
    /// the storm is drawn.
    /// </summary>
    protected Transform labelName;      /// Obj:标识文本

    /// <summary>
    /// Holds the clouds, land and hurricanes that currently overlap this storm. Only the owner's
    /// trigger callbacks add and remove entries, and Update drops entries that turned null after
    /// their object was destroyed.
    /// </summary>
    protected ArrayList objList = new ArrayList();                  /// List:obj collection

    /// <summary>
    /// Starts at HURC_MAX_RSPEED and falls as windSpeed rises, either step by step through
    /// addWindSpeed or directly through setWindSpeed.
    /// </summary>
    public float rotateSpeed{ get; set; }                           /// Value:旋转速度
    /// <summary>
    /// Follows the same scheme as rotateSpeed, between HURC_MAX_MSPEED and HURC_MIN_MSPEED. It also
    /// sets how fast the storm glides toward slowdownPos after input stops.
    /// </summary>
    public float moveSpeed{ get; set; }                             /// Value:移动速度

    /// <summary>
    /// The owner's Update moves the storm only while this is above zero. It is also scaled down in
    /// place while needSlowSync is set.
    /// </summary>
    public float moveSpeedScale { get; set; }                       /// Value:移动倍率
    public Vector3 moveDirection { get; set; }                      /// Value:移动方向

    /// <summary>
    /// While true, a remote copy stays invisible and skips interpolation until both netPosition and
    /// netScaleX are non-zero.
    /// </summary>
    protected bool isFirstNetUpdate;                                /// Value:是否为第一次网络同步
    protected bool needSlowdown;                                    /// Value:是否需要减速
    /// <summary>
    /// Target of the glide after input stops. It is refreshed on every moving frame to a point just
    /// ahead of the storm, then approached until V3Equal holds.
    /// </summary>
    protected Vector3 slowdownPos;                                  /// Value:需要减速的位置
    public Vector3 netPosition { get; set; }                        /// Value:飓风网络位置
    /// <summary>
    /// Target scale for remote copies. setWindSpeed writes it, and the remote branch of Update
    /// lerps localScale toward it.
    /// </summary>
    public float netScaleX { get; set; }                            /// Value:飓风网络Scale.x
    public bool isInitNorth { get; set; }                           /// Value:飓风是否初始在北半球

	public int hurcNO { get; set; }                                 /// Value:使用的飓风#
	public float windSpeed { get; set; }                            /// Value:风速
    
    /// <summary>
    /// Each component is capped at 1. x speeds up movement; y softens land loss and enters fight
    /// strength; z raises cloud growth, fight strength and particle alpha. Exactly (1,1,1) marks a
    /// perfect storm.
    /// </summary>
    public Vector3 hurcProperty { get; set; }                       /// Value:风速属性RGBV

    public bool isSkillHide { get; set; }                           /// Value:是否隐身中
    public bool isSkillSprint { get; set; }                         /// Value:是否冲刺中
    public float skillSprintScale { get; set; }                     /// Value:冲刺倍率
    /// <summary>
    /// Recomputed by the owner's Update as the storm's offset from the main earth copy.
    /// </summary>
    public Vector3 posInEarth { get; set; }                         /// Value:相对地球的位置
    /// <summary>
    /// Set on every client through the hurcTrigger RPC. Other hurricanes trade wind with this one
    /// only while it is true.
    /// </summary>
    public bool isFighting { get; set; }                            /// Value:是否与其他飓风交战
    public bool isPerfectStorm { get; set; }                        /// Value:是否为完美风暴

    private Text mphText;                                           /// Text:英里/小时 MPH
    private Text catText;                                           /// Text:飓风分级

    private Image hudbgImage;                                       /// Img: HUD背景
    private GameObject indcImage;                                   /// Obj: 等级分界点图标
    private float hudWidth;                                         /// Value:宽度

    /// <summary>
    /// Public and already read in Awake, so it must be assigned before the component wakes.
    /// </summary>
    public PhotonView photonView;                                   /// Net:网络视图
    protected MainManager mainManager;                              /// Obj:主管理器
    protected float initPosX;                                       /// Value:初始位置x
    /// <summary>
    /// Collects frame time. The wave particles are reshaped at most once per 2 seconds, and only if
    /// the scale has changed since lastPsuScaleX.
    /// </summary>
    protected float psuTimestamp;                                   /// Value:timer - 粒子刷新
    protected float lastPsuScaleX;                                  /// Value:remember - 粒子刷新时的Scale.x

    public Color propertyColorNormal;                               /// Color:属性提示色
    public Color hudbgColorNormal;                                  /// Color:HUD背景 普通
    public Color hudbgColorGreen;                                   /// Color:HUD背景 增长
    public Color hudbgColorRed;                                     /// Color:HUD背景 减弱
    public Color myColor;                                           /// Color:标识文本颜色

    protected bool isGameOver;                                      /// Value:是否已结束

    protected ParticleSystem wavePS;                                /// PS:波浪
    protected ParticleSystem propertyPSA;                           /// PS:属性A
    protected ParticleSystem propertyPSB;                           /// PS:属性B
    protected ParticleSystem propertyPSC;                           /// PS:属性C

    protected Vector3 rotateDirection;                              /// Value:旋转方向

    public Color buttonSkillNormalColor;                            /// Color:技能按钮 普通
    public Color buttonSkillActiveColor;                            /// Color:技能按钮 激活
    private GameObject buttonSkillHide;                             /// Obj:隐身技能按钮
    private GameObject buttonSkillSprint;                           /// Obj:冲刺技能按钮

    private float timeCountStuff;                                   /// Value:timer - 道具时常计数
    /// <summary>
    /// Built up in OnTriggerStay so that collision sounds are spaced about 0.06 seconds apart.
    /// </summary>
    private float timeCountHurc;                                    /// Value:timer - 伤害时间计数
    /// <summary>
    /// Earth x positions written last time, so Update sets a transform only when its target
    /// actually changed.
    /// </summary>
    private float lastEarthPosX;                                    /// Value:remember - earth pos.x
    private float lastEarthEastPosX;                                /// Value:remember - earthEast pos.x
    private float lastEarthWestPosX;                                /// Value:remember - earthWest pos.x
    /// <summary>
    /// Drives the ping-pong of the HUD tint in addWindSpeed. It is reset to zero whenever objList
    /// becomes empty.
    /// </summary>
    private float timeCountHUDTip;                                  /// Value:timer - HUD 提示
    /// <summary>
    /// Set while touching a hurricane that is not fighting; it switches on the temporary damping of
    /// moveSpeedScale in Update.
    /// </summary>
    private bool needSlowSync;                                      /// Value:是否需要在与人碰撞(除台风)结束时同步减速
    /// <summary>
    /// True while a remote copy is farther than FAR_FROM_ME_DIST_HURC from the local storm. Its
    /// spin, label, wave reshaping and property refresh are then skipped.
    /// </summary>
    protected bool isFarFromMe;                                     /// Value:是否为远离我的飓风
    /// <summary>
    /// Starts at 0.1, so the ping-pong damping begins and ends at the same 0.1 threshold.
    /// </summary>
    private float ppTimeCount;			                            /// Value:timer - PingPang

    /// <summary>
    /// Mean frame time over the last 60 frames, seeded at 1/60. Owner movement uses it instead of
    /// the raw delta, so one slow frame does not cause a jump.
    /// </summary>
    protected float avgDeltaTime;                                   /// Value:计算平均一帧时间
    private int avgDeltaTimeCount;                                  /// Value:计算平均一帧时间 - 计数
    private float avgDeltaTimeSum;                                  /// Value:计算平均一帧时间 - 累加
    
	/// <summary>
	/// Non-null while the thunder loop runs, which stops updateHurcProperty from starting a second
	/// loop.
	/// </summary>
	private Coroutine thunderSoundCor;                              /// Thundersound corintine

    /// <summary>
    /// Resets all state to a fresh minimum-size storm. windSpeed starts a random fraction above
    /// HURC_WINDS_MIN, for example 30.07, so the HUD first reads 30.
    /// </summary>
    private void Awake()
    {
        rotateSpeed = HURC_MAX_RSPEED;
        moveSpeed = HURC_MAX_MSPEED;
        moveSpeedScale = 0f;
        psuTimestamp = 0f;
        timeCountStuff = 0f;
        timeCountHurc = 0f;
        timeCountHUDTip = 0f;
        lastPsuScaleX = HURC_MIN_SIZE;
        moveDirection = Vector3.zero;
        windSpeed = HURC_WINDS_MIN + UnityEngine.Random.Range(0f, 0.1f);
        isGameOver = false;
        rotateDirection = Vector3.up;
        hurcProperty = Vector3.zero;
        needSlowdown = false;
        slowdownPos = Vector3.zero;
        lastEarthPosX = 0f;
        lastEarthEastPosX = 0f;
        lastEarthWestPosX = 0f;
        netPosition = Vector3.zero;
        netScaleX = 0f;
        isFirstNetUpdate = true;
        isSkillHide = false;
        isSkillSprint = false;
        skillSprintScale = 1f;
        isFighting = false;
        needSlowSync = false;
        ppTimeCount = 0.1f;
        isPerfectStorm = false;
        thunderSoundCor = null;
        isFarFromMe = false;
        avgDeltaTime = 1f/60f;
        avgDeltaTimeCount = 0;
        avgDeltaTimeSum = 0f;

        // 考虑Hurcane会覆盖关系
        gameObject.GetComponent<Renderer>().sortingOrder = 888888 - photonView.ownerId;
        // With the order set just above, each owner gets its own sorting order, 888888 minus the
        // owner id, so overlapping hurricanes draw in a fixed order; a lower owner id gives a
        // higher order and draws on top.
        gameObject.GetComponent<Renderer>().sortingLayerName = "Hurricane";
        // Needs a main camera that carries MainManager; Start and Update rely on this reference
        // throughout.
        mainManager = Camera.main.GetComponent<MainManager>();
    }

	/// <summary>
	/// Runs after Awake and before the first Update. Update depends on the earth objects, label and
	/// particle systems found here, and on the owner's HUD objects.
	/// </summary>
	private void Start () 
    {
        earth = GameObject.Find("/earth");
        earthWest = GameObject.Find("/earth_west");
        earthEast = GameObject.Find("/earth_east");
        posInEarth = transform.localPosition;

        labelName = Instantiate(preLabelName, Vector3.zero, Quaternion.identity).transform;
        labelName.SetParent (GameObject.Find("/MainCanvas/Name_layer").transform, false);

        // The label anchor is 0.56 world units ahead of the storm on z, projected to screen space;
        // Update repeats the same projection.
        Vector3 rolePosition = transform.position;
        rolePosition.z += 0.56f;
        Vector2 screenPoint = Camera.main.WorldToScreenPoint(rolePosition);
		labelName.position = new Vector3(screenPoint.x, screenPoint.y, 0f);

        // The hue comes from the owner's "myColor" custom property and the other two arguments are
        // fixed, so every client colours a given player the same way.
        myColor = ColorHSV.GetRandomColor((float)photonView.owner.CustomProperties["myColor"], 200f/255f, 220f/255f);
		labelName.GetComponent<Text>().color = myColor;

		labelName.GetComponent<Text>().text = photonView.owner.NickName;
		// Registered in MainManager.hurcList; OnDestroy removes it again.
		mainManager.hurcList.Add(gameObject);

        /// Assign PS
        wavePS = transform.GetChild(0).GetComponent<ParticleSystem>();
        // Child order matters: child 0 is the wave, child 1 is the death burst played in
        // playerGameOver, and children 2 to 4 are the three property systems. They share the
        // hurricane's sorting order on separate layers.
        propertyPSA = transform.GetChild(2).GetComponent<ParticleSystem>();
		propertyPSA.GetComponent<Renderer>().sortingOrder = 888888 - photonView.ownerId;
		propertyPSA.GetComponent<Renderer>().sortingLayerName = "HurcPropertyA";
		propertyPSB = transform.GetChild(3).GetComponent<ParticleSystem>();
		propertyPSB.GetComponent<Renderer>().sortingOrder = 888888 - photonView.ownerId;
		propertyPSB.GetComponent<Renderer>().sortingLayerName = "HurcPropertyB";
        propertyPSC = transform.GetChild(4).GetComponent<ParticleSystem>();
		propertyPSC.GetComponent<Renderer>().sortingOrder = 888888 - photonView.ownerId;
		propertyPSC.GetComponent<Renderer>().sortingLayerName = "HurcPropertyC";

        // The texture name is "hur_" plus hurcNO. hideAnimBegin swaps in the same name with "_st"
        // added, and hideAnimEnd restores this one.
        GetComponent<MeshRenderer>().materials[0].SetTexture("_MainTex", Resources.Load("hur_" + hurcNO) as Texture);
        // 北半球
        if(isInitNorth)
        {
            // Northern storms mirror the texture vertically and spin the other way.
            GetComponent<MeshRenderer>().materials[0].SetTextureScale("_MainTex", new Vector2(1, -1));
            rotateDirection = Vector3.down;
        }
        else
        {
            GetComponent<MeshRenderer>().materials[0].SetTextureScale("_MainTex", new Vector2(1, 1));
            rotateDirection = Vector3.up;
        }

        // Remote copies start hidden and stay hidden until Update applies the first network
        // position. Their property particles refresh every 10 seconds, against every 5 seconds for
        // the owner.
        if (!photonView.isMine)
        {
            GetComponent<Renderer>().enabled = false;
            ParticleSystem.EmissionModule wem = wavePS.emission;
            wem.enabled = false;
            labelName.gameObject.SetActive(false);

            StartCoroutine(updateHurcProperty(10f));
        }
        else
        {
            // Only the owner binds the HUD elements. mphText and indcImage stay null on remote
            // copies, which makes addWindSpeed return early there.
            mainManager.mineHurc = gameObject;
            hudbgImage = GameObject.Find("/MainCanvas/Panel_hud").GetComponent<Image>();
            hudWidth = GameObject.Find("/MainCanvas/Panel_hud").GetComponent<RectTransform>().rect.width;
            mphText = GameObject.Find("/MainCanvas/Panel_hud").transform.Find("Text_mph").GetComponent<Text>();
            indcImage = GameObject.Find("/MainCanvas/Panel_hud/Image_indc");
            catText = GameObject.Find("/MainCanvas/Panel_hud").transform.Find("Text_cat").GetComponent<Text>();

            buttonSkillHide = GameObject.Find("/MainCanvas/Button_skill_hide");
            buttonSkillSprint = GameObject.Find("/MainCanvas/Button_skill_sprint");

            mphText.text = "" + (int)windSpeed;
            // The indicator's x is hudWidth times windSpeed over HURC_WINDS_OVER; at 30 it sits 15
            // percent along the bar.
            indcImage.GetComponent<RectTransform>().anchoredPosition = new Vector3(hudWidth * (windSpeed / HURC_WINDS_OVER), -9.8f, 0f);
            transform.localScale = new Vector3(HURC_MIN_SIZE, 1f, HURC_MIN_SIZE);

            ParticleSystem.EmissionModule wem = wavePS.emission;
            wem.enabled = true;

            GameObject.Find("/MainCanvas/Panel_hud").transform.Find("Text_name").GetComponent<Text>().text = photonView.owner.NickName;

            AudioFX.Instance.windb(0.1f);
            StartCoroutine(windSound());
            StartCoroutine(updateHurcProperty(5f));
        }
	}

    /// <summary>
    /// Endless loop: every 12 to 22 seconds it plays one of two wind sounds at a random volume. The
    /// integer Range(0, 2) returns 0 or 1, which acts as a coin flip; Unity stops the loop along
    /// with the component.
    /// </summary>
    private IEnumerator windSound()
    {
        while (true)
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(12f, 22f));

            if (UnityEngine.Random.Range(0, 2) == 0)
            {
                AudioFX.Instance.windb(UnityEngine.Random.Range(0.05f, 0.8f));
            }
            else
            {
                AudioFX.Instance.winda(UnityEngine.Random.Range(0.05f, 0.4f));
            }
        }
    }

    /// <summary>
    /// Plays a thunder clip at once, then another every 10 to 20 seconds. It is started and stopped
    /// through thunderSoundCor.
    /// </summary>
    private IEnumerator thunderSound()
    {
        while (true)
        {
            if (UnityEngine.Random.Range(0, 2) == 0)
            {
                AudioFX.Instance.thundera();
            }
            else
            {
                AudioFX.Instance.thunderb();
            }

            yield return new WaitForSeconds(UnityEngine.Random.Range(10f, 20f));
        }
    }

	/// <summary>
	/// Each frame it refreshes the average frame time and clamps z. It then either follows network
	/// data (remote copies) or moves, shifts the earths and applies wind changes (owner). Finally,
	/// for storms that are not culled, it spins the storm, reshapes particles and moves the label.
	/// </summary>
	private void Update () 
    {
		if (isGameOver)
		{
			return;
		}
        // Sixty frame times are summed, then averaged on the following frame, which restarts the
        // sum without adding its own delta.
        if (avgDeltaTimeCount >= 60)
        {
            avgDeltaTime = avgDeltaTimeSum / avgDeltaTimeCount;
            avgDeltaTimeSum = 0f;
            avgDeltaTimeCount = 0;
        }
        else
        {
            avgDeltaTimeSum += Time.deltaTime;
            avgDeltaTimeCount++;
        }

        Vector3 localPos = transform.localPosition;
        // 超范围，拉回至地球最外围
        if (Mathf.Abs(localPos.z) > MainManager.LimitEarthHeight)
        {
            // Clamps local z into the range of plus or minus LimitEarthHeight.
            localPos.z = localPos.z < 0f ? -MainManager.LimitEarthHeight : MainManager.LimitEarthHeight;
            transform.localPosition = localPos;
        }

		if (!photonView.isMine)
		{
            if (isFirstNetUpdate)
            {
                // Both values must be non-zero before the first placement. The parent is the west
                // earth for negative x and the east earth otherwise; worldPositionStays is false,
                // so the local coordinates stay as received.
                if (netPosition != Vector3.zero && netScaleX != 0f)
                {
                    transform.localPosition = netPosition;
                    initPosX = transform.localPosition.x;
                    transform.SetParent(initPosX < 0f ? mainManager.earthWest.transform : mainManager.earthEast.transform, false);
                    transform.localScale = new Vector3(netScaleX, 1f, netScaleX);

                    GetComponent<Renderer>().enabled = true;
                    ParticleSystem.EmissionModule wem = wavePS.emission;
                    wem.enabled = true;
                    labelName.gameObject.SetActive (true);

                    isFirstNetUpdate = false;
                }
            }
            else
            {
                /////// 飓风的性能折叠
                float dist = Vector3.Distance(transform.position, mainManager.mineHurc.transform.position);
                // Distance culling for remote storms. It needs mainManager.mineHurc, which the
                // owner's Start sets.
                if (dist > MainManager.FAR_FROM_ME_DIST_HURC)
                {
                    if (!isFarFromMe)
                    {
                        GetComponent<Renderer>().enabled = false;
                        // Child 1, the death burst, is left active.
                        transform.GetChild(0).gameObject.SetActive(false);
                        transform.GetChild(2).gameObject.SetActive(false);
                        transform.GetChild(3).gameObject.SetActive(false);
                        transform.GetChild(4).gameObject.SetActive(false);
                        labelName.gameObject.SetActive(false);

                        isFarFromMe = true;
                    }
                }
                else
                {
                    if (isFarFromMe)
                    {
                        // A storm still under the hide skill keeps its renderer and label off when
                        // it comes back into range.
                        if(!isSkillHide)
                        {
                            GetComponent<Renderer>().enabled = true;

                            Vector3 rolePosition = transform.position;
                            rolePosition.z += 0.56f;
                            Vector2 screenPoint = Camera.main.WorldToScreenPoint(rolePosition);
                            labelName.position = new Vector3(screenPoint.x, screenPoint.y, 0f);
                            labelName.gameObject.SetActive(true);
                        }
                        transform.GetChild(0).gameObject.SetActive(true);
                        transform.GetChild(2).gameObject.SetActive(true);
                        transform.GetChild(3).gameObject.SetActive(true);
                        transform.GetChild(4).gameObject.SetActive(true);

                        isFarFromMe = false;
                    }
                }


                // A gap larger than half an earth width means the network position crossed the
                // seam. x is then mirrored to the far side as the sign of netPosition.x times (2 ×
                // HalfEarthWidth − |x|). With HalfEarthWidth 10, x −9 and net x 9.5, the storm
                // lands at 11 and lerping resumes from there.
                if (Mathf.Abs(transform.localPosition.x - netPosition.x) > MainManager.HalfEarthWidth)
                {
                    transform.localPosition = new Vector3((netPosition.x > 0 ? 1f : -1f) * MainManager.HalfEarthWidth + (netPosition.x > 0 ? 1f : -1f) * (MainManager.HalfEarthWidth - Mathf.Abs(transform.localPosition.x)), transform.localPosition.y, transform.localPosition.z);
                }
                else
                {
                    // Covers a fraction of the remaining gap equal to four times the frame time
                    // each frame, an exponential approach that does not overshoot at normal frame
                    // rates.
                    transform.localPosition = Vector3.Lerp (transform.localPosition, netPosition, 4f * Time.deltaTime);
                }
                if (!Mathf.Approximately (netScaleX, transform.localScale.x))
                {
                    transform.localScale = Vector3.Lerp (transform.localScale, new Vector3(netScaleX, 1f, netScaleX), 4f * Time.deltaTime);
                }
            }

            // Crossing x = 0 swaps the parent between the west and east earths while keeping local
            // coordinates. initPosX takes the new x, so each crossing triggers only one swap.
            if (initPosX < 0f)
            {
                if (transform.localPosition.x >= 0f)
                {
                    transform.SetParent (mainManager.earthEast.transform, false);
                    initPosX = transform.localPosition.x;
                }
            }
            else if (initPosX >= 0f)
            {
                if (transform.localPosition.x < 0f)
                {
                    transform.SetParent (mainManager.earthWest.transform, false);
                    initPosX = transform.localPosition.x;
                }
            }
        }
		else
		{
            /// 使得Earth可以不断前进
            float earth_posX = earth.transform.position.x;
            // The owner works out where each earth copy should sit from how many half-widths the
            // storm is from the origin.
            float earthEast_posX = earthEast.transform.position.x;
            float earthWest_posX = earthWest.transform.position.x;
            
            // left earth front
            if (localPos.x < 0f)
            {
                // The integer cast truncates toward zero, so times is 0 while |x| is under one
                // half-width and negative on the west side. C# % keeps the sign of x, which is why
                // the checks test for == 0 rather than == 1.
                int times = (int)(localPos.x / MainManager.HalfEarthWidth);
                // Once the storm is past a quarter of the current half-width, the copy ahead of it
                // moves forward; before that point the copy covers the stretch behind. With
                // HalfEarthWidth 10 and x −17, times is −1 and the remainder 7 is past the
                // quarter, so earthWest goes to −20.
                if (Mathf.Abs(localPos.x % MainManager.HalfEarthWidth) > MainManager.QuarterEarthWidth)
                {
                    if (times % 2 == 0)
                    {
                        earthEast_posX = MainManager.HalfEarthWidth * times - MainManager.EarthSize.x;
                    }
                    else
                    {
                        earthWest_posX = MainManager.HalfEarthWidth * (times - 1);
                    }
                } 
                else
                {
                    if (times % 2 == 0)
                    {
                        earthEast_posX = MainManager.HalfEarthWidth * (times + 2) - MainManager.EarthSize.x;
                    }
                    else
                    {
                        earthWest_posX = MainManager.HalfEarthWidth * (times + 1);
                    }
                }

                // The main earth steps by one EarthSize.x for every two half-widths travelled.
                // Mathf.Abs of an int returns an int, so the /2 is integer division; at x −17,
                // times + 1 is 0 and earth goes to −EarthSize.x.
                if (times == 0)
                {
                    earth_posX = 0f;
                }
                else if ((times + 1) % 2 == 0)
                {
                    earth_posX = -MainManager.EarthSize.x * (Mathf.Abs(times + 1) / 2 + 1);
                }
                else
                {
                    earth_posX = -MainManager.EarthSize.x * (Mathf.Abs(times + 2) / 2 + 1);
                }
            }
            // right earth front
            else if (localPos.x > 0f)
            {
                // Mirror of the west case. With HalfEarthWidth 10 and x 17, times is 1 and the
                // remainder 7 passes the quarter, so earthEast goes to 20 and earth to
                // EarthSize.x. At x 37, earthEast goes to 40 and earth to 2 × EarthSize.x.
                int times = (int)(localPos.x / MainManager.HalfEarthWidth);                
                if (Mathf.Abs(localPos.x % MainManager.HalfEarthWidth) > MainManager.QuarterEarthWidth)
                {
                    if (times % 2 == 0)
                    {
                        earthWest_posX = MainManager.HalfEarthWidth * times + MainManager.EarthSize.x;
                    }
                    else
                    {
                        earthEast_posX = MainManager.HalfEarthWidth * (times + 1);
                    }
                }
                else
                {
                    if (times % 2 == 0)
                    {
                        earthWest_posX = MainManager.HalfEarthWidth * (times - 2) + MainManager.EarthSize.x;
                    }
                    else
                    {
                        earthEast_posX = MainManager.HalfEarthWidth * (times - 1);
                    }
                }

                if (times == 0)
                {
                    earth_posX = 0f;
                }
                else if ((times - 1) % 2 == 0)
                {
                    earth_posX = MainManager.EarthSize.x * (Mathf.Abs(times - 1) / 2 + 1);
                }
                else
                {
                    earth_posX = MainManager.EarthSize.x * (Mathf.Abs(times - 2) / 2 + 1);
                }
            }

            // A transform is written only when its target moved. posInEarth, computed right after
            // these writes, equals localPos.x minus earth_posX when both have the same sign; for
            // example x 17 with earth at 20 gives −3.
            if (!Mathf.Approximately(earth_posX, lastEarthPosX))
            {
                earth.transform.position = new Vector3(earth_posX, 0f, 0f);
                lastEarthPosX = earth_posX;
            }
            if (!Mathf.Approximately(earthEast_posX, lastEarthEastPosX))
            {
                earthEast.transform.position = new Vector3(earthEast_posX, 0f, 0f);
                lastEarthEastPosX = earthEast_posX;
            }
            if (!Mathf.Approximately(earthWest_posX, lastEarthWestPosX))
            {
                earthWest.transform.position = new Vector3(earthWest_posX, 0f, 0f);
                lastEarthWestPosX = earthWest_posX;
            }

            // 重算当前飓风在地球表面相对地球Earth的位置
            posInEarth = new Vector3((Mathf.Abs(earth_posX) - Mathf.Abs (localPos.x)) * (localPos.x > 0 ? -1f : 1f), localPos.y, localPos.z);

            if (moveSpeedScale > 0f)
            {
                // While touching a non-fighting hurricane, the scale is multiplied each frame by 1
                // − PingPong(t, 0.5). t starts at 0.1 and grows by half the frame time, so the
                // factor dips to 0.5 and then recovers. The damping ends once t passes 0.9, about
                // 1.6 seconds later, and t returns to 0.1.
                if (needSlowSync)
                {
                    ppTimeCount += Time.deltaTime / 2f;
                    float pp = Mathf.PingPong(ppTimeCount, 0.5f);
                    moveSpeedScale *= (1f - pp);

                    if (pp < 0.1f)
                    {
                        needSlowSync = false;
                        ppTimeCount = 0.1f;
                    }
                }
				// Speed is moveSpeed × input scale × sprint factor × (x / 3 / (1 + z) + 1), per
				// averaged frame time. A property with x 0.6 and z 0.2 gives a factor of about
				// 1.17. The move is in world space, so the storm's spin does not bend its path.
				transform.Translate (moveDirection * moveSpeed * moveSpeedScale * skillSprintScale * (hurcProperty.x / 3f / (1f + hurcProperty.z) + 1f) * avgDeltaTime, Space.World);
                // The glide target lies one unit ahead per unit of moveSpeedScale, measured from
                // the current local position.
                slowdownPos = transform.localPosition + moveDirection * (1f * moveSpeedScale);
                needSlowdown = true;
            }
            else
            {
                if (needSlowdown)
                {
					// Without input, the storm eases toward slowdownPos by moveSpeed ×
					// avgDeltaTime of the gap per frame until it is within 0.01 units.
					transform.localPosition = Vector3.Lerp(transform.localPosition, slowdownPos, moveSpeed * avgDeltaTime);
                    if (V3Equal(transform.localPosition, slowdownPos))
                        needSlowdown = false;
                }
            }
            
            // All overlaps are summed into one value and applied once through addWindSpeed. The
            // amounts are per frame and not scaled by time, so the gain depends on frame rate.
            if (objList.Count > 0)
            {
                float addWindsTemp = 0f;
                bool needCalcWindDensity = true;

                for (int i = 0; i < objList.Count; i++)
                {
                    GameObject tempObj = (GameObject)objList[i];
                    if (tempObj != null)
                    {
                        // 当前是否有飓风自身，根据Context扩张风速
                        if (tempObj.tag == "TAG_CLOUD")
                        {
                            // 低级飓风
                            if (HURC_WINDS_OVER > windSpeed)
                            {
                                // Growth per cloud shrinks as the storm nears HURC_WINDS_OVER. At
                                // 30 with z 0 it is 0.017 × 1.85 ≈ 0.031 per frame; at 199 it is
                                // about 0.017.
                                addWindsTemp += HURC_GROWTH_CLOUD * (1f + hurcProperty.z) * ((HURC_WINDS_OVER - windSpeed) / HURC_WINDS_OVER + 1f);
                            }
                            // 高级飓风
                            else
                            {
                                addWindsTemp += HURC_GROWTH_CLOUD_OVER * (1f + hurcProperty.z);
                            }
                        }
                        // 是否已经扩张到飓风
                        else if (tempObj.tag == "TAG_HURC")
                        {
                            HurcUpdate hurcUpdate = tempObj.GetComponent<HurcUpdate>();
                            // Rivals trade wind only while the rival's isFighting is set, and two
                            // storms with equal wind speeds trade nothing.
                            if (hurcUpdate.isFighting)
                            {
                                // hurc其他人大于死亡线
                                if (hurcUpdate.windSpeed > HURC_WINDS_GONE)
                                {
                                    if (windSpeed > hurcUpdate.windSpeed)
                                    {
                                        // Fight strength is y × z. The storm with stronger wind
                                        // gains 0.1 × max(rival / 100, 1), multiplied by its
                                        // strength lead plus one, or divided by its strength
                                        // deficit plus one. A rival at 150 with strengths 0.5
                                        // against 0.2 gives 0.1 × 1.5 × 1.3 = 0.195.
                                        float pvp = hurcProperty.y * hurcProperty.z;
                                        float pvpE = hurcUpdate.hurcProperty.y * hurcUpdate.hurcProperty.z;

                                        if (pvp > pvpE)
                                        {
                                            addWindsTemp += 0.1f * Mathf.Max(hurcUpdate.windSpeed / 100f, 1f) * (pvp - pvpE + 1f);
                                        }
                                        else
                                        {
                                            addWindsTemp += 0.1f * Mathf.Max(hurcUpdate.windSpeed / 100f, 1f) / (pvpE - pvp + 1f);
                                        }
                                    }
                                    else if (windSpeed < hurcUpdate.windSpeed)
                                    {
                                        // The storm with weaker wind loses by the same rule,
                                        // scaled by its own wind instead of the rival's.
                                        float pvp = hurcProperty.y * hurcProperty.z;
                                        float pvpE = hurcUpdate.hurcProperty.y * hurcUpdate.hurcProperty.z;

                                        if (pvp < pvpE)
                                        {
                                            addWindsTemp -= 0.1f * Mathf.Max(windSpeed / 100f, 1f) * (pvpE - pvp + 1f);
                                        }
                                        else
                                        {
                                            addWindsTemp -= 0.1f * Mathf.Max(windSpeed / 100f, 1f) / (pvp - pvpE + 1f);
                                        }
                                    }
                                }
                                // hurc 其他人小于死亡线，直接吸干
                                else
                                {
                                    // A fighting rival at or below HURC_WINDS_GONE is absorbed.
                                    // That earns 500 points, or 100 if the rival carries
                                    // RobotUpdate, plus a kill and a floating score label in the
                                    // rival's colour.
                                    int points = 500;

									if(tempObj.GetComponent<RobotUpdate>() != null)
									{
										points = 100;
									}

                                    mainManager.addKilled(1);
                                    mainManager.addScore(points);

                                    Transform labelScore = Instantiate(mainManager.preLabelScore, tempObj.transform.position, Quaternion.identity).transform;
                                    labelScore.GetComponent<Text>().text = "+" + points;
                                    labelScore.GetComponent<Text>().fontSize = 20;
                                    labelScore.GetComponent<LabelScoreUpdate>().TextColor = hurcUpdate.myColor;

                                    // 删除已死亡者
                                    objList.RemoveAt(i);
                                    // Stepping i back after RemoveAt stops the loop from skipping
                                    // the entry that shifts into this slot.
                                    i--;

                                    // 吸取后检查一次，确认是否移除HUD变色
                                    if (objList.Count == 0 && hudbgImage != null)
                                    {
                                        hudbgImage.color = hudbgColorNormal;
                                        timeCountHUDTip = 0f;
                                    }
                                }
                            }
                        }
                        // 是否有陆地
                        else if (tempObj.tag == "TAG_LAND")
                        {
                            // Land costs at most once per frame, however many land colliders
                            // overlap. The loss is 0.018 × max(w / 100, 1) / (1 + y); at 250 with
                            // y 0.5 that is 0.03.
                            if (needCalcWindDensity)
                            {
                                addWindsTemp -= HURC_GROWTH_LAND * Mathf.Max(windSpeed / 100f, 1f) / (1f + hurcProperty.y);
                                needCalcWindDensity = false;
                            }
                        }
                    }
                    else
                    {
                        // 删除不存在的残留者
                        objList.RemoveAt(i);
                        // Destroyed objects appear as null entries; removing them here stops
                        // objList from growing and lets the HUD reset once it is empty.
                        i--;

                        // 吸取后检查一次，确认是否移除HUD变色
                        if (objList.Count == 0 && hudbgImage != null)
                        {
                            hudbgImage.color = hudbgColorNormal;
                            timeCountHUDTip = 0f;
                        }
                    }
                }

                addWindSpeed(addWindsTemp);
            }
		}

        if(!isFarFromMe)
        {
            // 持续旋转
            transform.Rotate (rotateDirection * rotateSpeed * Time.deltaTime);
            
            // Wave particles scale with the storm's size. Below HURC_WINDS_OVER the rate runs from
            // 1 to 3 across scales 0.2 to 2.6; above it, from 3 to 5 across scales 2.6 to 7.
            psuTimestamp += Time.deltaTime;
            if (psuTimestamp > 2f)
            {
                if (!Mathf.Approximately (lastPsuScaleX, transform.localScale.x))
                {
                    if (windSpeed <= HURC_WINDS_OVER)
                    {
                        // At scale 1.4, base is 0.5 and the rate is 2: start speed 0.8, size 6 to
                        // 8, 40 particles, 24 per second, radius 0.8.
                        float psuBase = (transform.localScale.x - HURC_MIN_SIZE) / (HURC_OVER_SIZE - HURC_MIN_SIZE);
                        float psuRate = 1f + 2f * psuBase;
                        ParticleSystem psu = wavePS;
                        var psuMain = psu.main;
                        psuMain.startSpeed = 0.4f * psuRate;
                        var psuMainStartSize = psuMain.startSize;
                        psuMainStartSize.constantMin = 3f * psuRate;
                        psuMainStartSize.constantMax = 4f * psuRate;
                        psuMain.startSize = psuMainStartSize;
                        psuMain.maxParticles = (int)(20f * psuRate);
                        var psuEmission = psu.emission;
                        psuEmission.rateOverTime = 12f * psuRate;
                        var psuShape = psu.shape;
                        psuShape.radius = 0.4f * psuRate;
                    }
                    else
                    {
                        float psuBase = (transform.localScale.x - HURC_OVER_SIZE) / (HURC_MAX_SIZE - HURC_OVER_SIZE);
                        float psuRate = 3f + 2f * psuBase;
                        ParticleSystem psu = wavePS;
                        var psuMain = psu.main;
                        psuMain.startSpeed = 0.4f * psuRate;
                        var psuMainStartSize = psuMain.startSize;
                        psuMainStartSize.constantMin = 3f * psuRate;
                        psuMainStartSize.constantMax = 4f * psuRate;
                        psuMain.startSize = psuMainStartSize;
                        // Above the super-storm size the particle cap stays at 60 while the other
                        // values keep growing.
                        psuMain.maxParticles = 60;
                        var psuEmission = psu.emission;
                        psuEmission.rateOverTime = 12f * psuRate;
                        var psuShape = psu.shape;
                        psuShape.radius = 0.4f * psuRate;
                    }

                    // catText is bound only on the owner, so remote copies skip the category text.
                    if (photonView.isMine)
                    {
                        catText.text = getCategoryName();
                    }

                    // Because the scale is remembered, an unchanged storm reshapes nothing and the
                    // timer keeps running until the storm grows.
                    lastPsuScaleX = transform.localScale.x;
                    psuTimestamp = 0f;
                }
            }
            
            Vector3 rolePosition = transform.position;
            rolePosition.z += 0.56f;
            Vector2 screenPoint = Camera.main.WorldToScreenPoint(rolePosition);
            labelName.position = new Vector3(screenPoint.x, screenPoint.y, 0f);
        }
	}

    /// <summary>先比较sqrMagnitude再确认向量是否相等 - bool</summary>
    protected bool V3Equal(Vector3 a, Vector3 b)
    {
        // True when the squared distance is below 0.0001, meaning the points are within 0.01
        // units.
        return Vector3.SqrMagnitude(a - b) < 0.0001f;
    }

	/// <summary>
	/// Runs only on the owner, so each storm's list reflects what its own client sees it touching.
	/// </summary>
	private void OnTriggerEnter (Collider other)
	{
		if (!photonView.isMine)
		{
			return;
		}

        if (other.gameObject.tag == "TAG_CLOUD" || other.gameObject.tag == "TAG_HURC" || other.gameObject.tag == "TAG_LAND")
		{
			objList.Add (other.gameObject);
		}

		if(other.gameObject.tag == "TAG_HURC")
		{
			// A hidden rival becomes visible on this client while in contact; OnTriggerExit hides
			// it again.
			if(other.gameObject.GetComponent<HurcUpdate>().isSkillHide)
			{
				other.gameObject.GetComponent<Renderer>().enabled = true;
			}

            // Goes to this storm's view on all clients, so it is marked as fighting everywhere.
            photonView.RPC("hurcTrigger", PhotonTargets.All, true);
		}

        // First-contact tips show once, and the stored 0 keeps them off in later sessions.
        if(mainManager.isFirstPlay && other.gameObject.tag == "TAG_CLOUD")
        {
            mainManager.isFirstPlay = false;
            mainManager.showTips(LocalizationManager.instance.GetLocalizedValue("tips_clouds"), 2f);
            PlayerPrefs.SetInt("hurc_prefs_firstplay", 0);
        }

        if(mainManager.isFirstPlayLand && other.gameObject.tag == "TAG_LAND")
        {
            mainManager.isFirstPlayLand = false;
            mainManager.showTips(LocalizationManager.instance.GetLocalizedValue("tips_land"), 2f);
            PlayerPrefs.SetInt("hurc_prefs_firstplay_land", 0);
        }
	}
	
	private void OnTriggerExit (Collider other)
	{
		if (!photonView.isMine)
		{
			return;
		}
        
		if (other.gameObject.tag == "TAG_CLOUD" || other.gameObject.tag == "TAG_HURC" || other.gameObject.tag == "TAG_LAND")
		{
			// Remove drops the first matching entry from objList.
			objList.Remove (other.gameObject);
		}

		if(other.gameObject.tag == "TAG_HURC")
		{
			if(other.gameObject.GetComponent<HurcUpdate>().isSkillHide)
			{
				other.gameObject.GetComponent<Renderer>().enabled = false;
			}

			// 暂时没有其他飓风
			int count = 0;
			// Fighting ends only when no other hurricane is left in the list; the loop stops at
			// the first one it finds.
			for(int i = 0; i < objList.Count; i++)
			{
				GameObject tempObj = (GameObject)objList[i];
				if(tempObj != null)
				{
					if(tempObj.tag == "TAG_HURC")
					{
						count++;
                        break;
					}
				}
			}
			if(count == 0)
			{
                photonView.RPC("hurcTrigger", PhotonTargets.All, false);
			}
        }

        // 吸取后检查一次，确认是否移除HUD变色
        if (hudbgImage != null && objList.Count == 0)
        {
            // Restores the HUD tint once nothing overlaps.
            hudbgImage.color = hudbgColorNormal;
            timeCountHUDTip = 0f;
        }
	}

	/// <summary>
	/// Called per physics step for each overlapping collider. It tracks whether the rival is
	/// fighting, which switches the ping-pong damping on or off.
	/// </summary>
	private void OnTriggerStay (Collider other)
	{
		if (!photonView.isMine)
		{
			return;
		}

		if(other.gameObject.tag == "TAG_HURC")
		{
            HurcUpdate otherHurcUpdate = other.gameObject.GetComponent<HurcUpdate>();

            if (!otherHurcUpdate.isFighting)
            {
                needSlowSync = true;
            }
            else
            {
                needSlowSync = false;
				// Resetting ppTimeCount restarts the damping curve for the next contact.
				ppTimeCount = 0.1f;
            }

            // The collision sound plays only when the rival is fighting and both storms are above
            // HURC_WINDS_GONE.
            if (timeCountHurc > 0.06f)
            {

                if (otherHurcUpdate.isFighting && windSpeed > HURC_WINDS_GONE && otherHurcUpdate.windSpeed > HURC_WINDS_GONE)
                {
                    AudioFX.Instance.hurcColl();
                }
                timeCountHurc = 0f;
            }
            else
            {
                timeCountHurc += Time.deltaTime;
            }
		}
	}

    /// <summary>
    /// RPC receiver that sets isFighting on each client's copy of this storm.
    /// </summary>
    [PunRPC]
    private void hurcTrigger(bool b)
    {
        isFighting = b;
    }

    /// <summary>
    /// Checks the thresholds in rising order and returns the first matching band. For example,
    /// windSpeed 100 is not under 96 but is under 111, giving "hlv_cat2". From HURC_WINDS_OVER
    /// upward, isPerfectStorm chooses between two keys.
    /// </summary>
    public string getCategoryName()
    {
        if(windSpeed < HURC_WINDS_TS)
        {
            return LocalizationManager.instance.GetLocalizedValue("hlv_td");
        }
        else if(windSpeed < HURC_WINDS_CAT1)
        {
            return LocalizationManager.instance.GetLocalizedValue("hlv_ts");
        }
        else if(windSpeed < HURC_WINDS_CAT2)
        {
            return LocalizationManager.instance.GetLocalizedValue("hlv_cat1");
        }
        else if(windSpeed < HURC_WINDS_CAT3)
        {
            return LocalizationManager.instance.GetLocalizedValue("hlv_cat2");
        }
        else if(windSpeed < HURC_WINDS_CAT4)
        {
            return LocalizationManager.instance.GetLocalizedValue("hlv_cat3");
        }
        else if(windSpeed < HURC_WINDS_CAT5)
        {
            return LocalizationManager.instance.GetLocalizedValue("hlv_cat4");
        }
        else if(windSpeed < HURC_WINDS_OVER)
        {
            return LocalizationManager.instance.GetLocalizedValue("hlv_cat5");
        }
        else if(isPerfectStorm)
        {
            return LocalizationManager.instance.GetLocalizedValue("hlv_ps");
        }
        else
        {
            return LocalizationManager.instance.GetLocalizedValue("hlv_ms");
        }
    }
    
    /// <summary>
    /// Runs on every client through RPC. It freezes Update through isGameOver, hides the mesh and
    /// waves and plays the burst on child 1. The owner also plays the death sound and schedules the
    /// disconnect.
    /// </summary>
    [PunRPC]
    private void playerGameOver()
    {
        isGameOver = true;

        GetComponent<MeshRenderer>().enabled = false;
        ParticleSystem.EmissionModule wem = wavePS.emission;
        wem.enabled = false;

        transform.GetChild(1).GetComponent<ParticleSystem>().Play();

        if (photonView.isMine)
        {
            AudioFX.Instance.playerDie();

            StartCoroutine(needDisconnect());
        }
    }

    /// <summary>
    /// The one-second wait lets the burst play before MainManager.gameOver runs; needReConnect is
    /// set next, and then Photon disconnects.
    /// </summary>
    private IEnumerator needDisconnect()
    {
        yield return new WaitForSeconds(1f);

        mainManager.gameOver();
        mainManager.needReConnect = true;
        PhotonNetwork.Disconnect();

        yield break;
    }

    /// <summary>吸取wind后HUD变色</summary>
    public void addWindHudColorTip()
    {
        // hudbgImage is bound only on the owner, so this applies to the local storm.
        hudbgImage.color = hudbgColorGreen;

        StartCoroutine(addWindHudColorTipEnum());
    }

    /// <summary>
    /// Ten steps of 0.1 seconds each, every step moving 20% toward normal; about 0.8^10 ≈ 0.11 of
    /// the tint remains at the end. It stops early after game over.
    /// </summary>
    private IEnumerator addWindHudColorTipEnum()
    {
        for (int i = 0; i < 10; i++)
        {
            yield return new WaitForSeconds(0.1f);
            
            if(isGameOver)
            {
                break;
            }

            hudbgImage.color = Color.Lerp(hudbgImage.color, hudbgColorNormal, 0.2f);
        }
    }

	/// <summary>
	/// Applies a wind change on the owner. It tints the HUD, clamps windSpeed into the range from
	/// HURC_WINDS_GONE to HURC_WINDS_MAX and resizes the storm step by step.
	/// </summary>
	public void addWindSpeed (float value)
	{
		if (!photonView.isMine || isGameOver || mphText == null || indcImage == null)
		{
            return;
		}

        // The timer advances before the zero check. PingPong(t, 1) swings the tint between normal
        // and green or red over two seconds.
        timeCountHUDTip += Time.deltaTime;

        if (value > 0f)
		{
		    //HUD上HURC不断吸取的时候要变色
            hudbgImage.color = Color.Lerp(hudbgColorNormal, hudbgColorGreen, Mathf.PingPong(timeCountHUDTip, 1f));
		}
		else if (value < 0f)
		{
            hudbgImage.color = Color.Lerp(hudbgColorNormal, hudbgColorRed, Mathf.PingPong(timeCountHUDTip, 1f));
		}
        else
        {
            return;
        }

        windSpeed += value;
        windSpeed = Mathf.Min(windSpeed, HURC_WINDS_MAX);
        // 限制最低跌至静止风速
        windSpeed = Mathf.Max(windSpeed, HURC_WINDS_GONE);

        // At the 9999 cap the method returns before RoundWinds, scale, speeds or text change.
        if (windSpeed >= HURC_WINDS_MAX)
        {
            return;
        }

        mainManager.RoundWinds = windSpeed;

        // Reaching the floor sends playerGameOver to all clients.
        if (windSpeed <= HURC_WINDS_GONE)
        {
            photonView.RPC("playerGameOver", PhotonTargets.All);
            return;
        }
        else if(windSpeed <= HURC_WINDS_OVER)
        {
            // delta is value over the 170-wide band from 30 to 200. A change of +0.17 gives delta
            // 0.001, so the scale grows by 0.0024, spin drops by 0.01 and move speed drops by
            // 0.0014.
            float delta = value / (HURC_WINDS_OVER - HURC_WINDS_MIN);
            float tempScale = delta * (HURC_OVER_SIZE - HURC_MIN_SIZE) + transform.localScale.x;
            transform.localScale = new Vector3(tempScale, 1f, tempScale);
            rotateSpeed -= delta * (HURC_MAX_RSPEED - HURC_OVER_RSPEED);
            moveSpeed -= delta * (HURC_MAX_MSPEED - HURC_OVER_MSPEED);

            // Within this band the ratio cannot pass 1. Above the band, this branch does not run,
            // so the indicator stays where it was.
            indcImage.GetComponent<RectTransform>().anchoredPosition = new Vector3(Mathf.Min(hudWidth * (windSpeed / HURC_WINDS_OVER), hudWidth), -9.8f, 0f);
        }
        else
        {
            // Past 200 the same scheme uses the 9799-wide band up to 9999, with scale growing
            // toward 7 and speeds falling toward their minimums. A step that crosses 200 is scaled
            // by the band windSpeed ends up in.
            float delta = value / (HURC_WINDS_MAX - HURC_WINDS_OVER);
            float tempScale = delta * (HURC_MAX_SIZE - HURC_OVER_SIZE) + transform.localScale.x;
            transform.localScale = new Vector3(tempScale, 1f, tempScale);
            rotateSpeed -= delta * (HURC_OVER_RSPEED - HURC_MIN_RSPEED);
            moveSpeed -= delta * (HURC_OVER_MSPEED - HURC_MIN_MSPEED);
        }

        mphText.text = "" + (int)windSpeed;
	}

    /// <summary>
    /// Absolute form of the same mapping, so a synced value that jumps bands still gets matching
    /// size and speeds; the size goes to netScaleX for the remote lerp. At 115, delta is 0.5,
    /// giving netScaleX 1.4, rotateSpeed 15 and moveSpeed 3.1. Only the upper bound is clamped.
    /// </summary>
    public void setWindSpeed(float winds)
    {
        windSpeed = Mathf.Min(winds, HURC_WINDS_MAX);

        // 跳级时需参数匹配
        if (windSpeed <= HURC_WINDS_OVER)
        {
            float delta = (windSpeed - HURC_WINDS_MIN) / (HURC_WINDS_OVER - HURC_WINDS_MIN);
            netScaleX = delta * (HURC_OVER_SIZE - HURC_MIN_SIZE) + HURC_MIN_SIZE;
            rotateSpeed = HURC_MAX_RSPEED - delta * (HURC_MAX_RSPEED - HURC_OVER_RSPEED);
            moveSpeed = HURC_MAX_MSPEED - delta * (HURC_MAX_MSPEED - HURC_OVER_MSPEED);
        }
        else
        {
            float delta = (windSpeed - HURC_WINDS_OVER) / (HURC_WINDS_MAX - HURC_WINDS_OVER);
            netScaleX = delta * (HURC_MAX_SIZE - HURC_OVER_SIZE) + HURC_OVER_SIZE;
            rotateSpeed = HURC_OVER_RSPEED - delta * (HURC_OVER_RSPEED - HURC_MIN_RSPEED);
            moveSpeed = HURC_OVER_MSPEED - delta * (HURC_OVER_MSPEED - HURC_MIN_MSPEED);
        }
    }

    /// <summary>
    /// Flashes a property bar to the prompt colour, then eases it back to its earlier colour over
    /// ten steps of 0.1 seconds, 20% per step.
    /// </summary>
    private IEnumerator addHurcPropertyColorTipEnum(Image img, Color origcolor)
    {
        img.color = propertyColorNormal;

        for (int i = 0; i < 10; i++)
        {
            yield return new WaitForSeconds(0.1f);
            img.color = Color.Lerp(img.color, origcolor, 0.2f);
        }
    }

    /// <summary>吸取飓风属性</summary>
    public void addHurcProperty(Vector3 prop)
    {
        // Needs the owner and the property bars. The sum is capped at 1 per component.
        if (!photonView.isMine || isGameOver || mainManager.imagePropertyR == null)
        {
            return;
        }
        
        hurcProperty += prop;
        // 限制最高属性
        hurcProperty = Vector3.Min(hurcProperty, Vector3.one);

		// Only components that grew flash and resize. The bar width is value × 186, so 0.5 gives
		// 93.
		if (prop.x > 0)
		{
            Image img = mainManager.imagePropertyR.GetComponent<Image>();
			StartCoroutine(addHurcPropertyColorTipEnum (img, img.color));
			mainManager.imagePropertyR.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(hurcProperty.x * 186f, 0f);
		}
		if (prop.y > 0)
		{
            Image img = mainManager.imagePropertyG.GetComponent<Image>();
            StartCoroutine(addHurcPropertyColorTipEnum (img, img.color));
			mainManager.imagePropertyG.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(hurcProperty.y * 186f, 0f);
		}
		if (prop.z > 0)
		{
            Image img = mainManager.imagePropertyB.GetComponent<Image>();
            StartCoroutine(addHurcPropertyColorTipEnum (img, img.color));
			mainManager.imagePropertyB.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(hurcProperty.z * 186f, 0f);
		}
    }

    /// <summary> 同步hurck属性</summary>
    public void setHurcProperty(Vector3 prop)
    {
        // Replaces the current property with a synced value instead of adding to it, capped at 1
        // per component.
        hurcProperty = Vector3.Min(prop, Vector3.one);
    }

    /// <summary>
    /// Loops every `second` seconds until game over and skips while far away. Below HURC_WINDS_OVER
    /// it stops and clears the three property systems, ends the thunder loop and clears the
    /// perfect-storm flag. Above it, it plays system A and adds B or C according to property
    /// thresholds.
    /// </summary>
    private IEnumerator updateHurcProperty(float second)
    {
		while(true)
		{
            yield return new WaitForSeconds(second);
            
            if (isGameOver)
            {
                break;
            }

            if(isFarFromMe)
            {
                continue;
            }

	        if(windSpeed < HURC_WINDS_OVER)
	        {
	            if (propertyPSA.isPlaying)
	            {
	                propertyPSA.Stop();
                    propertyPSA.Clear();
	            }
	            if (propertyPSB.isPlaying)
	            {
	                propertyPSB.Stop();
                    propertyPSB.Clear();
	            }
                if (propertyPSC.isPlaying)
                {
                    propertyPSC.Stop();
                    propertyPSC.Clear();
                }
                if (photonView != null && photonView.isMine && thunderSoundCor != null)
                {
                    StopCoroutine(thunderSoundCor);
                    thunderSoundCor = null;
                }
                isPerfectStorm = false;
            }
            else
            {
                if (!propertyPSA.isPlaying)
                {
                    propertyPSA.Play();
                }

                // All components above 0.6 switch from B to C; all components above 0.3 start B.
                // The owner's thunder loop starts when B or C begins.
                if(hurcProperty.x > 0.6f && hurcProperty.y > 0.6f && hurcProperty.z > 0.6f)
                {
                    if (propertyPSB.isPlaying)
                    {
                        propertyPSB.Stop();
                    }
                    if (!propertyPSC.isPlaying)
                    {
                        propertyPSC.Play();

                        // 风暴音效
                        if (photonView != null && photonView.isMine && thunderSoundCor == null)
                        {
                            thunderSoundCor = StartCoroutine(thunderSound());
                        }
                    }
                }
                else if(hurcProperty.x > 0.3f && hurcProperty.y > 0.3f && hurcProperty.z > 0.3f)
                {
                    if (!propertyPSB.isPlaying)
                    {
                        propertyPSB.Play();

                        // 风暴音效
                        if (photonView != null && photonView.isMine && thunderSoundCor == null)
                        {
                            thunderSoundCor = StartCoroutine(thunderSound());
                        }
                    }
                }
                
                // 监听是否为最终Boss！
                if (isPerfectStorm == false)
                {
                    // Colours are refreshed until the storm turns perfect. After that they stay
                    // fixed until the flag is cleared below HURC_WINDS_OVER.
                    var psaMain = propertyPSA.main;
                    var psbMain = propertyPSB.main;
                    var pscMain = propertyPSC.main;

                    // Exact equality with (1,1,1) can hold because addHurcProperty and
                    // setHurcProperty cap every component at 1.
                    if (hurcProperty == Vector3.one)
                    {
                        // System A turns black at 0.86 alpha, and the gradients of B and C
                        // collapse to their max colour.
                        Color xColor = Color.HSVToRGB(0f, 0f, 0f);
                        xColor.a = 0.86f;
                        psaMain.startColor = xColor;

                        psbMain.startColor = new ParticleSystem.MinMaxGradient(psbMain.startColor.colorMax, psbMain.startColor.colorMax);
                        pscMain.startColor = new ParticleSystem.MinMaxGradient(pscMain.startColor.colorMax, pscMain.startColor.colorMax);

                        isPerfectStorm = true;

                        if (photonView != null && photonView.isMine)
                        {
                            catText.text = getCategoryName();
                        }
                    }
                    else
                    {
                        // refresh hurcProperty start color of particle system
                        Color xColor = new Color(hurcProperty.x, hurcProperty.y, hurcProperty.z);
                        // The hue comes from the property read as an RGB colour; for example
                        // (1,0,0) gives hue 0. A is muted (saturation 0.32, value at most 0.78), B
                        // is vivid, and alpha follows z.
                        float h,s,v;
                        Color.RGBToHSV(xColor, out h, out s, out v);
                        xColor = Color.HSVToRGB(h, 0.32f, Mathf.Min(v, 0.78f));
                        xColor.a = hurcProperty.z * 0.86f;
                        psaMain.startColor = xColor;
                        xColor = Color.HSVToRGB(h, 0.78f, 1.0f);
                        xColor.a = hurcProperty.z * 0.86f;
                        psbMain.startColor = new ParticleSystem.MinMaxGradient(xColor, psbMain.startColor.colorMax);
                        xColor.a = hurcProperty.z * 0.65f;
                        pscMain.startColor = new ParticleSystem.MinMaxGradient(xColor, pscMain.startColor.colorMax);
                    }
                }
                
                // 动态 PS for PropertyA
                ParticleSystem.MainModule psMain = propertyPSA.main;
                var psMainStartSize = psMain.startSize;
                // ratePS is 0 at scale 2.6 and 1 at scale 7. Over that range A's start size goes
                // from 5–8 to 10–16, and C's from 5–10 to 10–20.
                float ratePS = (transform.localScale.x - HURC_OVER_SIZE) / (HURC_MAX_SIZE - HURC_OVER_SIZE);
                psMainStartSize.constantMin = 5f * ratePS + 5f;
                psMainStartSize.constantMax = 8f * ratePS + 8f;
                psMain.startSize = psMainStartSize;
                
                // 动态 PS for PropertyC
                psMain = propertyPSC.main;
                psMainStartSize = psMain.startSize;
                psMainStartSize.constantMin = 5f * ratePS + 5f;
                psMainStartSize.constantMax = 10f * ratePS + 10f;
                psMain.startSize = psMainStartSize;
        
                // 动态 PS shape for propertyPSB
                ParticleSystem.ShapeModule psShape = propertyPSB.shape;
                // B's emission radius tracks the storm's current scale.
                psShape.radius = transform.localScale.x;
            }
        }
	}

    /// <summary>
    /// The label is a canvas child and needs its own Destroy; the storm also leaves hurcList.
    /// </summary>
    private void OnDestroy()
    {
        if (labelName && labelName.gameObject != null)
        {
            Destroy(labelName.gameObject);
        }

        if (mainManager != null)
        {
            mainManager.hurcList.Remove(gameObject);
        }
    }

    /// <summary>
    /// If this is the owner, has enough coins and is not already hidden, it pays, marks the button
    /// and runs the hide on all clients. Otherwise it plays the fail sound and shows a tip only
    /// when coins are short.
    /// </summary>
    public void skillHide()
    {
        if (photonView.isMine && !isSkillHide && mainManager.coinNum >= MainManager.SKILL_COIN_HIDE)
        {
            AudioFX.Instance.actionHide();
            mainManager.addCoin(-MainManager.SKILL_COIN_HIDE);
            buttonSkillHide.GetComponent<Image>().color = buttonSkillActiveColor;
            photonView.RPC("skillHideRPC", PhotonTargets.All);
        }
        else
        {
            AudioFX.Instance.actionFail();

            if (mainManager.coinNum < MainManager.SKILL_COIN_HIDE)
            {
                mainManager.showTips(LocalizationManager.instance.GetLocalizedValue("tips_nocoins"), 0.2f);
            }
        }
    }
    
    /// <summary>
    /// RPC receiver that starts the hide sequence on each client's copy.
    /// </summary>
    [PunRPC]
    private void skillHideRPC()
    {
        StartCoroutine(hideAnimBegin());
    }

    /// <summary>
    /// Twelve toggles 0.15 seconds apart blink the storm for 1.8 seconds and leave the renderer as
    /// it began; then the "_st" texture goes on. The owner still sees its own storm, while other
    /// clients hide the renderer, particles and label.
    /// </summary>
    private IEnumerator hideAnimBegin()
    {
        isSkillHide = true;

        for (int i = 0; i < 12; i++)
        {
            yield return new WaitForSeconds(0.15f);
            GetComponent<Renderer>().enabled = !GetComponent<Renderer>().enabled;
        }

        GetComponent<MeshRenderer>().materials[0].SetTexture("_MainTex", Resources.Load("hur_" + hurcNO + "_st") as Texture);
        if (photonView.isMine)
        {
            GetComponent<Renderer>().enabled = true;
        }
        else
        {
            GetComponent<Renderer>().enabled = false;
            ParticleSystem.EmissionModule wem = wavePS.emission;
            wem.enabled = false;
            wem = propertyPSA.emission;
            wem.enabled = false;
            propertyPSA.Clear();
            wem = propertyPSB.emission;
            wem.enabled = false;
            propertyPSB.Clear();
            wem = propertyPSC.emission;
            wem.enabled = false;
            propertyPSC.Clear();
            labelName.gameObject.SetActive(false);
        }
        
        StartCoroutine(hideAnimEnd());
    }
    
    /// <summary>
    /// After 20 seconds, unless the game has ended, it blinks again, restores the normal texture
    /// and re-enables the visuals on other clients. Either way, the owner's button returns to
    /// normal.
    /// </summary>
    private IEnumerator hideAnimEnd()
    {
        yield return new WaitForSeconds(20f);

        if (!isGameOver)
        {
            for (int i = 0; i < 12; i++)
            {
                yield return new WaitForSeconds(0.15f);
                GetComponent<Renderer>().enabled = !GetComponent<Renderer>().enabled;
            }

            isSkillHide = false;
            GetComponent<MeshRenderer>().materials[0].SetTexture("_MainTex", Resources.Load("hur_" + hurcNO) as Texture);
            
            if (photonView.isMine)
            {
                GetComponent<Renderer>().enabled = true;
            }
            else
            {
                GetComponent<Renderer>().enabled = true;
                ParticleSystem.EmissionModule wem = wavePS.emission;
                    wem.enabled = true;
                    wem = propertyPSA.emission;
                    wem.enabled = true;
                    wem = propertyPSB.emission;
                    wem.enabled = true;
                    wem = propertyPSC.emission;
                    wem.enabled = true;
                labelName.gameObject.SetActive(true);
            }
        }
        else
        {
            isSkillHide = false;
        }
        
        if (photonView.isMine)
        {
            buttonSkillHide.GetComponent<Image>().color = buttonSkillNormalColor;
        }

        yield break;
    }

    /// <summary>
    /// Local only: triples movement through skillSprintScale, then sprintEnd and sprintWait run out
    /// the effect and the cooldown.
    /// </summary>
    public void skillSprint()
    {
        if (photonView.isMine && !isSkillSprint && mainManager.coinNum >= MainManager.SKILL_COIN_SPRINT)
        {
            AudioFX.Instance.actionSprint();
            buttonSkillSprint.GetComponent<Image>().color = buttonSkillActiveColor;
            mainManager.addCoin(-MainManager.SKILL_COIN_SPRINT);
            isSkillSprint = true;
            skillSprintScale = 3f;
            StartCoroutine(sprintEnd());
        }
        else
        {
            AudioFX.Instance.actionFail();

            if (mainManager.coinNum < MainManager.SKILL_COIN_SPRINT)
            {
                mainManager.showTips(LocalizationManager.instance.GetLocalizedValue("tips_nocoins"), 0.2f);
            }
        }
    }
    
    /// <summary>
    /// Holds the triple speed for 2 seconds, then drops 0.1 per wait of at least one frame, about
    /// 20 steps. Float error can leave the value just above 1, so it is forced to 1 before the
    /// cooldown starts.
    /// </summary>
    private IEnumerator sprintEnd()
    {
        yield return new WaitForSeconds(2f);

        while (skillSprintScale > 1f)
        {
            yield return new WaitForSeconds(Time.deltaTime);
            skillSprintScale -= 0.1f;
        }

        skillSprintScale = 1f;
        StartCoroutine(sprintWait());
        
        yield break;
    }
    
    /// <summary>
    /// Ten seconds of cooldown before the sprint can be bought again.
    /// </summary>
    private IEnumerator sprintWait()
    {
        yield return new WaitForSeconds(10f);

        isSkillSprint = false;
        buttonSkillSprint.GetComponent<Image>().color = buttonSkillNormalColor;
        
        yield break;
    }

    /// <summary>
    /// addWindSpeed and setWindSpeed interpolate size, spin and move speed linearly across two wind
    /// bands, 30 to 200 and 200 to 9999, so spin and move speed fall as size grows. These are
    /// mutable statics shared by every instance.
    /// </summary>
    public static float HURC_MIN_SIZE = 0.2f;                       /// Value:最小尺寸
    public static float HURC_OVER_SIZE = 2.6f;                      /// Value:超级飓风尺寸
    public static float HURC_MAX_SIZE = 7f;                         /// Value:最大尺寸
    public static float HURC_MIN_RSPEED = 5f;                       /// Value:最小旋转速度
    public static float HURC_OVER_RSPEED = 10f;                     /// Value:超级飓风旋转速度
    public static float HURC_MAX_RSPEED = 20f;                      /// Value:最大旋转速度
    public static float HURC_MIN_MSPEED = 0.96f;                    /// Value:最小移动速度
    public static float HURC_OVER_MSPEED = 2.4f;                    /// Value:超级飓风移动速度
    public static float HURC_MAX_MSPEED = 3.8f;                     /// Value:最大移动速度
    /// <summary>
    /// Floor of windSpeed and the death line; fighting rivals at or below it are absorbed.
    /// </summary>
    public static float HURC_WINDS_GONE = 25f;                      /// Value:死亡风速
    public static float HURC_WINDS_MIN = 30f;                       /// Value:初始风速
    /// <summary>
    /// Lower bounds of the categories returned by getCategoryName.
    /// </summary>
    public static float HURC_WINDS_TS = 39f;                        /// Value:热带风暴风速
    public static float HURC_WINDS_CAT1 = 74f;                      /// Value:1级风速
    public static float HURC_WINDS_CAT2 = 96f;                      /// Value:2级风速
    public static float HURC_WINDS_CAT3 = 111f;                     /// Value:3级风速
    public static float HURC_WINDS_CAT4 = 130f;                     /// Value:4级风速
    public static float HURC_WINDS_CAT5 = 157f;                     /// Value:5级风速
    public static float HURC_WINDS_OVER = 200f;                     /// Value:超级飓风风速
    public static float HURC_WINDS_MAX = 9999f;                     /// Value:最大风速
    /// <summary>
    /// Per-frame amounts that Update applies for each overlapping cloud, or once for land.
    /// </summary>
    public static float HURC_GROWTH_CLOUD = 0.017f;                 /// Value:吸取云增长
    public static float HURC_GROWTH_CLOUD_OVER = 0.016f;            /// Value:超级飓风吸取云增长
    public static float HURC_GROWTH_LAND = 0.018f;                  /// Value:陆地衰减
}
