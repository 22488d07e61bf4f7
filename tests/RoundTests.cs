// A round's jobs, played offline (survival) through the Player's scenes and prefabs.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Every test first calls Game.Start for a fresh install on the title scene; the helpers below read
/// Game.Main from the main camera, so they only work once a round scene is loaded.
/// </summary>
public class RoundTests
{
    /// <summary>
    /// Looked up anew on each use, so after a continue or a new round it gives the current
    /// MainManager's own storm rather than one captured earlier.
    /// </summary>
    static HurcUpdate Storm => Game.Main.mineHurc.GetComponent<HurcUpdate>();

    /// <summary>
    /// Copies the found components into a list, so tests can count them and destroy items in a loop
    /// without walking the sequence they change.
    /// </summary>
    static List<T> All<T>() where T : Component => Host.FindActive<T>().ToList();

    /// <summary>A survival round with no robots and no clouds or drops in the way.</summary>
    static MainManager QuietRound()
    {
        MainManager mm = Game.Survival();
        // Robots, clouds and drops are destroyed so that only what a test spawns can touch or
        // fight the storm; coins, stuff and city blocks stay, and later tests use them.
        foreach (var r in All<RobotUpdate>()) Object.Destroy(r.gameObject);
        foreach (var c in All<MycloudUpdate>()) Object.Destroy(c.gameObject);
        foreach (var d in All<DropUpdate>()) Object.Destroy(d.gameObject);
        // A fixed start point that tests place objects relative to; a robot spawned at x = -80
        // starts 10 units east of it.
        mm.mineHurc.transform.position = new Vector3(-90, 0.3f, -30);
        // One frame runs so the destroys and the new position take effect before the caller acts.
        Game.Step();
        return mm;
    }

    /// <summary>Puts an object where the own storm is and runs a few frames.</summary>
    static void Touch(Component c, int frames = 3)
    {
        // Contact is made by moving the object onto the storm; three frames suit most checks, a
        // cloud gets 60, and callers pass 1 when they run their own frames afterwards.
        c.transform.position = Game.Main.mineHurc.transform.position;
        for (int i = 0; i < frames; i++) Game.Step();
    }

