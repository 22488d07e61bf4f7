/*
 * Plays the game's sound effects through one persistent AudioSource. Awake keeps only the first
 * instance alive across scene loads, fetches the AudioSource on the same object and loads every
 * clip from Resources into static fields. After that, each public method plays one clip with
 * PlayOneShot at a fixed or caller-given volume, so overlapping calls layer instead of cutting
 * each other off. Start applies the saved mute setting. Callers reach it through Instance, which
 * stays null until an AudioFX has run Awake; AdManager calls gotCoinB and actionSucc this way.
 */
using UnityEngine;

public class AudioFX : MonoBehaviour {

    private static AudioFX instance = null;
    public static AudioFX Instance
    {
        get {
            return instance;
        }
    }

    void Awake() {
        // A second copy, such as one placed in a later scene, destroys its own GameObject and
        // returns before touching the static clips or source, so the first instance keeps playing.
        if (instance != null && instance != this) {
            Destroy(this.gameObject);
            return;
        } else {
            instance = this;
        }
        DontDestroyOnLoad(this.gameObject);

        // Requires an AudioSource on the same GameObject; audioSource is static and every play
        // method reads it.
        audioSource = GetComponent<AudioSource>();

        sButtonTap = Resources.Load<AudioClip>("audio/audio_04");
        sActionFail = Resources.Load<AudioClip>("audio/audio_02");
        sPlayerDie = Resources.Load<AudioClip>("audio/audio_03");
        sActionSucc = Resources.Load<AudioClip>("audio/audio_05");
        sGotCoin = Resources.Load<AudioClip>("audio/audio_09");
        sGotCoinB = Resources.Load<AudioClip>("audio/audio_06");
        sActionSprint = Resources.Load<AudioClip>("audio/audio_07");
        sActionHide = Resources.Load<AudioClip>("audio/audio_08");

        sStuffHit = Resources.Load<AudioClip>("audio/audio_12");
        sStuffBroken = Resources.Load<AudioClip>("audio/audio_11");
        sStuffBrokenB = Resources.Load<AudioClip>("audio/audio_17");

        sWindA = Resources.Load<AudioClip>("audio/audio_16");
        sWindB = Resources.Load<AudioClip>("audio/audio_15");
        sSucking = Resources.Load<AudioClip>("audio/audio_14");
        sTip = Resources.Load<AudioClip>("audio/audio_18");
        thunderA = Resources.Load<AudioClip>("audio/audio_19");
        thunderB = Resources.Load<AudioClip>("audio/audio_20");
    }

    void Start(){
        // A stored value of 1 mutes; any other value, including the default 0 when nothing is
        // saved, leaves sound on. Muting the source also silences PlayOneShot calls made
        // afterward.
        mute(PlayerPrefs.GetInt("hurc_prefs_mute", 0) == 1);
    }

    public void mute(bool b){
        audioSource.mute = b;
    }

    private static AudioClip sButtonTap;
    
    /// <summary>
    /// Buttons the tap.
    /// </summary>
    public void buttonTap(){
        audioSource.PlayOneShot(sButtonTap, 1f);
    }

    private static AudioClip sGotCoin;

    /// <summary>
    /// Gots the coin
    /// </summary>
    public void gotCoin(){
        audioSource.PlayOneShot(sGotCoin, 1.0f);
    }

    private static AudioClip sGotCoinB;

    /// <summary>
    /// Gots the coin b.
    /// </summary>
    public void gotCoinB(){
        audioSource.PlayOneShot(sGotCoinB, 1.0f);
    }

    private static AudioClip sActionFail;

    /// <summary>
    /// Actions the fail.
    /// </summary>
    public void actionFail() {
        audioSource.PlayOneShot(sActionFail, 1f);
    }

    private static AudioClip sActionSucc;
    
    /// <summary>
    /// Actions the succ.
    /// </summary>
    public void actionSucc()
    {
        audioSource.PlayOneShot(sActionSucc, 1f);
    }

    private static AudioClip sActionSprint;

    /// <summary>
    /// Actions the sprint.
    /// </summary>
    public void actionSprint()
    {
        audioSource.PlayOneShot(sActionSprint, 1f);
    }

    private static AudioClip sActionHide;

    /// <summary>
    /// Actions the hide.
    /// </summary>
    public void actionHide()
    {
        audioSource.PlayOneShot(sActionHide, 1f);
    }

    private static AudioClip sPlayerDie;

    /// <summary>
    /// Player Die
    /// </summary>
    public void playerDie(){
        audioSource.PlayOneShot(sPlayerDie, 1.0f);
    }

    private static AudioClip sStuffHit;

    /// <summary>
    /// Stuff the hit.
    /// </summary>
    public void stuffHit() {
        audioSource.PlayOneShot(sStuffHit, 0.9f);
    }

    private static AudioClip sStuffBroken;

    /// <summary>
    /// Stuffs the broken.
    /// </summary>
    public void stuffBroken() {
        audioSource.PlayOneShot(sStuffBroken, 0.6f);
    }

    private static AudioClip sStuffBrokenB;

    /// <summary>
    /// Stuffs the broken b.
    /// </summary>
    public void stuffBrokenB()
    {
        // A separate break clip from stuffBroken, played at the much lower volume of 0.18.
        audioSource.PlayOneShot(sStuffBrokenB, 0.18f);
    }

    /// <summary>
    /// Stuffs the broken c.
    /// </summary>
    public void stuffBrokenC()
    {
        // Reuses the sStuffBroken clip at 0.10, a sixth of the 0.6 that stuffBroken uses.
        audioSource.PlayOneShot(sStuffBroken, 0.10f);
    }

    /// <summary>
    /// Hurc collision.
    /// </summary>
    public void hurcColl()
    {
        // Plays the same clip at the same volume as stuffBrokenC.
        audioSource.PlayOneShot(sStuffBroken, 0.10f);
    }


    private static AudioClip sWindA;

    /// <summary>
    /// The winda.
    /// </summary>
    public void winda(float val)
    {
        // The caller supplies the volume scale; PlayOneShot treats 1 as the clip's normal level.
        audioSource.PlayOneShot(sWindA, val);
    }

    private static AudioClip sWindB;

    /// <summary>
    /// The windb.
    /// </summary>
    public void windb(float val)
    {
        audioSource.PlayOneShot(sWindB, val);
    }

    private static AudioClip sSucking;

    /// <summary>
    /// The sucking.
    /// </summary>
    public void sucking()
    {
        audioSource.PlayOneShot(sSucking, 0.8f);
    }

    private static AudioClip sTip;
    public void tip()
    {
        audioSource.PlayOneShot(sTip, 0.4f);
    }

    static AudioClip thunderA;
    /// <summary>
    /// The thunder a.
    /// </summary>
    public void thundera()
    {
        audioSource.PlayOneShot(thunderA, 1f);
    }

    static AudioClip thunderB;
    /// <summary>
    /// The thunder b.
    /// </summary>
    public void thunderb()
    {
        audioSource.PlayOneShot(thunderB, 1f);
    }

    private static AudioClip loopMenu;
    private static AudioClip loopGame;

    /// <summary>
    /// Static, so it outlives a destroyed instance; Awake is the only place that assigns it.
    /// </summary>
    private static AudioSource audioSource;
}
