// Ads, the reward video and purchases, as the game uses them around a round.
using UnityEngine;
using Xunit;

public class AdsTests
{
    /// <summary>
    /// Plays one survival round through to the end: it starts survival, forces game over and then
    /// presses the exit button on the game-over panel. Each test counts rounds through this helper.
    /// </summary>
    static void OneRound()
    {
        Game.Survival();
        Game.Main.gameOver();
        Game.Click("/MainCanvas/Panel_gameover/Button_exit");
    }

    [Fact]
    public void EveryThirdGameShowsAnInterstitial()
    {
        Game.Start();
        OneRound();
        OneRound();
        Assert.False(Game.Logged("[ads] interstitial"));
        Assert.Equal(2, PlayerPrefs.GetInt("hurc_prefs_adcount"));
        // This is the third round, and the test expects it to show the interstitial and reset the
        // stored count to 0.
        OneRound();
        Assert.True(Game.Logged("[ads] interstitial YOUR_ADMOB_INTERSTITIAL_ID_ANDROID shown"));
        Assert.Equal(0, PlayerPrefs.GetInt("hurc_prefs_adcount"));
    }

    [Fact]
    public void WatchingTheRewardVideoGives20Coins()
    {
        Game.Start();
        Game.Survival();
        Assert.True(Game.Logged("[video] init YOUR_VUNGLE_ANDROID_APP_ID"));
        Game.Main.gameOver();
        // The test waits 2.1 seconds of game time before it checks that the board panel has gone
        // and before it presses the reward button.
        Game.Run(2.1f);
        Assert.Null(GameObject.Find("/MainCanvas/Panel_gameover/Panel_board"));
        int coins = Game.Main.coinNum;
        Game.Click("/MainCanvas/Panel_gameover/Panel_reward/Button_reward");
        Game.Run(1.1f);
        Assert.Equal(coins + 20, Game.Main.coinNum);
        Assert.Null(GameObject.Find("/MainCanvas/Panel_gameover/Panel_reward"));
        Assert.NotNull(GameObject.Find("/MainCanvas/Panel_gameover/Button_gotcoins"));
    }

    [Fact]
    public void PurchasesAddCoinsOrRemoveTheAds()
    {
        Game.Start();
        AdManager.Instance.gotCoins("100");
        Assert.Equal(150, PlayerPrefs.GetInt("hurc_prefs_coin"));
        AdManager.Instance.gotCoins("610119");
        Assert.Equal(150, PlayerPrefs.GetInt("hurc_prefs_coin"));
        // The log is cleared so that the checks below see only the rounds played after both
        // purchases.
        Game.Log.Clear();
        OneRound();
        OneRound();
        OneRound();
        Assert.False(Game.Logged("[ads] banner shown"));
        Assert.False(Game.Logged("[ads] interstitial"));
    }
}
