/*
 * Sets up and runs one game scene. Awake sizes the play area from the earth renderer and picks the
 * wind direction. Start loads saved totals and spawn limits, then spawns the local player and the
 * first coins, sea stuff, drops, clouds, cities and robots. Timed coroutines then keep topping
 * each object kind up to its limit, and only the master client spawns the networked coins and
 * stuff. The Photon callbacks at the end run a reconnect flow: needReConnect must be set before
 * reConnect is called, and the flow ends by reloading the game scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ExitGames.Client.Photon;

/// <summary>
/// Photon.PunBehaviour supplies the connection and room callbacks overridden at the end of the
/// class.
/// </summary>
public class MainManager : Photon.PunBehaviour {

	public static float FAR_FROM_ME_DIST_HURC = 30f;
	public static float FAR_FROM_ME_DIST_STUFF = 20f;

	public static int SKILL_COIN_HIDE = 20;
	public static int SKILL_COIN_SPRINT = 10;

	/// <summary>
	/// Holds hurricane GameObjects, and each entry must carry a HurcUpdate, because
	/// hurcComparerClass casts each entry and reads its windSpeed when getMineRank sorts the list.
	/// </summary>
	public System.Collections.ArrayList hurcList {get;set;}
	public GameObject mineHurc {get;set;}

	public GameObject earth;
	public GameObject earthWest;
	public GameObject earthEast;
	public GameObject preHurcRobot;
	public GameObject preDrop;
	public GameObject preLabelScore;

	/// <summary>
	/// Static play-area values written in Awake; spawn positions below use x in
	/// -HalfEarthWidth..HalfEarthWidth and z in -LimitEarthHeight..LimitEarthHeight.
	/// </summary>
	public static Vector3 EarthSize;
	public static float HalfEarthWidth;
	public static float QuarterEarthWidth;
	public static float LimitEarthHeight;

	/// <summary>
	/// Online this comes from a room property, so every client in the room uses the same direction;
	/// both room-creating calls in this class set that property.
	/// </summary>
	public static Vector3 WindyDirection;

	/// <summary>
	/// Spawn limits: Awake lowers the coin and cloud limits offline, and Start may replace most of
	/// them with values from MenuNet.configDict.
	/// </summary>
	int MAX_CLOUDS;
	int MAX_MYCLOUDS = 30;
	int MAX_COIN = 26;
	int MAX_MYROBOT = 5;
	int MAX_ROBOT = 15;
	int MAX_STUFF_LAND = 40;
	int MAX_STUFF_SEA = 36;
	int MAX_DROP = 100;
	int MAX_CITY = 18;
	BoxCollider[] landBC;

	public bool needReConnect {get;set;}

	public int coinNum {get;set;}
	public int scoreNum {get;set;}
	public int killedNum {get;set;}

	public GameObject textCoin;
	public GameObject textScore;

	public int roundScore {get;set;}
	public int roundKilled {get;set;}

	float roundWinds = 0;
	/// <summary>
	/// Only ever raised, so it keeps the round's peak: with roundWinds at 120, setting 90 leaves
	/// 120 and setting 150 stores 150.
	/// </summary>
	public float RoundWinds {
		get {return roundWinds;}
		set { if(value > roundWinds) roundWinds = value; }
	}

	/// <summary>
	/// Loaded in Start from PlayerPrefs, where a missing key defaults to 1 and so reads as true.
	/// </summary>
	public bool isFirstPlay {get;set;}
	public bool isFirstPlayRed {get;set;}
	public bool isFirstPlayGreen {get;set;}
	public bool isFirstPlayBlue {get;set;}
	public bool isFirstPlayLand {get;set;}
	/// <summary>
	/// Set while robots fill a one-player room, so that checkHurc removes them once another player
	/// joins.
	/// </summary>
	bool needClearRobot = false;
	public GameObject panelTips;
	public GameObject imageTips;
	public GameObject timeTips;
	public GameObject leftTips;
	/// <summary>
	/// Handles to the running tip animations, kept so that showTips can stop them before starting a
	/// new tip.
	/// </summary>
	Coroutine panelTipsAnimBegin;
	Coroutine panelTipsAnimEnd;

	public GameObject imagePropertyR;
	public GameObject imagePropertyG;
	public GameObject imagePropertyB;

	/// <summary>
	/// Live object counters that the refill coroutines compare with the MAX_ limits to work out how
	/// many objects to add.
	/// </summary>
	public int countObjCoin = 0;
	public int countObjStuff = 0;
	public int countObjMycloud = 0;
	public int countObjDrop = 0;
	public int countObjCityBlock = 0;
	public int countObjRobot = 0;

	/// <summary>
	/// Runs before Start, so the offline limits set here can still be overwritten by the
	/// configuration check in Start.
	/// </summary>
	void Awake() {
		hurcList = new System.Collections.ArrayList();

		coinNum = 0;
		scoreNum = 0;
		killedNum = 0;
		mineHurc = null;

		// Example: an earth 240 units wide gives HalfEarthWidth 120 and QuarterEarthWidth 60.
		EarthSize = earth.GetComponent<Renderer>().bounds.size;
		HalfEarthWidth = EarthSize.x / 2f;
		QuarterEarthWidth = HalfEarthWidth / 2f;
		LimitEarthHeight = 40f;

		if(!PhotonNetwork.offlineMode && PhotonNetwork.connected == true) {
			// The cast expects the room to carry this key, which the room options in
			// OnConnectedToMaster and OnPhotonRandomJoinFailed include.
			WindyDirection = (Vector3) PhotonNetwork.room.CustomProperties["WindyDirection"];
		} else {
			// Offline, x and z are each drawn from -1 to 1 with y at 0, and the vector is not
			// normalized.
			WindyDirection = new Vector3( Random.Range(-1f, 1f), 0f, Random.Range(-1f, 1f) );
			MAX_COIN = 10;
			MAX_MYCLOUDS = 26;
		}
	}

	void Start () {
		// The land colliders on earth; their bounds keep sea stuff off land and give the areas
		// where cities are placed.
		landBC = earth.GetComponents<BoxCollider>();

		needReConnect = false;
		needClearRobot = false;

		roundScore = 0;
		roundKilled = 0;
		roundWinds = 0;

		// Lifetime totals kept across sessions; addCoin, addScore and addKilled save them again.
		coinNum = PlayerPrefs.GetInt("hurc_prefs_coin", 0);
		scoreNum = PlayerPrefs.GetInt("hurc_prefs_score", 0);
		killedNum = PlayerPrefs.GetInt("hurc_prefs_totalkilled", 0);

		if(MenuNet.configDict != null && MenuNet.configDict.Count >=8) {
			int MAX_COIN_cfg = 0;
			int MAX_STUFF_SEA_cfg = 0;
			int MAX_MYCLOUDS_cfg = 0;
			int MAX_MYROBOT_cfg = 0;
			int MAX_ROBOT_cfg = 0;
			int MAX_DROP_cfg = 0;
			int MAX_CITY_cfg = 0;
			int SING_CONFIG_num = -1;

			// A failed TryParse leaves 0 in its variable, so any entry that cannot be parsed
			// counts as 0 in the check below.
			int.TryParse( MenuNet.configDict["hv_mc"], out MAX_COIN_cfg );
			int.TryParse( MenuNet.configDict["hv_mss"], out MAX_STUFF_SEA_cfg );
			int.TryParse( MenuNet.configDict["hv_mmc"], out MAX_MYCLOUDS_cfg );
			int.TryParse( MenuNet.configDict["hv_mmr"], out MAX_MYROBOT_cfg );
			int.TryParse( MenuNet.configDict["hv_mr"], out MAX_ROBOT_cfg );
			int.TryParse( MenuNet.configDict["hv_md"], out MAX_DROP_cfg );
			int.TryParse( MenuNet.configDict["hv_mct"], out MAX_CITY_cfg );
			int.TryParse( MenuNet.configDict["hv_sn"], out SING_CONFIG_num );
			// A check value that is missing, unparsable or below 1 becomes -1 before the
			// comparison.
			if(SING_CONFIG_num < 1)
				SING_CONFIG_num = -1;

			// The seven limits are applied only when (their sum + 18) * 6 equals the check value.
			// For example, 26, 36, 30, 5, 15, 100 and 18 sum to 230, so the value must be 248 * 6
			// = 1488. Otherwise the defaults stay.
			if( (MAX_COIN_cfg+MAX_STUFF_SEA_cfg+MAX_MYCLOUDS_cfg+MAX_MYROBOT_cfg+MAX_ROBOT_cfg+MAX_DROP_cfg+MAX_CITY_cfg+18)*6==SING_CONFIG_num ) {

				MAX_COIN = MAX_COIN_cfg;
				MAX_STUFF_SEA = MAX_STUFF_SEA_cfg;
				MAX_MYCLOUDS = MAX_MYCLOUDS_cfg;
				MAX_MYROBOT = MAX_MYROBOT_cfg;
				MAX_ROBOT = MAX_ROBOT_cfg;
				MAX_DROP = MAX_DROP_cfg;
				MAX_CITY = MAX_CITY_cfg;

				if(!PhotonNetwork.offlineMode && PhotonNetwork.connected == true) {
				} else {
					// Offline, the configured coin limit is cut to a third and rounded down, so 26
					// becomes 8.
					MAX_COIN = (int)(MAX_COIN / 3f);
				}

				if(Debug.isDebugBuild) {
				print("val sing ok..."+SING_CONFIG_num);}
			}

		}

	// Debug builds replace the loaded coin balance with a fixed value and turn on the FPS display.
	if(Debug.isDebugBuild) {
		coinNum = 8888;
		gameObject.GetComponent<FPSDisplay>().enabled = true;
		print ("=======Build 1003=======");
	}

	// Each flag is stored as an int, and Convert maps the default true to 1 and back.
	isFirstPlay = System.Convert.ToBoolean( PlayerPrefs.GetInt("hurc_prefs_firstplay", System.Convert.ToInt32(true)) );
	isFirstPlayRed = System.Convert.ToBoolean( PlayerPrefs.GetInt("hurc_prefs_firstplay_red", System.Convert.ToInt32(true)) );
	isFirstPlayGreen = System.Convert.ToBoolean( PlayerPrefs.GetInt("hurc_prefs_firstplay_green", System.Convert.ToInt32(true)) );
	isFirstPlayBlue = System.Convert.ToBoolean( PlayerPrefs.GetInt("hurc_prefs_firstplay_blue", System.Convert.ToInt32(true)) );
	isFirstPlayLand = System.Convert.ToBoolean( PlayerPrefs.GetInt("hurc_prefs_firstplay_land", System.Convert.ToInt32(true)) );

	textCoin.GetComponent<Text>().text = coinNum.ToString();
	textScore.GetComponent<Text>().text = scoreNum.ToString();
	GameObject.Find("/MainCanvas/Text_coin").GetComponent<Text>().text = LocalizationManager.instance.GetLocalizedValue("uicoin");
	GameObject.Find("/MainCanvas/Text_score").GetComponent<Text>().text = LocalizationManager.instance.GetLocalizedValue("uiscore");
	GameObject.Find("/MainCanvas/Panel_hud/Text_cat").GetComponent<Text>().text = LocalizationManager.instance.GetLocalizedValue("hlv_td");
	GameObject.Find("/MainCanvas/Panel_hud/Text_winds").GetComponent<Text>().text = LocalizationManager.instance.GetLocalizedValue("hud_winds");

	// These labels are reached through transform.Find from the canvas, which also finds inactive
	// children such as the hidden game-over panel.
	GameObject.Find("/MainCanvas").transform.Find("Panel_gameover/Button_continue").GetComponentInChildren<Text>().text = LocalizationManager.instance.GetLocalizedValue("btn_continue");
	GameObject.Find("/MainCanvas").transform.Find("Panel_gameover/Button_exit").GetComponentInChildren<Text>().text = LocalizationManager.instance.GetLocalizedValue("btn_exit");
	GameObject.Find("/MainCanvas").transform.Find("Panel_gameover/Panel_board/Text_labwinds").GetComponent<Text>().text = LocalizationManager.instance.GetLocalizedValue("lab_winds");
	GameObject.Find("/MainCanvas").transform.Find("Panel_gameover/Panel_board/Text_labkilled").GetComponent<Text>().text = LocalizationManager.instance.GetLocalizedValue("lab_killed");
	GameObject.Find("/MainCanvas").transform.Find("Panel_gameover/Panel_board/Text_labscore").GetComponent<Text>().text = LocalizationManager.instance.GetLocalizedValue("lab_score");

		// All of the spawning below runs only while PhotonNetwork reports connected.
		if(PhotonNetwork.connected == true) {

			Vector3 playerPos;

			// One of eight rectangular zones is picked with equal chance; x and z are drawn inside
			// it and y stays at 0.3.
			switch( Random.Range(0,8) ) {
				case 0:
					playerPos = new Vector3( Random.Range( -HalfEarthWidth, -46f), 0.3f, Random.Range( -LimitEarthHeight, 11f) );
					break;
				case 1:
					playerPos = new Vector3( Random.Range( -HalfEarthWidth, -69f), 0.3f, Random.Range( 11f, 32f ) );
					break;
				case 2:
					playerPos = new Vector3( Random.Range( -9f, -32f ), 0.3f, Random.Range( 6f, 32f ) );
					break;
				case 3:
					playerPos = new Vector3( Random.Range( 5f, -20f ), 0.3f, Random.Range( -LimitEarthHeight, 2f ) );
					break;
				case 4:
					playerPos = new Vector3( Random.Range( 23f, 62f ), 0.3f, Random.Range( -LimitEarthHeight, -2f ) );
					break;
				case 5:
					playerPos = new Vector3( Random.Range( 76f, HalfEarthWidth ), 0.3f, Random.Range( 0f, 28f) );
					break;
				case 6:
					playerPos = new Vector3( Random.Range( 85f, HalfEarthWidth ), 0.3f, Random.Range( -LimitEarthHeight, 0f ) );
					break;
				case 7:
					playerPos = new Vector3( Random.Range( 62f, HalfEarthWidth ), 0.3f, Random.Range( -LimitEarthHeight, -21f) );
					break;
				default:
					playerPos = new Vector3( Random.Range( -HalfEarthWidth, HalfEarthWidth ), 0.3f, Random.Range( -LimitEarthHeight, LimitEarthHeight ) );
					break;
			}

			GameObject playerObj;

			if(Debug.isDebugBuild) {
				// The instantiation data carries a random int from 2 to 6 and whether the spawn
				// point lies at z >= 0.
				playerObj = PhotonNetwork.Instantiate("pre_hurc", playerPos, Quaternion.identity, 0, new object[] {Random.Range(2, 7), playerPos.z>=0});
			} else {
				playerObj = PhotonNetwork.Instantiate("pre_hurc", playerPos, Quaternion.identity, 0, new object[] {Random.Range(2, 7), playerPos.z>=0});
			}

			// The camera follows the newly spawned local player object.
			Camera.main.GetComponent<CameraFollow>().MyHurc = playerObj;

			// Coins and stuff are room scene objects, so only the master client creates them, and
			// the other clients receive them over the network.
			if(PhotonNetwork.isMasterClient) {
				for(int iLoopCloud = 0; iLoopCloud < MAX_CLOUDS; iLoopCloud ++) {
				}

				//Generate Coins
				for(int iLoopCoin = 0; iLoopCoin < MAX_COIN; iLoopCoin ++) {
					playerPos = new Vector3( Random.Range( -HalfEarthWidth, HalfEarthWidth ), 0.3f, Random.Range( -LimitEarthHeight, LimitEarthHeight ) );
					playerObj = PhotonNetwork.InstantiateSceneObject("pre_coin", playerPos, Quaternion.Euler(-90f, 0f, 0f), 0, null);
				}

				//Generate Stuff
				for(int iLoopStuff = 0; iLoopStuff < MAX_STUFF_SEA; iLoopStuff ++) {
					// A candidate inside any land collider is dropped, not redrawn, so one pass
					// can create fewer than MAX_STUFF_SEA objects.
					playerPos = new Vector3( Random.Range( -HalfEarthWidth, HalfEarthWidth), 0.1f, Random.Range( -LimitEarthHeight, LimitEarthHeight ) );

					bool validraw = true;
					for(int l=0; l < landBC.Length; l ++) {
						Bounds bs = landBC[l].bounds;
						Vector3 c_pos = bs.center;
						// Each collider's bounds are shifted by the earth's x position before the
						// containment test.
						c_pos.x = c_pos.x - earth.transform.position.x;
						bs.center = c_pos;
						if(bs.Contains(playerPos)) {
							validraw = false;
							break;
						}
					}

					if(validraw) {
						playerObj = PhotonNetwork.InstantiateSceneObject("pre_stuff", playerPos, Quaternion.identity, 0, new object[] {Random.Range(100, 112), Random.Range(0.2f, 0.6f)});
					}
				}

			}

			// Drops, local clouds and cities use plain Instantiate, so each client builds its own
			// copies.
			for(int iLoopDrop = 0; iLoopDrop < MAX_DROP; iLoopDrop ++) {
				Instantiate(preDrop, Vector3.zero, Quaternion.identity);
				countObjDrop ++;
			}

			for(int iLoopMycloud = 0; iLoopMycloud < MAX_MYCLOUDS; iLoopMycloud ++) {
				Instantiate( Resources.Load("pre_mycloud_"+Random.Range(1, 6)), Vector3.zero, Quaternion.identity);
				countObjMycloud ++;
			}

			for(int iLoopCity=0; iLoopCity < MAX_CITY; iLoopCity ++) {
				Vector3 cityPos;
				// The index starts at 2, so the first two land colliders never get cities, and
				// earth must have at least three BoxColliders.
				Bounds bss = landBC[ Random.Range(2, landBC.Length) ].bounds;
				Vector3 min = bss.min;
				min.x = min.x - earth.transform.position.x;
				Vector3 max = bss.max;
				max.x = max.x - earth.transform.position.x;

				// The city centre is drawn uniformly inside the chosen collider's shifted x/z
				// extent, at height 0.
				cityPos = new Vector3( Random.Range( min.x, max.x), 0f, Random.Range( min.z, max.z) );

				makeCity(cityPos);

			}

			// Robots are spawned here only offline, with wind speeds from
			// HurcUpdate.HURC_WINDS_MIN up to 600.
			if(PhotonNetwork.offlineMode == true) {
				for(int iLoopRobot = 0; iLoopRobot < MAX_ROBOT; iLoopRobot ++) {
					playerPos = new Vector3( Random.Range( -HalfEarthWidth, HalfEarthWidth), 0.3f, Random.Range( -LimitEarthHeight, LimitEarthHeight ) );
					GameObject robotObj = Instantiate(preHurcRobot, playerPos, Quaternion.identity);
					RobotUpdate robotUpd = robotObj.GetComponent<RobotUpdate>();
					robotUpd.setWindSpeed(Random.Range(HurcUpdate.HURC_WINDS_MIN, 600f));
					countObjRobot ++;
				}
			}
		}

		// Each refill loop runs for as long as this component is active, on its own interval.
		StartCoroutine( checkCoin() );
		StartCoroutine( checkStuff() );
		StartCoroutine( checkDrop() );
		StartCoroutine( checkMyclouds() );
		StartCoroutine( checkCity() );

		// Robot management runs only in game mode 1 while online.
		if(MenuNet.GameMode == 1 && PhotonNetwork.offlineMode == false) {
			StartCoroutine( checkHurc() );
		}

		// Shows the banner now and requests the Vungle and interstitial ads that gameOver and
		// showRewardButton use later.
		AdManager.Instance.showAdBanner();
		AdManager.Instance.requestAdVungle();
		AdManager.Instance.requestAdInterstitial();
	}

	void Update () {

	}

	/// <summary>
	/// Calling this while a tip is showing cancels that tip's animation and restarts from the
	/// hidden position with the new text.
	/// </summary>
	public void showTips(string str, float showTime = 5f) {

		if(panelTipsAnimBegin != null) {
			StopCoroutine(panelTipsAnimBegin);
		}

		if(panelTipsAnimEnd != null) {
			StopCoroutine(panelTipsAnimEnd);
		}

		str = "  "+str+"  ";

		Text tt = imageTips.GetComponentInChildren<Text>();
		tt.text = str;

		RectTransform rt = imageTips.GetComponent<RectTransform>();
		// The banner width follows the padded text's preferred width, and an x offset of minus
		// half that width starts it just outside the left edge.
		rt.sizeDelta = new Vector2(tt.preferredWidth, 34f);
		rt.anchoredPosition = new Vector2( -(tt.preferredWidth/2f) , -17f);

		tt = timeTips.GetComponentInChildren<Text>();
		// Shows the current UTC time, for example "3:07 PM UTC" under an English culture.
		tt.text = "  "+ string.Format("{0:h:mm tt}", System.DateTime.UtcNow)+" UTC  ";

		rt = timeTips.GetComponent<RectTransform>();
		rt.sizeDelta = new Vector2(tt.preferredWidth, 28f);
		rt.anchoredPosition = new Vector2( -(tt.preferredWidth/2f) , -48f);

		// The left strip starts with zero height, and showTipsBegin grows it.
		leftTips.transform.localScale = new Vector3(1,0,1);

		panelTips.SetActive(true);
		panelTipsAnimBegin = StartCoroutine( showTipsBegin(showTime) );
		AudioFX.Instance.tip();
	}

	/// <summary>
	/// Each WaitForSeconds(0.01f) lasts at least one frame, so the animation's real length depends
	/// on the frame rate.
	/// </summary>
	IEnumerator showTipsBegin(float showTime) {

		for(int i=0; i < 10; i++) {
			yield return new WaitForSeconds(0.01f);
			// Halving the remaining gap ten times leaves y at 1 - 0.5^10, about 0.999.
			leftTips.transform.localScale = Vector3.Lerp(leftTips.transform.localScale, new Vector3(1,1,1), 0.5f);
		}

		for(int i=0; i < 100; i++) {
			yield return new WaitForSeconds(0.01f);

			RectTransform rt = imageTips.GetComponent<RectTransform>();
			// Closing 6.8% of the remaining gap per step for 100 steps leaves about 0.09%
			// (0.932^100) of the distance to width/2 + 6.
			rt.anchoredPosition = Vector2.Lerp(rt.anchoredPosition, new Vector2(rt.sizeDelta.x/2f + 6f, -17f), 0.068f);

			rt = timeTips.GetComponent<RectTransform>();
			rt.anchoredPosition = Vector2.Lerp(rt.anchoredPosition, new Vector2(rt.sizeDelta.x/2f + 6f, -48f), 0.068f);

		}

		// The tip stays fully shown for showTime seconds before it slides out.
		yield return new WaitForSeconds(showTime);

		// Stored so that a later showTips can cancel the exit animation as well.
		panelTipsAnimEnd = StartCoroutine(showTipsEnd());
	}

	IEnumerator showTipsEnd() {

		for(int i=0; i < 100; i++) {
			yield return new WaitForSeconds(0.01f);

			RectTransform rt = imageTips.GetComponent<RectTransform>();
			// Mirrors the entry slide, moving toward -width/2 - 6, back past the left edge.
			rt.anchoredPosition = Vector2.Lerp(rt.anchoredPosition, new Vector2( - (rt.sizeDelta.x/2f) - 6f , -17f), 0.068f);

			rt = timeTips.GetComponent<RectTransform>();
			rt.anchoredPosition = Vector2.Lerp(rt.anchoredPosition, new Vector2( - (rt.sizeDelta.x/2f) - 6f , -48f), 0.068f);

		}

		for(int i=0; i < 10; i++) {
			yield return new WaitForSeconds(0.01f);
			leftTips.transform.localScale = Vector3.Lerp(leftTips.transform.localScale, new Vector3(1,0,1), 0.5f);
		}

		// The panel is hidden only after both exit animations finish, and showTips turns it on
		// again.
		panelTips.SetActive(false);

	}

	/// <summary>
	/// Fills the board from the per-round values, not the lifetime totals; winds are truncated to
	/// an int, so 152.9 shows "152 mph".
	/// </summary>
	public void gameOver() {

		GameObject.Find("/MainCanvas").transform.Find("Panel_gameover").gameObject.SetActive(true);
		GameObject.Find("/MainCanvas").transform.Find("Panel_gameover").Find("Panel_board/Text_valwinds").GetComponent<Text>().text = ((int)roundWinds)+" mph";
		GameObject.Find("/MainCanvas").transform.Find("Panel_gameover").Find("Panel_board/Text_valkilled").GetComponent<Text>().text = roundKilled.ToString();
		GameObject.Find("/MainCanvas").transform.Find("Panel_gameover").Find("Panel_board/Text_valscore").GetComponent<Text>().text = roundScore.ToString();

		// The interstitial is shown on every game over, before the mode check.
		AdManager.Instance.showAdInterstitial();

		// Scores are reported and the reward offer scheduled unless the game is offline in mode 1.
		if(MenuNet.GameMode != 1 || PhotonNetwork.offlineMode == false) {

			MenuButtonClick.reportScores(roundWinds);

			StartCoroutine(showRewardButton());
		}

	}

	/// <summary>
	/// After 2 seconds the board is swapped for the reward panel, but only if a Vungle ad has
	/// loaded; otherwise the board stays.
	/// </summary>
	IEnumerator showRewardButton() {
		yield return new WaitForSeconds(2f);
		if(AdManager.Instance.isAdVungleLoaded()) {
			GameObject.Find("/MainCanvas").transform.Find("Panel_gameover").Find("Panel_board").gameObject.SetActive(false);
			GameObject.Find("/MainCanvas").transform.Find("Panel_gameover").Find("Panel_reward").gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Each add method updates its lifetime total and saves it at once. addScore and addKilled also
	/// add to the round totals that gameOver shows, and addKilled updates no HUD text.
	/// </summary>
	public void addCoin(int val) {
		coinNum += val;
		textCoin.GetComponent<Text>().text = coinNum.ToString();
		PlayerPrefs.SetInt("hurc_prefs_coin", coinNum);
	}

	public void addKilled(int val) {
		killedNum += val;
		roundKilled += val;
		PlayerPrefs.SetInt("hurc_prefs_totalkilled", killedNum);
	}

	public void addScore(int val) {
		scoreNum += val;
		roundScore += val;
		textScore.GetComponent<Text>().text = scoreNum.ToString();
		PlayerPrefs.SetInt("hurc_prefs_score", scoreNum);
	}

	/// <summary>
	/// Every 12 seconds while in a room: a lone player gets robots topped up to MAX_MYROBOT, and
	/// they are removed once when another player is present.
	/// </summary>
	IEnumerator checkHurc() {
		while(1 == 1) {
			yield return new WaitForSeconds(12);

			if( PhotonNetwork.connected==true && PhotonNetwork.room != null ) {

				if(PhotonNetwork.room.PlayerCount == 1) {
					// The count is copied so the loop bound stays fixed while countObjRobot rises;
					// with 2 robots and MAX_MYROBOT 5, three are added.
					int curCountRobot = countObjRobot;
					// The robot tip is shown only when no robots existed before this pass.
					if(curCountRobot == 0) {
						showTips(LocalizationManager.instance.GetLocalizedValue("tips_addrobot_a")+MAX_MYROBOT+LocalizationManager.instance.GetLocalizedValue("tips_addrobot_b"), 5f);
					}
					if(curCountRobot < MAX_MYROBOT) {
						for(int iLoopRobot = 0; iLoopRobot < MAX_MYROBOT - curCountRobot; iLoopRobot ++) {
							Vector3 playerPos = new Vector3( Random.Range( -HalfEarthWidth, HalfEarthWidth), 0.3f, Random.Range( -LimitEarthHeight, LimitEarthHeight ) );
							GameObject robotObj = Instantiate(preHurcRobot, playerPos, Quaternion.identity);
							RobotUpdate robotUpd = robotObj.GetComponent<RobotUpdate>();
							// These robots get wind speeds only up to 180, a sensitivity of 5 to 8
							// and a max speed scale of 0.68.
							robotUpd.setWindSpeed(Random.Range(HurcUpdate.HURC_WINDS_MIN, 180f));
							robotUpd.robotSensitivity = Random.Range(5f, 8f);
							robotUpd.robotMaxSpeedScale = 0.68f;
							countObjRobot ++;
						}
					}

					needClearRobot = true;
				} else {
					if(needClearRobot) {

						showTips(LocalizationManager.instance.GetLocalizedValue("tips_playerjoin"), 5f);

						// Only tagged hurricanes that have a RobotUpdate are destroyed, so player
						// hurricanes sharing the tag remain.
						GameObject[] allHurcs = GameObject.FindGameObjectsWithTag("TAG_HURC");
						for(int h=0; h < allHurcs.Length; h++) {
							if(allHurcs[h] != null && allHurcs[h].GetComponent<RobotUpdate>() != null) {
								Destroy(allHurcs[h]);
							}
						}

						// Reset so that, if the room empties again, the next pass adds a full set.
						countObjRobot = 0;
						needClearRobot = false;
					}
				}
			}
		}
	}

	/// <summary>
	/// Every 10 seconds the master client counts TAG_CLOUD objects in the scene and adds networked
	/// clouds up to MAX_CLOUDS.
	/// </summary>
	IEnumerator checkCloud() {
		while(1 == 1) {
			yield return new WaitForSeconds(10);

			if(PhotonNetwork.isMasterClient) {
				int curCountCloud = GameObject.FindGameObjectsWithTag("TAG_CLOUD").Length;
				if(curCountCloud < MAX_CLOUDS) {
					for(int iLoopCloud = 0; iLoopCloud < MAX_CLOUDS - curCountCloud; iLoopCloud ++) {
						PhotonNetwork.InstantiateSceneObject("pre_cloud_"+Random.Range(1, 6), Vector3.zero, Quaternion.identity, 0, new object[] {Random.Range(0.001f, 0.01f), Random.Range(0f, 360f)});
					}
				}
			}
		}
	}

	/// <summary>
	/// Builds one city around cityPos: 16 to 19 blocks of one shared type (0 or 1) within radius 1
	/// to 2, then 20 to 35 trees within radius 3 with random yaw. Only the blocks are counted.
	/// </summary>
	void makeCity(Vector3 cityPos) {

		int blockType = Random.Range(0, 2);
		float blockRange = Random.Range(1f, 2f);
		int blockCount = Random.Range(16, 20);

		for(int b=0; b < blockCount; b++) {
			// The unit-circle x/y become world x/z offsets, so the city lies flat at cityPos.y.
			Vector2 ppos = Random.insideUnitCircle * blockRange;
			Vector3 n_pos = new Vector3(ppos.x+cityPos.x, cityPos.y, ppos.y+cityPos.z);
			GameObject spawnObj = (GameObject) Instantiate(Resources.Load("pre_city_block"), n_pos, Quaternion.identity);
			spawnObj.GetComponent<CityBlockUpdate>().initBlock(blockType);
			countObjCityBlock ++;
		}

		blockCount = Random.Range(20, 36);
		for(int b=0; b < blockCount; b++) {
			Vector2 ppos = Random.insideUnitCircle * 3f;
			Vector3 n_pos = new Vector3(ppos.x+cityPos.x, cityPos.y, ppos.y+cityPos.z);
			Instantiate(Resources.Load("pre_city_tree"), n_pos, Quaternion.Euler(0, Random.Range(0f, 360f), 0));
		}

	}

	/// <summary>
	/// Every 38 seconds, if fewer blocks exist than half of MAX_CITY * 16 (144 for MAX_CITY 18),
	/// adds MAX_CITY / 3 cities, which is 6 for 18.
	/// </summary>
	IEnumerator checkCity() {
		while(1 == 1) {
			yield return new WaitForSeconds(38);

			if(countObjCityBlock < (MAX_CITY*16/2)) {
				for(int iLoopCity=0, bMAX = MAX_CITY/3; iLoopCity < bMAX; iLoopCity ++) {
					Vector3 cityPos;
					Bounds bss = landBC[ Random.Range(2, landBC.Length) ].bounds;
					Vector3 min = bss.min;
					min.x = min.x - earth.transform.position.x;
					Vector3 max = bss.max;
					max.x = max.x - earth.transform.position.x;

					cityPos = new Vector3( Random.Range( min.x, max.x), 0f, Random.Range( min.z, max.z) );
					makeCity(cityPos);
				}
			}

		}
	}

	/// <summary>
	/// Every 8 seconds the master client tops coins up to MAX_COIN using countObjCoin, not a scene
	/// search; other clients only wait.
	/// </summary>
	IEnumerator checkCoin() {
		while(1 == 1) {
			yield return new WaitForSeconds(8);

			if(PhotonNetwork.isMasterClient) {
				int curCountCoin = countObjCoin;
				if(curCountCoin < MAX_COIN) {
					for(int iLoopCoin = 0; iLoopCoin < MAX_COIN - curCountCoin; iLoopCoin ++) {
						Vector3 playerPos = new Vector3( Random.Range( -HalfEarthWidth, HalfEarthWidth ), 0.3f, Random.Range( -LimitEarthHeight, LimitEarthHeight ) );
						PhotonNetwork.InstantiateSceneObject("pre_coin", playerPos, Quaternion.Euler(-90f, 0f, 0f), 0, null);
					}
				}
			}
		}
	}

	/// <summary>
	/// Runs on every client: every 20 seconds it adds MAX_DROP - countObjDrop drops at the origin.
	/// </summary>
	IEnumerator checkDrop() {
		while(1 == 1) {
			yield return new WaitForSeconds(20);

			int curCount = countObjDrop;
			if(curCount < MAX_DROP) {
				for(int iLoopDrop = 0; iLoopDrop < MAX_DROP - curCount; iLoopDrop ++){
					Instantiate(preDrop, Vector3.zero, Quaternion.identity);
					countObjDrop ++;
				}
			}
		}
	}

	/// <summary>
	/// The same top-up every 22 seconds for local clouds, picking prefab 1 to 5, since Range(1, 6)
	/// excludes 6.
	/// </summary>
	IEnumerator checkMyclouds() {
		while(1 == 1) {
			yield return new WaitForSeconds(22);

			int curCount = countObjMycloud;
			if(curCount < MAX_MYCLOUDS){
				for(int iLoopMycloud = 0; iLoopMycloud < MAX_MYCLOUDS - curCount; iLoopMycloud ++) {
					Instantiate( Resources.Load("pre_mycloud_"+Random.Range(1, 6)), Vector3.zero, Quaternion.identity);
					countObjMycloud ++;
				}
			}

		}
	}

	/// <summary>
	/// Every 12 seconds on the master client, using the same land rejection as Start, so a pass may
	/// add fewer objects than the shortfall.
	/// </summary>
	IEnumerator checkStuff() {
		while(1 == 1) {
			yield return new WaitForSeconds(12);

			if(PhotonNetwork.isMasterClient) {
				int curCountStuff = countObjStuff;
				if(curCountStuff < MAX_STUFF_SEA) {
					for(int iLoopStuff = 0; iLoopStuff < MAX_STUFF_SEA - curCountStuff; iLoopStuff ++) {
						Vector3 playerPos = new Vector3( Random.Range( -HalfEarthWidth, HalfEarthWidth), 0.1f, Random.Range( -LimitEarthHeight, LimitEarthHeight ) );

						bool validraw = true;
						for(int l=0; l < landBC.Length; l ++) {
							Bounds bs = landBC[l].bounds;
							Vector3 c_pos = bs.center;
							c_pos.x = c_pos.x - earth.transform.position.x;
							bs.center = c_pos;
							if(bs.Contains(playerPos)) {
								validraw = false;
								break;
							}
						}

						if(validraw) {
							PhotonNetwork.InstantiateSceneObject("pre_stuff", playerPos, Quaternion.identity, 0, new object[] {Random.Range(100, 112), Random.Range(0.2f, 0.6f)});
						}
					}
				}
			}
		}
	}

	public void sortHurcList() {
		hurcList.Sort(new hurcComparerClass());
	}

	/// <summary>
	/// Returns mineHurc's 1-based place after sorting by wind speed, highest first; gives 0 when
	/// mineHurc is null or not in hurcList, since IndexOf returns -1.
	/// </summary>
	public int getMineRank() {
		sortHurcList();
		if(mineHurc != null) {
			return hurcList.IndexOf(mineHurc)+1;
		} else {
			return 0;
		}
	}

	/// <summary>
	/// Orders hurricanes by descending windSpeed, and a null entry compares equal to anything.
	/// </summary>
	public class hurcComparerClass : IComparer {
		int IComparer.Compare(System.Object a, System.Object b) {
			if(a == null || b == null) {
				return 0;
			} else {
				HurcUpdate hurc1 = ((GameObject)a).GetComponent<HurcUpdate>();
				HurcUpdate hurc2 = ((GameObject)b).GetComponent<HurcUpdate>();

				if(hurc1.windSpeed > hurc2.windSpeed) {
					return -1;
				} else if(hurc1.windSpeed < hurc2.windSpeed) {
					return 1;
				} else {
					return 0;
				}
			}
		}
	}

    /// <summary>
    /// Unless a reconnect is pending, losing the connection returns to the title scene.
    /// </summary>
    public override void OnDisconnectedFromPhoton() {

		if(needReConnect == true) {
		} else {
	        SceneManager.LoadScene("game_title");
		}
    }

	public override void OnLeftRoom() {
    }

	/// <summary>
	/// Does nothing unless needReConnect is true. It may switch to offline, sets the nickname and a
	/// myColor property, then either loads game_main directly or connects and continues in
	/// OnConnectedToMaster.
	/// </summary>
	public void reConnect() {

		if(needReConnect != true) {
			return;
		}

		if(MenuNet.GameMode == 2 || Application.internetReachability == NetworkReachability.NotReachable) {
			PhotonNetwork.offlineMode = true;
		}

		// When MenuNet.isCIG is set, play also goes offline if AdManager.Instance.isBLD is false
		// or more than 256 coins are saved.
		if(MenuNet.isCIG) {
			if(AdManager.Instance.isBLD == false || PlayerPrefs.GetInt("hurc_prefs_coin", 0) > 256) {
				PhotonNetwork.offlineMode = true;
			}
		}

		PhotonNetwork.player.NickName = PlayerPrefs.GetString("hurc_myname", "Player" );
		ExitGames.Client.Photon.Hashtable props = new ExitGames.Client.Photon.Hashtable();
		// Stores a random float from 0 to 359 as the player's myColor property.
		props.Add("myColor", Random.Range(0f, 359f) );
		PhotonNetwork.player.SetCustomProperties(props);

		// Debug builds connect to the EU region, and other builds use the project's connection
		// settings.
		if(PhotonNetwork.offlineMode)
			PhotonNetwork.LoadLevel("game_main");
		else
			if(Debug.isDebugBuild)
				PhotonNetwork.ConnectToRegion(CloudRegionCode.eu, MenuNet.OnlineVersion);
			else
				PhotonNetwork.ConnectUsingSettings(MenuNet.OnlineVersion);

	}

	public override void OnLeftLobby() {
	}

	/// <summary>
	/// Loading game_main after the join restarts this scene, and its spawning, inside the new room.
	/// </summary>
	public override void OnJoinedRoom() {
		if(needReConnect == true && PhotonNetwork.room.PlayerCount >= 1) {
			PhotonNetwork.LoadLevel("game_main");
		}
	}

	/// <summary>
	/// Mode 3 joins or creates the room named in hurc_partyroom; other modes join any room, and a
	/// failed random join falls through to OnPhotonRandomJoinFailed.
	/// </summary>
	public override void OnConnectedToMaster(){

		if(needReConnect == true) {
			if(MenuNet.GameMode == 3) {
				PhotonNetwork.JoinOrCreateRoom(
					PlayerPrefs.GetString("hurc_partyroom", string.Empty),
					new RoomOptions() { MaxPlayers = MenuNet.MaxPlayersParty, IsOpen = true,
						CustomRoomProperties = new ExitGames.Client.Photon.Hashtable() {
							{ "gtype", 1 }, { "WindyDirection", new Vector3( Random.Range(-1f, 1f), 0f, Random.Range(-1f, 1f) ) }
						}
					}, null);

			} else {
                PhotonNetwork.JoinRandomRoom(null, MenuNet.MaxPlayers);
			}
		}

	}

	public override void OnPhotonRandomJoinFailed (object[] codeAndMsg) {
		// The new room carries gtype 1 and a random WindyDirection, which Awake reads on every
		// client that joins.
		PhotonNetwork.CreateRoom(null, new RoomOptions() { MaxPlayers = MenuNet.MaxPlayers, IsOpen = true,
			CustomRoomProperties = new ExitGames.Client.Photon.Hashtable() {
				{ "gtype", 1 }, { "WindyDirection", new Vector3( Random.Range(-1f, 1f), 0f, Random.Range(-1f, 1f) ) }
			}
		}, null);
	}

	/// <summary>
	/// A failed connection falls back to offline play, and reConnect then loads game_main only if
	/// needReConnect is still true.
	/// </summary>
	public override void OnFailedToConnectToPhoton(DisconnectCause cause) {
		PhotonNetwork.offlineMode = true;
		reConnect();
	}

}
