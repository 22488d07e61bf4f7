/*
 * Handles the main menu's button callbacks and the on-screen keyboard used to edit the player name
 * and the party room name. Text entry spans several frames: enterPlayerName or enterRoomName opens
 * the keyboard and records the target field in keyboardType, and Update polls the keyboard until
 * it is done or cancelled, then writes the result to the label and PlayerPrefs. The mute and
 * control toggles flip a PlayerPrefs flag, then ask the MenuNet on the main camera to apply it.
 * Sharing is a chain of coroutines guarded by shareButtonRuning: delete the old screenshot, wait,
 * capture, poll for the file, then share.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.IO;
using System.Runtime.InteropServices;

using System.Collections;

public class MenuButtonClick : MonoBehaviour
{
    [DllImport("__Internal")]
    private static extern void _noadsButtonClick();

    [DllImport("__Internal")]
    private static extern void _rateButtonClick();

    [DllImport("__Internal")]
    private static extern void _rankButtonClick(string category);

    [DllImport("__Internal")]
    private static extern void _shareButtonClick();

    [DllImport("__Internal")]
    private static extern void _reportHighScore(int score, string category);

    /// <summary>
    /// Shared by both keyboard modes: it is the starting text for TouchScreenKeyboard.Open and is
    /// overwritten with the typed text every frame while a keyboard is open.
    /// </summary>
    private string inputText = string.Empty;
    /// <summary>
    /// Non-null only during a keyboard session; Update sets it back to null on done or cancel,
    /// which stops the polling.
    /// </summary>
    private TouchScreenKeyboard touchScreenKeyboard;

    /// <summary>
    /// Set by shareButtonClick and cleared only at the end of gotScreenshot, so taps are ignored
    /// until the capture-and-share chain finishes.
    /// </summary>
    private bool shareButtonRuning;

    /// <summary>
    /// 0 sends the keyboard result to the player name, 1 to the party room name; it is set just
    /// before the keyboard opens.
    /// </summary>
    private int keyboardType;

    void Start()
    {
        
    }

    void Update()
    {
        if (touchScreenKeyboard != null)
        {   
            inputText = touchScreenKeyboard.text;

            if (touchScreenKeyboard.done)
            {
                // An empty confirmed entry leaves the stored value unchanged.
                if (inputText.Length > 0)
                {
                    if (keyboardType == 0)
                    {
                        // Names are capped at 16 characters; for example, a 20-character entry
                        // keeps only its first 16 before it is shown and saved.
                        if (inputText.Length > 16) inputText = inputText.Substring(0, 16);
                        GameObject.Find("/menu_canvas/Button_player/Text_name").GetComponent<Text>().text = inputText;
                        PlayerPrefs.SetString("hurc_myname", inputText);
                    }
					else if (keyboardType == 1)
					{
						if (inputText.Length > 16) inputText = inputText.Substring(0, 16);
						GameObject.Find("/menu_canvas").transform.Find("Panel_mode/Button_room").GetComponentInChildren<Text>().text = inputText;
						PlayerPrefs.SetString("hurc_partyroom", inputText);
					}
                }
                // Dropping the reference ends the session, so later Updates do nothing until a
                // keyboard is opened again.
                touchScreenKeyboard = null;
            }
            else if (touchScreenKeyboard.wasCanceled) {
                touchScreenKeyboard = null;
            }
        }
    }

    public void startGame()
    {
        AudioFX.Instance.buttonTap();

        // isConnecting blocks a second Connect while one is in progress; MenuNet clears it on
        // disconnect or on a failed connection.
        if (!Camera.main.GetComponent<MenuNet>().isConnecting)
        {
            GameObject.Find("/menu_canvas").transform.Find("Button_play").gameObject.SetActive(false);
            GameObject.Find("/menu_canvas").transform.Find("Image_loading").gameObject.SetActive(true);

            Camera.main.GetComponent<MenuNet>().Connect ();
        }
    }

    public void enterPlayerName() 
    {
        keyboardType = 0;
        // Opens with the current inputText, which is whatever was last typed into either field,
        // not necessarily this field's saved value.
        touchScreenKeyboard = TouchScreenKeyboard.Open(inputText, TouchScreenKeyboardType.Default);
    }

	public void enterRoomName() 
	{
		keyboardType = 1;
		touchScreenKeyboard = TouchScreenKeyboard.Open(inputText, TouchScreenKeyboardType.Default);
	}

    public void audioMute() 
    {
        MenuNet menuNet = Camera.main.GetComponent<MenuNet>();
        // Flips the mute flag between 0 and 1, then lets MenuNet.switchAudio apply it; the tap
        // sound plays only when unmuting, after audio is switched back on.
        if (PlayerPrefs.GetInt("hurc_prefs_mute", 0) == 1) 
        {
            PlayerPrefs.SetInt("hurc_prefs_mute", 0);
            menuNet.switchAudio();
            AudioFX.Instance.buttonTap();
        }
        else
        {
            PlayerPrefs.SetInt("hurc_prefs_mute", 1);
            menuNet.switchAudio();
        }
    }

    public void switchControl() 
    {
        AudioFX.Instance.buttonTap();
        MenuNet menuNet = Camera.main.GetComponent<MenuNet>();
        // Both branches call MenuNet.switchControl after the flag is written, because it reads the
        // new value to pick the icon.
        if(PlayerPrefs.GetInt("hurc_prefs_autocontrol", 0) == 1) 
        {
            PlayerPrefs.SetInt("hurc_prefs_autocontrol", 0);
            menuNet.switchControl();
        }
        else
        {
            PlayerPrefs.SetInt("hurc_prefs_autocontrol", 1);
            menuNet.switchControl();
        }
    }

    public void buttonGameMode(int mode) 
    {
        switchGameMode (mode, true);
    }

	/// <summary>
	/// Stores the mode in the static MenuNet.GameMode, which Connect and OnConnectedToMaster read
	/// later, then repaints the mode buttons. MenuNet.Start calls this with sound false to restore
	/// the saved mode silently.
	/// </summary>
	public void switchGameMode(int mode, bool sound = true) 
	{
        if (sound) AudioFX.Instance.buttonTap();

        MenuNet.GameMode = mode;
		Button button_online = GameObject.Find("/menu_canvas").transform.Find("Panel_mode/Button_online").GetComponent<Button> ();
		Button button_survival = GameObject.Find("/menu_canvas").transform.Find("Panel_mode/Button_survival").GetComponent<Button> ();
		Button button_party = GameObject.Find("/menu_canvas").transform.Find("Panel_mode/Button_party").GetComponent<Button> ();

        ColorBlock cb = button_online.colors;
        // Button_online's color block is the template for all three buttons: each gets its
        // disabled color as the normal color, and only the selected one is then given the
        // highlighted color.
        cb.normalColor = cb.disabledColor;

		button_online.colors = cb;
        button_survival.colors = cb;
        button_party.colors = cb;

		GameObject.Find("/menu_canvas").transform.Find("Panel_mode/Button_room").gameObject.SetActive (false);

        cb.normalColor = cb.highlightedColor;

		// 1, 2 and 3 highlight the online, survival and party buttons; any other value leaves all
		// three dimmed and the room button hidden.
		if (mode == 1)
		{
			button_online.colors = cb;
		}
		else if (mode == 2)
		{
			button_survival.colors = cb;
		}
		else if (mode == 3)
		{
			button_party.colors = cb;
			GameObject.Find("/menu_canvas").transform.Find ("Panel_mode/Button_room").gameObject.SetActive (true);
		}
	}

    public void noadsButtonClick()
    {
        AudioFX.Instance.buttonTap();
    }

    public void rateButtonClick()
    {
        Application.OpenURL("market://details?id=com.pelvolia.Hurricane");
    }

    public void rankButtonClick()
    {
        AudioFX.Instance.buttonTap();

      rankShow(string.Empty);
    }

    /// <summary>
    /// An empty category opens the Social API's default leaderboard UI; otherwise the Play Games
    /// leaderboard with that id is shown. The category must not be null, since its Length is read.
    /// </summary>
    public static void rankShow(string category)
    {
      if (category.Length <= 0) 
      {
        Social.ShowLeaderboardUI();
      }
      else 
      {
        GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI(category);
      }
    }

    /// <summary>
    /// Skipped in the macOS editor; otherwise it activates Play Games as the Social platform and
    /// starts sign-in, ignoring the result. MenuNet.Awake calls it.
    /// </summary>
    public static void loadGooglePlay()
    {
        if (Application.platform != RuntimePlatform.OSXEditor) {
          GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = false;
          GooglePlayGames.PlayGamesPlatform.Activate();
          Social.localUser.Authenticate((bool success) => {
          });
      }
    }

    public static void reportScores(float roundWinds)
    {
        reportHighScore(PlayerPrefs.GetInt("hurc_prefs_score", 0), GPGSIds.leaderboard_high_score);
        reportHighScore(PlayerPrefs.GetInt("hurc_prefs_totalkilled", 0), GPGSIds.leaderboard_total_kills);
        // The float is truncated toward zero, so 37.9 is reported as 37.
        reportHighScore((int)roundWinds, GPGSIds.leaderboard_max_wind_speed);
    }

    public static void reportHighScore(int score, string category)
    {
        if (Application.platform != RuntimePlatform.OSXEditor) {
            Social.ReportScore(score, category, (bool success) => {
          });
        }
    }

    public void shareButtonClick()
    {
        if (shareButtonRuning) return;
        shareButtonRuning = true;

        AudioFX.Instance.buttonTap();

        // The old file is removed so that the existence check in gotScreenshot succeeds only once
        // the new capture has been written.
        if (File.Exists(Application.persistentDataPath+"/Screenshot.png"))
        {
            File.Delete(Application.persistentDataPath+"/Screenshot.png");
        }

        StartCoroutine(captureScreenshot());
    }

    /// <summary>
    /// Uses Time.realtimeSinceStartup instead of scaled game time, so the delay still passes when
    /// Time.timeScale is 0; it checks once per frame.
    /// </summary>
    IEnumerator WaitForRealSeconds(float delay)
    {
        float start = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup < start + delay)
        {
            yield return null;
        }
    }

    private IEnumerator captureScreenshot()
    {
        yield return StartCoroutine(WaitForRealSeconds(1));
        Application.CaptureScreenshot("Screenshot.png");
        StartCoroutine(gotScreenshot());
    }

    private IEnumerator gotScreenshot()
    {
        // Polls up to 10 times at 0.2 real seconds, about 2 seconds in all; if the file never
        // appears nothing is shared, but the guard flag is still cleared.
        for (int i = 0; i < 10 ; i++)
        {
            yield return StartCoroutine(WaitForRealSeconds(0.2f));
            if (File.Exists(Application.persistentDataPath+"/Screenshot.png") )
            {
                shareAction();
                break;
            }
        }
        shareButtonRuning = false;
    }

    public void shareAction()
    {
        if (Application.platform != RuntimePlatform.OSXEditor) {
          NativeShare.Share(
              System.IO.Path.Combine(Application.persistentDataPath, "Screenshot.png"),
              "Hurricane.io",
              "Hurricane.io - Grow into a monster storm! Get it free from iOS https://goo.gl/vSRm7j or Android https://goo.gl/xm2Djn",
              true,
              "Hurricane.io.share");
        }
    }

    public int getSDKLevel()
    {
        // Parses the three characters after the first '-' in the OS description; with no '-',
        // IndexOf returns -1, so the first three characters are read.
        return int.Parse(SystemInfo.operatingSystem.Substring(SystemInfo.operatingSystem.IndexOf("-") + 1, 3));
    }


    static Action<bool> sn;
    static Action<bool> so;

    public void quit()
    {
        Application.Quit();
    }
}
