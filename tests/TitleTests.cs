// The title scene's jobs, through the Player's scene: texts, names, settings, modes and buttons.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TitleTests
{
    /// <summary>
    /// The normal colour of a mode button, used to tell the highlighted mode from the others.
    /// </summary>
    static Color ButtonColor(string mode) =>
        GameObject.Find("/menu_canvas/Panel_mode/Button_" + mode).GetComponent<Button>().colors.normalColor;

    /// <summary>Opens the keyboard with the button, types the text and presses done.</summary>
    static void Type(string button, string text)
    {
        // The click opens the keyboard; setting its text and done and running one frame stands for
        // typing and confirming.
        Game.Click(button);
        TouchScreenKeyboard.current.text = text;
        TouchScreenKeyboard.current.done = true;
        Game.Step();
    }

    [Fact]
    public void TitleOpensWithNameRoomRegionAndFirstLaunchCoins()
    {
        Game.Start();
        string name = Game.Text("/menu_canvas/Button_player/Text_name");
        // A fresh install makes a name of letters, underscore and digits, saves it, and picks a
        // party room of "room" plus digits.
        Assert.Matches("^[A-Za-z]+_[0-9]+$", name);
        Assert.Equal(name, PlayerPrefs.GetString("hurc_myname"));
        Assert.Matches("^room[0-9]+$", PlayerPrefs.GetString("hurc_partyroom"));
        Assert.Equal("Online", Game.Text("/menu_canvas/Panel_mode/Button_online"));
        Assert.StartsWith("ver 1.0", Game.Text("/menu_canvas/text_region"));
        // The first launch grants 50 coins; sprite 15 on the sound button is the unmuted state, as
        // SoundAndControlSwitchesAreSaved shows.
        Assert.Equal(50, PlayerPrefs.GetInt("hurc_prefs_coin"));
        Assert.True(Game.Logged("[sign-in] signed in"));
        Assert.Same(MenuNet.menuTextures[15], GameObject.Find("/menu_canvas/Button_sound").GetComponent<Image>().sprite);

        // A second launch keeps the name and grants no more coins.
        string data = Application.persistentDataPath;
        // Restarting on the same data folder is a second launch: same name, and coins still 50,
        // not 100.
        Game.Start(data: data);
        Assert.Equal(name, Game.Text("/menu_canvas/Button_player/Text_name"));
        Assert.Equal(50, PlayerPrefs.GetInt("hurc_prefs_coin"));
    }

    [Theory]
    [InlineData("ja_JP.UTF-8", "オンライン")]
    [InlineData("zh_TW.UTF-8", "線上")]
    [InlineData("zh_CN.UTF-8", "在线")]
    [InlineData("fr_FR.UTF-8", "Online")]
    public void TitleSpeaksTheSystemLanguage(string locale, string online)
    {
        Game.Start(locale);
        // French falls back to English; isCIG is set only for zh_CN.
        Assert.Equal(online, Game.Text("/menu_canvas/Panel_mode/Button_online"));
        Assert.Equal(locale.StartsWith("zh_CN"), MenuNet.isCIG);
    }

    [Fact]
    public void DevelopmentBuildsUseEnglish()
    {
        // A development build shows English even with a Japanese locale.
        Game.Start("ja_JP.UTF-8", debug: true);
        Assert.Equal("Online", Game.Text("/menu_canvas/Panel_mode/Button_online"));
    }

    [Fact]
    public void LanguageFilesHoldEveryKeyTheScriptsRead()
    {
        // Every literal key passed to GetLocalizedValue in the .cs files under src, four folders
        // above the test output, is collected; the expected count of 34 fails as soon as a key is
        // added or removed.
        string[] keys = Directory.GetFiles(Path.Combine(System.AppContext.BaseDirectory, "..", "..", "..", "..", "src"), "*.cs", SearchOption.AllDirectories)
            .SelectMany(f => System.Text.RegularExpressions.Regex.Matches(File.ReadAllText(f), "GetLocalizedValue\\(\"([a-z_0-9]+)\"\\)").Select(m => m.Groups[1].Value))
            .Distinct().ToArray();
        Assert.Equal(34, keys.Length);
        Game.Start();
        foreach (string file in new[] { "English.json", "ChineseTraditional.json", "ChineseSimplified.json", "Japanese.json" })
        {
            // Each of the four language files must give a value for every key; an unknown key
            // yields MISSTEXT.
            LocalizationManager.instance.LoadLocalizedText(file);
            foreach (string key in keys) Assert.NotEqual("MISSTEXT", LocalizationManager.instance.GetLocalizedValue(key));
        }
        Assert.Equal("MISSTEXT", LocalizationManager.instance.GetLocalizedValue("no_such_key"));
    }

    [Fact]
    public void RenamePlayerCutsTo16AndKeepsOldNameOnEmptyOrCancel()
    {
        Game.Start();
        string old = Game.Text("/menu_canvas/Button_player/Text_name");
        Game.Click("/menu_canvas/Button_player");
        // Done with nothing typed keeps the old name; cancelling keeps it too.
        TouchScreenKeyboard.current.done = true;
        Game.Step();
        Assert.Equal(old, PlayerPrefs.GetString("hurc_myname"));

        Game.Click("/menu_canvas/Button_player");
        TouchScreenKeyboard.current.wasCanceled = true;
        Game.Step();
        Assert.Equal(old, Game.Text("/menu_canvas/Button_player/Text_name"));

        // An 18-letter name is cut to its first 16 letters, on screen and in the saved name.
        Type("/menu_canvas/Button_player", "ABCDEFGHIJKLMNOPQR");
        Assert.Equal("ABCDEFGHIJKLMNOP", Game.Text("/menu_canvas/Button_player/Text_name"));
        Assert.Equal("ABCDEFGHIJKLMNOP", PlayerPrefs.GetString("hurc_myname"));
    }

    [Fact]
    public void PartyModeShowsTheRoomButtonThatRenamesTheRoom()
    {
        Game.Start();
        // Survival is mode 2 and hides the room button; it is coloured differently from online.
        Game.Click("/menu_canvas/Panel_mode/Button_survival");
        Assert.Null(GameObject.Find("/menu_canvas/Panel_mode/Button_room"));
        Assert.Equal(2, MenuNet.GameMode);
        Assert.NotEqual(ButtonColor("survival"), ButtonColor("online"));

        // Party is mode 3 and shows the room button; survival and online, neither chosen, share a
        // colour.
        Game.Click("/menu_canvas/Panel_mode/Button_party");
        Assert.Equal(3, MenuNet.GameMode);
        Assert.Equal(ButtonColor("survival"), ButtonColor("online"));
        // Typing a room name shows it on the button and saves it as hurc_partyroom.
        Type("/menu_canvas/Panel_mode/Button_room", "stormchasers");
        Assert.Equal("stormchasers", Game.Text("/menu_canvas/Panel_mode/Button_room"));
        Assert.Equal("stormchasers", PlayerPrefs.GetString("hurc_partyroom"));

        // The chosen mode is highlighted again on the next title.
        Host.LoadScene("game_title");
        Game.Step();
        // On a reloaded title party is still chosen: the room button shows and party differs in
        // colour from online.
        Assert.NotNull(GameObject.Find("/menu_canvas/Panel_mode/Button_room"));
        Assert.NotEqual(ButtonColor("party"), ButtonColor("online"));
    }

    [Fact]
    public void SoundAndControlSwitchesAreSaved()
    {
        Game.Start();
        Image sound = GameObject.Find("/menu_canvas/Button_sound").GetComponent<Image>();
        Image control = GameObject.Find("/menu_canvas/Button_config").GetComponent<Image>();
        Game.Click("/menu_canvas/Button_sound");
        // Muting saves 1 and swaps to sprite 16; while muted the control switch plays no sound.
        Assert.Equal(1, PlayerPrefs.GetInt("hurc_prefs_mute"));
        Assert.Same(MenuNet.menuTextures[16], sound.sprite);
        Game.Log.Clear();
        Game.Click("/menu_canvas/Button_config");
        Assert.False(Game.Logged("[sound]"));
        // Auto control saves 1 and shows sprite 23.
        Assert.Equal(1, PlayerPrefs.GetInt("hurc_prefs_autocontrol"));
        Assert.Same(MenuNet.menuTextures[23], control.sprite);

        Game.Click("/menu_canvas/Button_sound");
        // Unmuting saves 0, restores sprite 15 and plays audio_04.
        Assert.Equal(0, PlayerPrefs.GetInt("hurc_prefs_mute"));
        Assert.Same(MenuNet.menuTextures[15], sound.sprite);
        Assert.True(Game.Logged("[sound] audio/audio_04"));
    }

    [Fact]
    public void LeaderboardsRateShareNoAdsAndExitButtons()
    {
        Game.Start();
        Game.Click("/menu_canvas/Button_rank");
        Assert.True(Game.Logged("[leaderboard] all boards"));
        Game.Click("/menu_canvas/Button_rate");
        Assert.True(Game.Logged("[open url] market://details?id="));
        Game.Log.Clear();
        Game.Click("/menu_canvas/Button_noads");
        Assert.True(Game.Logged("[sound] audio/audio_04"));

        Game.Click("/menu_canvas/Button_share");
        // The screenshot is written into persistentDataPath within two seconds and then shared
        // from that path.
        Game.Run(2);
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Screenshot.png")));
        Assert.True(Game.Logged("[share] file " + Path.Combine(Application.persistentDataPath, "Screenshot.png")));

        Game.Click("/menu_canvas/Button_exit");
        // The exit button asks the host to quit.
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void SdkLevelComesFromTheSystem()
    {
        Game.Start();
        // Set after Game.Start so the title is loaded; from this string the level comes out as 28.
        SystemInfo.operatingSystem = "Android OS 9 / API-28 (PPR1)";
        Assert.Equal(28, GameObject.Find("/menu_canvas").GetComponent<MenuButtonClick>().getSDKLevel());
    }
}
