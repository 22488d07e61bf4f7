// Rules the jobs rest on: colours, ranking order, what a storm keeps track of, the config check.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RulesTests
{
    /// <summary>
    /// Reads a non-public float field of ColorHSV by name through reflection, so the tests can
    /// check h and s directly.
    /// </summary>
    static float Field(ColorHSV c, string name) =>
        (float)typeof(ColorHSV).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(c);

    [Fact]
    public void ColorHsvRoundTripsAndGreyHasNoSaturation()
    {
        // Pure blue has hue 240 and converts back exactly; grey has saturation 0 and also
        // round-trips.
        var blue = new ColorHSV(new Color(0, 0, 1));
        Assert.Equal(240f, Field(blue, "h"));
        Color back = blue.ToColor();
        Assert.Equal((0f, 0f, 1f), (back.r, back.g, back.b));
        var greyHsv = new ColorHSV(new Color(0.5f, 0.5f, 0.5f));
        Assert.Equal(0f, Field(greyHsv, "s"));
        Color grey = greyHsv.ToColor();
        Assert.Equal((0.5f, 0.5f, 0.5f), (grey.r, grey.g, grey.b));
        // With hue 60 and both other values at 1 the result is exactly yellow, (1, 1, 0).
        Color yellowish = ColorHSV.GetRandomColor(60, 1, 1);
        Assert.Equal((1f, 1f, 0f), (yellowish.r, yellowish.g, yellowish.b));
    }

    [Fact]
    public void StormsRankByWindSpeedStrongestFirst()
    {
        Game.Start();
        MainManager mm = Game.Survival();
        // A copy is sorted so the round's own hurcList keeps its order; the comparer puts the
        // highest winds first.
        var list = new ArrayList(mm.hurcList);
        list.Sort(new MainManager.hurcComparerClass());
        float[] winds = list.Cast<GameObject>().Select(g => g.GetComponent<HurcUpdate>().windSpeed).ToArray();
        Assert.Equal(winds.OrderByDescending(w => w), winds);
        // getMineRank counts from 1, so it is the own storm's index plus one, and 0 when there is
        // no own storm.
        Assert.Equal(list.IndexOf(mm.mineHurc) + 1, mm.getMineRank());
        mm.mineHurc = null;
        Assert.Equal(0, mm.getMineRank());
    }

    [Fact]
    public void StormKeepsWhatItTouchesUntilTheyPart()
    {
        Game.Start();
        MainManager mm = Game.Survival();
        foreach (RobotUpdate r in Host.FindActive<RobotUpdate>().ToList()) Object.Destroy(r.gameObject);
        mm.mineHurc.transform.position = new Vector3(-90, 0.3f, -30);
        Game.Step();
        // objList is private and read by reflection; it is cleared so only the new cloud matters.
        var objList = (ArrayList)typeof(HurcUpdate).GetField("objList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .GetValue(mm.mineHurc.GetComponent<HurcUpdate>());
        objList.Clear();
        GameObject cloud = Object.Instantiate(Resources.Load<GameObject>("pre_mycloud_2"), Vector3.zero, Quaternion.identity);
        Game.Run(1);
        // On the storm the cloud joins the list; moved 30 units east it leaves after one frame.
        cloud.transform.position = mm.mineHurc.transform.position;
        Game.Step();
        Assert.Contains(cloud, objList.Cast<GameObject>());
        cloud.transform.position += new Vector3(30, 0, 0);
        Game.Step();
        Assert.DoesNotContain(cloud, objList.Cast<GameObject>());
    }

    [Fact]
    public void ConfigLimitsApplyOnlyWhenTheCheckValueFits()
    {
        Game.Start();
        Game.Until(() => MenuNet.configDict.Count > 0);
        Assert.Equal("906", MenuNet.configDict["hv_sn"]);
        // The whole dictionary is replaced before the round; with this hv_sn the given values
        // apply: 2 robots, 10 coins, 1 cloud, no stuff.
        MenuNet.configDict = new Dictionary<string, string>
        {
            ["hv_mc"] = "30", ["hv_mss"] = "0", ["hv_mmc"] = "1", ["hv_mmr"] = "1", ["hv_mr"] = "2", ["hv_md"] = "3", ["hv_mct"] = "3", ["hv_sn"] = "348",
        };
        Game.Survival();
        Assert.Equal(2, Host.FindActive<RobotUpdate>().Count());
        Assert.Equal(10, Host.FindActive<CoinUpdate>().Count());
        Assert.Single(Host.FindActive<MycloudUpdate>());
        Assert.Empty(Host.FindActive<StuffUpdate>());
    }

    [Fact]
    public void ConfigFetchFailureIsLoggedAndRetriedOnTheNextTitle()
    {
        // With the served file moved away the config server answers 404; finally moves it back
        // even when an assertion fails, so later tests get the config.
        System.IO.File.Move(Game.ConfigFile, Game.ConfigFile + ".away");
        try
        {
            Game.Start();
            Game.Until(() => Game.Logged("WWW Error: 404"));
            Assert.Empty(MenuNet.configDict);
        }
        finally { System.IO.File.Move(Game.ConfigFile + ".away", Game.ConfigFile); }
        // Loading the title again fetches anew and fills all 8 entries.
        Host.LoadScene("game_title");
        Game.Until(() => MenuNet.configDict.Count == 8);
    }
}
