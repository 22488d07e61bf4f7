using System.Collections.Generic;
using UnityEngine;
using GoogleMobileAds.Api;
using System;
using System.Collections;
 
public class AdManager : MonoBehaviour {

    private static AdManager instance;

	public bool isBLD { get; set; }
    public static AdManager Instance
    {
        get {
            return instance;
        }
    }

    public static string VUNGLE_PID = string.Empty;
    public static int HI_FINE_NUM = 610119;

    public static int AD_INST_COUNT = 3;

    BannerView bannerView;
    InterstitialAd interstitial;

    void Awake() {
        if (instance != null && instance != this) {
            Destroy (this.gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad (this.gameObject);
    }

    void Start(){
		isBLD = false;
		
        requestAdBanner();

        //Run this on Start()
        string appId = string.Empty;
        string androidPID = "YOUR_VUNGLE_ANDROID_APP_ID";
        string iosPID = "YOUR_VUNGLE_IOS_APP_ID";

        Dictionary<string, bool> placementIDs = new Dictionary<string, bool>();
#if UNITY_ANDROID
        appId = androidPID;
        VUNGLE_PID = "YOUR_VUNGLE_PLACEMENT_ID";
        placementIDs = new Dictionary<string, bool> {
            { VUNGLE_PID, false }
        };
#else
                VUNGLE_PID = "";
                placementIDs = new Dictionary<string, bool> {
                };
#endif

        if (placementIDs.Keys.Count > 0)
        {
            //Update your values in the placements id's array
            string[] temp = new string[placementIDs.Keys.Count];
            placementIDs.Keys.CopyTo(temp, 0);
#if UNITY_ANDROID
            Vungle.init(appId, temp);
#else
            Vungle.init(appId, temp);
#endif
            Vungle.onAdFinishedEvent += (placementID, args) =>
            {
                if (args.IsCompletedView)
                {
                    MainManager mm = Camera.main.GetComponent<MainManager>();
                    if (mm != null)
                    {
                        StartCoroutine(gotCoinsAnim(mm, 20));
                        GameObject.Find("/MainCanvas").transform.Find("Panel_gameover").Find("Panel_reward").gameObject.SetActive(false);
                        GameObject.Find("/MainCanvas").transform.Find("Panel_gameover").Find("Button_gotcoins").gameObject.SetActive(true);
                    }
                }
            };
        }
    }

    void Update(){
    }

    /// <summary>
    /// Request a banner ad, we only have one banner view instance in the game
    /// </summary>
    private void requestAdBanner() {
        if (PlayerPrefs.GetInt("hurc_remove_ads", 0) == AdManager.HI_FINE_NUM)
        {
            return;
        }

        if (bannerView != null) {
            bannerView.Destroy();
        }

        string bannerID = "unused";
        
#if UNITY_ANDROID
        bannerID = "YOUR_ADMOB_BANNER_ID";
#else
            bannerID = "YOUR_ADMOB_BANNER_ID";
#endif
        bannerView = new BannerView(bannerID, AdSize.Banner, (int)((Screen.width / DisplayMetricsAndroid.Density - AdSize.Banner.Width) / 2), (int)(Screen.height / DisplayMetricsAndroid.Density) - AdSize.Banner.Height);

        bannerView.OnAdLoaded += this.HandleOnAdLoaded;

        // Request new banner ad
        if (bannerView != null) {
            AdRequest request = new AdRequest.Builder().Build();
            bannerView.LoadAd(request);
            bannerView.Hide();
        }
    }

    public void HandleOnAdLoaded(object sender, EventArgs args)
    {
        isBLD = true;
	}

    /// <summary>
    /// Show ad banner
    /// </summary>
    public void showAdBanner() {
        if (PlayerPrefs.GetInt("hurc_remove_ads", 0) == AdManager.HI_FINE_NUM)
        {
            return;
        }

        if (bannerView != null) {
            bannerView.Show ();
        }
    }

    /// <summary>
    /// Hide ad banner
    /// </summary>
    public void hideAdBanner() {
        if (PlayerPrefs.GetInt("hurc_remove_ads", 0) == AdManager.HI_FINE_NUM)
        {
            return;
        }

        if (bannerView != null) {
            bannerView.Hide ();
        }
    }

    /// <summary>
    /// Gets the ad banner.
    /// </summary>
    /// <returns>The ad banner.</returns>
    public BannerView getBannerView() {
        return bannerView;
    }

    /// <summary>
    /// Request the ad interstitial, we only have one subject in this game, so wo don't handle "show later" at this time
    /// </summary>
    public void requestAdInterstitial(){
        if (PlayerPrefs.GetInt("hurc_remove_ads", 0) == AdManager.HI_FINE_NUM)
        {
            return;
        }

        PlayerPrefs.SetInt("hurc_prefs_adcount", PlayerPrefs.GetInt("hurc_prefs_adcount", 0) + 1);
        if (PlayerPrefs.GetInt("hurc_prefs_adcount", 0) < AdManager.AD_INST_COUNT)
        {
            return;
        }

        string interstitialID = "unused";
        #if UNITY_ANDROID
        interstitialID = "YOUR_ADMOB_INTERSTITIAL_ID_ANDROID";
        #else
		interstitialID = "YOUR_ADMOB_INTERSTITIAL_ID_IOS";
        #endif
        
        if (interstitial != null) {
            interstitial.Destroy();
        }
        interstitial = new InterstitialAd(interstitialID);

        // Request new interstitial ad
        AdRequest request = new AdRequest.Builder().Build();
        interstitial.LoadAd(request);
    }

    /// <summary>
    /// Show ad interstitial
    /// </summary>
    public void showAdInterstitial(){
        if (PlayerPrefs.GetInt("hurc_remove_ads", 0) == AdManager.HI_FINE_NUM)
        {
            return;
        }

        if (PlayerPrefs.GetInt("hurc_prefs_adcount", 0) < AdManager.AD_INST_COUNT)
        {
            return;
        }

        if (interstitial != null && interstitial.IsLoaded()) {
            interstitial.Show();
            PlayerPrefs.SetInt("hurc_prefs_adcount", 0);
        }
    }

    private IEnumerator gotCoinsAnim(MainManager mm, int num){
        for (int i = 0; i < num; i++)
        {
            yield return new WaitForSeconds(0.05f);
            AudioFX.Instance.gotCoinB();
            mm.addCoin(1);
        }
    }


    /// <summary>
    /// Request vungle video ad
    /// </summary>
    public void requestAdVungle()
    {
        Vungle.loadAd(VUNGLE_PID);
    }

    public bool isAdVungleLoaded()
    {
        return Vungle.isAdvertAvailable(VUNGLE_PID);
    }

    public void showAdVungle()
    {
        if (isAdVungleLoaded()){
            Vungle.playAd(VUNGLE_PID);
        }
    }

    public void gotCoins(string coinsCount){
        int coins = int.Parse(coinsCount);
        if (coins == AdManager.HI_FINE_NUM)
        {
            PlayerPrefs.SetInt("hurc_remove_ads", AdManager.HI_FINE_NUM);
        }
        else
        {
            int coin = PlayerPrefs.GetInt("hurc_prefs_coin", 0);
            coin += coins;
            PlayerPrefs.SetInt("hurc_prefs_coin", coin);
        }

        AudioFX.Instance.actionSucc();
    }
}
