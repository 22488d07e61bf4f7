// Online play against the room server stand-in that the tests start. The test is one player; a
// second Player process is the other.
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class OnlineTests
{
    /// <summary>Starts another Player that plays online against the test's servers; it waits for more commands until its input is closed.</summary>
    static Process OtherPlayer(string commands)
    {
        var info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(System.AppContext.BaseDirectory, "Player.dll") + "\" --data \"" + Path.Combine(Path.GetTempPath(), "storm-tests", System.Guid.NewGuid().ToString("N")) + "\"")
        { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
        info.Environment["PHOTON_SERVER"] = "127.0.0.1:" + Game.RoomPort;
        info.Environment["http_proxy"] = "http://127.0.0.1:" + Game.ConfigPort;
        Process p = Process.Start(info);
        p.StandardInput.Write(commands);
        p.StandardInput.Flush();
        return p;
    }

    /// <summary>The other player's storm: one not owned here that is no robot.</summary>
    static HurcUpdate Other() =>
        Game.Main.hurcList.Cast<GameObject>().Select(g => g.GetComponent<HurcUpdate>()).FirstOrDefault(h => h != null && !(h is RobotUpdate) && h.photonView != null && !h.photonView.isMine);

    static MainManager OnlineRound()
    {
        Game.Until(() => MenuNet.configDict.Count > 0);
        Game.Click("/menu_canvas/Button_play");
        Game.Until(() => Host.ActiveScene == "game_main" && Game.Main.mineHurc != null);
        return Game.Main;
    }

    [Fact]
    public void TwoPlayersMeetInOneRoom()
    {
        Game.Start();
        MainManager mm = OnlineRound();
        Assert.False(PhotonNetwork.offlineMode);
        Assert.True(PhotonNetwork.isMasterClient);
        Assert.IsType<Vector3>(PhotonNetwork.room.CustomProperties["WindyDirection"]);
        Assert.Equal("eu", PlayerPrefs.GetString("PUNCloudBestRegion"));
        Assert.NotEmpty(Host.FindActive<CoinUpdate>());

        // Alone in the room, robots come after 12 s with a tip; a strong storm outlives them.
        Storm().windSpeed = 500;
        Game.Run(12.2f);
        Assert.Equal(4, Host.FindActive<RobotUpdate>().Count());
        Assert.Contains("robot storms join you", Tip());

        // The other Player joins and stays, its next commands held back, until the robots are
        // cleared; the tip may come while its storm is still on its way.
        Process other = OtherPlayer("click /menu_canvas/Panel_mode/Button_online\nclick /menu_canvas/Button_play\nwait 6\n");
        bool joinTip = false;
        bool JoinTipSeen() => joinTip |= Tip().Contains("A player joined");
        Game.Until(() =>
        {
            JoinTipSeen();
            return Other() != null && Other().netPosition != Vector3.zero;
        }, 60);
        HurcUpdate remote = Other();
        Assert.Equal(2, PhotonNetwork.room.PlayerCount);
        Assert.NotEqual(PhotonNetwork.player.NickName, remote.photonView.owner.NickName);
        Assert.IsType<float>(remote.photonView.owner.CustomProperties["myColor"]);
        Game.Until(() => JoinTipSeen() && Host.FindActive<RobotUpdate>().Count() == 0, 13);

        // The other's ranking, read before the storms fight, lists this player.
        other.StandardInput.Write("click /MainCanvas/Button_rank\nwait 3\nshow\nwait 1\n");
        other.StandardInput.Close();
        string output = "";
        for (string line; (line = other.StandardOutput.ReadLine()) != null && line != "> wait 1";) output += line + "\n";
        Assert.Contains("Text_rname: " + PhotonNetwork.player.NickName, output);

        // A fight between the two storms is told to every copy.
        mm.mineHurc.GetComponent<PhotonView>().RPC("hurcTrigger", PhotonTargets.All, true);
        Assert.True(Storm().isFighting);

        output += other.StandardOutput.ReadToEnd();
        other.WaitForExit();
        Assert.DoesNotContain("[exception]", output);
        Game.Until(() => Other() == null);
        Assert.Equal(1, PhotonNetwork.room.PlayerCount);
    }

    /// <summary>The shown tip, or nothing while the tip panel is hidden.</summary>
    static string Tip() => GameObject.Find("/MainCanvas/Panel_tips/Image_tips") == null ? "" : Game.Text("/MainCanvas/Panel_tips/Image_tips");

    static HurcUpdate Storm() => Game.Main.mineHurc.GetComponent<HurcUpdate>();

    [Fact]
    public void GameOverOnlineReportsScoresAndContinueRejoins()
    {
        Game.Start();
        MainManager mm = OnlineRound();
        Storm().addWindSpeed(-10);
        Game.Until(() => GameObject.Find("/MainCanvas/Panel_gameover") != null);
        Assert.True(Game.Logged("[leaderboard] " + GPGSIds.leaderboard_high_score + " <- "));
        Assert.True(Game.Logged("[leaderboard] " + GPGSIds.leaderboard_total_kills + " <- "));
        Assert.True(Game.Logged("[leaderboard] " + GPGSIds.leaderboard_max_wind_speed + " <- " + (int)mm.RoundWinds));
        Assert.False(PhotonNetwork.connected);

        Game.Click("/MainCanvas/Panel_gameover/Button_continue");
        Game.Until(() => Game.Main != mm && Game.Main.mineHurc != null);
        Assert.False(PhotonNetwork.offlineMode);
        Assert.NotNull(PhotonNetwork.room);
    }

    [Fact]
    public void PartyModeJoinsTheNamedRoom()
    {
        Game.Start();
        Game.Click("/menu_canvas/Panel_mode/Button_party");
        OnlineRound();
        Assert.Equal(PlayerPrefs.GetString("hurc_partyroom"), PhotonNetwork.room.Name);
        Assert.Equal(32, PhotonNetwork.room.MaxPlayers);
    }

    [Fact]
    public void UnreachableServerFallsBackToOfflinePlay()
    {
        Game.Start();
        PhotonNetwork.ServerAddress = "127.0.0.1:1";
        OnlineRound();
        Assert.True(PhotonNetwork.offlineMode);
        Assert.Equal(9, Host.FindActive<RobotUpdate>().Count());
    }

    [Fact]
    public void ChineseRuleSendsRichPlayersOffline()
    {
        Game.Start("zh_CN.UTF-8");
        Assert.True(MenuNet.isCIG);
        PlayerPrefs.SetInt("hurc_prefs_coin", 300);
        OnlineRound();
        Assert.True(PhotonNetwork.offlineMode);

        Game.Start("zh_CN.UTF-8");
        OnlineRound();
        Assert.False(PhotonNetwork.offlineMode);
    }
}