    [Fact]
    public void SurvivalRoundStartsWithTheServedLimits()
    {
        // The counts below come from the served config;
        // ConfigWithAWrongCheckValueKeepsTheBuiltInLimits shows the other set, for example 15
        // robots instead of 9.
        Game.Start();
        MainManager mm = Game.Survival();
        Assert.Equal("Tropical Depression", Game.Text("/MainCanvas/Panel_hud/Text_cat"));
        Assert.Equal("Coins", Game.Text("/MainCanvas/Text_coin"));
        // 50 is the coin grant of a first launch, which Game.Start always makes.
        Assert.Equal("50", mm.textCoin.GetComponent<Text>().text);
        Assert.Same(mm.mineHurc, Camera.main.GetComponent<CameraFollow>().MyHurc);
        Assert.Equal(9, All<RobotUpdate>().Count);
        Assert.Equal(4, All<CoinUpdate>().Count);
        // Drops, stuff and city blocks are checked against ranges, not exact counts.
        Assert.InRange(All<DropUpdate>().Count, 45, 60);
        Assert.Equal(22, All<MycloudUpdate>().Count);
        Assert.InRange(All<StuffUpdate>().Count, 1, 20);
        Assert.InRange(All<CityBlockUpdate>().Count, 6 * 16, 6 * 19);
        Assert.True(Game.Logged("[ads] banner shown"));
        // Game.Start defaults to a release build, so the FPS display is off; the development build
        // test checks the opposite.
        Assert.False(Camera.main.GetComponent<FPSDisplay>().enabled);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ConfigWithAWrongCheckValueKeepsTheBuiltInLimits()
    {
        Game.Start();
        // Waiting for the config and editing it before Game.Survival builds the round means the
        // round sees the served values with only hv_sn changed, from 906 to 905; that no longer
        // fits, and the built-in limits are used.
        Game.Until(() => MenuNet.configDict.Count > 0);
        MenuNet.configDict["hv_sn"] = "905";
        MainManager mm = Game.Survival();
        Assert.Equal(15, All<RobotUpdate>().Count);
        Assert.InRange(All<DropUpdate>().Count, 75, 100);
        Assert.Equal(26, All<MycloudUpdate>().Count);
        Assert.Equal(10, All<CoinUpdate>().Count);
    }

    [Fact]
    public void DevelopmentBuildShowsFpsAnd8888Coins()
    {
        Game.Start(debug: true);
        MainManager mm = Game.Survival();
        // A development build shows 8888 coins in place of the first-launch 50.
        Assert.Equal(8888, mm.coinNum);
        Assert.True(Camera.main.GetComponent<FPSDisplay>().enabled);
        // One more frame lets the enabled FPSDisplay draw; its label is matched only by the ending
        // "fps)".
        Game.Step();
        Assert.Contains(GUI.labels, l => l.EndsWith("fps)"));
    }

    [Fact]
    public void SteeringMovesTheStormAndAutoControlKeepsItGoing()
    {
        Game.Start();
        // Set before the round starts, so that round plays with auto control on.
        PlayerPrefs.SetInt("hurc_prefs_autocontrol", 1);
        MainManager mm = QuietRound();
        Vector3 start = mm.mineHurc.transform.position;
        // The first press shows the control image; moving it 100 pixels right, from x 640 to 740,
        // steers towards +x, and one second carries the storm more than one unit.
        Input.Press(new Vector2(640, 360));
        Game.Step();
        Assert.True(GameObject.Find("/MainCanvas/Image_ctrl_hurc") != null);
        Input.Press(new Vector2(740, 360));
        Game.Run(1);
        Assert.True(mm.mineHurc.transform.position.x > start.x + 1);
        Assert.InRange(Camera.main.transform.position.x - mm.mineHurc.transform.position.x, -0.2f, 0.2f);
        // On release the control image goes, but with auto control moveSpeedScale stays 1, so the
        // storm keeps moving; the desktop test shows 0 without it.
        Input.Release();
        Game.Run(1);
        Assert.Null(GameObject.Find("/MainCanvas/Image_ctrl_hurc"));
        Assert.Equal(1, Storm.moveSpeedScale);

        // The bottom corners belong to the buttons.
        Input.Press(new Vector2(20, 20));
        Game.Step();
        Assert.Null(GameObject.Find("/MainCanvas/Image_ctrl_hurc"));
    }

    [Fact]
    public void DesktopSteersWithTheMouseAndStopsOnRelease()
    {
        Game.Start(platform: RuntimePlatform.LinuxPlayer);
        MainManager mm = QuietRound();
        Input.Press(new Vector2(640, 360));
        Game.Step();
        // A press that has not moved yet must not give a NaN direction.
        Assert.False(float.IsNaN(Storm.moveDirection.x));
        // Moving the press down 60 pixels in screen y, from 360 to 300, gives exactly (0, 0, -1):
        // screen y maps to world z, and a purely vertical offset has no x part.
        Input.Press(new Vector2(640, 300));
        Game.Run(0.5f);
        Assert.Equal(new Vector3(0, 0, -1), Storm.moveDirection);
        Input.Release();
        Game.Step();
        // Without auto control, release stops the storm: moveSpeedScale drops to 0.
        Assert.Equal(0, Storm.moveSpeedScale);
    }

    [Fact]
    public void CloudsAddWindAndLandTakesItAway()
    {
        Game.Start();
        MainManager mm = QuietRound();
        float before = Storm.windSpeed;
        // The cloud spawns at the origin, away from the storm, and gets a second of frames before
        // Touch moves it in for 60 frames.
        MycloudUpdate cloud = Object.Instantiate(Resources.Load<GameObject>("pre_mycloud_1"), Vector3.zero, Quaternion.identity).GetComponent<MycloudUpdate>();
        Game.Run(1);
        Touch(cloud, 60);
        Assert.True(Storm.windSpeed > before);
        Assert.Equal("Swallow clouds to grow your winds", Game.Text("/MainCanvas/Panel_tips/Image_tips").Trim());
        // The HUD shows the winds cut to a whole number.
        Assert.Equal(((int)Storm.windSpeed).ToString(), Game.Text("/MainCanvas/Panel_hud/Text_mph"));

        Object.Destroy(cloud.gameObject);
        // (-57, 0.3, 27) is a land point; the game-over test uses it too, to wear the winds down
        // until the round ends.
        mm.mineHurc.transform.position = new Vector3(-57, 0.3f, 27);
        before = Storm.windSpeed;
        Game.Run(0.5f);
        Assert.True(Storm.windSpeed < before);
    }

    [Fact]
    public void CategoryFollowsTheWinds()
    {
        Game.Start();
        QuietRound();
        HurcUpdate storm = Storm;
        (float winds, string name)[] bands = { (38, "Tropical Depression"), (39, "Tropical Storm"), (74, "Category 1"), (96, "Category 2"), (111, "Category 3"), (130, "Category 4"), (157, "Category 5"), (200, "Mega Storm") };
        foreach (var (winds, name) in bands)
        {
            storm.windSpeed = winds;
            Assert.Equal(name, storm.getCategoryName());
        }
        // The perfect-storm flag changes the name at 200 but not at 199, where Category 5 shows
        // although the flag is still set.
        storm.isPerfectStorm = true;
        Assert.Equal("Perfect Storm", storm.getCategoryName());
        storm.windSpeed = 199;
        Assert.Equal("Category 5", storm.getCategoryName());
    }

    [Fact]
    public void SettingWindSpeedScalesSpinAndSpeed()
    {
        Game.Start();
        QuietRound();
        // At 115 winds the storm's size, spin and speed take these values, checked to three
        // decimals.
        Storm.setWindSpeed(115);
        Assert.Equal(1.4f, Storm.netScaleX, 3);
        Assert.Equal(15f, Storm.rotateSpeed, 3);
        Assert.Equal(3.1f, Storm.moveSpeed, 3);
        // Far above the cap, winds clamp to HURC_WINDS_MAX and the size to HURC_MAX_SIZE.
        Storm.setWindSpeed(20000);
        Assert.Equal(HurcUpdate.HURC_WINDS_MAX, Storm.windSpeed);
        Assert.Equal(HurcUpdate.HURC_MAX_SIZE, Storm.netScaleX, 3);
    }

    [Fact]
    public void MapWrapsEastWestUnderTheStorm()
    {
        Game.Start();
        MainManager mm = QuietRound();
        // At x = 160 the earth and its east copy move to 200, and posInEarth.x is 160 - 200 = -40.
        mm.mineHurc.transform.position = new Vector3(160, 0.3f, -30);
        Game.Step();
        Assert.Equal(200, mm.earth.transform.position.x);
        Assert.Equal(200, mm.earthEast.transform.position.x);
        Assert.Equal(-40, Storm.posInEarth.x, 3);
        // Going west to -160 moves the earth to -200, so posInEarth.x is -160 - (-200) = 40.
        mm.mineHurc.transform.position = new Vector3(-160, 0.3f, -30);
        Game.Step();
        Assert.Equal(-200, mm.earth.transform.position.x);
        Assert.Equal(40, Storm.posInEarth.x, 3);
    }

    [Fact]
    public void ColourDropsFillTheBarsThenTurnIntoWind()
    {
        Game.Start();
        MainManager mm = QuietRound();
        DropUpdate drop = Object.Instantiate(mm.preDrop, Vector3.zero, Quaternion.identity).GetComponent<DropUpdate>();
        Game.Run(0.2f);
        Touch(drop);
        // Swallowing destroys the drop, which then compares equal to null; it adds one point and
        // raises at least one colour bar.
        Assert.True(drop == null);
        Assert.Equal(1, mm.scoreNum);
        Assert.True(Storm.hurcProperty.x + Storm.hurcProperty.y + Storm.hurcProperty.z > 0);
        Assert.Contains("drops", Game.Text("/MainCanvas/Panel_tips/Image_tips"));

        // With all three bars full, a further drop raises the winds instead and the bars stay at
        // exactly one.
        Storm.setHurcProperty(Vector3.one);
        float winds = Storm.windSpeed;
        drop = Object.Instantiate(mm.preDrop, Vector3.zero, Quaternion.identity).GetComponent<DropUpdate>();
        Game.Run(0.2f);
        Touch(drop);
        Assert.True(Storm.windSpeed > winds);
        Assert.Equal(Vector3.one, Storm.hurcProperty);
    }

    [Fact]
    public void FullColoursAbove200MakeThePerfectStorm()
    {
        Game.Start();
        QuietRound();
        // Full bars and winds of 250 kept for 5.5 seconds make the perfect storm; either of two
        // sounds may play.
        Storm.setHurcProperty(Vector3.one);
        Storm.windSpeed = 250;
        Game.Run(5.5f);
        Assert.True(Storm.isPerfectStorm);
        Assert.True(Storm.transform.GetChild(4).GetComponent<ParticleSystem>().isPlaying);
        Assert.True(Game.Logged("[sound] audio/audio_19") || Game.Logged("[sound] audio/audio_20"));
    }

    [Fact]
    public void CoinsAndBrokenThingsAddCoinsAndScore()
    {
        Game.Start();
        MainManager mm = QuietRound();
        // Coins go from the first-launch 50 to 51 and are saved at once; the coin is gone within
        // 2.1 seconds.
        CoinUpdate coin = All<CoinUpdate>().First();
        Touch(coin);
        Assert.Equal(51, mm.coinNum);
        Assert.Equal(51, PlayerPrefs.GetInt("hurc_prefs_coin"));
        Game.Run(2.1f);
        Assert.True(coin == null);

        StuffUpdate stuff = All<StuffUpdate>().First();
        // At 300 winds one frame of contact is enough; within two seconds the stuff finishes,
        // adding at least 24 points and showing a "+" label.
        Storm.windSpeed = 300;
        Touch(stuff, 1);
        Game.Run(2);
        Assert.True(stuff.updateFinish);
        Assert.True(mm.scoreNum >= 24);
        Assert.Contains(All<LabelScoreUpdate>(), l => l.GetComponent<Text>().text.StartsWith("+"));

        CityBlockUpdate block = All<CityBlockUpdate>().First();
        int score = mm.scoreNum;
        // A city block takes longer: its update has finished after seven seconds and the score has
        // grown.
        Touch(block, 1);
        Game.Run(7);
        Assert.True(block.updateFinish);
        Assert.True(mm.scoreNum > score);
    }

    [Fact]
    public void AbsorbingAWeakStormScoresAKill()
    {
        Game.Start();
        MainManager mm = QuietRound();
        GameObject robot = Object.Instantiate(mm.preHurcRobot, new Vector3(-80, 0.3f, -30), Quaternion.identity);
        // The robot runs a frame before its winds are set to 25; absorbing it scores 100 and the
        // saved total becomes 1.
        Game.Step();
        robot.GetComponent<RobotUpdate>().windSpeed = 25;
        Touch(robot.GetComponent<RobotUpdate>());
        Assert.Equal(1, mm.roundKilled);
        Assert.Equal(100, mm.roundScore);
        Assert.Equal(1, PlayerPrefs.GetInt("hurc_prefs_totalkilled"));
        Game.Run(1.1f);

        // A player's storm is worth 500.
        GameObject mine = mm.mineHurc;
        // A networked pre_hurc counts as a player's storm, worth 500: 100 + 500 = 600 after the
        // second kill.
        GameObject other = PhotonNetwork.Instantiate("pre_hurc", new Vector3(-80, 0.3f, -30), Quaternion.identity, 0, new object[] { 3, false });
        Game.Step();
        // mineHurc is set back to the saved storm after the new one's first frame, so the
        // absorbing storm is the original.
        mm.mineHurc = mine;
        other.GetComponent<HurcUpdate>().windSpeed = 25;
        other.transform.position = mine.transform.position;
        Game.Run(0.1f);
        Assert.Equal(2, mm.roundKilled);
        Assert.Equal(600, mm.roundScore);
    }

    [Fact]
    public void StrongerStormWinsTheFight()
    {
        Game.Start();
        MainManager mm = QuietRound();
        RobotUpdate robot = Object.Instantiate(mm.preHurcRobot, new Vector3(-80, 0.3f, -30), Quaternion.identity).GetComponent<RobotUpdate>();
        Game.Step();
        // The robot at 60 outweighs the storm at 40; after 30 frames in contact the weaker has
        // lost winds and the stronger gained.
        robot.setWindSpeed(60);
        Storm.windSpeed = 40;
        Touch(robot, 30);
        Assert.True(Storm.windSpeed < 40);
        Assert.True(robot.windSpeed > 60);
    }

    [Fact]
    public void RobotsChaseWhenStrongerFleeWhenWeakerAndDieAt25()
    {
        Game.Start();
        MainManager mm = QuietRound();
        // Placed 4 units east with sensitivity 10; at 100 winds the robot heads west towards the
        // storm, at 26 it heads east away.
        RobotUpdate robot = Object.Instantiate(mm.preHurcRobot, mm.mineHurc.transform.position + new Vector3(4, 0, 0), Quaternion.identity).GetComponent<RobotUpdate>();
        robot.robotSensitivity = 10;
        Game.Step();
        robot.setWindSpeed(100);
        Game.Step();
        Assert.True(robot.moveDirection.x < 0);
        robot.setWindSpeed(26);
        Game.Step();
        Assert.True(robot.moveDirection.x > 0);
        int robots = mm.countObjRobot;
        // 26 - 5 = 21 is below 25, so the robot is gone within 1.1 seconds and the round's robot
        // count falls by one.
        robot.addWindSpeed(-5);
        Game.Run(1.1f);
        Assert.True(robot == null);
        Assert.Equal(robots - 1, mm.countObjRobot);
    }

    [Fact]
    public void SkillsCostCoinsOrShowATip()
    {
        Game.Start();
        MainManager mm = QuietRound();
        // Hide costs 20 (50 to 30) and sprint 10 (30 to 20), which sets skillSprintScale to 3.
        Game.Click("/MainCanvas/Button_skill_hide");
        Assert.Equal(30, mm.coinNum);
        Game.Run(2);
        Assert.True(Storm.isSkillHide);
        Game.Click("/MainCanvas/Button_skill_sprint");
        Assert.Equal(20, mm.coinNum);
        Assert.Equal(3, Storm.skillSprintScale);

        // From 20, taking 15 leaves 5; the log is cleared so the failure sound checked below must
        // come from this click.
        mm.addCoin(-15);
        Game.Log.Clear();
        Game.Click("/MainCanvas/Button_skill_hide");
        Assert.Equal(5, mm.coinNum);
        Assert.Equal("Not enough coins", Game.Text("/MainCanvas/Panel_tips/Image_tips").Trim());
        Assert.True(Game.Logged("[sound] audio/audio_02"));
        // After 13 seconds the sprint has ended, its scale is back to 1, and a click with 5 coins
        // buys nothing.
        Game.Run(13);
        Game.Click("/MainCanvas/Button_skill_sprint");
        Assert.Equal(5, mm.coinNum);
        Assert.Equal(1, Storm.skillSprintScale);
    }

    [Fact]
    public void RankingPanelOpensWithRowsAndCloses()
    {
        Game.Start();
        Game.Survival();
        // After 1.1 seconds the collapsed panel shows the mode name.
        Game.Run(1.1f);
        Assert.Equal("Survival", Game.Text("/MainCanvas/Button_rank/rank_info/Text_info"));
        Game.Click("/MainCanvas/Button_rank");
        Game.Run(2);
        // Opened, it lists rows rank_1 to rank_6 and no rank_7, plus a rank_me row with the own
        // rank.
        Assert.NotNull(GameObject.Find("/MainCanvas/Button_rank/rank_detail/rank_6"));
        Assert.Null(GameObject.Find("/MainCanvas/Button_rank/rank_detail/rank_7"));
        Assert.Equal(Game.Main.getMineRank().ToString(), Game.Text("/MainCanvas/Button_rank/rank_detail/rank_me/Text_rno"));
        Assert.EndsWith(" mph", Game.Text("/MainCanvas/Button_rank/rank_detail/rank_1/Text_rspeed"));
        Game.Click("/MainCanvas/Button_rank");
        Assert.Null(GameObject.Find("/MainCanvas/Button_rank/rank_detail"));
        Assert.NotNull(GameObject.Find("/MainCanvas/Button_rank/rank_info"));
    }

    [Fact]
    public void TipsSlideInWithTheUtcTimeAndOut()
    {
        Game.Start();
        MainManager mm = QuietRound();
        mm.showTips("hello", 0.5f);
        // The time text is padded with two spaces on each side and shows a 12-hour UTC time.
        Assert.Matches("^  [0-9]+:[0-9]{2} (AM|PM) UTC  $", Game.Text("/MainCanvas/Panel_tips/Image_time"));
        float hidden = mm.imageTips.GetComponent<RectTransform>().anchoredPosition.x;
        // The tip slides in along x within 1.8 seconds, and 2.5 seconds later the whole panel is
        // gone.
        Game.Run(1.8f);
        Assert.True(mm.imageTips.GetComponent<RectTransform>().anchoredPosition.x > hidden);
        Game.Run(2.5f);
        Assert.Null(GameObject.Find("/MainCanvas/Panel_tips"));
    }

    [Fact]
    public void GameOverShowsTheBoardThenContinueStartsANewRound()
    {
        Game.Start();
        MainManager mm = QuietRound();
        // A small colour gain and 40 points give the board known values; on land the winds fall
        // until game over, within 20 seconds of game time.
        Storm.addHurcProperty(new Vector3(0.1f, 0, 0));
        mm.addScore(40);
        mm.mineHurc.transform.position = new Vector3(-57, 0.3f, 27);
        Game.Until(() => GameObject.Find("/MainCanvas/Panel_gameover") != null, 20);
        Assert.Equal((int)mm.RoundWinds + " mph", Game.Text("/MainCanvas/Panel_gameover/Panel_board/Text_valwinds"));
        // The round's peak winds, between 25.1 and 30.1, are shown whole with " mph".
        Assert.InRange(mm.RoundWinds, 25.1f, 30.1f);
        Assert.Equal("40", Game.Text("/MainCanvas/Panel_gameover/Panel_board/Text_valscore"));
        Assert.Equal("Peak winds", Game.Text("/MainCanvas/Panel_gameover/Panel_board/Text_labwinds"));
        // needReConnect is set at game over; Continue builds a new MainManager, and a survival
        // round plays offline.
        Assert.True(mm.needReConnect);

        Game.Click("/MainCanvas/Panel_gameover/Button_continue");
        Game.Until(() => Game.Main != mm && Game.Main.mineHurc != null);
        Assert.True(PhotonNetwork.offlineMode);
        Assert.Null(GameObject.Find("/MainCanvas/Panel_gameover"));
    }

    [Fact]
    public void ExitButtonsGoBackToTheTitle()
    {
        Game.Start();
        Game.Survival();
        // Exit from a round returns to the title and leaves the network disconnected.
        Game.Click("/MainCanvas/Button_exit");
        Game.Step();
        Assert.Equal("game_title", Host.ActiveScene);
        Assert.False(PhotonNetwork.connected);

        // Survival runs again from that title; gameOver is called directly so the panel's exit
        // button can be pressed.
        Game.Survival();
        Game.Main.gameOver();
        Game.Click("/MainCanvas/Panel_gameover/Button_exit");
        Assert.Equal("game_title", Host.ActiveScene);
    }
}
