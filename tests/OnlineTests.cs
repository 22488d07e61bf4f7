using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class OnlineTests
{
    /// <summary>Starts another Player that plays online against the test's room server.</summary>
    static Process OtherPlayer(string commands)
    {
        var info = new ProcessStartInfo("dotnet", Path.Combine(System.AppContext.BaseDirectory, "Player.dll") + " --data " + Path.Combine(Path.GetTempPath(), "storm-tests", System.Guid.NewGuid().ToString("N")))
        { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
        info.Environment["PHOTON_SERVER"] = "127.0.0.1:" + Game.RoomPort;
        info.Environment["http_proxy"] = "http://127.0.0.1:" + Game.ConfigPort;
        Process p = Process.Start(info);
        p.StandardInput.Write(commands);
        return p;
    }

    [Fact]
    public void TwoPlayersMeet()
    {
        Process other = OtherPlayer("click /menu_canvas/Panel_mode/Button_online\nclick /menu_canvas/Button_play\nwait 12\nshow\n");
        Game.Start();
        System.Threading.Thread.Sleep(4000);
        Game.Until(() => MenuNet.configDict.Count > 0);
        Game.Click("/menu_canvas/Button_play");
        Game.Until(() => Host.ActiveScene == "game_main" && Game.Main.mineHurc != null);
        Game.Run(3);
        var mm = Game.Main;
        System.Console.WriteLine("hurcs " + mm.hurcList.Count + " players " + PhotonNetwork.room.PlayerCount);
        foreach (GameObject g in mm.hurcList) System.Console.WriteLine(g.name + " " + g.transform.position + " mine " + g.GetComponent<PhotonView>().isMine + " owner " + g.GetComponent<PhotonView>().owner);
        Game.Click("/MainCanvas/Button_rank");
        Game.Run(3);
        foreach (var t in Host.FindActive<UnityEngine.UI.Text>()) System.Console.WriteLine(Host.PathOf(t.gameObject) + ": " + t.text);
        System.Console.WriteLine(string.Join("\n", Game.Log.Where(l => !l.Contains("sound"))));
        other.StandardInput.Close();
        System.Console.WriteLine(other.StandardOutput.ReadToEnd());
    }
}
