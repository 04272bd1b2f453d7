// Builds, from code, what the game's Unity scene and prefabs hold: the managers, the camera, both
// UI canvases with their screens, the skin tiles, the player's fighter and the pooled prefabs,
// with their inspector values. Art is blank placeholders. Unity's part, not the game's.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using CnControls;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.Video;
using UnityStandardAssets._2D;

public class Scene
{
    // The skins of the game: jazz is the default; the others are those Ninja.SetRandomSkin picks.
    public static readonly string[] SkinNames = { "jazz", "curl", "spike", "amon", "vamp", "boo", "zomb", "bud", "punk", "maddoc",
        "hanzo", "oneeye", "calif", "squint", "washer", "frank", "mummy", "witch", "ginger", "santa", "moose", "devil", "native", "sheriff", "tribal" };

    public GameManager Game;
    public Ninja Player;

    /// <summary>
    /// Fill makes a child UI object for fields of these types.
    /// </summary>
    static readonly Type[] placeholderTypes = { typeof(GameObject), typeof(RectTransform), typeof(Text), typeof(Image), typeof(RawImage),
        typeof(Button), typeof(InputField), typeof(SkeletonGraphic), typeof(Sprite), typeof(Texture2D), typeof(VideoPlayer),
        typeof(ParticleSystem), typeof(HorizontalScrollSnap), typeof(ScrollRect) };

    /// <summary>A fresh start of the app with its saves in dataPath.</summary>
    public static Scene Build(string dataPath, int seed, Action<string> output)
    {
        // The game's statics are cleared before the engine resets, so no object or handler from an
        // earlier build survives into this one.
        ResetGameStatics();
        Engine.Reset(dataPath, seed);
        Engine.Reported += output;
        // Make runs between BeginScene and EndScene, and one Step follows, so the built scene has
        // run a frame before the first command arrives.
        Engine.BeginScene();
        Scene scene = new Scene();
        scene.Make();
        Engine.EndScene();
        Engine.Step();
        return scene;
    }

