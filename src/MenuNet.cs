/*
 * Runs the main menu's startup and Photon matchmaking. Start restores saved settings (language,
 * player and room names, sound and control icons, game mode), grants a one-time coin bonus, and
 * fetches a remote key/value config into the static configDict when it is empty. Connect, reached
 * from MenuButtonClick.startGame, chooses offline or online play; Photon callbacks then join a
 * named room for party mode or a random room, creating one when none is free, and OnJoinedRoom
 * loads the game scene. Static fields keep the mode, player id, config and sprites across scene
 * loads.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// One key/value pair, filled by JsonUtility from the items array of the fetched config.
/// </summary>
[Serializable]
public class ConfigItem
{
    public string key;
    public string value;
}

/// <summary>
/// Root object for JsonUtility, which expects a top-level items array of key/value objects.
/// </summary>
[Serializable]
public class ConfigData
{
    public ConfigItem[] items;
}

public class MenuNet : Photon.PunBehaviour
{
    /// <summary>
    /// Passed as the game version to both online connect calls; Photon only matches clients that
    /// use the same version string.
    /// </summary>
    public static string OnlineVersion = "HV108";
    public static byte MaxPlayers = 16;
	public static byte MaxPlayersParty = 32;
    /// <summary>
    /// 1 online, 2 survival, 3 party, as set by MenuButtonClick.switchGameMode.
    /// </summary>
    public static int GameMode = 1;
    public bool isConnecting;
	public static int playerID;

	public static Sprite[] menuTextures;

	private Image uiSound; 
	private Image uiControl;

    /// <summary>
    /// Set only for Simplified Chinese or generic Chinese system languages; Connect may then force
    /// offline play.
    /// </summary>
    public static bool isCIG;
    public static Dictionary<string, string> configDict;

    void Awake()
    {
        Application.targetFrameRate = 60;
        PhotonNetwork.logLevel  = PhotonLogLevel.ErrorsOnly;
        PhotonNetwork.autoJoinLobby = false;
        PhotonNetwork.automaticallySyncScene = true;
        PhotonNetwork.autoCleanUpPlayerObjects = true;
        // Reseeds Unity's random generator with a value drawn from that same generator.
        UnityEngine.Random.InitState(UnityEngine.Random.Range(1, 999999));

        MenuButtonClick.loadGooglePlay();
    }

    void Start()
    {
        isConnecting = false;

        PhotonNetwork.offlineMode = false;

        AdManager.Instance.hideAdBanner();

        // Debug builds always load English; otherwise the system language picks the file, with
        // English as the fallback.
        if (Debug.isDebugBuild)
        {
            LocalizationManager.instance.LoadLocalizedText("English.json");
        }
        else if (Application.systemLanguage == SystemLanguage.ChineseTraditional)
        {
            LocalizationManager.instance.LoadLocalizedText("ChineseTraditional.json");
        }
        else if (Application.systemLanguage == SystemLanguage.ChineseSimplified ||
                Application.systemLanguage == SystemLanguage.Chinese)
        {
            LocalizationManager.instance.LoadLocalizedText("ChineseSimplified.json");
            isCIG = true;
        }
        else if (Application.systemLanguage == SystemLanguage.Japanese)
        {
            LocalizationManager.instance.LoadLocalizedText("Japanese.json");
        }
        else
        {
            LocalizationManager.instance.LoadLocalizedText("English.json");
        }

        // Loaded once into a static array; switchAudio and switchControl index into it, so it must
        // be loaded before they run.
        if (menuTextures == null )
            menuTextures = Resources.LoadAll<Sprite>("uitext");

		uiSound = GameObject.Find("/menu_canvas").transform.Find ("Button_sound").GetComponent<Image>();
		uiControl = GameObject.Find("/menu_canvas").transform.Find ("Button_config").GetComponent<Image>();

        String tmpStr = PlayerPrefs.GetString("hurc_myname", string.Empty);
        if (tmpStr.Length > 0)
        {
            GameObject.Find("/menu_canvas/Button_player/Text_name").GetComponent<Text>().text = tmpStr;
        }
        else
        {
            // With no saved name, one is built from a random HurcNameSet entry, "_" and a number
            // from 1 to 9998 (the int upper bound of Random.Range is exclusive), then saved so it
            // persists.
            String pName = HurcNameSet.NAMES[UnityEngine.Random.Range(0, HurcNameSet.NAMES.Length)] + "_" + UnityEngine.Random.Range(1, 9999);
            GameObject.Find("/menu_canvas/Button_player/Text_name").GetComponent<Text>().text = pName;
            PlayerPrefs.SetString("hurc_myname", pName);
        }

		tmpStr = PlayerPrefs.GetString("hurc_partyroom", string.Empty);
		if (tmpStr.Length > 0)
		{
			GameObject.Find("/menu_canvas").transform.Find("Panel_mode/Button_room").GetComponentInChildren<Text>().text = tmpStr;
		}
		else
		{
			// A missing party room name is generated the same way, "room" plus 1 to 9998.
			String roomName = "room" + UnityEngine.Random.Range(1, 9999);
			GameObject.Find("/menu_canvas").transform.Find("Panel_mode/Button_room").GetComponentInChildren<Text>().text = roomName;
			PlayerPrefs.SetString("hurc_partyroom", roomName);
		}

        GameObject.Find("/menu_canvas").transform.Find("text_region").GetComponent<Text>().text = "ver " + Application.version + " " + PlayerPrefs.GetString("PUNCloudBestRegion", string.Empty);

        // Applies the saved mute, control and mode to the UI; sound false keeps restoring the mode
        // from playing the tap sound.
        switchAudio();
        switchControl();
		GameObject.Find("/menu_canvas").GetComponent<MenuButtonClick>().switchGameMode(GameMode, false);
        
        // The flag defaults to 1, so the first run adds 50 coins, then sets it to 0 so the bonus
        // is granted only once.
        if (Convert.ToBoolean(PlayerPrefs.GetInt("hurc_prefs_huodejb", 1)))
        {
            PlayerPrefs.SetInt("hurc_prefs_coin", PlayerPrefs.GetInt("hurc_prefs_coin", 0) + 50);
            PlayerPrefs.SetInt("hurc_prefs_huodejb", 0);

            AudioFX.Instance.gotCoinB();
        }

        GameObject.Find("/menu_canvas").transform.Find("Button_exit").gameObject.SetActive(true);

        // The dictionary is created before the request, so it is non-null while the download runs;
        // if the request fails it stays empty, and the next Start fetches again.
        if (configDict == null || (configDict != null && configDict.Count <= 0) )
        {
            configDict = new Dictionary<string, string>();
            WWW req = new WWW("http://www.game-config.example/Hurricane/cfg.json");
            StartCoroutine(WaitForRequest(req));
        }

		GameObject.Find("/menu_canvas").transform.Find("Panel_mode/Button_online").GetComponentInChildren<Text>().text = LocalizationManager.instance.GetLocalizedValue("online_mode");
        GameObject.Find("/menu_canvas").transform.Find("Panel_mode/Button_survival").GetComponentInChildren<Text>().text = LocalizationManager.instance.GetLocalizedValue("survival_mode");
        GameObject.Find("/menu_canvas").transform.Find("Panel_mode/Button_party").GetComponentInChildren<Text>().text = LocalizationManager.instance.GetLocalizedValue("party_mode");
    }

    void Update()
    {
        
    }

    IEnumerator WaitForRequest(WWW www)
    {
        yield return www;
        if (www.error == null)
        {
            string jsonString = www.data;
            ConfigData jsonObject = JsonUtility.FromJson<ConfigData>(jsonString);
            for (int i = 0; i < jsonObject.items.Length; i++)
            {
                // Dictionary.Add throws on a duplicate key, which ends the coroutine and leaves
                // the later items unadded.
                configDict.Add(jsonObject.items[i].key, jsonObject.items[i].value);
            }
        }
        else
        {
            Debug.Log("WWW Error: " + www.error);
        }

    }

    public void switchAudio() 
    {
        // Applies the mute flag to AudioFX and sets the sound button to sprite 15 or 16 of
        // menuTextures.
        Sprite uiMute = menuTextures[15];
        Sprite uiNotMute = menuTextures[16];

        if (PlayerPrefs.GetInt("hurc_prefs_mute", 0) == 1) 
        {
			AudioFX.Instance.mute(true);
			uiSound.sprite = uiNotMute;
        }
        else
        {
			AudioFX.Instance.mute(false);
			uiSound.sprite = uiMute;
        }
    }

    public void switchControl() 
    {
        Sprite uiJoystick = menuTextures[23];
        Sprite uiAuto = menuTextures[22];
        // Only the icon changes here: flag 1 shows sprite 23, otherwise sprite 22.
        if(PlayerPrefs.GetInt("hurc_prefs_autocontrol", 0) == 1) 
        {
            uiControl.sprite = uiJoystick;
        }
        else
        {
            uiControl.sprite = uiAuto;
        }
    }

    public void Connect ()
	{   
        // Survival mode or no network reachability forces offline play.
        if (GameMode == 2 || Application.internetReachability == NetworkReachability.NotReachable)
        {
            PhotonNetwork.offlineMode = true;
        }

        // With isCIG set, play is also forced offline when AdManager.Instance.isBLD is false or
        // the stored coins exceed 256; for example, 300 coins means offline.
        if (isCIG)
        {
            if (!AdManager.Instance.isBLD || PlayerPrefs.GetInt("hurc_prefs_coin", 0) > 256)
            {
                PhotonNetwork.offlineMode = true;
            }
        }

        // Set before connecting so that OnConnectedToMaster acts only on connections the menu
        // asked for.
        isConnecting = true;

        GameObject.Find("/menu_canvas").transform.Find("Panel_mode").gameObject.SetActive(false);
        GameObject.Find("/menu_canvas").transform.Find("text_loading").gameObject.SetActive(true);
        GameObject.Find("/menu_canvas").transform.Find("text_loading").GetComponent<Text>().text = LocalizationManager.instance.GetLocalizedValue("connecting");

        PhotonNetwork.player.NickName = PlayerPrefs.GetString("hurc_myname", "Player");

        ExitGames.Client.Photon.Hashtable setPlayerCustomProperties = new ExitGames.Client.Photon.Hashtable();
        // A random float from 0 to 359, stored as the "myColor" player property.
        setPlayerCustomProperties.Add("myColor", UnityEngine.Random.Range(0f, 359f));
        PhotonNetwork.player.SetCustomProperties(setPlayerCustomProperties);

        // Offline mode needs no server, so a random room is joined at once (PUN creates a local
        // room). Debug builds connect to the EU region; release builds use the project's Photon
        // settings.
        if (PhotonNetwork.offlineMode)
        {
            PhotonNetwork.JoinRandomRoom();
        }
        else if (Debug.isDebugBuild)
        {
            PhotonNetwork.ConnectToRegion(CloudRegionCode.eu, OnlineVersion);
        }
        else
        {
            PhotonNetwork.ConnectUsingSettings(OnlineVersion);
        }
        
    }

    public override void OnConnectedToMaster()
    {
        // For party mode, joins or creates the room named by the saved party room name, using the
        // party cap and room properties gtype 1 and a random WindyDirection in the XZ plane. Other
        // modes join any random room capped at MaxPlayers, falling through to
        // OnPhotonRandomJoinFailed when none is free.
        if (isConnecting)
        {
			if (GameMode == 3)
			{
				RoomOptions options = new RoomOptions();
				options.CustomRoomProperties = new ExitGames.Client.Photon.Hashtable() { 
					{"gtype", 1}, {"WindyDirection", new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f), 0, UnityEngine.Random.Range(-1.0f, 1.0f))} 
				};
				options.MaxPlayers = MaxPlayersParty; 
				options.IsOpen = true;
				
				PhotonNetwork.JoinOrCreateRoom(PlayerPrefs.GetString("hurc_partyroom", string.Empty), options, null);
			}
			else
			{
				PhotonNetwork.JoinRandomRoom(null, MaxPlayers);
			}
        }
    }

    public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        
		if (GameMode == 3)
		{
		}
    }

    public override void OnPhotonRandomJoinFailed(object[] codeAndMsg)
    {
        // No random room was available, so a room is created with the same properties and a null
        // name, which lets the Photon server assign one.
        RoomOptions options = new RoomOptions();
        options.CustomRoomProperties = new ExitGames.Client.Photon.Hashtable() { 
            {"gtype", 1}, {"WindyDirection", new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f), 0, UnityEngine.Random.Range(-1.0f, 1.0f))} 
        };
        options.MaxPlayers = MaxPlayers; 
        options.IsOpen = true;        

        PhotonNetwork.CreateRoom(null, options, null);
    }

    private IEnumerator waitPlayers()
	{
		while (true)
		{
			// The local player already counts toward PlayerCount, so the first check after 1.8
			// seconds passes and the game scene loads.
			yield return new WaitForSeconds(1.8f);

			if (PhotonNetwork.room.PlayerCount >= 1)
			{
				PhotonNetwork.LoadLevel("game_main");
			}
		}
    }

    public override void OnJoinedRoom()
    {        
		// Static, so it stays readable after the scene changes.
		playerID = PhotonNetwork.player.ID;
        GameObject.Find("/menu_canvas").transform.Find("text_loading").GetComponent<Text>().text = LocalizationManager.instance.GetLocalizedValue("newjoin_a") + PhotonNetwork.player.NickName + LocalizationManager.instance.GetLocalizedValue("newjoin_b");

		StartCoroutine (waitPlayers () );
    }

    public override void OnPhotonPlayerConnected(PhotonPlayer other)
    {
        
    }

    public override void OnPhotonPlayerDisconnected(PhotonPlayer other)
    {
        
    }

    public override void OnLeftRoom()
    {
        
    }

    public override void OnDisconnectedFromPhoton()
    {
        // Clearing the flag lets startGame call Connect again.
        isConnecting = false;
    }

    public override void OnFailedToConnectToPhoton(DisconnectCause cause)
    {        
        // After showing the cause, it retries in offline mode, so a failed online connection still
        // leads into a local game.
        GameObject.Find("/menu_canvas").transform.Find("text_loading").GetComponent<Text>().text = "Connect failed: " + cause.ToString();

        isConnecting = false;
        PhotonNetwork.offlineMode = true;
        Connect();
    }
}
