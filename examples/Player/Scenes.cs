// What the engine's editor holds for the game: the two scenes, the prefabs and blank placeholder
// art, built in code on the engine stand-in. Names, paths, tags and inspector fields are the ones
// the scripts look up.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds every scene object and prefab in code. The two label prefabs it keeps in static fields
/// are read later by the storm prefabs and by BuildMain.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Filled by BuildPrefabs. labelName is handed to each storm through SetStormFields, and
    /// labelScore to MainManager when the main scene is built.
    /// </summary>
    static GameObject labelName, labelScore;

    /// <summary>Registers the art, the prefabs and the two scene builders.</summary>
    public static void Setup()
    {
        // Art and prefabs are registered before the scene builders, because BuildMain loads
        // pre_robot and pre_drop by name.
        RegisterArt();
        BuildPrefabs();
        // Only the builder is registered here. The scene's objects are made when the scene is
        // loaded, as Program does with game_title right after Setup.
        Host.RegisterScene("game_title", BuildTitle);
        Host.RegisterScene("game_main", BuildMain);
    }

    // ---- helpers ----

    static GameObject Node(string name, Transform parent, bool active = true, bool rect = true)
    {
        // UI nodes keep the default rect. Scene objects, particle holders and the manager nodes
        // pass false, and the RectTransform casts in BuildMain rely on the default for Panel_hud
        // and Image_ctrl_hurc.
        var go = new GameObject(name, rect);
        // With worldPositionStays set to false, the child keeps its local position, rotation and
        // scale instead of being moved to hold its world placement.
        if (parent != null) go.transform.SetParent(parent, false);
        // Activity is set after parenting, so a node created with active false (Image_loading,
        // Panel_gameover, rank_detail and others) starts hidden under a live parent.
        go.SetActive(active);
        return go;
    }

    static Text Label(string name, Transform parent, string text = "")
    {
        // The label gets its own child node with the given name. Callers pass the parent, not the
        // object that should hold the Text.
        Text t = Node(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>
    /// Adds a component and sets it up at once. BuildMain uses it to put several configured box
    /// colliders on the one earth object.
    /// </summary>
    static T With<T>(GameObject go, Action<T> set) where T : Component
    {
        T c = go.AddComponent<T>();
        set(c);
        return c;
    }

    static Button ButtonNode(string name, Transform parent, UnityAction onClick, string caption = null, bool active = true)
    {
        // The Image goes on before the Button, so the button has a graphic on the same object.
        GameObject go = Node(name, parent, active);
        go.AddComponent<Image>();
        Button b = go.AddComponent<Button>();
        // Only four tints are set. Any other ColorBlock fields keep their struct defaults.
        b.colors = new ColorBlock { normalColor = Color.white, highlightedColor = new Color(1f, 0.8f, 0.2f), pressedColor = Color.gray, disabledColor = new Color(0.5f, 0.5f, 0.5f, 0.5f) };
        b.onClick.AddListener(onClick);
        // A null caption adds no label, while an empty string still adds an empty Text child named
        // Text. The mode buttons and the game-over buttons rely on the latter.
        if (caption != null) Label("Text", go.transform, caption);
        return b;
    }

    static Material Mat(string name, Color color)
    {
        // Registered under the Materials/ prefix, so mat_city_1 is stored as Materials/mat_city_1.
        var m = new Material(name) { color = color };
        Host.RegisterAsset("Materials/" + name, m);
        return m;
    }

    static T Blank<T>(string path) where T : UnityEngine.Object, new()
    {
        // The new() constraint lets one helper make any asset type. The asset's name is its whole
        // path, e.g. stuff/stuff_100.
        var asset = new T { name = path };
        Host.RegisterAsset(path, asset);
        return asset;
    }

    static MeshRenderer Mesh(GameObject go, string material, Vector3 meshSize)
    {
        MeshRenderer r = go.AddComponent<MeshRenderer>();
        // The renderer gets a fresh Material that carries only the given name. It is not the
        // instance that Mat registered.
        r.sharedMaterial = new Material(material);
        // The mesh has no vertex data; its size comes only from these bounds, centred on the
        // object.
        r.localBounds = new Bounds(Vector3.zero, meshSize);
        return r;
    }

    static BoxCollider Trigger(GameObject go, Vector3 size)
    {
        BoxCollider c = go.AddComponent<BoxCollider>();
        c.size = size;
        // Every collider this helper makes is a trigger, so objects report overlaps rather than
        // blocking each other.
        c.isTrigger = true;
        return c;
    }

    static ParticleSystem Particles(string name, Transform parent, bool playing)
    {
        // Particle holders are not UI, so rect is false. They are always created active, even when
        // not playing.
        GameObject go = Node(name, parent, true, false);
        ParticleSystem ps = go.AddComponent<ParticleSystem>();
        go.AddComponent<ParticleSystemRenderer>().sharedMaterial = new Material("mat_particle");
        // Only emitters asked to play are started here. The others wait for a script to call Play.
        if (playing) ps.Play();
        return ps;
    }

    /// <summary>
    /// The returned object matters only for the two label prefabs. Every other caller drops it and
    /// relies on the registered name.
    /// </summary>
    static GameObject Prefab(string name, Func<GameObject> build) => Host.BuildPrefab(name, build);

    // ---- art ----

    static void RegisterArt()
    {
        // The names are padded to two digits, so i = 2 gives audio/audio_02. That makes 19 clips,
        // audio_02 to audio_20.
        for (int i = 2; i <= 20; i++) Blank<AudioClip>("audio/audio_" + i.ToString("00"));
        // Five storm textures, hur_2 to hur_6, each with an _st variant, make 10 textures.
        for (int i = 2; i <= 6; i++) { Blank<Texture>("hur_" + i); Blank<Texture>("hur_" + i + "_st"); }
        // Twelve textures, stuff/stuff_100 to stuff/stuff_111.
        for (int i = 100; i <= 111; i++) Blank<Texture>("stuff/stuff_" + i);
        // All 24 sprites go under the one path uitext and differ only by name, uitext_0 to
        // uitext_23.
        for (int i = 0; i < 24; i++) Host.RegisterAsset("uitext", new Sprite { name = "uitext_" + i });
        Mat("mat_city_0", new Color(0.8f, 0.8f, 0.75f));
        Mat("mat_city_00", new Color(0.7f, 0.7f, 0.7f));
        // Hues step by sixths, so mat_city_1 has hue 1/6 ≈ 0.17 and mat_city_5 has hue 5/6 ≈ 0.83.
        // All share saturation 0.4 and value 0.8.
        for (int i = 1; i <= 5; i++) Mat("mat_city_" + i, Color.HSVToRGB(i / 6f, 0.4f, 0.8f));
        Mat("mattree1", new Color(0.2f, 0.6f, 0.2f));
        Mat("mattree2", new Color(0.3f, 0.5f, 0.1f));
        Mat("mat_drop_red", new Color(1, 0, 0));
        Mat("mat_drop_green", new Color(0, 1, 0));
        Mat("mat_drop_blue", new Color(0, 0, 1));
    }

    // ---- prefabs ----

    static void BuildPrefabs()
    {
        // labelName is assigned ahead of pre_hurc and pre_robot, whose builders pass it on through
        // SetStormFields.
        labelName = Prefab("pre_label_name", () => { GameObject go = Node("pre_label_name", null); go.AddComponent<Text>().fontSize = 14; return go; });
        labelScore = Prefab("pre_label_score", () =>
        {
            GameObject go = Node("pre_label_score", null);
            go.AddComponent<Text>().fontSize = 16;
            // LabelScoreUpdate sits on the prefab, so every score label spawned from it updates
            // itself.
            go.AddComponent<LabelScoreUpdate>();
            return go;
        });

        Prefab("pre_hurc", () =>
        {
            GameObject go = StormBody("pre_hurc");
            // The player's storm is the only storm prefab with a PhotonView. The same view is
            // given to HurcControls, HurcUpdate, and the observed list.
            PhotonView view = go.AddComponent<PhotonView>();
            HurcUpdate hu = go.AddComponent<HurcUpdate>();
            HurcNet net = go.AddComponent<HurcNet>();
            go.AddComponent<HurcControls>().photonView = view;
            // HurcNet is listed among the view's observed components. PhotonNetwork's Observe
            // calls OnPhotonSerializeView only on observed components that are IPunObservable.
            view.ObservedComponents.Add(net);
            net.hurcUpdate = hu;
            SetStormFields(hu);
            hu.photonView = view;
            // The wave emitter runs from the start, while the burst and the three property
            // emitters stay stopped until triggered.
            Particles("ps_wave", go.transform, true);
            Particles("ps_burst", go.transform, false);
            Particles("ps_property_a", go.transform, false);
            Particles("ps_property_b", go.transform, false);
            Particles("ps_property_c", go.transform, false);
            return go;
        });

        Prefab("pre_coin", () =>
        {
            GameObject go = Node("pre_coin", null, true, false);
            // The trigger and mesh are one unit in local size, so this 0.6 scale shrinks both
            // together.
            go.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
            Mesh(go, "mat_coin", Vector3.one);
            Trigger(go, Vector3.one);
            go.AddComponent<PhotonView>();
            go.AddComponent<CoinUpdate>();
            Particles("ps_coin", go.transform, false);
            return go;
        });

        Prefab("pre_stuff", () =>
        {
            GameObject go = Node("pre_stuff", null, true, false);
            Mesh(go, "mat_stuff", Vector3.one);
            Trigger(go, Vector3.one);
            go.AddComponent<PhotonView>();
            go.AddComponent<StuffUpdate>();
            Particles("ps_crash", go.transform, false);
            return go;
        });

        for (int i = 1; i <= 5; i++)
        {
            // The copy gives each builder its own number. The loop variable is shared by every
            // lambda and would read 6 once the loop ends, since the builders may run after it.
            int n = i;
            Prefab("pre_mycloud_" + n, () =>
            {
                GameObject go = Node("pre_mycloud_" + n, null, true, false);
                go.tag = "TAG_CLOUD";
                // The width grows with the number: cloud 1 is 0.34 wide and cloud 5 is 0.5, while
                // depth stays 0.3.
                go.transform.localScale = new Vector3(0.3f + 0.04f * n, 1, 0.3f);
                Mesh(go, "mat_cloud", new Vector3(3, 0.1f, 3));
                // The trigger is ten times as tall as the flat mesh (1 against 0.1), so overlaps
                // register across a band of heights.
                Trigger(go, new Vector3(3, 1, 3));
                go.AddComponent<MycloudUpdate>();
                return go;
            });
        }

        Prefab("pre_city_block", () =>
        {
            GameObject go = Node("pre_city_block", null, true, false);
            Mesh(go, "mat_city_0", Vector3.one);
            Trigger(go, Vector3.one);
            go.AddComponent<CityBlockUpdate>();
            Particles("ps_crash", go.transform, false);
            return go;
        });

        Prefab("pre_city_tree", () =>
        {
            GameObject go = Node("pre_city_tree", null, true, false);
            Mesh(go, "mat_trunk", new Vector3(2, 1, 2));
            // The trigger (10 by 10) is far wider than the trunk (2 by 2) and wider than the
            // leaves (8 by 8), so a storm meets the tree before reaching its trunk.
            Trigger(go, new Vector3(10, 1, 10));
            go.AddComponent<CityTreeUpdate>();
            // The leaves are a separate child with their own mesh and the mattree1 name, and they
            // have no collider of their own.
            Mesh(Node("leaves", go.transform, true, false), "mattree1", new Vector3(8, 1, 8));
            return go;
        });

        Prefab("pre_robot", () =>
        {
            // The robot has the same body as the player's storm but no PhotonView, HurcNet or
            // HurcControls. SetStormFields accepts RobotUpdate, so RobotUpdate derives from
            // HurcUpdate.
            GameObject go = StormBody("pre_robot");
            SetStormFields(go.AddComponent<RobotUpdate>());
            Particles("ps_wave", go.transform, true);
            Particles("ps_burst", go.transform, false);
            return go;
        });

        Prefab("pre_drop", () =>
        {
            GameObject go = Node("pre_drop", null, true, false);
            // Every drop starts with the red material name. Green and blue are also registered,
            // but this prefab does not choose between them.
            Mesh(go, "mat_drop_red", Vector3.one);
            Trigger(go, Vector3.one);
            go.AddComponent<DropUpdate>();
            return go;
        });
    }

    /// <summary>A storm's body: its mesh, a trigger and a rigidbody, so that it meets what it overlaps.</summary>
    static GameObject StormBody(string name)
    {
        GameObject go = Node(name, null, true, false);
        go.tag = "TAG_HURC";
        // The visible disc is 6 by 6 and flat, and the trigger matches its footprint with a height
        // of 1.
        Mesh(go, "mat_hurc", new Vector3(6, 0.1f, 6));
        Trigger(go, new Vector3(6, 1, 6));
        go.AddComponent<Rigidbody>();
        return go;
    }

    static void SetStormFields(HurcUpdate hu)
    {
        hu.preLabelName = labelName;
        hu.propertyColorNormal = Color.white;
        hu.hudbgColorNormal = new Color(0, 0, 0, 0.4f);
        hu.hudbgColorGreen = new Color(0, 0.8f, 0, 0.6f);
        hu.hudbgColorRed = new Color(0.8f, 0, 0, 0.6f);
        hu.buttonSkillNormalColor = Color.white;
        hu.buttonSkillActiveColor = new Color(1f, 0.8f, 0.2f);
    }

    // ---- scenes ----

    /// <summary>The singletons that the title scene holds and that stay across scenes.</summary>
    static void BuildManagers()
    {
        Node("AdManager", null, true, false).AddComponent<AdManager>();
        GameObject audio = Node("AudioFX", null, true, false);
        audio.AddComponent<AudioSource>();
        audio.AddComponent<AudioFX>();
        Node("LocalizationManager", null, true, false).AddComponent<LocalizationManager>();
    }

    static void BuildTitle()
    {
        // Only the title scene creates these manager objects; BuildMain does not rebuild them.
        BuildManagers();
        GameObject cam = Node("Main Camera", null, true, false);
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.AddComponent<MenuNet>();
        GameObject storm = Node("menu_hurc", null, true, false);
        // The menu storm is only a mesh and its script, with no trigger, rigidbody or network
        // view.
        Mesh(storm, "mat_hurc", new Vector3(6, 0.1f, 6));
        storm.AddComponent<MenuHurcUpdate>();

        GameObject canvas = Node("menu_canvas", null);
        MenuButtonClick menu = canvas.AddComponent<MenuButtonClick>();
        Transform c = canvas.transform;
        // The name label is a child of Button_player, so the button shows the current player name.
        Label("Text_name", ButtonNode("Button_player", c, menu.enterPlayerName).transform);
        GameObject modes = Node("Panel_mode", c);
        // Each lambda captures menu and passes the mode number: 1 online, 2 survival, 3 party.
        ButtonNode("Button_online", modes.transform, () => menu.buttonGameMode(1), "");
        ButtonNode("Button_survival", modes.transform, () => menu.buttonGameMode(2), "");
        ButtonNode("Button_party", modes.transform, () => menu.buttonGameMode(3), "");
        ButtonNode("Button_room", modes.transform, menu.enterRoomName, "");
        ButtonNode("Button_play", c, menu.startGame);
        // The loading image starts hidden, and its MenuLoadingUpdate script sits on the same
        // object.
        Node("Image_loading", c, false).AddComponent<Image>().gameObject.AddComponent<MenuLoadingUpdate>();
        // The label is created active and then hidden, since Label has no active flag.
        Label("text_loading", c).gameObject.SetActive(false);
        Label("text_region", c);
        ButtonNode("Button_sound", c, menu.audioMute);
        ButtonNode("Button_config", c, menu.switchControl);
        ButtonNode("Button_rank", c, menu.rankButtonClick);
        ButtonNode("Button_rate", c, menu.rateButtonClick);
        ButtonNode("Button_share", c, menu.shareButtonClick);
        ButtonNode("Button_noads", c, menu.noadsButtonClick);
        // Button_exit starts inactive and is the only title button that does.
        ButtonNode("Button_exit", c, menu.quit, null, false);
    }

    static void BuildMain()
    {
        GameObject cam = Node("Main Camera", null, true, false);
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.AddComponent<CameraFollow>();
        MainManager mm = cam.AddComponent<MainManager>();
        // The FPS display is present but disabled until something enables it.
        cam.AddComponent<FPSDisplay>().enabled = false;

        // The map: 200 by 100 with five land areas, clear of the storms' spawn areas; earth_west and earth_east hold what lies on
        // each half and move under the storm as the map wraps east-west.
        GameObject earth = Node("earth", null, true, false);
        earth.tag = "TAG_LAND";
        // The scale stretches the earth to 200 by 100. The mesh and the land colliders below are
        // sized in local units of 1.
        earth.transform.localScale = new Vector3(200, 1, 100);
        Mesh(earth, "mat_earth", new Vector3(1, 0.01f, 1));
        earth.AddComponent<EarthUpdate>();
        // Each row gives centre x, centre z, size x and size z in the earth's local units. The
        // first row, scaled by 200 and 100, is an area centred at (-57.5, 27) that measures 20 by
        // 20.
        float[,] land = { { -0.2875f, 0.27f, 0.1f, 0.2f }, { 0.0375f, 0.225f, 0.125f, 0.25f }, { 0.225f, 0.24f, 0.15f, 0.28f }, { 0.07f, -0.24f, 0.06f, 0.28f }, { 0.37f, -0.1f, 0.09f, 0.16f } };
        for (int i = 0; i < land.GetLength(0); i++)
            With<BoxCollider>(earth, b => { b.center = new Vector3(land[i, 0], 0, land[i, 1]); b.size = new Vector3(land[i, 2], 1, land[i, 3]); });
        GameObject wave = Node("wave", null, true, false);
        Mesh(wave, "mat_wave", Vector3.one);
        wave.AddComponent<WaveUpdate>();

        GameObject canvas = Node("MainCanvas", null);
        MainButtonClick main = canvas.AddComponent<MainButtonClick>();
        Transform c = canvas.transform;
        Node("Name_layer", c);
        Label("Text_coin", c);
        Label("Text_score", c);
        // These two number labels are kept so MainManager can be given their objects.
        Text coinNum = Label("Text_coinnum", c), scoreNum = Label("Text_scorenum", c);

        GameObject hud = Node("Panel_hud", c);
        hud.AddComponent<Image>();
        ((RectTransform)hud.transform).sizeDelta = new Vector2(240, 40);
        foreach (string name in new[] { "Text_cat", "Text_winds", "Text_mph", "Text_name" }) Label(name, hud.transform);
        Node("Image_indc", hud.transform).AddComponent<Image>();

        GameObject ctrl = Node("Image_ctrl_hurc", c, false);
        ctrl.AddComponent<Image>();
        ((RectTransform)ctrl.transform).sizeDelta = new Vector2(200, 200);
        Node("Image_knob", ctrl.transform).AddComponent<Image>();

        ButtonNode("Button_skill_hide", c, main.skillHide);
        ButtonNode("Button_skill_sprint", c, main.skillSprint);
        Button rank = ButtonNode("Button_rank", c, main.switchRank);
        rank.gameObject.AddComponent<RankUpdate>();
        Label("Text_info", Node("rank_info", rank.transform).transform);
        GameObject detail = Node("rank_detail", rank.transform, false);
        // Rows 1 to 6 are named rank_1 to rank_6, and the seventh, named rank_me, holds the
        // player's own line.
        for (int i = 1; i <= 7; i++)
        {
            GameObject row = Node(i == 7 ? "rank_me" : "rank_" + i, detail.transform);
            Node("Image", row.transform).AddComponent<Image>();
            Label("Text_rno", row.transform);
            Label("Text_rname", row.transform);
            Label("Text_rspeed", row.transform);
        }
        // This Button_exit sits directly on MainCanvas. The game-over exit below shares the name
        // but has its own path under Panel_gameover.
        ButtonNode("Button_exit", c, main.exitGame);

        GameObject over = Node("Panel_gameover", c, false);
        ButtonNode("Button_continue", over.transform, main.continueGameOver, "");
        ButtonNode("Button_exit", over.transform, main.exitGameOver, "");
        GameObject board = Node("Panel_board", over.transform);
        foreach (string name in new[] { "Text_labwinds", "Text_labkilled", "Text_labscore", "Text_valwinds", "Text_valkilled", "Text_valscore" }) Label(name, board.transform);
        GameObject reward = Node("Panel_reward", over.transform, false);
        // The reward button lives inside Panel_reward, which starts hidden within the hidden
        // game-over panel.
        ButtonNode("Button_reward", reward.transform, main.showAdReward).gameObject.AddComponent<VideoIconUpdate>();
        // Despite its name, Button_gotcoins has no Button component, only an Image and TempUpdate,
        // and it starts hidden.
        Node("Button_gotcoins", over.transform, false).AddComponent<Image>().gameObject.AddComponent<TempUpdate>();

        GameObject tips = Node("Panel_tips", c, false);
        GameObject imageTips = Node("Image_tips", tips.transform);
        imageTips.AddComponent<Image>();
        Label("Text", imageTips.transform);
        GameObject timeTips = Node("Image_time", tips.transform);
        timeTips.AddComponent<Image>();
        Label("Text", timeTips.transform);
        GameObject leftTips = Node("Image_left", tips.transform);
        leftTips.AddComponent<Image>();

        GameObject[] property = new GameObject[3];
        // The colour order r, g, b matches the order in which the panels are handed to
        // imagePropertyR, G and B.
        string[] colour = { "r", "g", "b" };
        for (int i = 0; i < 3; i++)
        {
            property[i] = Node("Image_property_" + colour[i], c);
            property[i].AddComponent<Image>();
            Node("Image_bar", property[i].transform).AddComponent<Image>();
        }

        mm.earth = earth;
        // Both halves start as empty root objects at the origin; what lies on each half is placed
        // under them later.
        mm.earthWest = Node("earth_west", null, true, false);
        mm.earthEast = Node("earth_east", null, true, false);
        // The robot and drop prefabs are looked up by the names BuildPrefabs registered.
        mm.preHurcRobot = Resources.Load<GameObject>("pre_robot");
        mm.preDrop = Resources.Load<GameObject>("pre_drop");
        // The score label prefab comes from the static field, so BuildPrefabs must have run before
        // this scene is built.
        mm.preLabelScore = labelScore;
        mm.textCoin = coinNum.gameObject;
        mm.textScore = scoreNum.gameObject;
        mm.panelTips = tips;
        mm.imageTips = imageTips;
        mm.timeTips = timeTips;
        mm.leftTips = leftTips;
        mm.imagePropertyR = property[0];
        mm.imagePropertyG = property[1];
        mm.imagePropertyB = property[2];
    }
}