    // Each start of the app begins with the game's singletons and static events unset.
    static void ResetGameStatics()
    {
        // Only static fields that hold a Unity object or a delegate are cleared; constants,
        // readonly fields and other static values such as numbers keep their values.
        foreach (Type t in typeof(GameManager).Assembly.GetTypes())
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (!f.IsLiteral && !f.IsInitOnly && (typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType) || typeof(Delegate).IsAssignableFrom(f.FieldType)))
                    f.SetValue(null, null);
    }

    void Make()
    {
        new GameObject("SaveManager").AddComponent<SaveManager>();
        // GameManager is kept in Game before anything else is filled, since the canvases and
        // player below write their fields into it.
        GameManager gm = Game = new GameObject("GameManager").AddComponent<GameManager>();
        Fill(new GameObject("AIManager").AddComponent<AIManager>());
        PoolManager pool = new GameObject("PoolManager").AddComponent<PoolManager>();
        AdManager ads = new GameObject("AdManager").AddComponent<AdManager>();
        ads.interstitialPlacementId = "interstitial"; ads.rewardedPlacementId = "rewarded"; ads.bannerPlacementId = "banner";
        ads.minPlayTimeForInterstitial = 30f;
        new GameObject("Utils").AddComponent<Utils>();
        CaptureScreenshot capture = new GameObject("CaptureScreenshot").AddComponent<CaptureScreenshot>();
        new GameObject("SocialPlatformsManager").AddComponent<SocialPlatformsManager>();
        new GameObject("FacebookAnalytic").AddComponent<FacebookAnalytic>();

        GameObject cameraObject = new GameObject("Main Camera");
        // The MainCamera tag lets Camera.main find this camera; z of -10 keeps it in front of the
        // 2D scene at z 0.
        cameraObject.tag = "MainCamera";
        cameraObject.transform.position = new Vector3(0, 0, -10);
        Camera camera = cameraObject.AddComponent<Camera>();
        // 12 matches the landscape zoom given to the player controller below.
        camera.orthographicSize = 12f;
        cameraObject.AddComponent<Follow2DCamera>();
        gm.eventSystem = new GameObject("EventSystem").AddComponent<EventSystem>();
        gm.idleBlinkHeadsParent = new GameObject("IdleBlinkHeads").transform;

        // Inspector values; the comments of the scripts give the arena, the swing, the blink and
        // the sword.
        gm.max_x_position = 46.4f; gm.max_y_position = 46.4f; gm.min_x_position = -46.4f; gm.min_y_position = -46.4f;
        gm.mapRange = 92.8f; gm.initialMoveSpeed = 8f;
        gm.swordSwingTime = 0.45f; gm.blinkAnimTime = 0.3f; gm.headShadowFadeOutTime = 0.3f;
        gm.blinkCameraDamping = 0.3f; gm.dampingReverseTime = 0.3f;
        gm.minSwordSize = 2f; gm.maxSwordSize = 6f; gm.swordColliderOffset = 0.2f;
        gm.cameraChangeTargetCooldown = 5f; gm.initialMultiKillTimer = 3f;
        gm.flagCooldown = 1f; gm.flagScore = 1f; gm.flagTextFadeOutTime = 1.5f;
        gm.twoKillText = "Double Kill"; gm.threeKillText = "Triple Kill"; gm.fourKillText = "Quad Kill"; gm.fiveKillText = "Penta Kill";
        gm.sixKillText = "Hexa Kill"; gm.sevenKillText = "Rampage"; gm.eightKillText = "Unstoppable"; gm.nineKillText = "Godlike"; gm.tenKillText = "Legendary";
        gm.closeToastText = "Press back again to exit"; gm.backButtonCooldown = 2f;
        gm.colorList = new List<Color> { new Color(0.9f, 0.3f, 0.3f), new Color(0.3f, 0.6f, 0.95f), new Color(0.35f, 0.8f, 0.4f), new Color(0.95f, 0.8f, 0.25f), new Color(0.7f, 0.4f, 0.9f) };
        gm.team1ColorList = new List<Color> { new Color(0.9f, 0.25f, 0.25f), new Color(0.95f, 0.6f, 0.2f), new Color(0.85f, 0.3f, 0.7f) };
        gm.team2ColorList = new List<Color> { new Color(0.25f, 0.45f, 0.95f), new Color(0.3f, 0.8f, 0.45f), new Color(0.3f, 0.85f, 0.85f) };
        gm.team1NameList = new List<string> { "Reds", "Tigers", "Roses" };
        gm.team2NameList = new List<string> { "Blues", "Frogs", "Waves" };

        // The arena's border walls: static boxes whose inner faces stand half a fighter's body
        // outside +-46.4, so a fighter's centre stays within the arena of Ninja.isHitBorder.
        for (int i = 0; i < 4; i++)
        {
            BoxCollider2D wall = new GameObject("Wall" + i).AddComponent<BoxCollider2D>();
            // Walls 0 and 1 are tall, 10 by 200, for the left and right sides; walls 2 and 3 are
            // wide, for the top and bottom. The 200 length spans the 92.8 arena.
            wall.size = i < 2 ? new Vector2(10, 200) : new Vector2(200, 10);
            // For example, i=0 gives at=52: a 10-wide wall centred at 52 has its inner face at 47,
            // which is 46.4 plus 0.6, half the 1.2 body collider. Odd i gives -52.
            float at = (i % 2 == 0 ? 1 : -1) * (46.4f + 0.6f + 5);
            wall.transform.position = i < 2 ? new Vector3(at, 0, 0) : new Vector3(0, at, 0);
        }

        // The empty suffix builds the landscape canvas and "2" the portrait one, which chooses
        // which GameManager fields each fills.
        BuildCanvas(gm, "", 1920, 1080);
        BuildCanvas(gm, "2", 1080, 1920);
        // What GameManager holds once for both orientations stands outside their two canvases.
        GameObject shared = UI("UICanvasShared", null);
        gm.newPopupPanel = UI("NewPopupPanel", shared.transform, false);
        gm.popupVideoPlayerObject = UI("PopupVideo", gm.newPopupPanel.transform);
        gm.popupVideoPlayerObject.AddComponent<VideoPlayer>();
        gm.connectionLostPanel = UI("ConnectionLostPanel", shared.transform, false);
        gm.tutorialPlayer = UI("TutorialVideo", shared.transform, false).AddComponent<VideoPlayer>();
        // The screenshot code takes its scaler from the landscape canvas only.
        capture.cs = gm.UICanvasLandscape.GetComponent<CanvasScaler>();
        capture.iconTexture = Blank(64, 64, Color.white);
        capture.portraitBackground = Blank(720, 1280, Color.black);
        capture.iconPaddingX = 20; capture.iconPaddingY = 20;

        Ninja player = Player = BuildFighter("Player", true);
        PlayerController pc = player.gameObject.AddComponent<PlayerController>();
        pc.gameCamera = camera;
        pc.playerNinja = player;
        // The chained assignment sets all three landscape values to 12, and the line below sets
        // all three portrait values to 18.
        pc.initialZoomFactorLandscape = pc.cameraSizeLandscape = pc.minZoomValueLandscape = 12f;
        pc.initialZoomFactorPortrait = pc.cameraSizePortrait = pc.minZoomValuePortrait = 18f;
        // Each orientation's in-game screen gets its own inactive edge icon, and the arrow under
        // it is handed back through the out parameter.
        pc.targetEnemyIcon = EdgeArrow(gm.inGameScene.transform, out pc.targetEnemyArrow);
        pc.targetEnemyIcon2 = EdgeArrow(gm.inGameScene2.transform, out pc.targetEnemyArrow2);
        pc.lowAlphaWhite = new Color(1, 1, 1, 0.4f);
        pc.flagBonusScoreParticle = new GameObject("FlagBonusParticle").AddComponent<ParticleSystem>();
        pc.flagBonusScoreParticle.transform.SetParent(player.transform);
        // The player starts inactive; Run and Show treat an inactive player as not playing.
        player.gameObject.SetActive(false);
        gm.player = player;
        gm.playerController = pc;
        // Fill comes after the explicit assignments because it only fills fields that are still
        // null.
        Fill(pc);

        // Built as a non-player, so this prefab carries a Brain.
        GameObject ninjaPrefab = BuildFighter("Ninja", false).gameObject;
        // Pieces are 0.6-square trigger bodies, heavy and damped by their mass and drag.
        GameObject piecePrefab = Body("Piece", "Piece", 0.6f, true);
        piecePrefab.AddComponent<SpriteRenderer>();
        Rigidbody2D pieceBody = piecePrefab.GetComponent<Rigidbody2D>();
        pieceBody.mass = 40f; pieceBody.drag = 4f;
        piecePrefab.AddComponent<Piece>();
        GameObject littleSlime = Slime("LittleGreenPiece", 1f, 2.5f, 5f);
        GameObject bigSlime = Slime("BigGreenPiece", 2f, 2f, 4f);
        // The tree is registered as a prefab like the others but gets no pool; GameManager holds
        // it directly.
        GameObject tree = Body("Tree", "Tree", 2f, false);
        WalkingTree walker = tree.AddComponent<WalkingTree>();
        walker.headAnimation = SpineChild(tree.transform, "Head");
        walker.idleMovementSpeed = 1.5f; walker.runMovementSpeed = 5f; walker.speedChangeCooldown = 2f; walker.damageColorCooldown = 0.2f;
        gm.treePrefab = tree;
        foreach (GameObject prefab in new[] { ninjaPrefab, piecePrefab, littleSlime, bigSlime, tree }) Engine.MakePrefab(prefab);

        // Four pools: up to 27 fighters, 150 pieces, 15 little slimes and 5 big slimes; only the
        // piece pool leaves keepPopulation unset.
        pool.pools = new List<PoolManager.Pool>
        {
            new PoolManager.Pool { name = "Ninja", prefab = ninjaPrefab, size = 27, keepPopulation = true, respawnDelay = 1f },
            new PoolManager.Pool { name = "Piece", prefab = piecePrefab, size = 150 },
            new PoolManager.Pool { name = "LittleGreenPiece", prefab = littleSlime, size = 15, keepPopulation = true, respawnDelay = 5f },
            new PoolManager.Pool { name = "BigGreenPiece", prefab = bigSlime, size = 5, keepPopulation = true, respawnDelay = 5f },
        };

        // Filled last, so every field that BuildCanvas and the lines above set stays as set and
        // only the rest get placeholders.
        Fill(gm);
    }

    /// <summary>
    /// Set writes fields by name plus suffix, so each name built here must exist as a public field
    /// of GameManager in both forms; otherwise GetField gives null and Set throws.
    /// </summary>
    void BuildCanvas(GameManager gm, string s, float width, float height)
    {
        GameObject canvas = UI("UICanvas" + (s == "" ? "Landscape" : "Portrait"), null);
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(width, height);
        // Reference resolutions are 1280 by 720 for landscape and 720 by 1280 for portrait.
        canvas.AddComponent<CanvasScaler>().referenceResolution = s == "" ? new Vector2(1280, 720) : new Vector2(720, 1280);
        Set(gm, s == "" ? "UICanvasLandscape" : "UICanvasPortrait", canvas);
        Set(gm, "canvas" + s, canvas.transform);
        Transform c = canvas.transform;

        GameObject main = MakeScreen(gm, "mainScene" + s, c, true);
        Set(gm, "mainSceneInputField" + s, UI("NameField", main.transform).AddComponent<InputField>());
        Set(gm, "gameModeText" + s, UI("GameModeText", main.transform).AddComponent<Text>());
        UI("GameModeNewIcon", main.transform).AddComponent<NewIconScript>().uniqId = "GameModeIconBuild22";
        foreach (string f in new[] { "gameModeLeftArrow", "gameModeRightArrow" })
        {
            GameObject arrow = UI(f, main.transform);
            arrow.AddComponent<Image>();
            Set(gm, f + s, arrow.AddComponent<Button>());
        }
        // The play and skins buttons sit directly on the canvas, not under the main screen, so
        // they are not hidden with it.
        GameObject play = UI("PlayButton", c);
        play.AddComponent<Image>(); play.AddComponent<Button>();
        Set(gm, "defaultPlayButtonObject" + s, play);
        GameObject skinsButton = UI("SkinsButton", c);
        Set(gm, "skinsButtonObject" + s, skinsButton);
        Set(gm, "skinsButtonNewIcon" + s, UI("NewIcon", skinsButton.transform));
        Set(gm, "skinButtonAnimation" + s, UI("SkinButtonAnimation", skinsButton.transform).AddComponent<SkeletonGraphic>());

        GameObject dead = MakeScreen(gm, "deadScene" + s, c, false);
        Set(gm, "deadSceneInputField" + s, UI("NameField", dead.transform).AddComponent<InputField>());
        // The dead screen's title goes to differently named fields per orientation, not to a
        // suffixed pair.
        if (s == "2") gm.portraitDeadSceneTitle = UI("Title", dead.transform);
        else gm.deadSceneTitle = UI("Title", dead.transform);

        GameObject inGame = MakeScreen(gm, "inGameScene" + s, c, false);
        GameObject stick = UI("Joystick", inGame.transform);
        UI("Base", stick.transform); UI("Stick", stick.transform);
        Set(gm, "joyStick" + s, stick.AddComponent<SimpleJoystick>());
        GameObject attack = UI("AttackButton", inGame.transform);
        attack.AddComponent<UIButtonInputer>();
        // Only the landscape attack button is stored, and only the portrait scoreboard is stored
        // and raised by 65.
        if (s == "") gm.attackButton = (RectTransform)attack.transform;
        GameObject board = UI("Scoreboard", inGame.transform);
        if (s == "2") { gm.scoreboard2 = board; ((RectTransform)board.transform).anchoredPosition = new Vector2(0, 65); }
        GameObject rows = UI("Leaderboard", board.transform);
        Set(gm, "leaderBoard" + s, rows.transform);
        // Four rows whose children stay in order Highlight, Score, NameBox>Name; Show reads child
        // 1 and child 2's first child, so reordering breaks it.
        for (int i = 0; i < 4; i++)
        {
            GameObject row = UI("Row" + (i + 1), rows.transform);
            Set(gm, "scorePlayerHighlight" + (i + 1) + "Image" + s, UI("Highlight", row.transform).AddComponent<Image>());
            UI("Score", row.transform).AddComponent<Text>();
            UI("Name", UI("NameBox", row.transform).transform).AddComponent<Text>();
        }
        Set(gm, "multiKill" + s, Banner("MultiKill", inGame.transform, true));
        // Child 1 of the banner is the Text that Banner adds second.
        Set(gm, "multiKillText" + s, ((GameObject)Get(gm, "multiKill" + s)).transform.GetChild(1).GetComponent<Text>());
        Set(gm, "gameOverText" + s, Banner("GameOverText", inGame.transform, false));
        GameObject shot = UI("TakeScreenshotButton", inGame.transform);
        ((RectTransform)shot.transform).anchoredPosition = new Vector2(220, 0);
        Set(gm, "takeScreenshotButton" + s, shot.transform);
        Set(gm, "takeScreenshotButtonComponent" + s, shot.AddComponent<Button>());

        GameObject tutorial = MakeScreen(gm, "tutorialScene" + s, c, false);
        Tutorial tips = tutorial.AddComponent<Tutorial>();
        tips.description = UI("Description", tutorial.transform).AddComponent<Text>();
        tips.attackText = "Tap the sword button to swing your sword.";
        tips.blinkText = "Tap the blink button to dash away.";
        Set(gm, "tutorialText" + s, UI("Caption", tutorial.transform).AddComponent<Text>());

        MakeScreen(gm, "settingsScene" + s, c, false);
        MakeScreen(gm, "getPreviousLevelPopup" + s, c, false);
        GameObject shotPopup = MakeScreen(gm, "screenShotPopUp" + s, c, false);
        Set(gm, "screenshotImage" + s, UI("Screenshot", shotPopup.transform).AddComponent<RawImage>());
        MakeScreen(gm, "skinUnlockedScreen" + s, c, false);
        MakeScreen(gm, "ratePopUp" + s, c, false);

        GameObject skins = MakeScreen(gm, "skinsScene" + s, c, false);
        GameObject slider = UI("SkinsSlider", skins.transform);
        Set(gm, "skinsSlider" + s, slider.transform);
        GameObject tiles = UI("Skins", slider.transform);
        Set(gm, "skinsParent" + s, tiles.transform);
        // Both canvases get all 25 skin tiles, so each skin has two SkinController objects.
        foreach (string skin in SkinNames) Tile(skin, tiles.transform);
        GameObject adPanel = UI("WatchSkinAdPanel", skins.transform, false);
        Set(gm, "watchSkinAdPanel" + s, adPanel);
        GameObject waiting = UI("Waiting", adPanel.transform);
        Set(gm, "skinAdWaitingPanel" + s, waiting);
        Set(gm, "skinAdCooldownText" + s, UI("Cooldown", waiting.transform).AddComponent<Text>());
        Set(gm, "skinAdWaitDescriptionText" + s, UI("Description", waiting.transform).AddComponent<Text>());
        Set(gm, "skinAdReadyPanel" + s, UI("Ready", adPanel.transform));
        GameObject trySkin = UI("TrySkinPanel", skins.transform, false);
        Set(gm, "trySkinPanel" + s, trySkin);
        // The try panel is inactive and gets a TrySkin component whose ball animation is a child
        // graphic.
        trySkin.AddComponent<TrySkin>().ballAnim = UI("Roll", trySkin.transform).AddComponent<SkeletonGraphic>();

        // The flash, thumbnail and share filter start inactive, directly under the canvas.
        GameObject flash = UI("ScreenshotFlash", c, false);
        Set(gm, "screenshotFlash" + s, flash);
        Set(gm, "screenshotFlashImage" + s, flash.AddComponent<Image>());
        GameObject thumb = UI("ScreenshotThumbnail", c, false);
        Set(gm, "tempScreenshotParent" + s, thumb.transform);
        Set(gm, "screenshotTempImage" + s, thumb.AddComponent<RawImage>());
        Set(gm, "shareFilter" + s, UI("ShareFilter", c, false));
    }

    /// <summary>
    /// The screen object is named after its field, so a field name also finds the object by name.
    /// </summary>
    static GameObject MakeScreen(GameManager gm, string field, Transform canvas, bool active)
    {
        GameObject screen = UI(field, canvas, active);
        Set(gm, field, screen);
        return screen;
    }

    // Row 0 of the banner is its image, row 1 its text.
    static GameObject Banner(string name, Transform parent, bool active)
    {
        // Banners sit 120 units above their parent's centre.
        GameObject banner = UI(name, parent, active);
        ((RectTransform)banner.transform).anchoredPosition = new Vector2(0, 120);
        UI("Image", banner.transform).AddComponent<Image>();
        UI("Text", banner.transform).AddComponent<Text>();
        return banner;
    }

    static RectTransform EdgeArrow(Transform parent, out RectTransform arrow)
    {
        // The icon starts inactive; the arrow is a child that stays active.
        GameObject icon = UI("TargetEnemyIcon", parent, false);
        arrow = (RectTransform)UI("Arrow", icon.transform).transform;
        return (RectTransform)icon.transform;
    }

    // A skin tile, with plain unlock conditions of each kind that the tiles have.
    static void Tile(string skin, Transform parent)
    {
        GameObject tile = UI(skin, parent);
        SkinController t = tile.AddComponent<SkinController>();
        t.skinName = skin;
        // Only the first letter is capitalised: "oneeye" becomes "Oneeye".
        t.header = skin.Substring(0, 1).ToUpper() + skin.Substring(1);
        // Every skin but the default one starts locked.
        t.isLocked = skin != "jazz";
        // Red grows with name length: "jazz" (4 letters) gives 0.7 and "sheriff" (7 letters) gives
        // 0.85.
        t.skinColor = new Color(0.5f + skin.Length * 0.05f, 0.4f, 0.6f);
        t.adWatchCooldown = 1;
        // Each named skin sets one unlock condition; santa sets two, the ad flag and a count of 3.
        switch (skin)
        {
            case "jazz": t.isDefaultSkin = true; break;
            case "curl": t.killProgressCount = 50; break;
            case "spike": t.oneGameKillCount = 3; break;
            case "amon": t.scoreCount = 1000; break;
            case "vamp": t.surviveTime = 120; break;
            case "boo": t.slimeKillProgressCount = 20; break;
            case "zomb": t.collectPieceProgressCount = 200; break;
            case "bud": t.hitDummyProgressCount = 10; break;
            case "punk": t.oneGameSlimeKillCount = 5; break;
            case "maddoc": t.oneGameCollectPieceCount = 100; break;
            case "hanzo": t.oneGameHitDummyCount = 5; break;
            case "oneeye": t.teamModeScoreCount = 1500; break;
            case "calif": t.teamModeMaxPercentage = 60; break;
            case "squint": t.classicKillCount = 5; break;
            case "washer": t.flagKillCount = 3; break;
            case "frank": t.flagHoldTime = 30; break;
            case "mummy": t.teamKillCount = 3; break;
            case "witch": t.isTwoKillSkin = true; break;
            case "ginger": t.isThreeKillSkin = true; break;
            case "santa": t.isWatchAdSkin = true; t.adWatchCount = 3; break;
            case "moose": t.isLikeFacebookSkin = true; break;
            case "devil": t.isFollowTwitterSkin = true; break;
            case "native": t.isYoutubeSkin = true; break;
            case "sheriff": t.isInstagramSkin = true; break;
            case "tribal": t.classicScoreCount = 2000; break;
        }
        t.lockedPanel = UI("LockedPanel", tile.transform);
        t.bodyAnimation = UI("Body", tile.transform).AddComponent<SkeletonGraphic>();
        t.chooseColorPanel = UI("ChooseColorPanel", tile.transform);
        t.progressText = UI("ProgressText", tile.transform).AddComponent<Text>();
        // Fill runs after the child fields are set, so it only adds placeholders for the tile's
        // other null fields.
        Fill(t);
        // Only the default skin's tile gets a color selector, which drives that tile's body
        // animation.
        if (t.isDefaultSkin)
        {
            ColorSelector colors = t.chooseColorPanel.AddComponent<ColorSelector>();
            colors.jazzAnimation = t.bodyAnimation;
            Fill(colors);
        }
    }

    // A fighter: the body collider tagged Ninja is a child of the root, and the sword sits three
    // levels under it (root > body > hand > sword).
    static Ninja BuildFighter(string name, bool isPlayer)
    {
        GameObject root = new GameObject(name);
        // Both the root and its body collider carry the Ninja tag, so a hit on either part reports
        // a fighter.
        root.tag = "Ninja";
        root.AddComponent<Rigidbody2D>();
        Ninja n = root.AddComponent<Ninja>();
        n.ninjaName = name;
        n.bodyCollider = Child(root.transform, "BodyCollider").AddComponent<BoxCollider2D>();
        n.bodyCollider.gameObject.tag = "Ninja";
        n.bodyCollider.size = new Vector2(1.2f, 1.2f);
        n.body = Child(root.transform, "Body").transform;
        n.bodyAnimation = SpineChild(n.body, "Skeleton");
        n.handContainer = Child(n.body, "Hand").transform;
        GameObject sword = Child(n.handContainer, "Sword");
        // The sword is a trigger collider tagged Sword, so it overlaps bodies instead of pushing
        // them.
        sword.tag = "Sword";
        n.swordSprite = sword.AddComponent<SpriteRenderer>();
        BoxCollider2D blade = sword.AddComponent<BoxCollider2D>();
        blade.isTrigger = true;
        blade.size = new Vector2(0.4f, 1.8f);
        sword.AddComponent<Sword>();
        n.swordGlowSprite = Child(sword.transform, "Glow").AddComponent<SpriteRenderer>();
        n.swordTrail = Child(sword.transform, "Trail").AddComponent<TrailRenderer>();
        n.handSprite = Child(n.handContainer, "HandSprite").AddComponent<SpriteRenderer>();
        n.swordTiltSprite = Child(n.handContainer, "SwordTilt").AddComponent<SpriteRenderer>();
        GameObject label = Child(root.transform, "Name");
        label.AddComponent<MeshRenderer>();
        n.playerName = label.AddComponent<TextMesh>();
        n.playerName.font = new Font();
        n.playerName.fontSize = 40;
        n.firstRankCursor = Child(label.transform, "FirstRankCursor");
        n.bonusScoreText = Child(root.transform, "BonusScore").AddComponent<TextMesh>();
        n.flagText = Child(root.transform, "FlagText").AddComponent<TextMesh>();
        n.flagText.text = "Flag lost!";
        n.flagText.gameObject.SetActive(false);
        n.bonusPercentageText = Child(root.transform, "BonusPercentage").AddComponent<TextMesh>();
        n.dieEffectSprite = Child(root.transform, "DieEffect").AddComponent<SpriteRenderer>();
        n.blinkHeads = Child(root.transform, "BlinkHeads");
        n.headShadowList = new List<HeadShadow>();
        // Ten head shadows, each tied back to its fighter and starting inactive.
        for (int i = 0; i < 10; i++)
        {
            GameObject head = Child(n.blinkHeads.transform, "HeadShadow" + i);
            head.AddComponent<SpriteRenderer>();
            HeadShadow shadow = head.AddComponent<HeadShadow>();
            shadow.ownerNinja = n;
            shadow.jazzEye = Child(head.transform, "JazzEye");
            shadow.jazzEye.AddComponent<SpriteRenderer>();
            head.SetActive(false);
        }
        // An empty color array and black names are the starting values; the game may replace them.
        n.ninjaColorList = new Color[0];
        n.nameColor = Color.black;
        n.blinkDistance = 9f;
        n.initialBlinkTimer = 3f;
        // Only non-player fighters get a Brain, which makes decisions every 0.1 seconds at easy
        // difficulty.
        if (!isPlayer)
        {
            Brain brain = root.AddComponent<Brain>();
            brain.movementDecisionRate = 0.1f;
            brain.difficulty = Brain.AIDifficulty.Easy;
        }
        return n;
    }

    static GameObject Slime(string name, float size, float idleSpeed, float attackSpeed)
    {
        // The slime is a solid body named and tagged after itself, with a square side of the given
        // size.
        GameObject slime = Body(name, name, size, false);
        GameObject body = Child(slime.transform, "Body");
        body.AddComponent<SpriteRenderer>();
        GameObject health = Child(slime.transform, "Healthbar");
        GameObject dieEffect = SpineChild(slime.transform, "DieEffect").gameObject;
        Color green = new Color(0.4f, 0.85f, 0.3f);
        // Little slimes have size 1 and speeds 2.5/5; big slimes have size 2 and speeds 2/4. Both
        // share the green color and a 3-second slowdown, and only the big one gets a health sprite
        // under its health bar.
        if (name == "LittleGreenPiece")
        {
            LittleGreenPiece s = slime.AddComponent<LittleGreenPiece>();
            s.body = body; s.healthbar = health; s.dieEffect = dieEffect; s.pieceColor = green;
            s.idleSpeed = idleSpeed; s.attackSpeed = attackSpeed; s.slowdownTime = 3f;
        }
        else
        {
            BigGreenPiece s = slime.AddComponent<BigGreenPiece>();
            s.body = body; s.healthbar = health; s.dieEffect = dieEffect; s.pieceColor = green;
            s.healthSprite = Child(health.transform, "Health").transform;
            s.idleSpeed = idleSpeed; s.attackSpeed = attackSpeed; s.slowdownTime = 3f;
        }
        return slime;
    }

    /// <summary>
    /// A body gets a Rigidbody2D and a square BoxCollider2D of side size; trigger decides whether
    /// it blocks or only overlaps.
    /// </summary>
    static GameObject Body(string name, string tag, float size, bool trigger)
    {
        GameObject go = new GameObject(name);
        go.tag = tag;
        go.AddComponent<Rigidbody2D>();
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(size, size);
        box.isTrigger = trigger;
        return go;
    }

    static SkeletonAnimation SpineChild(Transform parent, string name)
    {
        // The MeshRenderer is added before the SkeletonAnimation component.
        GameObject go = Child(parent, name);
        go.AddComponent<MeshRenderer>();
        return go.AddComponent<SkeletonAnimation>();
    }

    static GameObject Child(Transform parent, string name)
    {
        GameObject go = new GameObject(name);
        // The local position is reset after parenting, so every child sits at its parent's origin.
        go.transform.SetParent(parent);
        go.transform.localPosition = Vector3.zero;
        return go;
    }

    static GameObject UI(string name, Transform parent, bool active = true)
    {
        // Created with a RectTransform so UI layout fields can use it. A null parent leaves it at
        // the root, and active=false hides it from the start.
        GameObject go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent);
        go.SetActive(active);
        return go;
    }

    static Texture2D Blank(int width, int height, Color color)
    {
        Texture2D t = new Texture2D(width, height, TextureFormat.ARGB32, false);
        // One color per pixel, width times height: a 4 by 4 blank sets 16 pixels.
        Color[] pixels = new Color[width * height];
        for (int i = 0; i < pixels.Length; i++) pixels[i] = color;
        t.SetPixels(pixels);
        return t;
    }

    /// <summary>
    /// Only public fields are found; a misspelled name gives null from GetField and so throws
    /// NullReferenceException.
    /// </summary>
    static void Set(object owner, string field, object value) { owner.GetType().GetField(field).SetValue(owner, value); }
    static object Get(object owner, string field) { return owner.GetType().GetField(field).GetValue(owner); }

    // Fills each remaining unset UI field and list with a fresh blank placeholder under the owner,
    // as an inspector would hold one.
    static void Fill(MonoBehaviour owner)
    {
        // Only public instance fields are filled. Value-type fields are never null, so they are
        // skipped.
        foreach (FieldInfo f in owner.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            object value = f.GetValue(owner);
            if (value != null) continue;
            Type t = f.FieldType;
            // A null List gets an empty list, a Sprite gets one named after the field, and a
            // Texture2D gets a 4 by 4 white blank.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(owner, Activator.CreateInstance(t));
            else if (t == typeof(Sprite)) f.SetValue(owner, new Sprite { name = f.Name });
            else if (t == typeof(Texture2D)) f.SetValue(owner, Blank(4, 4, Color.white));
            else if (Array.IndexOf(placeholderTypes, t) >= 0)
            {
                // For example, a null Text field named "scoreText" gets a child named "scoreText"
                // carrying a new Text. A GameObject field takes the object itself and a
                // RectTransform field takes its transform.
                GameObject go = UI(f.Name, owner.transform);
                f.SetValue(owner, t == typeof(GameObject) ? go : t == typeof(RectTransform) ? go.transform : (object)go.AddComponent(t));
            }
        }
    }
}
