/*
 * Runs one game session as a singleton: Awake and Start load skins and saved stats, spawn the AI
 * ninjas and pickups through PoolManager, and restore the saved game mode. Most UI widgets exist
 * twice, a landscape copy and a portrait copy suffixed 2, and orientationType picks which one is
 * read. A round runs from startGame, which zeroes the counters and activates the player, to
 * getDeadSceneCourutine, which saves stats, queues skin unlocks and then shows the screenshot
 * popup, the revive offer, an interstitial or the dead scene. Update redraws the leaderboard, team
 * bars, spectator camera and ad countdown every frame. Rewarded-ad results are routed by
 * tempAdSkin and isInTryMode.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using CnControls;
using UnityStandardAssets._2D;
using System.Collections.Generic;
using System.Collections;
using FyberPlugin;
using DG.Tweening;
using UnityEngine.UI.Extensions;
using UnityEngine.Video;
using UnityEngine.EventSystems;
using Spine;
using Spine.Unity;
using GameAnalyticsSDK;

public class GameManager : MonoBehaviour {

    /// <summary>
    /// How many AI ninjas SpawnNinjas creates. printScores also uses it to draw a starting rank
    /// while the player has no score: Random.Range(27 - 5, 27 + 1) with ints returns 22 to 27
    /// inclusive.
    /// </summary>
    private static int NUMBER_OF_NINJAS  = 27;
	/// <summary>
	/// How many pieces Start spawns in one batch. After that, SpawnPieceTimer adds one more piece
	/// every 0.4 seconds for as long as this object runs coroutines.
	/// </summary>
	private static int NUMBER_OF_SPAWNINGPIECES = 100;
    /// <summary>
    /// How many small green pieces are spawned once in Start. Each is registered both here and with
    /// AIManager.
    /// </summary>
    private static int NUMBER_OF_LITTLE_GREENPIECES = 15;
    private static int NUMBER_OF_BIG_GREENPIECES = 5;
    private static int NUMBER_OF_SPAWNINGTREE = 3;

    /// <summary>
    /// The lowest round score at which the revive popup is offered. The check is playerScore &gt;=
    /// 500, so 500 qualifies and 499 goes straight to the interstitial and dead-scene path.
    /// </summary>
    private static int startBiggerTreshold = 500;

	/// <summary>
	/// Set by the first GameManager to run Awake. Other scripts reach this manager through it.
	/// </summary>
	public static GameManager Instance;

	/// <summary>
	/// Map bounds for random spawning. Each spawn method keeps an inset from these edges: 7 units
	/// for pieces, 10 for ninjas and 15 for trees.
	/// </summary>
	public float max_x_position;
	public float max_y_position;
	public float min_x_position;
	public float min_y_position;
	public float mapRange;
    public float initialMoveSpeed;

	//Scene objects
	public GameObject deadScene;
    public GameObject deadScene2;
    public GameObject mainScene;
    public GameObject mainScene2;
    public GameObject inGameScene;
    public GameObject inGameScene2;
    public GameObject tutorialScene;
	public GameObject tutorialScene2;
    public GameObject settingsScene;
    public GameObject settingsScene2;
    public GameObject getPreviousLevelPopup;
    public GameObject getPreviousLevelPopup2;
    public GameObject screenShotPopUp;
    public GameObject screenShotPopUp2;
    public GameObject skinUnlockedScreen;
    public GameObject skinUnlockedScreen2;
    public GameObject skinsScene;
    public GameObject skinsScene2;
    public GameObject ratePopUp;
    public GameObject ratePopUp2;
    public GameObject UICanvasLandscape;
    public GameObject UICanvasPortrait;

    //Scene buttons
    public GameObject defaultPlayButtonObject;
    public GameObject defaultPlayButtonObject2;
    public GameObject rateButton;
    public GameObject rateButton2;
    public GameObject shareGameButton;
    public GameObject shareGameButton2;
	public GameObject facebookLikeButton;
    public GameObject facebookLikeButton2;
    public GameObject twitterLikeButton;
    public GameObject twitterLikeButton2;

    //Ninja things
    public GameObject multiKill;
    public GameObject multiKill2;
    public GameObject treePrefab;
	/// <summary>
	/// The human-controlled ninja. Whether its GameObject is active is the round-in-progress flag
	/// that startGame, revive and Update check.
	/// </summary>
	public Ninja player;
	public PlayerController playerController;

    //Scoreboards
    public GameObject teamModeScoreboard;
    public GameObject teamModeScoreboard2;
    public GameObject scoreboard2;

    //Match results scene
    public GameObject matchResultsClassicArea;
    public GameObject matchResultsClassicArea2;
    public GameObject matchResultsFlagArea;
    public GameObject matchResultsFlagArea2;
    public GameObject matchResultsTeamArea;
    public GameObject matchResultsTeamArea2;
    public GameObject matchResultsClassicAreaWeb;
    public GameObject matchResultsFlagAreaWeb;
    public GameObject matchResultsTeamAreaWeb;
    public RectTransform matchResults;
    public GameObject matchResultsWeb;
    public float matchResultsWebOffsetY;
    public float matchResultsWebOffsetX = 80f;

    //Controllers
    public CnControls.SimpleJoystick joyStick;
    public CnControls.SimpleJoystick joyStick2;
    public EventSystem eventSystem;

    //Settings and UI buttons
    public GameObject settingsChangeOrientationButton;
    public GameObject settingsChangeOrientationButton2;
    public GameObject settingsOkButton;
    public GameObject settingsOkButton2;
    public GameObject settingsLockImage;
    public GameObject settingsLockImage2;
    public GameObject settingsRotateText;
    public GameObject settingsRotateText2;
    public GameObject gameOverText;
    public GameObject gameOverText2;
    public GameObject socialLeaderboardButton;
    public GameObject settingsButton;
    public GameObject gameAnalyticsObject;
    public GameObject crossPromotionPanel;
    public RectTransform tutorialButton;
    public RectTransform skinButtonPanel;
    public RectTransform middlePart;
    public RectTransform attackButton;
    public RectTransform blinkButton;
    public GameObject skinsNextButton;
    public GameObject skinsPrevButton;
    public GameObject connectionLostPanel;
    public GameObject watchSkinAdPanel;
    public GameObject watchSkinAdPanel2;
    public GameObject skinAdWaitingPanel;
    public GameObject skinAdWaitingPanel2;
    public GameObject skinAdReadyPanel;
    public GameObject skinAdReadyPanel2;
    public GameObject skinsExitButton;
    public GameObject skinsExitButton2;
    public GameObject trySkinPanel;
    public GameObject trySkinPanel2;
    public RectTransform playerboard;
    public GameObject screenshotFlash;
    public GameObject screenshotFlash2;
    public GameObject youtubeButton;
    public GameObject youtubeButton2;
    public GameObject instagramButton;
    public GameObject instagramButton2;
    public GameObject skinsButtonNewIcon;
    public GameObject skinsButtonNewIcon2;
    public GameObject deadSceneTitle;
    public GameObject portraitDeadSceneTitle;
    public Image matchResultsWebImage;
    public GameObject shareFilter;
    public GameObject shareFilter2;
    public GameObject skinsButtonObject;
    public GameObject skinsButtonObject2;

    //Hierarchy parents
    public Transform leaderBoard;
    public Transform leaderBoard2;
    public Transform idleBlinkHeadsParent;
    public Transform skinsParent;
    public Transform skinsParent2;

    //Tutorial screens
    public GameObject tutorialParent;
    public GameObject tutorialWebParent;
    public GameObject newPopupPanel;
    public GameObject popupVideoPlayerObject;
    public GameObject tutorialBackgroundShadow;
    public GameObject tutorialBackgroundShadowWeb;

    //Eventsystem
	public delegate void GameActions();
	public delegate void MobileNetworkCheck(bool isOnline);
    public static event GameActions OnGameStart;
    public static event GameActions OnGameEnd;
    /// <summary>
    /// An instance delegate, not an event. ChangeGameMode invokes it without a null check, so Awake
    /// must subscribe SetGameForGameMode before Start calls ChangeGameMode.
    /// </summary>
    public GameActions OnChangeGameMode;
    /// <summary>
    /// Raised by ChangeMobileNetworkStatus only when the reachability result differs from the
    /// previous frame, not on every frame.
    /// </summary>
    public static event MobileNetworkCheck OnMobileNetworkChanged;

    //Time values
    public float playerDieTime;
    /// <summary>
    /// Seconds the player held the flag this round. It is saved as lastFlagHoldTime and compared
    /// with bestFlagHoldTime in capture-the-flag mode.
    /// </summary>
    public float playerFlagTime;
    public float swordSwingTime;
    public float blinkAnimTime;
    public float headShadowFadeOutTime; 
	
	public float blinkCameraDamping;
	public float dampingReverseTime;

	//Sword size
	public float minSwordSize;
	public float maxSwordSize;
    public float swordColliderOffset;

    //Countdown values
    public float cameraChangeTargetCooldown;
	public float initialMultiKillTimer;
    public float flagCooldown;
    public float flagScore;
    public float flagTextFadeOutTime;

    //Game mode related
    public enum GameMode {
        CLASSIC, HOLD_THE_FLAG, TEAM, COUNT
    }
    /// <summary>
    /// The current mode, written only by ChangeGameMode. Update, startGame, the stat saving and the
    /// leaderboard colors all branch on it.
    /// </summary>
    public GameMode gameMode;

    //Orientation
    public enum OrientationType {
        LANDSCAPE, PORTRAIT
    }
    public OrientationType orientationType;

    //Multikill Gifs
    public string twoKillText;
	public string threeKillText;
	public string fourKillText;
	public string fiveKillText;
	public string sixKillText;
	public string sevenKillText;
	public string eightKillText;
	public string nineKillText;
	public string tenKillText;

    //Texts
    public Text tutorialScreenText;
    public Text reviveScoreText;
    public Text reviveKillText;
    public Text multiKillText;
    public Text playerboardKillText;
    public Text playerboardTimeText;
    public Text skinAdCooldownText;
    public Text skinAdWatchProgressText;
    public Text skinAdWaitDescriptionText;
    public Text skinAdWatchCountText;
    public Text gameModeText;

    public Text tutorialScreenText2;
    public Text reviveScoreText2;
    public Text reviveKillText2;
    public Text multiKillText2;
    public Text playerboardKillText2;
    public Text playerboardTimeText2;
    public Text skinAdCooldownText2;
    public Text skinAdWatchProgressText2;
    public Text skinAdWaitDescriptionText2;
    public Text skinAdWatchCountText2;
    public Text gameModeText2;

    public Text team1Name;
    public Text team2Name;
    public Text team1Score;
    public Text team2Score;
    public Text team1PercentageText;
    public Text team2PercentageText;

    public Text team1Name2;
    public Text team2Name2;
    public Text team1Score2;
    public Text team2Score2;
    public Text team1PercentageText2;
    public Text team2PercentageText2;

    public Text lastKillTextClassic;
    public Text lastPlayerScoreTextClassic;
    public Text lastSurviveTimeTextClassic;

    public Text bestKillTextClassic;
    public Text bestPlayerScoreTextClassic;
    public Text bestSurviveTimeTextClassic;

    public Text lastKillTextFlag;
    public Text lastPlayerScoreTextFlag;
    public Text lastFlagHoldTimeText;

    public Text bestKillTextFlag;
    public Text bestPlayerScoreTextFlag;
    public Text bestFlagHoldTimeText;

    public Text lastKillTextTeam;
    public Text lastPlayerScoreTextTeam;
    public Text lastSurviveTimeTextTeam;

    public Text bestKillTextTeam;
    public Text bestPlayerScoreTextTeam;
    public Text bestSurviveTimeTextTeam;

    public Text lastKillTextClassicWeb;
    public Text lastPlayerScoreTextClassicWeb;
    public Text lastSurviveTimeTextClassicWeb;

    public Text bestKillTextClassicWeb;
    public Text bestPlayerScoreTextClassicWeb;
    public Text bestSurviveTimeTextClassicWeb;

    public Text lastKillTextFlagWeb;
    public Text lastPlayerScoreTextFlagWeb;
    public Text lastHoldFlagTimeTextWeb;

    public Text bestKillTextFlagWeb;
    public Text bestPlayerScoreTextFlagWeb;
    public Text bestHoldFlagTimeTextWeb;

    public Text lastKillTextTeamWeb;
    public Text lastPlayerScoreTextTeamWeb;
    public Text lastSurviveTimeTextTeamWeb;

    public Text bestKillTextTeamWeb;
    public Text bestPlayerScoreTextTeamWeb;
    public Text bestSurviveTimeTextTeamWeb;

    public Text lastKillTextClassic2;
    public Text lastPlayerScoreTextClassic2;
    public Text lastSurviveTimeTextClassic2;

    public Text bestKillTextClassic2;
    public Text bestPlayerScoreTextClassic2;
    public Text bestSurviveTimeTextClassic2;

    public Text lastKillTextFlag2;
    public Text lastPlayerScoreTextFlag2;
    public Text lastFlagHoldTimeText2;

    public Text bestKillTextFlag2;
    public Text bestPlayerScoreTextFlag2;
    public Text bestFlagHoldTimeText2;

    public Text lastKillTextTeam2;
    public Text lastPlayerScoreTextTeam2;
    public Text lastSurviveTimeTextTeam2;

    public Text bestKillTextTeam2;
    public Text bestPlayerScoreTextTeam2;
    public Text bestSurviveTimeTextTeam2;

    //Private values
    private bool isRated;
	private bool isFirstTutorial;
	/// <summary>
	/// Set while the rate popup is up. getDeadSceneCourutine then skips the dead-scene and ad
	/// routing, which closeRatePopup or rateGame finish instead.
	/// </summary>
	private bool ratePopUpShowed;
    /// <summary>
    /// Gate for the revive offer. It is cleared by revive and CloseRevive, and set again only when
    /// a round that did not start from a revive ends without an offer, so any revive offer is
    /// followed by one round without one.
    /// </summary>
    private bool isStartBiggerReady;
    /// <summary>
    /// Set by takeScreenshot during a round. At round end it sends the flow to the screenshot popup
    /// instead of the revive or dead scene; closeScreenShotScreen and startGame clear it.
    /// </summary>
    private bool screenshotTaken;
    /// <summary>
    /// Makes Update slide the screenshot button in only once per round. startGame resets it.
    /// </summary>
    private bool screenShotButtonOpened;
    private bool hasExtraAd;
    private bool adFree;

    /// <summary>
    /// closeSettingsScene reads this value to decide where to return.
    /// </summary>
    private int settingsType; //0 = mainScene, 1 = deadScene, 2 = newGame
    // 1st Canvas: Landscape
    // 2nd Canvas: Portrait

    //Static values
    public Vector2 webScale = new Vector2(0.8f, 0.8f);
    public float buttonsWebScale = 0.8f;
    public float gameScreenItemsWebScale = 0.75f;
    public Vector2 helpButtonWebanchoredPos = new Vector2(944, 365);
    public Vector2 blinkButtonWebAnchoredPosition = new Vector3(-50, 50);
    public HorizontalScrollSnap skinsHorizontalScrollSnap;
    public Vector2 centerAnchorPoint = new Vector2(0.5f, 0.5f);

    //GFX
    public Vector3 connectionLostPlayerPosition = new Vector3(30f, 30f, 0);
    public Vector2 skinsScrollViewWebSizeDelta = new Vector2(2198, 898);
    public Vector3 playerboardWebAnchoredPosition = new Vector3(20.9f, -180, 0);
    public Vector3 skinsScrollViewWebAnchoredPosition = new Vector3(-20, -100, 0);

    //Stats related
    public InputField mainSceneInputField;
    public InputField deadSceneInputField;
    public InputField mainSceneInputField2;
    public InputField deadSceneInputField2;

    public RawImage screenshotImage;
    public RawImage screenshotImage2;
    public RawImage screenshotTempImage;
    public RawImage screenshotTempImage2;
    public Image matchResultsImage;
    public Image matchResultsImage2;

    //Spines
    public SkeletonGraphic skinButtonAnimation;
    public SkeletonGraphic skinButtonAnimation2;
    public SkeletonGraphic unlockedSkinAnimation;
    public SkeletonGraphic unlockedSkinAnimation2;
    public SkeletonGraphic orientationAnimation;
    public SkeletonGraphic orientationAnimation2;
    public SkeletonGraphic lockOpenAnimation;
    public SkeletonGraphic lockOpenAnimation2;

    private Slot jazzEar;
    private Slot jazzEar2;
    private Slot jazzEyebrow;
    private Slot jazzSecondColor;
    private Slot jazzBody;
    private Slot jazzLeg2;
    private Slot jazzLeg;
    private Slot jazz2Ear;
    private Slot jazz2Ear2;
    private Slot jazz2Eyebrow;
    private Slot jazz2SecondColor;
    private Slot jazz2Body;
    private Slot jazz2Leg2;
    private Slot jazz2Leg;

    public SkeletonGraphic unlockedSkinImage;
    public SkeletonGraphic unlockedSkinImage2;
    public Image unlockedSkinBackgroundImage;
    public Image unlockedSkinSwordImage;
    public Image unlockedSkinBackgroundImage2;
    public Image unlockedSkinSwordImage2;
    public Image skinAdCharacterImage;
    public Image skinAdCharacterImage2;

    public RectTransform skinsSlider;
    public RectTransform takeScreenshotButton;
    public RectTransform skinsSlider2;
    public RectTransform takeScreenshotButton2;

    private Slot flagSlot;
    private Slot flagPoleSlot;
    private Slot flagSlot2;
    private Slot flagPoleSlot2;
    private Slot flag2Slot;
    private Slot flag2Slot2;

    //Other necessary values
    public Image screenshotFlashImage;
    public Image screenshotFlashImage2;

    public VideoPlayer tutorialPlayer;
    public VideoPlayer popupVideoPlayer;

    /// <summary>
    /// AI ninjas in spawn order, with ninjaId set to index + 1. SpawnNinjas hands this list to
    /// AIManager. printScores and CalculatePercentages read score, ninjaId, teamId and color from
    /// every entry.
    /// </summary>
    public List<Ninja> ninjas;
    /// <summary>
    /// Every spawned green piece, small and big. The same objects are also added to
    /// AIManager.greenPieces.
    /// </summary>
    public List<GameObject> greenPieces;
	/// <summary>
	/// Palette for getRandomColor and for the jazz skin tint chosen by defaultSkinColorId.
	/// </summary>
	public List<Color> colorList;
    /// <summary>
    /// Parallel lists indexed by teamModeIndex. team1ColorList, team2ColorList, team1NameList and
    /// team2NameList need at least team1ColorList.Count entries each.
    /// </summary>
    public List<Color> team1ColorList;
    public List<Color> team2ColorList;
    public List<string> team1NameList;
    public List<string> team2NameList;
    /// <summary>
    /// Candidate AI names. Start appends each line of the nickNames resource, and SpawnNinjas
    /// removes every name it assigns so no two AI ninjas share one.
    /// </summary>
    public List<String> pNames;
    public List<string> noAdsNames = new List<string>();

    /// <summary>
    /// Skin controllers under skinsParent, in child order. unlockedSkinList holds indices into this
    /// list.
    /// </summary>
    public List<SkinController> skinsList;
    /// <summary>
    /// The subset of skinsList with adWatchCount above zero. checkForRewardLoad scans it to decide
    /// whether a rewarded ad should be preloaded.
    /// </summary>
    public List<SkinController> adSkinsList;
    /// <summary>
    /// Portrait skin controllers under skinsParent2. Their lock state is read from the same saved
    /// status records, matched by skin name.
    /// </summary>
    public List<SkinController> skinsList2;

    /// <summary>
    /// Per-round counters. startGame zeroes them, revive restores them from the temp snapshot, and
    /// getDeadSceneCourutine saves them.
    /// </summary>
    public int playerScore;
    public int playerKillCount;
    public int playerSlimeKillCount;
    public int playerCollectPieceCount;
    public int playerHitDummyCount;
    public int team1TotalScore;
    public int team2TotalScore;
    public int teamModeTotalScore;
    /// <summary>
    /// Random row picked in SetGameForGameMode, so the two team names and colors always come from
    /// the same index of the four team lists.
    /// </summary>
    public int teamModeIndex;
    /// <summary>
    /// Set to 1 or 2 when team mode is set up. Random.Range(0, 10) gives 0 to 9, and 0 to 4 picks
    /// team 1, so each team has a 5 in 10 chance.
    /// </summary>
    public int playerTeamId;
    /// <summary>
    /// Whole-number shares from 0 to 100 of the summed ninja scores, recomputed every frame in team
    /// mode by CalculatePercentages.
    /// </summary>
    public int team1Percentage;
    public int team2Percentage;
    /// <summary>
    /// Rounds started, stored in PlayCount. It is incremented in startGame unless the round resumes
    /// from a revive, and a value of 2 or more enables the notification prompt.
    /// </summary>
    public int playCount;

	public float playerSwordSize;

    public Image team1BarTip;
    public Image team1Bar;
    public Image team2BarTip;
    public Image team2Bar;

    public Image team1BarTip2;
    public Image team1Bar2;
    public Image team2BarTip2;
    public Image team2Bar2;

    //Scoreboard highlight images
    public Image scorePlayerHighlight1Image;
    public Image scorePlayerHighlight2Image;
    public Image scorePlayerHighlight3Image;
    public Image scorePlayerHighlight4Image;
    public Image scorePlayerHighlight1Image2;
    public Image scorePlayerHighlight2Image2;
    public Image scorePlayerHighlight3Image2;
    public Image scorePlayerHighlight4Image2;

    /// <summary>
    /// Read when a rewarded ad finishes, to route the result to TrySkinGameStarter.
    /// getDeadSceneCourutine clears it together with trySkin at the end of each round.
    /// </summary>
    public bool isInTryMode;
    /// <summary>
    /// Last reachability result. ChangeMobileNetworkStatus compares each frame's value against it
    /// so the event fires only on change.
    /// </summary>
    public bool hasInternetConnection;
    public bool playerPlayedTeamMode;

    /// <summary>
    /// Queue of skinsList indices whose unlock condition is met but whose unlock screen has not
    /// been shown. CheckUnlockedSkin appends to it, and each display takes and removes the head.
    /// </summary>
    private List<int> unlockedSkinList;
	
	/// <summary>
	/// The player's 1-based place in the sorted score list. It is shared by printScores and
	/// printScores2 and shown on the fourth leaderboard row when the player is not in the top
	/// three.
	/// </summary>
	private int playerRank;
	
	/// <summary>
	/// Snapshot of the round's stats, taken when the revive popup or screenshot popup opens. revive
	/// copies it back into the live counters; CloseRevive and revive zero it afterwards.
	/// </summary>
	private int tempPlayerDieTime;
	private int tempPlayerScore;
	private int tempPlayerKill;
    private int tempPlayerSlimeKillCount;
    private int tempPlayerCollectPieceCount;
    private int tempPlayerHitDummyCount;

    private float tempPlayerSwordSize;
	/// <summary>
	/// Counts down only while the player object is inactive. At 0 or below, Update picks a new
	/// ninja for the camera to follow.
	/// </summary>
	private float cameraChangeTargetTimer;
    private float tempPlayerFlagTime;

    //Array values
    private Text[] leaderboardNames;
	private Text[] leaderboardScores;

    private Text[] leaderboardNames2;
    private Text[] leaderboardScores2;

    //Other necessary things
	private Ninja cameraRandomTarget;

    /// <summary>
    /// Scratch value for looking up saved skin status records while the skin lists are built.
    /// </summary>
    private SaveState.SkinStatus tempSkinStatus; //use this for local values
    private ScrollRect skinsScrollView;
    private RectTransform skinsScrollViewRectTransform;
    private SkinRefList tempSkinRef;

    [Serializable]
    public class SkinRefList
    {
        public string skinName;
        public Color skinColor;
        public Sprite swordSprite;
        public Sprite swordGlowSprite;

        public string SkinName
        {
            get { return this.skinName; }
            set { this.skinName = value; }
        }
    }

    //New game modes
    public Button gameModeLeftArrow;
    public Button gameModeRightArrow;
    public Button gameModeLeftArrow2;
    public Button gameModeRightArrow2;

    /// <summary>
    /// Components cached in Awake from the play button and arrow objects, so
    /// ChangeSpritesForGameMode can swap sprites on both canvases without calling GetComponent
    /// again.
    /// </summary>
    private Button defaultPlayButton;
    private Button defaultPlayButton2;
    private Image defaultPlayButtonImage;
    private Image defaultPlayButtonImage2;
    private Image gameModeLeftArrowImage;
    private Image gameModeRightArrowImage;
    private Image gameModeLeftArrowImage2;
    private Image gameModeRightArrowImage2;

    //Button sprites
    public Sprite playButtonClassicModeSprite;
    public Sprite playButtonCaptureTheFlagSprite;
    public Sprite playButtonPressedClassicModeSprite;
    public Sprite playButtonPressedCaptureTheFlagSprite;

    //Arrow sprites
    public Sprite gameModeArrowClassicMode;
    public Sprite gameModeArrowPressedClassicMode;
    public Sprite gameModeArrowCaptureTheFlag;
    public Sprite gameModeArrowPressedCaptureTheFlag;

    public Sprite playButtonTeamModeSprite;
    public Sprite playButtonPressedTeamModeSprite;
    public Sprite gameModeArrowTeamMode;
    public Sprite gameModeArrowPressedTeamMode;

    //Match results
    public Sprite matchResultsClassic;
    public Sprite matchResultsHoldTheFlag;
    public Sprite matchResultsTeam;

    public Sprite matchResultsClassicWeb;
    public Sprite matchResultsHoldTheFlagWeb;
    public Sprite matchResultsTeamWeb;

    //Scoreboard highligt sprite
    public Sprite scorePlayerHighlightDefault;
    public Sprite scorePlayerHighlightTeam;

    //Blink sprites
    public Sprite amonBlinkSprite;
    public Sprite budBlinkSprite;
    public Sprite califBlinkSprite;
    public Sprite curlBlinkSprite;
    public Sprite hanzoBlinkSprite;
    public Sprite jazzBlinkSprite;
    public Sprite spikeBlinkSprite;
    public Sprite zombBlinkSprite;
    public Sprite booBlinkSprite;
    public Sprite maddocBlinkSprite;
    public Sprite oneeyeBlinkSprite;
    public Sprite punkBlinkSprite;
    public Sprite squintBlinkSprite;
    public Sprite vampBlinkSprite;
    public Sprite washerBlinkSprite;
    public Sprite frankBlinkSprite;
    public Sprite mummyBlinkSprite;
    public Sprite witchBlinkSprite;
    public Sprite gingerBlinkSprite;
    public Sprite santaBlinkSprite;
    public Sprite mooseBlinkSprite;
    public Sprite devilBlinkSprite;
    public Sprite nativeBlinkSprite;
    public Sprite sheriffBlinkSprite;
    public Sprite tribalBlinkSprite;

    public SkinController trySkin;

	/// <summary>
	/// Camera follow component whose target Update switches between the player and a random ninja.
	/// </summary>
	private UnityStandardAssets._2D.Follow2DCamera follow2DCamera;

    /// <summary>
    /// Time of the last ad watched for the skin shown in the ad panel, decoded from the skin's
    /// AdTime pref. The countdown in Update runs to this time plus tempAdAddedTime hours.
    /// </summary>
    private DateTime tempAdDateTime;
    private DateTime tempAdCheckDateTime;
    private TimeSpan skinAdTimeDifference;
    private TimeSpan skinAdCheckTimeDifference;

    /// <summary>
    /// The skin whose ad panel is open. While it is non-null, a rewarded-ad result is counted for
    /// this skin instead of try mode or revive; closeSkinAdPanel and onSkinAdWatched clear it.
    /// </summary>
    private SkinController tempAdSkin;
    private SkinController tempSkin;

    /// <summary>
    /// The cooldown in hours of tempAdSkin, copied in GetSkinAdPanel so Update can keep counting
    /// down without the SkinController.
    /// </summary>
    private int tempAdAddedTime;

    /// <summary>
    /// The skin most recently shown on the unlock screen.
    /// </summary>
    private SkinController lastUnlockedSkin;

    /// <summary>
    /// Awake appends to this list and never creates it, so it must come already built from
    /// serialization.
    /// </summary>
    public List<SkinRefList> skinRefList;
    public string closeToastText;
    /// <summary>
    /// Seconds during which a second Escape press quits. Update counts backButtonTimer up to this
    /// value and then disarms backButtonPressed.
    /// </summary>
    public float backButtonCooldown;
    private float backButtonTimer;
    private bool backButtonPressed;
    /// <summary>
    /// Mirrors the IsNotificationPermissionShown pref, so CheckAndInitializeNotification asks for
    /// notification permission only once per install.
    /// </summary>
    private bool isNotificationPermissionShown;
    /// <summary>
    /// False while an interstitial shown by this class is on screen. ReturnFromInterstitial sets it
    /// back to true, and the notification prompt waits for that.
    /// </summary>
    private bool isReturnedFromInterstitial;

    /// <summary>
    /// Current flag carrier in capture-the-flag mode. SetGameForGameMode sets it and
    /// ChangeNinjaWithFlag replaces it.
    /// </summary>
    public Ninja ninjaWithFlag;

    //Spawn and UI helpers
    private Vector3 spawnPosition;
    private Vector3 tempCursorPosition;
    private GameObject tempObj;
    private SpriteState playButtonSpriteState;
    private SpriteState gameModeArrowSpriteState;

    /// <summary>
    /// PlayerPrefs keys. GetInt returns 0 for a key that was never set, so a new key value shows
    /// the skins badge and the new popup once more to every player.
    /// </summary>
    private string skinsNewIconPrefId = "IconBuild22";
    private string popupPrefId = "PopupBuild22";
    /// <summary>
    /// Awake parks the skin panels this far away while they are active. ResetPanelsPosition uses
    /// their skeletons a few frames later and then moves them back to the origin.
    /// </summary>
    private Vector3 outOfScreen = new Vector3(10000f, 10000f, 10000f);
    /// <summary>
    /// Fully transparent color, used to hide Spine flag slots that SetToSetupPose makes visible.
    /// </summary>
    private Color transparent = new Color(0f, 0f, 0f, 0f);
    /// <summary>
    /// One cached end-of-frame instruction, reused by the frame-waiting coroutines.
    /// </summary>
    private WaitForEndOfFrame wfeof = new WaitForEndOfFrame();
    private Vector3 buttonClickScale = new Vector3(1.2f, 1.2f, 1f);
    private Vector3 tempScale = Vector3.one;

    //Unlocked skin flag slots
    private Slot unlockedSkinFlagSlot;
    private Slot unlockedSkinFlagPoleSlot;
    private Slot unlockedSkinFlag2Slot;
    private Slot unlockedSkinFlagSlot2;
    private Slot unlockedSkinFlagPoleSlot2;
    private Slot unlockedSkinFlag2Slot2;

    //Android toast
    private AndroidJavaObject currentActivity;
    private AndroidJavaObject context;
    private AndroidJavaObject javaString;
    private AndroidJavaObject toast;
    private AndroidJavaClass UnityPlayer;
    private AndroidJavaClass Toast;

    /// <summary>
    /// Runs before Start. It sets the singleton, reads prefs, caches components, builds the
    /// leaderboard arrays and both skin lists, equips the saved skin, parks the panels off screen
    /// and subscribes SetGameForGameMode, which Start's ChangeGameMode call relies on.
    /// </summary>
    void Awake()
    {
        if (GameManager.Instance == null)
        {
			GameManager.Instance = this;
		} else
        {
			Destroy(this);
		}

        //Initialize GameAnalytics
        GameAnalytics.Initialize();

        //Set min setting so only target frame rate is the one which mastah choose
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 60;

        // A missing PlayCount key reads as 0. startGame increments the value, and Start and
        // CheckAndInitializeNotification compare it against 2.
        playCount = PlayerPrefs.GetInt("PlayCount", 0);
        isNotificationPermissionShown = PlayerPrefs.GetInt("IsNotificationPermissionShown", 0) == 0 ? false : true;
        // Starts true so the notification prompt is not held back before any interstitial has been
        // shown.
        isReturnedFromInterstitial = true;
        // Any interstitial result, shown or not, reopens the notification gate through
        // ReturnFromInterstitial.
        AdManager.OnInterstitialAdResult += ReturnFromInterstitial;


    	// Restores the last name saved by startGame into both dead-scene fields.
    	deadSceneInputField.text = PlayerPrefs.GetString("PlayerName");
        deadSceneInputField2.text = PlayerPrefs.GetString("PlayerName");
		// The follow component lives on the player controller's camera, so playerController must
		// be assigned before Awake runs.
		follow2DCamera = playerController.gameCamera.GetComponent<UnityStandardAssets._2D.Follow2DCamera>();

        defaultPlayButton = defaultPlayButtonObject.GetComponent<Button>();
        defaultPlayButton2 = defaultPlayButtonObject2.GetComponent<Button>();
        defaultPlayButtonImage = defaultPlayButtonObject.GetComponent<Image>();
        defaultPlayButtonImage2 = defaultPlayButtonObject2.GetComponent<Image>();
        gameModeLeftArrowImage = gameModeLeftArrow.GetComponent<Image>();
        gameModeLeftArrowImage2 = gameModeLeftArrow2.GetComponent<Image>();
        gameModeRightArrowImage = gameModeRightArrow.GetComponent<Image>();
        gameModeRightArrowImage2 = gameModeRightArrow2.GetComponent<Image>();
        popupVideoPlayer = popupVideoPlayerObject.GetComponent<VideoPlayer>();

        //Initialize lists and other things
        leaderboardNames = new Text[leaderBoard.childCount];
		leaderboardScores = new Text[leaderBoard.childCount];

		for(int i = 0; i < leaderboardNames.Length; i++)
        {
			leaderboardNames[i] = leaderBoard.GetChild(i).GetChild(2).GetChild(0).GetComponent<Text>();
			leaderboardScores[i] = leaderBoard.GetChild(i).GetChild(1).GetComponent<Text>();
		}

        leaderboardNames2 = new Text[leaderBoard2.childCount];
        leaderboardScores2 = new Text[leaderBoard2.childCount];

        for (int i = 0; i < leaderboardNames2.Length; i++)
        {
            leaderboardNames2[i] = leaderBoard2.GetChild(i).GetChild(2).GetChild(0).GetComponent<Text>();
            leaderboardScores2[i] = leaderBoard2.GetChild(i).GetChild(1).GetComponent<Text>();
        }

        //Initialize skin data
        skinsList = new List<SkinController>();
        adSkinsList = new List<SkinController>();
        for (int i = 0; i < skinsParent.childCount; i++)
        {
            tempSkin = skinsParent.GetChild(i).GetComponent<SkinController>();
            skinsList.Add(tempSkin);
            
            //Skin referanslari
            tempSkinRef = new SkinRefList();
            tempSkinRef.skinName = tempSkin.skinName;
            tempSkinRef.skinColor = tempSkin.skinColor;
            tempSkinRef.swordSprite = tempSkin.swordSprite;
            tempSkinRef.swordGlowSprite = tempSkin.swordGlowSprite;
            skinRefList.Add(tempSkinRef);

            // A null result means this skin name was never saved, so it gets a fresh status
            // record. It then keeps whatever isLocked value the scene object had.
            tempSkinStatus = SaveManager.Instance.state.skinsStatus.Find(x => x.name == skinsList[i].skinName);
            if(tempSkinStatus == null)
            {
                SaveManager.Instance.AddSkinStatus(skinsList[i].skinName);
            } else
            {
                skinsList[i].isLocked = tempSkinStatus.isLocked;
            }

            if (skinsList[i].adWatchCount > 0)
            {
                adSkinsList.Add(skinsList[i]);
            }
        }

        // First launch has no equipped skin, so the first skin marked isDefaultSkin becomes it. At
        // least one child must have that flag, because Find returns null when none matches.
        if(SaveManager.Instance.state.equippedSkinName == null)
        {
            SaveManager.Instance.SetEquippedSkinName(skinsList.Find(x => x.isDefaultSkin == true).skinName);
        }

        // Names are compared exactly, so a saved name that no longer matches any skin leaves
        // nothing equipped here.
        for(int i = 0; i < skinsList.Count; i++)
        {
            if(skinsList[i].skinName == SaveManager.Instance.state.equippedSkinName)
            {
                skinsList[i].equipSkin();
            }
        }

        // Created empty here and filled by CheckUnlockedSkin, which ResetPanelsPosition calls a
        // few frames later.
        unlockedSkinList = new List<int>();

        // Portrait skins read the same status records as the landscape list. They are not added to
        // skinRefList or adSkinsList.
        skinsList2 = new List<SkinController>();
        for (int i = 0; i < skinsParent2.childCount; i++)
        {
            skinsList2.Add(skinsParent2.GetChild(i).GetComponent<SkinController>());

            tempSkinStatus = SaveManager.Instance.state.skinsStatus.Find(x => x.name == skinsList2[i].skinName);
            if (tempSkinStatus == null)
            {
                SaveManager.Instance.AddSkinStatus(skinsList2[i].skinName);
            }
            else
            {
                skinsList2[i].isLocked = tempSkinStatus.isLocked;
            }
        }

        for (int i = 0; i < skinsList2.Count; i++)
        {
            if (skinsList2[i].skinName == SaveManager.Instance.state.equippedSkinName)
            {
                skinsList2[i].equipSkin();
            }
        }

        // The badge shows until getSkinsScene stores 1 under the same key.
        if (PlayerPrefs.GetInt(skinsNewIconPrefId) == 0)
        {
            skinsButtonNewIcon.SetActive(true);
            skinsButtonNewIcon2.SetActive(true);
        }
        else
        {
            skinsButtonNewIcon.SetActive(false);
            skinsButtonNewIcon2.SetActive(false);
        }

        tutorialParent.SetActive(true);
        tutorialWebParent.SetActive(false);

        // Each skin panel is activated while far off screen, so its skeleton can come up unseen.
        // ResetPanelsPosition brings the panels back and deactivates them after five frames.
        skinsScene.transform.localPosition = outOfScreen;
        skinsScene.SetActive(true);
        skinUnlockedScreen.transform.localPosition = outOfScreen;
        skinUnlockedScreen.SetActive(true);
        // The portrait canvas is switched on here and off again in Start and ResetPanelsPosition,
        // so its children are initialized before any orientation change.
        UICanvasPortrait.SetActive(true);

        skinsScene2.transform.localPosition = outOfScreen;
        skinsScene2.SetActive(true);
        skinUnlockedScreen2.transform.localPosition = outOfScreen;
        skinUnlockedScreen2.SetActive(true);


        // Moves stats saved before the per-mode fields existed into the classic fields. It runs
        // while the classic best survive time is still 0, for example copying a saved
        // bestSurviveTime of 45 into bestSurviveTimeClassic. Once that classic value is above 0,
        // it stops running.
        if (SaveManager.Instance.state.bestSurviveTimeClassic <= 0 && !SaveManager.Instance.state.isFirstPlay)
        {
            SaveManager.Instance.SetBestKillClassic(SaveManager.Instance.state.bestKill);
            SaveManager.Instance.SetBestScoreClassic(SaveManager.Instance.state.bestScore);
            SaveManager.Instance.SetBestSurviveTimeClassic(SaveManager.Instance.state.bestSurviveTime);

            SaveManager.Instance.SetLastKillClassic(SaveManager.Instance.state.lastKill);
            SaveManager.Instance.SetLastScoreClassic(SaveManager.Instance.state.lastScore);
            SaveManager.Instance.SetLastSurviveTimeClassic(SaveManager.Instance.state.lastSurviveTime);
        }

        // Every later ChangeGameMode call then reconfigures the scoreboard, match results and flag
        // or team setup.
        OnChangeGameMode += SetGameForGameMode;
    }

	void Start()
    {
        // NotificationHandler.Initialize starts OneSignal on every launch from the third play on,
        // so its handlers run; only CheckAndInitializeNotification records that the prompt was
        // shown.
        if (playCount >= 2)
        {
            NotificationHandler.Initialize();
        }

        //Add more names to our list
        TextAsset namesFile = Resources.Load<TextAsset>("nickNames");
        string[] lines = namesFile.text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < lines.Length; i++)
        {
            pNames.Add(lines[i]);
        }

        //Spawn our ninjas
        SpawnNinjas();

		//Spawn our banana pieces
		SpawnPieces (NUMBER_OF_SPAWNINGPIECES);
        // Runs for the lifetime of this object. After the first batch of 100, it adds one piece
        // every 0.4 seconds, which is about 150 per minute.
        StartCoroutine(SpawnPieceTimer(0.4f));

        //Spawn our little green pieces
        SpawnLittleGreenPiece();

        //Spawn our big green pieces
        SpawnBigGreenPiece();

        //Spawn our trees
        SpawnTree();

        // The player joins AIManager's ninja list after the AI ninjas, so AI code works with the
        // player as one more ninja.
        AIManager.Instance.ninjas.Add(player);

        // Counts app launches. A missing key reads as 0, so the first launch stores 1.
        PlayerPrefs.SetInt("SessionCount", PlayerPrefs.GetInt("SessionCount") + 1);
		isRated = PlayerPrefs.GetInt ("GameRated", 0) == 0 ? false : true;

        //Get social platform button
        if(SaveManager.Instance.state.socialButtonNextId == 0)
        {
            ChangeSocialPlatformButton(facebookLikeButton, facebookLikeButton2);
        } else if(SaveManager.Instance.state.socialButtonNextId == 1)
        {
            ChangeSocialPlatformButton(twitterLikeButton, twitterLikeButton2);
        } else if (SaveManager.Instance.state.socialButtonNextId == 2)
        {
            ChangeSocialPlatformButton(youtubeButton, youtubeButton2);
        } else if (SaveManager.Instance.state.socialButtonNextId == 3)
        {
            ChangeSocialPlatformButton(instagramButton, instagramButton2);
        } else
        {
            ChangeSocialPlatformButton(facebookLikeButton, facebookLikeButton2);
        }

        // The revive offer is available in the first round of each launch.
        isStartBiggerReady = true;

        //Set classic mode stat texts
        lastKillTextClassic.text = string.Empty + SaveManager.Instance.state.lastKillClassic;
        lastPlayerScoreTextClassic.text = string.Empty + SaveManager.Instance.state.lastScoreClassic;
        lastSurviveTimeTextClassic.text = string.Empty + SaveManager.Instance.state.lastSurviveTimeClassic + "s";

        bestKillTextClassic.text = string.Empty + SaveManager.Instance.state.bestKillClassic;
        bestPlayerScoreTextClassic.text = string.Empty + SaveManager.Instance.state.bestScoreClassic;
        bestSurviveTimeTextClassic.text = string.Empty + SaveManager.Instance.state.bestSurviveTimeClassic + "s";

        lastKillTextFlag.text = string.Empty + SaveManager.Instance.state.lastKillFlag;
        lastPlayerScoreTextFlag.text = string.Empty + SaveManager.Instance.state.lastScoreFlag;
        lastFlagHoldTimeText.text = string.Empty + SaveManager.Instance.state.lastFlagHoldTime + "s";

        bestKillTextFlag.text = string.Empty + SaveManager.Instance.state.bestKillFlag;
        bestPlayerScoreTextFlag.text = string.Empty + SaveManager.Instance.state.bestScoreFlag;
        bestFlagHoldTimeText.text = string.Empty + SaveManager.Instance.state.bestFlagHoldTime + "s";

        lastKillTextTeam.text = string.Empty + SaveManager.Instance.state.lastKillTeam;
        lastPlayerScoreTextTeam.text = string.Empty + SaveManager.Instance.state.lastScoreTeam;
        lastSurviveTimeTextTeam.text = string.Empty + SaveManager.Instance.state.lastSurviveTimeTeam + "s";

        bestKillTextTeam.text = string.Empty + SaveManager.Instance.state.bestKillTeam;
        bestPlayerScoreTextTeam.text = string.Empty + SaveManager.Instance.state.bestScoreTeam;
        bestSurviveTimeTextTeam.text = string.Empty + SaveManager.Instance.state.bestSurviveTimeTeam + "s";

        //Web stuff

        lastKillTextClassic2.text = string.Empty + SaveManager.Instance.state.lastKillClassic;
        lastPlayerScoreTextClassic2.text = string.Empty + SaveManager.Instance.state.lastScoreClassic;
        lastSurviveTimeTextClassic2.text = string.Empty + SaveManager.Instance.state.lastSurviveTimeClassic + "s";

        bestKillTextClassic2.text = string.Empty + SaveManager.Instance.state.bestKillClassic;
        bestPlayerScoreTextClassic2.text = string.Empty + SaveManager.Instance.state.bestScoreClassic;
        bestSurviveTimeTextClassic2.text = string.Empty + SaveManager.Instance.state.bestSurviveTimeClassic + "s";

        lastKillTextFlag2.text = string.Empty + SaveManager.Instance.state.lastKillFlag;
        lastPlayerScoreTextFlag2.text = string.Empty + SaveManager.Instance.state.lastScoreFlag;
        lastFlagHoldTimeText2.text = string.Empty + SaveManager.Instance.state.lastFlagHoldTime + "s";

        bestKillTextFlag2.text = string.Empty + SaveManager.Instance.state.bestKillFlag;
        bestPlayerScoreTextFlag2.text = string.Empty + SaveManager.Instance.state.bestScoreFlag;
        bestFlagHoldTimeText2.text = string.Empty + SaveManager.Instance.state.bestFlagHoldTime + "s";

        lastKillTextTeam2.text = string.Empty + SaveManager.Instance.state.lastKillTeam;
        lastPlayerScoreTextTeam2.text = string.Empty + SaveManager.Instance.state.lastScoreTeam;
        lastSurviveTimeTextTeam2.text = string.Empty + SaveManager.Instance.state.lastSurviveTimeTeam + "s";

        bestKillTextTeam2.text = string.Empty + SaveManager.Instance.state.bestKillTeam;
        bestPlayerScoreTextTeam2.text = string.Empty + SaveManager.Instance.state.bestScoreTeam;
        bestSurviveTimeTextTeam2.text = string.Empty + SaveManager.Instance.state.bestSurviveTimeTeam + "s";

        //Check for first play

        if (SaveManager.Instance.state.isFirstPlay)
        {
            mainScene.SetActive(true);
            deadScene.SetActive(false);

            mainScene2.SetActive(true);
            inGameScene2.SetActive(false);
            deadScene2.SetActive(false);
            inGameScene.SetActive(false);
        }
        else
        {
            deadScene.SetActive(true);
            mainScene.SetActive(false);
            inGameScene.SetActive(false);
            defaultPlayButtonObject.gameObject.SetActive(true);

            deadScene2.SetActive(true);
            mainScene2.SetActive(false);
            inGameScene2.SetActive(false);
            defaultPlayButtonObject2.gameObject.SetActive(true);
        }
        // Zero makes Update pick a spectator target on the first frame the player is inactive.
        cameraChangeTargetTimer = 0;
        // Start always shows the landscape canvas and landscape camera size. The portrait canvas
        // is used only after orientationChanger switches orientationType in settings.
        UICanvasPortrait.SetActive(false);
        UICanvasLandscape.SetActive(true);
        playerController.gameCamera.orthographicSize = playerController.cameraSizeLandscape;
        // On a first play the skin button is set up after the first round, by
        // getDeadSceneCourutine.
        if (SaveManager.Instance.state.isFirstPlay == false)
        {
            StartCoroutine(SetSkinButtonAnimation(orientationType));
        }
        // Restores the saved mode through ChangeGameMode, so the labels, sprites and
        // SetGameForGameMode all run. Any int outside the enum, for example 7, loads as classic.
        switch((GameMode)SaveManager.Instance.state.gameMode)
        {
            case GameMode.HOLD_THE_FLAG:
                ChangeGameMode(GameMode.HOLD_THE_FLAG);
                break;
            case GameMode.TEAM:
                ChangeGameMode(GameMode.TEAM);
                break;
            case GameMode.CLASSIC:
                ChangeGameMode(GameMode.CLASSIC);
                break;
            default:
                ChangeGameMode(GameMode.CLASSIC);
                break;
        }

        // The new-content popup is checked at launch only for returning players. First-time
        // players get it after their first round.
        if(!SaveManager.Instance.state.isFirstPlay)
        {
            CheckNewPopup();
        }

        // Runs five frames later, after the parked panels and their skeletons have had time to
        // initialize.
        StartCoroutine(ResetPanelsPosition());
    }

    /// <summary>
    /// Subscribed in Awake for every interstitial result. It reopens the notification gate and asks
    /// for permission if the other conditions hold.
    /// </summary>
    void ReturnFromInterstitial(string placementId, AdStatus status)
    {
        isReturnedFromInterstitial = true;
        CheckAndInitializeNotification();
    }
    /// <summary>
    /// Waits five end-of-frame ticks, hides the flag slots on both unlock previews, returns the
    /// parked panels to the origin and deactivates them. It then checks unlock conditions and shows
    /// the first pending unlock; closeSkinUnlockedScreen shows the rest one by one.
    /// </summary>
    private IEnumerator ResetPanelsPosition()
    {
        for (int i = 0; i < 5; i++)
        {
            yield return wfeof;
        }

        // SetToSetupPose on these skeletons shows every attachment, flag included, so the flag
        // slots are made transparent.
        unlockedSkinImage.Skeleton.FindSlot("flag/flag_walking_f0").SetColor(transparent);
        unlockedSkinImage.Skeleton.FindSlot("flag/flag_idle_f0").SetColor(transparent);
        unlockedSkinImage.Skeleton.FindSlot("flag/flagPole").SetColor(transparent);

        unlockedSkinImage2.Skeleton.FindSlot("flag/flag_walking_f0").SetColor(transparent);
        unlockedSkinImage2.Skeleton.FindSlot("flag/flag_idle_f0").SetColor(transparent);
        unlockedSkinImage2.Skeleton.FindSlot("flag/flagPole").SetColor(transparent);

        skinsScene.transform.localPosition = Vector3.zero;
        skinsScene.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
        skinsScene.SetActive(false);
        skinUnlockedScreen.transform.localPosition = Vector3.zero;
        skinUnlockedScreen.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
        skinUnlockedScreen.SetActive(false);
        UICanvasPortrait.SetActive(false);

        skinsScene2.transform.localPosition = Vector3.zero;
        skinsScene2.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
        skinsScene2.SetActive(false);
        skinUnlockedScreen2.transform.localPosition = Vector3.zero;
        skinUnlockedScreen2.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
        skinUnlockedScreen2.SetActive(false);
        CheckUnlockedSkin();
        if (unlockedSkinList.Count > 0)
        {
            StartCoroutine(getSkinUnlockScreen(skinsList[unlockedSkinList[0]]));
            unlockedSkinList.Remove(unlockedSkinList[0]);
        }
    }

    /// <summary>
    /// Waits until the button skeleton exists, applies the equipped skin, resets it to setup pose
    /// and hides the flag slots. It is started again after rounds, settings, skins and unlocks so
    /// the button always shows the current skin.
    /// </summary>
    private IEnumerator SetSkinButtonAnimation(OrientationType orientationId)
    {
        if (orientationId == OrientationType.LANDSCAPE)
        {
            yield return new WaitWhile(() => skinButtonAnimation.Skeleton == null);
            //Skins Animation
            jazzEar = skinButtonAnimation.Skeleton.FindSlot("ear");
            jazzEar2 = skinButtonAnimation.Skeleton.FindSlot("ear2");
            jazzEyebrow = skinButtonAnimation.Skeleton.FindSlot("eyebrow_single");
            jazzSecondColor = skinButtonAnimation.Skeleton.FindSlot("jazz/jazz_body_secondColor");
            jazzBody = skinButtonAnimation.Skeleton.FindSlot("body");
            jazzLeg = skinButtonAnimation.Skeleton.FindSlot("leg");
            jazzLeg2 = skinButtonAnimation.Skeleton.FindSlot("leg2");

            //Flag
            flagSlot = skinButtonAnimation.Skeleton.FindSlot("flag/flag_walking_f0");
            flag2Slot = skinButtonAnimation.Skeleton.FindSlot("flag/flag_idle_f0");
            flagPoleSlot = skinButtonAnimation.Skeleton.FindSlot("flag/flagPole");

            // SetSkin swaps attachments only; SetToSetupPose afterwards resets slot colors and
            // attachments to the new skin's defaults, which is why the tint below comes after it.
            skinButtonAnimation.Skeleton.SetSkin(SaveManager.Instance.state.equippedSkinName);
            skinButtonAnimation.Skeleton.SetToSetupPose();
            

            //Hide the flag because setupPose shows everything
            flagSlot.SetColor(transparent);
            flag2Slot.SetColor(transparent);
            flagPoleSlot.SetColor(transparent);

            // Only the jazz skin is tinted, with colorList[defaultSkinColorId]. That id must be a
            // valid index into colorList.
            if (SaveManager.Instance.state.equippedSkinName == "jazz")
            {
                jazzEar.SetColor(colorList[SaveManager.Instance.state.defaultSkinColorId]);
                jazzEar2.SetColor(colorList[SaveManager.Instance.state.defaultSkinColorId]);
                jazzEyebrow.SetColor(colorList[SaveManager.Instance.state.defaultSkinColorId]);
                jazzSecondColor.SetColor(colorList[SaveManager.Instance.state.defaultSkinColorId]);
                jazzBody.SetColor(colorList[SaveManager.Instance.state.defaultSkinColorId]);
                jazzLeg.SetColor(colorList[SaveManager.Instance.state.defaultSkinColorId]);
                jazzLeg2.SetColor(colorList[SaveManager.Instance.state.defaultSkinColorId]);
            }
        } else if(orientationId == OrientationType.PORTRAIT)
        {
            yield return new WaitWhile(() => skinButtonAnimation.Skeleton == null);
            //Skins Animation
            jazz2Ear = skinButtonAnimation2.Skeleton.FindSlot("ear");
            jazz2Ear2 = skinButtonAnimation2.Skeleton.FindSlot("ear2");
            jazz2Eyebrow = skinButtonAnimation2.Skeleton.FindSlot("eyebrow_single");
            jazz2SecondColor = skinButtonAnimation2.Skeleton.FindSlot("jazz/jazz_body_secondColor");
            jazz2Body = skinButtonAnimation2.Skeleton.FindSlot("body");
            jazz2Leg = skinButtonAnimation2.Skeleton.FindSlot("leg");
            jazz2Leg2 = skinButtonAnimation2.Skeleton.FindSlot("leg2");


            //Flag
            flagSlot2 = skinButtonAnimation2.Skeleton.FindSlot("flag/flag_walking_f0");
            flag2Slot2 = skinButtonAnimation2.Skeleton.FindSlot("flag/flag_idle_f0");
            flagPoleSlot2 = skinButtonAnimation2.Skeleton.FindSlot("flag/flagPole");

            skinButtonAnimation2.Skeleton.SetSkin(SaveManager.Instance.state.equippedSkinName);
            skinButtonAnimation2.Skeleton.SetToSetupPose();

            //Hide the flag because setupPose shows everything
            flagSlot2.SetColor(transparent);
            flag2Slot2.SetColor(transparent);
            flagPoleSlot2.SetColor(transparent);

            if (SaveManager.Instance.state.equippedSkinName == "jazz")
            {
                jazz2Ear.SetColor(colorList[SaveManager.Instance.state.defaultSkinColorId]);
                jazz2Ear2.SetColor(colorList[SaveManager.Instance.state.defaultSkinColorId]);
                jazz2Eyebrow.SetColor(colorList[SaveManager.Instance.state.defaultSkinColorId]);
                jazz2SecondColor.SetColor(colorList[SaveManager.Instance.state.defaultSkinColorId]);
                jazz2Body.SetColor(colorList[SaveManager.Instance.state.defaultSkinColorId]);
                jazz2Leg.SetColor(colorList[SaveManager.Instance.state.defaultSkinColorId]);
                jazz2Leg2.SetColor(colorList[SaveManager.Instance.state.defaultSkinColorId]);
            }
        }
    }

	/// <summary>
	/// Runs every frame: leaderboard and team bars for the active orientation, screenshot button,
	/// spectator camera, camera size, ad countdown, screenshot flash, network status and
	/// back-button handling.
	/// </summary>
	void Update()
    {
        // Only the active orientation's leaderboard is rebuilt. The other copy keeps its old text
        // until orientationType changes.
        if(orientationType == OrientationType.LANDSCAPE)
        {
            printScores();
            // Team bars are recomputed every frame in team mode. This also updates the saved team
            // maximum percentage through CalculateTeamStatistics.
            if (gameMode == GameMode.TEAM)
            {
                SetTeamModeBars();
            }
        }
        else if (orientationType == OrientationType.PORTRAIT)
        {
            printScores2();
            if (gameMode == GameMode.TEAM)
            {
                SetTeamModeBars2();
            }
        }

        // After 3 seconds alive in a round, the screenshot button slides in once.
        // screenShotButtonOpened stops it from starting again until startGame resets it.
        if (!player.isDead && playerDieTime > 3 && !screenShotButtonOpened)
        {
            screenShotButtonOpened = true;
            StartCoroutine(takeScreenshotButtonMover(true));
        }

		// While the player is out of the round, the camera follows a random ninja and switches
		// every cameraChangeTargetCooldown seconds.
		if(!player.gameObject.activeSelf) {
			cameraChangeTargetTimer -= Time.deltaTime;
			if(cameraChangeTargetTimer <= 0) {
				cameraChangeTargetTimer = cameraChangeTargetCooldown;
				cameraRandomTarget = ninjas [UnityEngine.Random.Range (0, ninjas.Count - 1)];
				while (cameraRandomTarget == player.transform) {
					cameraRandomTarget = ninjas [UnityEngine.Random.Range (0, ninjas.Count - 1)];
				}

                follow2DCamera.target = cameraRandomTarget.transform;
			}

			// A dead target zeroes the timer, so the next frame's countdown drops below zero and a
			// new target is picked.
			if(cameraRandomTarget.isDead) {
				cameraChangeTargetTimer = 0;
			}

		} else
        {
			follow2DCamera.target = player.transform;
		}

        // Set every frame so the camera size follows orientationType right after
        // orientationChanger flips it.
        if (orientationType == OrientationType.LANDSCAPE)
        {
            playerController.gameCamera.orthographicSize = playerController.cameraSizeLandscape;
        } else if(orientationType == OrientationType.PORTRAIT)
        {
            playerController.gameCamera.orthographicSize = playerController.cameraSizePortrait;
        }

        if (!player.isDead && playerDieTime > 3 && !screenShotButtonOpened)
        {
            screenShotButtonOpened = true;
            StartCoroutine(takeScreenshotButtonMover(true));
        }
        //Web stuff

        if (orientationType == OrientationType.LANDSCAPE)
        {
            // While the landscape cooldown text is visible, it shows the time left until the last
            // watch time plus the cooldown hours. For example, a watch at 10:00 with a 4-hour
            // cooldown shows 01:30:00 at 12:30. Once that time passes, GetSkinAdPanel rebuilds the
            // panel in its ready state.
            if (skinAdCooldownText != null)
            {
                if (skinAdCooldownText.gameObject.activeInHierarchy)
                {
                    if (DateTime.Compare(tempAdDateTime.AddHours(tempAdAddedTime), DateTime.Now) > 0)
                    {
                        skinAdTimeDifference = tempAdDateTime.AddHours(tempAdAddedTime) - DateTime.Now;
                        // The TimeSpan's ticks become a DateTime from year 1, so HH:mm:ss prints
                        // the remaining hours, minutes and seconds as long as less than 24 hours
                        // remain.
                        skinAdCooldownText.text = new DateTime(skinAdTimeDifference.Ticks).ToString("HH:mm:ss");
                    }
                    else
                    {
                        GetSkinAdPanel(tempAdSkin.skinName, tempAdSkin.adWatchCount, tempAdSkin);
                    }
                }
            }
        }
        else
        {
            // The same countdown for the portrait panel. It shares tempAdDateTime and
            // tempAdAddedTime with the landscape branch.
            if (skinAdCooldownText2 != null)
            {
                if (skinAdCooldownText2.gameObject.activeInHierarchy)
                {
                    if (DateTime.Compare(tempAdDateTime.AddHours(tempAdAddedTime), DateTime.Now) > 0)
                    {
                        skinAdTimeDifference = tempAdDateTime.AddHours(tempAdAddedTime) - DateTime.Now;
                        skinAdCooldownText2.text = new DateTime(skinAdTimeDifference.Ticks).ToString("HH:mm:ss");
                    }
                    else
                    {
                        GetSkinAdPanel(tempAdSkin.skinName, tempAdSkin.adWatchCount, tempAdSkin);
                    }
                }
            }
        }

        // isFlashing is set by TempScreenshotTaker and cleared by ScreenshotFlash itself when the
        // alpha reaches 0.
        if (isFlashing)
        {
            ScreenshotFlash();
        }

        // Carrier data and local network both count as online. Only a change from the stored value
        // raises OnMobileNetworkChanged.
        ChangeMobileNetworkStatus(Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork || Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork);

        // The first Escape press shows the close toast and arms backButtonPressed; a second press
        // while it is still armed quits. With a 2-second cooldown, presses at 0 and 1.5 seconds
        // quit, but a second press at 2.5 seconds only shows the toast again.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (backButtonPressed)
            {
                Application.Quit();
            }
            else
            {
                backButtonPressed = true;
                backButtonTimer = 0;
                ShowToast(closeToastText);
            }
        }

        // The timer runs up to backButtonCooldown, clamps there and disarms the quit. A new first
        // press resets it to 0, which starts the run again.
        if (backButtonTimer < backButtonCooldown)
        {
            backButtonTimer += Time.deltaTime;
            if (backButtonTimer >= backButtonCooldown)
            {
                backButtonTimer = backButtonCooldown;
                backButtonPressed = false;
            }
        }
    }

    //Ninja spawn
    private void SpawnNinjas() {
		for (int i = 0; i < NUMBER_OF_NINJAS; i++) {
			
			// Ninjas stay 10 units inside the map bounds and sit at z = 1.
			spawnPosition = new Vector3(UnityEngine.Random.Range(min_x_position + 10, max_x_position - 10), UnityEngine.Random.Range(min_y_position + 10, max_y_position - 10), 1);
            

            
            ninjas.Add(PoolManager.Instance.Spawn("Ninja", spawnPosition, Quaternion.identity).GetComponent<Ninja>());

			// Random.Range with ints excludes the upper bound, so any index of pNames can be
			// drawn. pNames needs at least NUMBER_OF_NINJAS names, because each draw removes one.
			ninjas [i].SetName (pNames [UnityEngine.Random.Range (0, pNames.Count)]);
            // Ids run from 1 to NUMBER_OF_NINJAS. printScores matches players by these ids.
            ninjas[i].ninjaId = i + 1;
            // Places the first-rank cursor left of the name. It adds the font advance of each
            // character in the first half of the name, scales the sum by 0.019 and adds 0.4. For
            // example, "Ninja" has the first half "Ni"; advances of 20 and 10 give 30 × 0.019 =
            // 0.57, so x = −0.97.
            tempCursorPosition = Vector3.zero;
            float totalTextSize = 0f;
            string firstPart = ninjas[i].ninjaName.Substring(0, ninjas[i].ninjaName.Length / 2);
            for (int j = 0; j < firstPart.Length; j++)
            {
                CharacterInfo ci;
                // Characters the font cannot report are skipped and add no width.
                if (ninjas[i].playerName.font.GetCharacterInfo(firstPart[j], out ci, ninjas[i].playerName.fontSize, ninjas[i].playerName.fontStyle))
                {
                    totalTextSize += ci.advance * 0.019f;
                }
            }

            tempCursorPosition.x = -totalTextSize - 0.4f;
            ninjas[i].firstRankCursor.transform.localPosition = tempCursorPosition;

            // Removed after use, so later ninjas cannot draw the same name.
            pNames.Remove (ninjas [i].ninjaName);
		}
        AIManager.Instance.ninjas = ninjas;
    }

    //Piece spawn
    private void SpawnPieces (int spawnCount)
	{
		for (int i = 0; i < spawnCount; i++) {
			
			spawnPosition = new Vector3 (UnityEngine.Random.Range (min_x_position + 7, max_x_position - 7), UnityEngine.Random.Range (min_y_position + 7, max_y_position - 7) , 0);
			
			PoolManager.Instance.Spawn ("Piece", spawnPosition, Quaternion.identity);
		}
	}

    /// <summary>
    /// Endless loop: one piece every time seconds at a random position. It stops only when the
    /// coroutine or this object stops.
    /// </summary>
    private IEnumerator SpawnPieceTimer(float time)
    {
        while (true)
        {
            spawnPosition = new Vector3(UnityEngine.Random.Range(min_x_position + 7, max_x_position - 7), UnityEngine.Random.Range(min_y_position + 7, max_y_position - 7), 0);

            PoolManager.Instance.Spawn("Piece", spawnPosition, Quaternion.identity);
            yield return new WaitForSeconds(time);
        }
    }

    //Little green piece spawn
    private void SpawnLittleGreenPiece()
    {
        for (int i = 0; i < NUMBER_OF_LITTLE_GREENPIECES; i++)
        {

            spawnPosition = new Vector3(UnityEngine.Random.Range(min_x_position + 7, max_x_position - 7), UnityEngine.Random.Range(min_y_position + 7, max_y_position - 7), 1);

            tempObj = PoolManager.Instance.Spawn("LittleGreenPiece", spawnPosition, Quaternion.identity);

            greenPieces.Add(tempObj);
            AIManager.Instance.greenPieces.Add(tempObj);
        }
    }

    //Big green piece spawn
    private void SpawnBigGreenPiece()
    {
        for (int i = 0; i < NUMBER_OF_BIG_GREENPIECES; i++)
        {

            spawnPosition = new Vector3(UnityEngine.Random.Range(min_x_position + 7, max_x_position - 7), UnityEngine.Random.Range(min_y_position + 7, max_y_position - 7), 1);

            tempObj = PoolManager.Instance.Spawn("BigGreenPiece", spawnPosition, Quaternion.identity);

            greenPieces.Add(tempObj);
            AIManager.Instance.greenPieces.Add(tempObj);
        }
    }

    //Tree spawn
    private void SpawnTree()
    {
        GameObject treeParent = new GameObject();
        treeParent.name = "[Tree]";
        for (int i = 0; i < NUMBER_OF_SPAWNINGTREE; i++)
        {

            spawnPosition = new Vector3(UnityEngine.Random.Range(min_x_position + 15, max_x_position - 15), UnityEngine.Random.Range(min_y_position + 15, max_y_position - 15), 1);

            tempObj = Instantiate(treePrefab, spawnPosition, Quaternion.identity);
            tempObj.transform.parent = treeParent.transform;

            AIManager.Instance.trees.Add(tempObj.GetComponent<WalkingTree>());
        }
    }

    /// <summary>
    /// Steps forward and wraps. TEAM (2) + 1 = 3 reaches COUNT, so the next mode is CLASSIC.
    /// </summary>
    public void NextGameMode()
    {
        if ((int)gameMode + 1 >= (int)GameMode.COUNT)
        {
            ChangeGameMode(GameMode.CLASSIC);
        } else
        {
            ChangeGameMode((GameMode)(gameMode + 1));
        }
    }

    /// <summary>
    /// Steps backward and wraps. CLASSIC (0) − 1 is negative, so the previous mode is TEAM, the
    /// last real mode.
    /// </summary>
    public void PrevGameMode()
    {
        if ((int)gameMode - 1 < 0)
        {
            ChangeGameMode(GameMode.TEAM);
        } else
        {
            ChangeGameMode((GameMode)(gameMode - 1));
        }
    }

    /// <summary>
    /// Sets and saves the mode, writes its label on both canvases and swaps the button, arrow,
    /// match-result and highlight sprites. It then invokes OnChangeGameMode, which runs
    /// SetGameForGameMode.
    /// </summary>
    public void ChangeGameMode(GameMode targetMode)
    {
        switch(targetMode)
        {
            case GameMode.HOLD_THE_FLAG:
                gameMode = GameMode.HOLD_THE_FLAG;
                // The mode is saved as its enum value, because Start casts the saved int back to
                // GameMode.
                SaveManager.Instance.SetGameMode((int)GameMode.HOLD_THE_FLAG);
                gameModeText.text = "capture the flag";
                gameModeText2.text = "capture the flag";
                ChangeSpritesForGameMode(playButtonCaptureTheFlagSprite, playButtonPressedCaptureTheFlagSprite,
                    gameModeArrowCaptureTheFlag, gameModeArrowPressedCaptureTheFlag, matchResultsHoldTheFlag, matchResultsHoldTheFlagWeb, scorePlayerHighlightDefault);
                break;
            case GameMode.TEAM:
                gameMode = GameMode.TEAM;
                SaveManager.Instance.SetGameMode((int)GameMode.TEAM);
                gameModeText.text = "team mode";
                gameModeText2.text = "team mode";
                ChangeSpritesForGameMode(playButtonTeamModeSprite, playButtonPressedTeamModeSprite, 
                    gameModeArrowTeamMode, gameModeArrowPressedTeamMode, matchResultsTeam, matchResultsTeamWeb, scorePlayerHighlightTeam);
                break;
            case GameMode.CLASSIC:
                gameMode = GameMode.CLASSIC;
                SaveManager.Instance.SetGameMode((int)GameMode.CLASSIC);
                gameModeText.text = "classic mode";
                gameModeText2.text = "classic mode";
                ChangeSpritesForGameMode(playButtonClassicModeSprite, playButtonPressedClassicModeSprite, 
                    gameModeArrowClassicMode, gameModeArrowPressedClassicMode, matchResultsClassic, matchResultsClassicWeb, scorePlayerHighlightDefault);
                break;
            default:
                gameMode = GameMode.CLASSIC;
                SaveManager.Instance.SetGameMode((int)GameMode.CLASSIC);
                gameModeText.text = "classic mode";
                gameModeText2.text = "classic mode";
                ChangeSpritesForGameMode(playButtonClassicModeSprite, playButtonPressedClassicModeSprite,
                    gameModeArrowClassicMode, gameModeArrowPressedClassicMode, matchResultsClassic, matchResultsClassicWeb, scorePlayerHighlightDefault);
                break;
        }
        OnChangeGameMode();
    }

    /// <summary>
    /// SpriteState is a struct, so it is copied from the landscape play button, given the new
    /// pressed sprite and assigned back to both buttons. Changing the copy without assigning it
    /// would change nothing.
    /// </summary>
    private void ChangeSpritesForGameMode(Sprite playButtonSprite, Sprite playButtonPressedSprite, Sprite gameModeArrowSprite, Sprite gameModeArrowPressedSprite
        , Sprite matchResultsSprite, Sprite matchResultsWebSprite, Sprite scoreboardPlayerHighlight)
    {
        playButtonSpriteState = defaultPlayButton.spriteState;
        playButtonSpriteState.pressedSprite = playButtonPressedSprite;
        defaultPlayButton.spriteState = playButtonSpriteState;
        defaultPlayButton2.spriteState = playButtonSpriteState;
        defaultPlayButtonImage.sprite = playButtonSprite;
        defaultPlayButtonImage2.sprite = playButtonSprite;

        // The landscape left arrow is the template for all four arrows, so they share one pressed
        // sprite.
        gameModeArrowSpriteState = gameModeLeftArrow.spriteState;
        gameModeArrowSpriteState.pressedSprite = gameModeArrowPressedSprite;
        gameModeLeftArrow.spriteState = gameModeArrowSpriteState;
        gameModeLeftArrow2.spriteState = gameModeArrowSpriteState;
        gameModeRightArrow.spriteState = gameModeArrowSpriteState;
        gameModeRightArrow2.spriteState = gameModeArrowSpriteState;
        gameModeLeftArrowImage.sprite = gameModeArrowSprite;
        gameModeLeftArrowImage2.sprite = gameModeArrowSprite;
        gameModeRightArrowImage.sprite = gameModeArrowSprite;
        gameModeRightArrowImage2.sprite = gameModeArrowSprite;

        matchResultsImage.sprite = matchResultsSprite;
        matchResultsImage2.sprite = matchResultsSprite;
        matchResultsWebImage.sprite = matchResultsWebSprite;

        scorePlayerHighlight1Image.sprite = scoreboardPlayerHighlight;
        scorePlayerHighlight2Image.sprite = scoreboardPlayerHighlight;
        scorePlayerHighlight3Image.sprite = scoreboardPlayerHighlight;
        scorePlayerHighlight4Image.sprite = scoreboardPlayerHighlight;
        scorePlayerHighlight1Image2.sprite = scoreboardPlayerHighlight;
        scorePlayerHighlight2Image2.sprite = scoreboardPlayerHighlight;
        scorePlayerHighlight3Image2.sprite = scoreboardPlayerHighlight;
        scorePlayerHighlight4Image2.sprite = scoreboardPlayerHighlight;
    }

    /// <summary>
    /// Shows the scoreboard and match-result areas for the current mode. Flag mode hands the flag
    /// to a random ninja. Team mode picks team names and colors and a random team for the player,
    /// and hides the skins button.
    /// </summary>
    private void SetGameForGameMode()
    {
        switch(gameMode)
        {
            case GameMode.CLASSIC:
                skinsButtonObject.SetActive(true);
                skinsButtonObject2.SetActive(true);
                teamModeScoreboard.SetActive(false);
                teamModeScoreboard2.SetActive(false);
                matchResultsClassicArea.SetActive(true);
                matchResultsClassicArea2.SetActive(true);
                matchResultsFlagArea.SetActive(false);
                matchResultsFlagArea2.SetActive(false);
                matchResultsTeamArea.SetActive(false);
                matchResultsTeamArea2.SetActive(false);
                break;
            case GameMode.HOLD_THE_FLAG:
                skinsButtonObject.SetActive(true);
                skinsButtonObject2.SetActive(true);
                teamModeScoreboard.SetActive(false);
                teamModeScoreboard2.SetActive(false);
                matchResultsClassicArea.SetActive(false);
                matchResultsClassicArea2.SetActive(false);
                matchResultsFlagArea.SetActive(true);
                matchResultsFlagArea2.SetActive(true);
                matchResultsTeamArea.SetActive(false);
                matchResultsTeamArea2.SetActive(false);
                // Random.Range with ints starts at index 1 here, so the ninja at index 0 is never
                // picked as the first carrier.
                ninjaWithFlag = ninjas[UnityEngine.Random.Range(1, ninjas.Count-1)];
                ninjaWithFlag.CaptureFlag();
                break;
            case GameMode.TEAM:
                // Cleared on each switch to team mode. startGame sets it when a team round
                // actually starts.
                playerPlayedTeamMode = false;
                skinsButtonObject.SetActive(false);
                skinsButtonObject2.SetActive(false);
                teamModeScoreboard.SetActive(true);
                teamModeScoreboard2.SetActive(true);
                matchResultsClassicArea.SetActive(false);
                matchResultsClassicArea2.SetActive(false);
                matchResultsFlagArea.SetActive(false);
                matchResultsFlagArea2.SetActive(false);
                matchResultsTeamArea.SetActive(true);
                matchResultsTeamArea2.SetActive(true);
                // One index for all four team lists, so the names and colors always come as a
                // matching pair.
                teamModeIndex = UnityEngine.Random.Range(0, team1ColorList.Count);
                team1Name.text = team1NameList[teamModeIndex];
                team1Name.color = team1ColorList[teamModeIndex];
                team1BarTip.color = team1ColorList[teamModeIndex];
                team1Bar.color = team1ColorList[teamModeIndex];
                team1Score.color = team1ColorList[teamModeIndex];
                team2Name.text = team2NameList[teamModeIndex];
                team2Name.color = team2ColorList[teamModeIndex];
                team2BarTip.color = team2ColorList[teamModeIndex];
                team2Bar.color = team2ColorList[teamModeIndex];
                team2Score.color = team2ColorList[teamModeIndex];
                //Web scene
                team1Name2.text = team1NameList[teamModeIndex];
                team1Name2.color = team1ColorList[teamModeIndex];
                team1BarTip2.color = team1ColorList[teamModeIndex];
                team1Bar2.color = team1ColorList[teamModeIndex];
                team1Score2.color = team1ColorList[teamModeIndex];
                team2Name2.text = team2NameList[teamModeIndex];
                team2Name2.color = team2ColorList[teamModeIndex];
                team2BarTip2.color = team2ColorList[teamModeIndex];
                team2Bar2.color = team2ColorList[teamModeIndex];
                team2Score2.color = team2ColorList[teamModeIndex];


                // 0 to 4 puts the player on team 1 and 5 to 9 on team 2, an even split.
                if (UnityEngine.Random.Range(0, 10) < 5)
                {
                    playerTeamId = 1;
                } else
                {
                    playerTeamId = 2;
                }
                break;
        }
    }

    /// <summary>
    /// The old carrier is read before CaptureFlag makes the killer the carrier, so the flag text
    /// plays only when the player loses the flag.
    /// </summary>
    public void ChangeNinjaWithFlag(Ninja ninja)
    {
        ninjaWithFlag.LoseFlag();
        // The player controller gets the new carrier's transform before the flag moves to it.
        playerController.SetEnemyTarget(ninja.transform);

        if(ninjaWithFlag == player)
        {
            StartCoroutine(player.FlagTextAnim());
        }
        ninja.CaptureFlag();
    }

    /// <summary>
    /// Random.Range with ints excludes the upper bound, so any palette entry can be returned. An
    /// empty colorList would throw on the index.
    /// </summary>
    public Color getRandomColor() {
		return colorList [UnityEngine.Random.Range (0, colorList.Count)];
	}

	//Main clicked play
	public void ClickedPlayButton(string from)
    {
		startGame ();
	}

	//Game ended, now start again
	public void startGame()
    {
		if (!player.gameObject.activeSelf) {
            startGame(false);
		}
	}

    /// <summary>
    /// Starts a round unless one is running. It shows the tutorial on first play, and on a fresh
    /// start (not a revive) counts the play, takes the name and sends analytics. It then zeroes the
    /// counters, resets the joystick and activates the player. The scene hiding and OnGameStart at
    /// the end run in both the tutorial and the game branch.
    /// </summary>
    public void startGame(bool returnFromRevive)
    {
        if (player.gameObject.activeSelf)
        {
            return;
        }
        screenShotButtonOpened = false;
        isReturnedFromInterstitial = true;
        // TutorialSeen is 0 until CloseTutorial sets it, so the first start shows the tutorial and
        // CloseTutorial calls startGame again.
        if (PlayerPrefs.GetInt("TutorialSeen") == 0)
        {
            getTutorialScene(true);
        } else
        {
            // A revive resumes the old round, so the play count, name, play analytics and
            // orientation event are skipped.
            if (!returnFromRevive)
            {
                playCount++;
                PlayerPrefs.SetInt("PlayCount", playCount);
                if (orientationType == OrientationType.LANDSCAPE)
                {
                    // The name comes from whichever name field is on screen: the dead scene's if
                    // it is active, otherwise the main scene's. An empty field gives a fixed
                    // default name.
                    if (deadScene.activeSelf)
                    {
                        if (deadSceneInputField.text == string.Empty)
                        {
                            player.SetName("goons.io");
                        }
                        else
                        {
                            player.SetName(deadSceneInputField.text);
                        }
                    }
                    else
                    {
                        if (mainSceneInputField.text == string.Empty)
                        {
                            player.SetName("goons.io");
                        }
                        else
                        {
                            player.SetName(mainSceneInputField.text);
                        }
                    }
                } else if (orientationType == OrientationType.PORTRAIT)
                {
                    if (deadScene2.activeSelf)
                    {
                        if (deadSceneInputField2.text == string.Empty)
                        {
                            player.SetName("goons.io");
                        }
                        else
                        {
                            player.SetName(deadSceneInputField2.text);
                        }
                    }
                    else
                    {
                        if (mainSceneInputField2.text == string.Empty)
                        {
                            player.SetName("goons.io");
                        }
                        else
                        {
                            player.SetName(mainSceneInputField2.text);
                        }
                    }
                }
                
                //Analytic: Player Play
                AnalyticManager.SendEvent("UI_Button_play");

                // A player without an equipped skin reports the first skin's header.
                if (player.equippedSkin == null)
                {
                    AnalyticManager.SendEvent("UI_Button_play_" + skinsList[0].header);
                } else
                {
                    AnalyticManager.SendEvent("UI_Button_play_" + player.equippedSkin.header);
                }
                //Another analytic, not sure about repeating same thing
                if (gameMode == GameMode.HOLD_THE_FLAG)
                {
                    AnalyticManager.SendEvent("UI_Button_play_capture_the_flag");
                }
                else if (gameMode == GameMode.TEAM)
                {
                    AnalyticManager.SendEvent("UI_Button_play_team_mode");
                }
                else
                {
                    AnalyticManager.SendEvent("UI_Button_play_classic_mode");
                }

                PlayerPrefs.SetString("PlayerName", player.name);
            }

            // Marks that the player really played team mode after the last switch into it.
            if (gameMode == GameMode.TEAM && !playerPlayedTeamMode)
            {
                playerPlayedTeamMode = true;
            }
            //Prepare scene
            playerKillCount = 0;
            playerSlimeKillCount = 0;
            playerCollectPieceCount = 0;
            playerHitDummyCount = 0;

            playerDieTime = 0;
            playerFlagTime = 0;

            playerScore = 0;

            // Every fresh round starts at the smallest sword.
            playerSwordSize = minSwordSize;

            inGameScene.SetActive(true);
            inGameScene2.SetActive(true);

            if (!returnFromRevive)
            {
                if (orientationType == OrientationType.LANDSCAPE)
                {
                    AnalyticManager.SendEvent("UI_Orientation_Landscape");
                }
                else
                {
                    AnalyticManager.SendEvent("UI_Orientation_Portrait");
                }
            }

            // Only the active canvas's joystick is reset: both axes set to 0, the handle (child 1)
            // moved to a fixed offset, and the base reset.
            if (UICanvasLandscape.activeSelf)
            {
                joyStick.VerticalAxis.Value = 0;
                joyStick.HorizintalAxis.Value = 0;
                joyStick.transform.GetChild(1).GetComponent<RectTransform>().anchoredPosition = new Vector3(-42.9f, -7f, 0);
                joyStick.resetBase();
            }

            if (UICanvasPortrait.activeSelf)
            {
                joyStick2.VerticalAxis.Value = 0;
                joyStick2.HorizintalAxis.Value = 0;
                joyStick2.transform.GetChild(1).GetComponent<RectTransform>().anchoredPosition = new Vector3(-42.9f, -7f, 0);
                joyStick2.resetBase();
            }

            // Clearing these lets printScores draw a new random starting rank for the round while
            // the player's score is 0.
            firstRankFlag = false;
            firstRankFlag2 = false;

            // Once the player is active, Update makes the camera follow the player instead of a
            // spectator target.
            player.gameObject.SetActive(true);

            // 15 pixels during play. The skins scene raises it to 50 and lowers it again when it
            // closes.
            eventSystem.pixelDragThreshold = 15;
        }

        mainScene.SetActive(false);
        deadScene.SetActive(false);
        mainScene2.SetActive(false);
        deadScene2.SetActive(false);

        //Set screenshot things
        screenshotTaken = false;
        // Marks the capture helper ready, so takeScreenshot accepts the round's first screenshot.
        CaptureScreenshot.instance.isDone = true;

        //Web stuff
        if(orientationType == OrientationType.PORTRAIT && !AdManager.Instance.IsShowingBanner)
        {
            scoreboard2.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 65, 0);
        }

        if (OnGameStart != null)
            OnGameStart();
    }

    //Return to mainScene
    public IEnumerator getDeadSceneCourutine() {
        yield return new WaitForSeconds(0.5f);
        StartCoroutine(takeScreenshotButtonMover(false));

        // Try mode lasts one round, so trySkin is dropped here.
        if (isInTryMode)
        {
            isInTryMode = false;
            trySkin = null;
        }

        // From the third session on, an unrated player who survives more than 20 s and scores more
        // than 300 sees the rate popup. The RatePopUpShowed pref limits that to once ever; after
        // it, the dead scene shows the rate button. Players who rated see the share button
        // instead.
        if(Utils.instance.SessionCount >= 3)
        {
            if (!isRated)
            {
                if (playerDieTime > 20 && playerScore > 300 && PlayerPrefs.GetInt("RatePopUpShowed") == 0)
                {
                    ratePopUpShowed = true;
                    ratePopUp.SetActive(true);

                    inGameScene.SetActive(false);
                    deadScene.SetActive(false);
                    rateButton.SetActive(false);
                    shareGameButton.SetActive(false);

                    ratePopUp2.SetActive(true);
                    inGameScene2.SetActive(false);
                    deadScene2.SetActive(false);
                    rateButton2.SetActive(false);
                    shareGameButton2.SetActive(false);
                    PlayerPrefs.SetInt("RatePopUpShowed", 1);
                }
                else
                {
                    ratePopUp.SetActive(false);
                    ratePopUp2.SetActive(false);
                    if (PlayerPrefs.GetInt("RatePopUpShowed") == 1)
                    {
                        rateButton.SetActive(true);
                        rateButton2.SetActive(true);
                    }
                    else
                    {
                        rateButton.SetActive(false);
                        rateButton2.SetActive(false);
                    }
                    shareGameButton.SetActive(false);
                    shareGameButton2.SetActive(false);
                }
            } else
            {
                ratePopUp.SetActive(false);
                rateButton.SetActive(false);
                shareGameButton.SetActive(true);

                ratePopUp2.SetActive(false);
                rateButton2.SetActive(false);
                shareGameButton2.SetActive(true);
            }
        }
        
        // Refilled from the saved name so the dead-scene fields show the name this round was
        // played under.
        deadSceneInputField.text = PlayerPrefs.GetString("PlayerName");
        deadSceneInputField2.text = PlayerPrefs.GetString("PlayerName");

        AnalyticManager.SendEvent("GD_playSessionTime", playerDieTime);

        // The general last values are always overwritten, while bests are written only when
        // beaten. New bests are also sent to analytics and the social leaderboards.
        SaveManager.Instance.SetLastKill(playerKillCount);
        SaveManager.Instance.SetLastScore(playerScore);
        SaveManager.Instance.SetLastSurviveTime((int)playerDieTime);

        if (playerKillCount > SaveManager.Instance.state.bestKill)
        {
            SaveManager.Instance.SetBestKill(playerKillCount);
            AnalyticManager.SendEvent("GD_BestKill", playerKillCount);
            SocialPlatformsManager.instance.SendKillCount(playerKillCount, null);
        }

        if (playerScore > SaveManager.Instance.state.bestScore)
        {
            SaveManager.Instance.SetBestScore(playerScore);
            AnalyticManager.SendEvent("GD_BestScore", playerScore);
            SocialPlatformsManager.instance.SendHighscore(playerScore, null);
        }

        // Survive time is truncated to whole seconds before comparing and saving, so 20.9 s counts
        // as 20.
        if ((int)playerDieTime > SaveManager.Instance.state.bestSurviveTime)
        {
            SaveManager.Instance.SetBestSurviveTime((int)playerDieTime);
            AnalyticManager.SendEvent("GD_BestSurviveTime", (int)playerDieTime);
            SocialPlatformsManager.instance.SendBestSurviveTime((int)playerDieTime, null);
        }

        if (playerSlimeKillCount > SaveManager.Instance.state.bestSlimeKillCount)
        {
            SaveManager.Instance.SetBestSlimeKillCount(playerSlimeKillCount);
        }

        if (playerCollectPieceCount > SaveManager.Instance.state.bestCollectPieceCount)
        {
            SaveManager.Instance.SetBestCollectPieceCount(playerCollectPieceCount);
        }

        if (playerHitDummyCount > SaveManager.Instance.state.bestHitDummyCount)
        {
            SaveManager.Instance.SetBestHitDummyCount(playerHitDummyCount);
        }

        // Saves last and best values under the current mode's fields and refreshes that mode's
        // labels on both canvases. Flag mode also saves the hold time. Unknown modes are treated
        // as classic.
        switch (gameMode)
        {
            case GameMode.CLASSIC:
                SaveManager.Instance.SetLastKillClassic(playerKillCount);
                SaveManager.Instance.SetLastScoreClassic(playerScore);
                SaveManager.Instance.SetLastSurviveTimeClassic((int)playerDieTime);
                if (playerKillCount > SaveManager.Instance.state.bestKillClassic)
                {
                    SaveManager.Instance.SetBestKillClassic(playerKillCount);
                    AnalyticManager.SendEvent("GD_BestKill_Classic", playerKillCount);
                }
                if (playerScore > SaveManager.Instance.state.bestScoreClassic)
                {
                    SaveManager.Instance.SetBestScoreClassic(playerScore);
                    AnalyticManager.SendEvent("GD_BestScore_Classic", playerScore);
                }
                if ((int)playerDieTime > SaveManager.Instance.state.bestSurviveTimeClassic)
                {
                    SaveManager.Instance.SetBestSurviveTimeClassic((int)playerDieTime);
                    AnalyticManager.SendEvent("GD_BestSurviveTime_Classic", (int)playerDieTime);
                }
                lastKillTextClassic.text = string.Empty + playerKillCount;
                lastPlayerScoreTextClassic.text = string.Empty + playerScore;
                lastSurviveTimeTextClassic.text = string.Empty + (int)playerDieTime + "s";

                bestKillTextClassic.text = string.Empty + SaveManager.Instance.state.bestKillClassic;
                bestPlayerScoreTextClassic.text = string.Empty + SaveManager.Instance.state.bestScoreClassic;
                bestSurviveTimeTextClassic.text = string.Empty + SaveManager.Instance.state.bestSurviveTimeClassic + "s";

                lastKillTextClassic2.text = string.Empty + playerKillCount;
                lastPlayerScoreTextClassic2.text = string.Empty + playerScore;
                lastSurviveTimeTextClassic2.text = string.Empty + (int)playerDieTime + "s";

                bestKillTextClassic2.text = string.Empty + SaveManager.Instance.state.bestKillClassic;
                bestPlayerScoreTextClassic2.text = string.Empty + SaveManager.Instance.state.bestScoreClassic;
                bestSurviveTimeTextClassic2.text = string.Empty + SaveManager.Instance.state.bestSurviveTimeClassic + "s";
                break;
            case GameMode.HOLD_THE_FLAG:
                SaveManager.Instance.SetLastKillFlag(playerKillCount);
                SaveManager.Instance.SetLastScoreFlag(playerScore);
                SaveManager.Instance.SetLastSurviveTimeFlag((int)playerDieTime);
                SaveManager.Instance.SetLastFlagHoldTime((int)playerFlagTime);
                if (playerKillCount > SaveManager.Instance.state.bestKillFlag)
                {
                    SaveManager.Instance.SetBestKillFlag(playerKillCount);
                    AnalyticManager.SendEvent("GD_BestKill_CaptureTheFlag", playerKillCount);
                }
                if (playerScore > SaveManager.Instance.state.bestScoreFlag)
                {
                    SaveManager.Instance.SetBestScoreFlag(playerScore);
                    AnalyticManager.SendEvent("GD_BestScore_CaptureTheFlag", playerScore);
                }
                if ((int)playerDieTime > SaveManager.Instance.state.bestSurviveTimeFlag)
                {
                    SaveManager.Instance.SetBestSurviveTimeFlag((int)playerDieTime);
                    AnalyticManager.SendEvent("GD_BestSurviveTime_CaptureTheFlag", (int)playerDieTime);
                }
                if (playerFlagTime > SaveManager.Instance.state.bestFlagHoldTime)
                {
                    SaveManager.Instance.SetBestFlagHoldTime((int)playerFlagTime);
                    AnalyticManager.SendEvent("GD_BestFlagTime_CaptureTheFlag", (int)playerFlagTime);
                }
                lastKillTextFlag.text = string.Empty + playerKillCount;
                lastPlayerScoreTextFlag.text = string.Empty + playerScore;
                lastFlagHoldTimeText.text = (int)playerFlagTime + "s";

                bestKillTextFlag.text = string.Empty + SaveManager.Instance.state.bestKillFlag;
                bestPlayerScoreTextFlag.text = string.Empty + SaveManager.Instance.state.bestScoreFlag;
                bestFlagHoldTimeText.text = SaveManager.Instance.state.bestFlagHoldTime + "s";

                lastKillTextFlag2.text = string.Empty + playerKillCount;
                lastPlayerScoreTextFlag2.text = string.Empty + playerScore;
                lastFlagHoldTimeText2.text = (int)playerFlagTime + "s";

                bestKillTextFlag2.text = string.Empty + SaveManager.Instance.state.bestKillFlag;
                bestPlayerScoreTextFlag2.text = string.Empty + SaveManager.Instance.state.bestScoreFlag;
                bestFlagHoldTimeText2.text = SaveManager.Instance.state.bestFlagHoldTime + "s";
                break;
            case GameMode.TEAM:
                SaveManager.Instance.SetLastKillTeam(playerKillCount);
                SaveManager.Instance.SetLastScoreTeam(playerScore);
                SaveManager.Instance.SetLastSurviveTimeTeam((int)playerDieTime);
                if (playerKillCount > SaveManager.Instance.state.bestKillTeam)
                {
                    SaveManager.Instance.SetBestKillTeam(playerKillCount);
                    AnalyticManager.SendEvent("GD_BestKill_TeamMode", playerKillCount);
                }
                if (playerScore > SaveManager.Instance.state.bestScoreTeam)
                {
                    SaveManager.Instance.SetBestScoreTeam(playerScore);
                    AnalyticManager.SendEvent("GD_BestScore_TeamMode", playerScore);
                }
                if ((int)playerDieTime > SaveManager.Instance.state.bestSurviveTimeTeam)
                {
                    SaveManager.Instance.SetBestSurviveTimeTeam((int)playerDieTime);
                    AnalyticManager.SendEvent("GD_BestSurviveTime_TeamMode", (int)playerDieTime);
                }
                lastKillTextTeam.text = string.Empty + playerKillCount;
                lastPlayerScoreTextTeam.text = string.Empty + playerScore;
                lastSurviveTimeTextTeam.text = string.Empty + (int)playerDieTime + "s";

                bestKillTextTeam.text = string.Empty + SaveManager.Instance.state.bestKillTeam;
                bestPlayerScoreTextTeam.text = string.Empty + SaveManager.Instance.state.bestScoreTeam;
                bestSurviveTimeTextTeam.text = string.Empty + SaveManager.Instance.state.bestSurviveTimeTeam + "s";

                lastKillTextTeam2.text = string.Empty + playerKillCount;
                lastPlayerScoreTextTeam2.text = string.Empty + playerScore;
                lastSurviveTimeTextTeam2.text = string.Empty + (int)playerDieTime + "s";

                bestKillTextTeam2.text = string.Empty + SaveManager.Instance.state.bestKillTeam;
                bestPlayerScoreTextTeam2.text = string.Empty + SaveManager.Instance.state.bestScoreTeam;
                bestSurviveTimeTextTeam2.text = string.Empty + SaveManager.Instance.state.bestSurviveTimeTeam + "s";
                break;
            default:
                SaveManager.Instance.SetLastKillClassic(playerKillCount);
                SaveManager.Instance.SetLastScoreClassic(playerScore);
                SaveManager.Instance.SetLastSurviveTimeClassic((int)playerDieTime);
                if (playerKillCount > SaveManager.Instance.state.bestKillClassic)
                {
                    SaveManager.Instance.SetBestKillClassic(playerKillCount);
                    AnalyticManager.SendEvent("GD_BestKill_Classic", playerKillCount);
                }
                if (playerScore > SaveManager.Instance.state.bestScoreClassic)
                {
                    SaveManager.Instance.SetBestScoreClassic(playerScore);
                    AnalyticManager.SendEvent("GD_BestScore_Classic", playerScore);
                }
                if ((int)playerDieTime > SaveManager.Instance.state.bestSurviveTimeClassic)
                {
                    SaveManager.Instance.SetBestSurviveTimeClassic((int)playerDieTime);
                    AnalyticManager.SendEvent("GD_BestSurviveTime_Classic", (int)playerDieTime);
                }
                lastKillTextClassic.text = string.Empty + playerKillCount;
                lastPlayerScoreTextClassic.text = string.Empty + playerScore;
                lastSurviveTimeTextClassic.text = string.Empty + (int)playerDieTime + "s";

                bestKillTextClassic.text = string.Empty + SaveManager.Instance.state.bestKillClassic;
                bestPlayerScoreTextClassic.text = string.Empty + SaveManager.Instance.state.bestScoreClassic;
                bestSurviveTimeTextClassic.text = string.Empty + SaveManager.Instance.state.bestSurviveTimeClassic + "s";

                lastKillTextClassic2.text = string.Empty + playerKillCount;
                lastPlayerScoreTextClassic2.text = string.Empty + playerScore;
                lastSurviveTimeTextClassic2.text = string.Empty + (int)playerDieTime + "s";

                bestKillTextClassic2.text = string.Empty + SaveManager.Instance.state.bestKillClassic;
                bestPlayerScoreTextClassic2.text = string.Empty + SaveManager.Instance.state.bestScoreClassic;
                bestSurviveTimeTextClassic2.text = string.Empty + SaveManager.Instance.state.bestSurviveTimeClassic + "s";
                break;
        }
        AnalyticManager.SendEvent("GD_Kills", playerKillCount);
        AnalyticManager.SendEvent("GD_Score", playerScore);
        AnalyticManager.SendEvent("GD_Survivetime", (int)playerDieTime);
        if (gameMode == GameMode.HOLD_THE_FLAG)
        {
            AnalyticManager.SendEvent("GD_Kills_capture_the_flag", playerKillCount);
            AnalyticManager.SendEvent("GD_Score_capture_the_flag", playerScore);
            AnalyticManager.SendEvent("GD_Survivetime_capture_the_flag", (int)playerDieTime);
            AnalyticManager.SendEvent("GD_FlagTime_capture_the_flag", playerFlagTime);
        }
        else if(gameMode == GameMode.TEAM)
        {
            AnalyticManager.SendEvent("GD_Kills_team_mode", playerKillCount);
            AnalyticManager.SendEvent("GD_Score_team_mode", playerScore);
            AnalyticManager.SendEvent("GD_Survivetime_team_mode", (int)playerDieTime);
        }
        else
        {
            AnalyticManager.SendEvent("GD_Kills_classic_mode", playerKillCount);
            AnalyticManager.SendEvent("GD_Score_classic_mode", playerScore);
            AnalyticManager.SendEvent("GD_Survivetime_classic_mode", (int)playerDieTime);
        }

        // Runs after all bests are saved, so records from this round can already meet unlock
        // conditions.
        CheckUnlockedSkin();

        // When the rate popup opened, the screenshot, revive and ad routing is skipped.
        // closeRatePopup or rateGame then show the next screen.
        if (!ratePopUpShowed)
        {
            // A screenshot taken this round opens the screenshot popup first. The stats are
            // snapshotted so screenshotCloser can still offer a revive afterwards.
            if (screenshotTaken)
            {
                getScreenshotScreen();

                tempPlayerDieTime = (int)playerDieTime;
                tempPlayerFlagTime = playerFlagTime;
                tempPlayerScore = playerScore;
                tempPlayerKill = playerKillCount;
                tempPlayerSlimeKillCount = playerSlimeKillCount;
                tempPlayerCollectPieceCount = playerCollectPieceCount;
                tempPlayerHitDummyCount = playerHitDummyCount;
                tempPlayerSwordSize = playerSwordSize;
            }
            else
            {
                inGameScene.SetActive(false);
                inGameScene2.SetActive(false);
                // The revive offer needs a score of at least 500, the gate open, a round that did
                // not start from a revive, and a rewarded ad AdManager can show. The snapshot
                // taken here is what revive restores.
                if (playerScore >= startBiggerTreshold && isStartBiggerReady && !playerController.isStartingFromRevive && AdManager.Instance.CanShowRewardedAd())
                {
                    tempPlayerDieTime = (int)playerDieTime;
                    tempPlayerFlagTime = playerFlagTime;
                    tempPlayerScore = playerScore;
                    tempPlayerKill = playerKillCount;
                    tempPlayerSlimeKillCount = playerSlimeKillCount;
                    tempPlayerCollectPieceCount = playerCollectPieceCount;
                    tempPlayerHitDummyCount = playerHitDummyCount;
                    tempPlayerSwordSize = playerSwordSize;
                    getRevivePopup();
                }
                else
                {
                    // If AdManager allows an interstitial for this survive time, it is shown and
                    // the notification gate closes until ReturnFromInterstitial. The wait gives
                    // the ad a second to appear before the dead scene is enabled.
                    if (AdManager.Instance.CanShowInterstitialAd(playerDieTime))
                    {
                        AdManager.Instance.ShowInterstitialAd();
                        isReturnedFromInterstitial = false;
                        yield return new WaitForSeconds(1.0f);
                    }

                    CheckAndInitializeNotification();

                    // Only the first pending unlock is shown here. closeSkinUnlockedScreen shows
                    // the rest one at a time.
                    if (unlockedSkinList.Count > 0)
                    {
                        StartCoroutine(getSkinUnlockScreen(skinsList[unlockedSkinList[0]]));
                        unlockedSkinList.Remove(unlockedSkinList[0]);
                    }

                    // A revived round clears the revive flag but leaves the gate closed. The gate
                    // reopens only when a round that started fresh ends, so after a revive the
                    // next full round has no offer.
                    if (playerController.isStartingFromRevive)
                    {
                        playerController.isStartingFromRevive = false;
                    }
                    else
                    {
                        isStartBiggerReady = true;
                    }

                    // The dead scene comes back on the canvas that matches the current
                    // orientation.
                    if (orientationType == OrientationType.PORTRAIT)
                    {
                        UICanvasPortrait.SetActive(true);
                        deadScene2.SetActive(true);
                    } else
                    {
                        UICanvasLandscape.SetActive(true);
                        deadScene.SetActive(true);
                    }
                }
            }
        }
        else
        {
            // The same revive-gate handling as the normal path, because this branch also ends the
            // round.
            if (playerController.isStartingFromRevive)
            {
                playerController.isStartingFromRevive = false;
            }
            else
            {
                isStartBiggerReady = true;
            }

            if (unlockedSkinList.Count > 0)
            {
                StartCoroutine(getSkinUnlockScreen(skinsList[unlockedSkinList[0]]));
                unlockedSkinList.Remove(unlockedSkinList[0]);
            }
        }

        StartCoroutine(SetSkinButtonAnimation(orientationType));

        // The first-play flag is cleared after the first finished round, and the new-content popup
        // check that Start skipped runs here.
        if (SaveManager.Instance.state.isFirstPlay)
        {
            SaveManager.Instance.SetFirstPlay(false);
            CheckNewPopup();
        }

        // Deactivating the player makes Update start spectating and lets startGame run again.
        player.gameObject.SetActive(false);

        if (OnGameEnd != null)
            OnGameEnd();
    }

    /// <summary>
    /// Shows the new-content popup and its video once per popupPrefId. The pref is saved right
    /// away, so the popup does not come back even if the app closes before PlayerPrefs would
    /// otherwise be written.
    /// </summary>
    private void CheckNewPopup()
    {
        if (PlayerPrefs.GetInt(popupPrefId, 0) == 0)
        {
            popupVideoPlayerObject.SetActive(true);
            newPopupPanel.SetActive(true);
            PlayerPrefs.SetInt(popupPrefId, 1);
            PlayerPrefs.Save();
        }
        else
        {
            popupVideoPlayerObject.SetActive(false);
            newPopupPanel.SetActive(false);
        }
    }

    /// <summary>
    /// For each locked skin, only the first nonzero requirement in this chain is tested. For
    /// example, a skin with killProgressCount 50 and scoreCount 1000 unlocks on 50 total kills,
    /// whatever the score. A skin with no requirement in the chain, such as the social-follow
    /// skins, is never queued here. Met requirements queue the skin's skinsList index.
    /// </summary>
    private void CheckUnlockedSkin()
    {
        for (int i = 0; i < skinsList.Count; i++)
        {
            if (skinsList[i].isLocked)
            {
                // Progress counts are running totals from SaveManager. The oneGame and best fields
                // compare against single-round bests.
                if (skinsList[i].killProgressCount > 0)
                {
                    if (SaveManager.Instance.state.totalKillCount >= skinsList[i].killProgressCount)
                    {
                        unlockedSkinList.Add(i);
                    }
                } else if (skinsList[i].oneGameKillCount > 0)
                {
                    // Uses the general best over all modes, so a kill record set in any mode
                    // counts.
                    if (SaveManager.Instance.state.bestKill >= skinsList[i].oneGameKillCount)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].scoreCount > 0)
                {
                    if (SaveManager.Instance.state.bestScore >= skinsList[i].scoreCount)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].surviveTime > 0)
                {
                    if (SaveManager.Instance.state.bestSurviveTime >= skinsList[i].surviveTime)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].slimeKillProgressCount > 0)
                {
                    if (SaveManager.Instance.state.slimeKillProgressCount >= skinsList[i].slimeKillProgressCount)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].collectPieceProgressCount > 0)
                {
                    if (SaveManager.Instance.state.collectPieceProgressCount >= skinsList[i].collectPieceProgressCount)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].hitDummyProgressCount > 0)
                {
                    if (SaveManager.Instance.state.hitDummyProgressCount >= skinsList[i].hitDummyProgressCount)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].oneGameSlimeKillCount > 0)
                {
                    if (SaveManager.Instance.state.bestSlimeKillCount >= skinsList[i].oneGameSlimeKillCount)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].oneGameCollectPieceCount > 0)
                {
                    if (SaveManager.Instance.state.bestCollectPieceCount >= skinsList[i].oneGameCollectPieceCount)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].oneGameHitDummyCount > 0)
                {
                    if (SaveManager.Instance.state.bestHitDummyCount >= skinsList[i].oneGameHitDummyCount)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].teamModeScoreCount > 0)
                {
                    // The team requirements compare against team-mode bests and the saved team
                    // maximum percentage that CalculateTeamStatistics keeps raising.
                    if (SaveManager.Instance.state.bestScoreTeam >= skinsList[i].teamModeScoreCount)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].teamModeMaxPercentage > 0)
                {
                    if (SaveManager.Instance.state.teamModeMaxPercentage >= skinsList[i].teamModeMaxPercentage)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].classicKillCount > 0)
                {
                    if (SaveManager.Instance.state.bestKillClassic >= skinsList[i].classicKillCount)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].classicScoreCount > 0)
                {
                    if (SaveManager.Instance.state.bestScoreClassic >= skinsList[i].classicScoreCount)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].classicSurviveTime > 0)
                {
                    if (SaveManager.Instance.state.bestSurviveTimeClassic >= skinsList[i].classicSurviveTime)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].flagKillCount > 0)
                {
                    if (SaveManager.Instance.state.bestKillFlag >= skinsList[i].flagKillCount)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].flagScoreCount > 0)
                {
                    if (SaveManager.Instance.state.bestScoreFlag >= skinsList[i].flagScoreCount)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].flagSurviveTime > 0)
                {
                    if (SaveManager.Instance.state.bestSurviveTimeFlag >= skinsList[i].flagSurviveTime)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].teamKillCount > 0)
                {
                    if (SaveManager.Instance.state.bestKillTeam >= skinsList[i].teamKillCount)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].teamScoreCount > 0)
                {
                    if (SaveManager.Instance.state.bestScoreTeam >= skinsList[i].teamScoreCount)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].teamSurviveTime > 0)
                {
                    if (SaveManager.Instance.state.bestSurviveTimeTeam >= skinsList[i].teamSurviveTime)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].flagHoldTime > 0)
                {
                    if (SaveManager.Instance.state.bestFlagHoldTime >= skinsList[i].flagHoldTime)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].isTwoKillSkin)
                {
                    // The multi-kill flags are read from the saved state, which set them true when
                    // the player reached that kill streak.
                    if (SaveManager.Instance.state.hasTwoKill)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].isThreeKillSkin)
                {
                    if (SaveManager.Instance.state.hasThreeKill)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].isFourKillSkin)
                {
                    if (SaveManager.Instance.state.hasFourKill)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].isFiveKillSkin)
                {
                    if (SaveManager.Instance.state.hasFiveKill)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].isSixKillSkin)
                {
                    if (SaveManager.Instance.state.hasSixKill)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].isSevenKillSkin)
                {
                    if (SaveManager.Instance.state.hasSevenKill)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].isEightKillSkin)
                {
                    if (SaveManager.Instance.state.hasEightKill)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].isNineKillSkin)
                {
                    if (SaveManager.Instance.state.hasNineKill)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].isTenKillSkin)
                {
                    if (SaveManager.Instance.state.hasTenKill)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].adWatchCount > 0)
                {
                    // Ad skins compare the per-skin watch counter that onSkinAdWatched increments.
                    // For example, a skin needing 3 ads unlocks on the third counted watch.
                    if (PlayerPrefs.GetInt("AdWatchCount" + skinsList[i].skinName) >= skinsList[i].adWatchCount)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
            }
        }
    }

    //Tutorial button
    public void getTutorialScene(bool isFirstTuto) {
        AnalyticManager.SendEvent("UI_Button_Tutorial");
        
		isFirstTutorial = isFirstTuto;
		
		if (isFirstTuto) {
			mainScene.SetActive(false);
            mainScene2.SetActive(false);
        } else if(mainScene.activeSelf) 
		{
            mainScene.SetActive(false);
            mainScene2.SetActive(false);
        }
		else {
			
			deadScene.SetActive(false);
            deadScene2.SetActive(false);
        }
		
		tutorialScene.SetActive(true);
		tutorialScene2.SetActive(true);
        tutorialPlayer.gameObject.SetActive(true);
        // The handle is kept so CloseTutorial can stop the caption loop.
        tutorialTextRoutine = StartCoroutine(setTutorialScene());
    }

    private Coroutine tutorialTextRoutine;

	/// <summary>
	/// Follows the tutorial video by frame number: the first caption while it is at frame 0, the
	/// second from frame 106 on. The loop repeats for every pass through the video, and WaitUntil
	/// checks once per frame.
	/// </summary>
	private IEnumerator setTutorialScene()
    {
        while(true)
        {
            yield return new WaitUntil(() => tutorialPlayer.frame == 0);
            tutorialText.text = "Use your sword to kill!";
            tutorialText2.text = "Use your sword to kill!";
            yield return new WaitUntil(() => tutorialPlayer.frame >= 106);
            tutorialText.text = "Use your blink to run away!";
            tutorialText2.text = "Use your blink to run away!";
        }
    }

	//Close tutorial scene
	public void CloseTutorial() {

        tutorialPlayer.gameObject.SetActive(false);
        // Runs after the video object is deactivated.
        Resources.UnloadUnusedAssets();

        tutorialScene.SetActive(false);
		tutorialScene2.SetActive(false);
        StopCoroutine(tutorialTextRoutine);

        tutorialPlayer.Stop();
        

        if (isFirstTutorial) {
			PlayerPrefs.SetInt ("TutorialSeen", 1);
			startGame ();
		} else
        {
			deadScene.SetActive (true);
            deadScene2.SetActive(true);
            StartCoroutine(SetSkinButtonAnimation(orientationType));
		}
	}

    /// <summary>
    /// Hides the new-content popup and its video player.
    /// </summary>
    public void CloseNewPopup()
    {
        newPopupPanel.SetActive(false);
        popupVideoPlayerObject.SetActive(false);
    }

    #region Screenshot

    public Button takeScreenshotButtonComponent;
    public Button takeScreenshotButtonComponent2;

    /// <summary>
    /// Accepted only while the capture helper reports it is done, so quick taps do not start
    /// overlapping captures. It marks the round for the end-of-round popup, slides the button away
    /// and shows a flying thumbnail.
    /// </summary>
    public void takeScreenshot()
    {
        if (CaptureScreenshot.instance.isDone)
        {
            screenshotTaken = true;
            StartCoroutine(takeScreenshotButtonMover(false));
            CaptureScreenshot.instance.TakeScreenshot();
            StartCoroutine(TempScreenshotTaker());
        }
    }

    public RectTransform tempScreenshotParent;
    public RectTransform tempScreenshotParent2;

    /// <summary>
    /// Disables the button, waits for the end of the frame, starts the flash from alpha 0 and shows
    /// the capture in a thumbnail. A DOTween sequence then runs: after 0.2 s it shrinks the
    /// thumbnail to 0.2 scale in 0.2 s, moves it to 40% of the canvas width and 32% of its height
    /// in 0.2 s, pauses 1 s and slides it off to x = canvas width in 0.5 s. It then resets the
    /// thumbnail and re-enables the button.
    /// </summary>
    private IEnumerator TempScreenshotTaker()
    {
        if(orientationType == OrientationType.LANDSCAPE)
        {
            takeScreenshotButtonComponent.enabled = false;
            yield return new WaitForEndOfFrame();
            tempFlashColor = screenshotFlashImage.color;
            tempFlashColor.a = 0;
            screenshotFlashImage.color = tempFlashColor;
            screenshotFlash.SetActive(true);
            isFlashIncreasing = true;
            isFlashing = true;
            screenshotTempImage.texture = CaptureScreenshot.instance.ScreenshotTexture;
            tempScreenshotParent.gameObject.SetActive(true);
            DOTween.Sequence()
                .SetDelay(0.2f)
                .Append(tempScreenshotParent.transform.DOScale(0.2f, 0.2f))
                .Append(tempScreenshotParent.DOAnchorPos(new Vector2(canvas.sizeDelta.x * 0.4f, canvas.sizeDelta.y * 0.32f), 0.2f))
                .Append(tempScreenshotParent.DOAnchorPosX(canvas.sizeDelta.x, 0.5f).SetDelay(1f))
                .OnComplete(() => { tempScreenshotParent.gameObject.SetActive(false); tempScreenshotParent.transform.localScale = Vector3.one; tempScreenshotParent.anchoredPosition = Vector2.zero; takeScreenshotButtonComponent.enabled = true; });
        } else
        {
            // The portrait branch does the same on canvas2, with the thumbnail stopping at 28% of
            // the height instead of 32%.
            takeScreenshotButtonComponent2.enabled = false;
            yield return new WaitForEndOfFrame();
            tempFlashColor = screenshotFlashImage2.color;
            tempFlashColor.a = 0;
            screenshotFlashImage2.color = tempFlashColor;
            screenshotFlash2.SetActive(true);
            isFlashIncreasing = true;
            isFlashing = true;
            screenshotTempImage2.texture = CaptureScreenshot.instance.ScreenshotTexture;
            tempScreenshotParent2.gameObject.SetActive(true);
            DOTween.Sequence()
                .SetDelay(0.2f)
                .Append(tempScreenshotParent2.transform.DOScale(0.2f, 0.2f))
                .Append(tempScreenshotParent2.DOAnchorPos(new Vector2(canvas2.sizeDelta.x * 0.4f, canvas2.sizeDelta.y * 0.28f), 0.2f))
                .Append(tempScreenshotParent2.DOAnchorPosX(canvas2.sizeDelta.x, 0.5f).SetDelay(1f))
                .OnComplete(() => { tempScreenshotParent2.gameObject.SetActive(false); tempScreenshotParent2.transform.localScale = Vector3.one; tempScreenshotParent2.anchoredPosition = Vector2.zero; takeScreenshotButtonComponent2.enabled = true; });
        }
        
    }
    public RectTransform canvas;
    public RectTransform canvas2;

    /// <summary>
    /// Hides the game scenes, builds the logo version of the capture, puts it into both popups and
    /// opens them. Only the landscape image's y scale is set, to height ÷ width, which is 1080 ÷
    /// 1920 = 0.5625 on a 1920×1080 screen.
    /// </summary>
    private void getScreenshotScreen()
    {
        inGameScene.SetActive(false);
        mainScene.SetActive(false);
        deadScene.SetActive(false);
        inGameScene2.SetActive(false);
        mainScene2.SetActive(false);
        deadScene2.SetActive(false);
        CaptureScreenshot.instance.CreateScreenshotwithLogo();
        screenshotImage.texture = CaptureScreenshot.instance.ScreenshotWithLogoTexture;
        screenshotImage2.texture = CaptureScreenshot.instance.ScreenshotWithLogoTexture;
        AnalyticManager.SendEvent("UI_POPUP_Leaderboard");
        screenShotPopUp.SetActive(true);
        screenShotPopUp2.SetActive(true);
        tempScale.y = (float)Screen.height / Screen.width;
        screenshotImage.transform.localScale = tempScale;
    }

    /// <summary>
    /// Clears the screenshot mark so the next round ends normally, hides both popups and continues
    /// the round-end routing in screenshotCloser.
    /// </summary>
    public void closeScreenShotScreen()
    {
        screenshotTaken = false;
        screenShotPopUp.SetActive(false);
        screenShotPopUp2.SetActive(false);
        StartCoroutine(screenshotCloser());
    }

    /// <summary>
    /// After 0.25 s, it repeats the round-end routing with the snapshotted stats. It either offers
    /// the revive, or shows a possible interstitial, clears the captures, applies the revive-gate
    /// rule and rebuilds the canvases into the dead scene.
    /// </summary>
    private IEnumerator screenshotCloser()
    {
        yield return new WaitForSeconds(0.25f);
        // Uses the snapshot, because the live counters belong to the finished round and
        // getDeadSceneCourutine has already saved them.
        if(tempPlayerScore >= startBiggerTreshold && isStartBiggerReady && !playerController.isStartingFromRevive && AdManager.Instance.CanShowRewardedAd())
        {
            getRevivePopup();
        } else
        {
            if (AdManager.Instance.CanShowInterstitialAd(tempPlayerDieTime))
            {
                AdManager.Instance.ShowInterstitialAd();
                isReturnedFromInterstitial = false;
                yield return new WaitForSeconds(1.0f);
            }
            CheckAndInitializeNotification();

            CaptureScreenshot.instance.ClearScreenshots();
            yield return new WaitForSeconds(0.5f);
            if (playerController.isStartingFromRevive)
            {
                playerController.isStartingFromRevive = false;
            }
            else
            {
                isStartBiggerReady = true;
            }
            yield return StartCoroutine(resetCanvases());
        }
    }

    //Flash settings
    private float flashSpeed = 4f;
    private Color tempFlashColor;
    private bool isFlashIncreasing;
    private bool isFlashing;

    /// <summary>
    /// Called from Update while isFlashing is set. The alpha climbs at 4 per second to 0.45, about
    /// 0.11 s, then falls at 1 per second to 0, about 0.45 s, and both flash objects are
    /// deactivated. The rise colors both images; the fall and the final reset color only the active
    /// orientation's image.
    /// </summary>
    private void ScreenshotFlash()
    {
        if (isFlashIncreasing)
        {
            if(tempFlashColor.a < 0.45f)
            {
                tempFlashColor.a += Time.deltaTime * flashSpeed;
                if(tempFlashColor.a >= 0.45f)
                {
                    tempFlashColor.a = 0.45f;
                }
                screenshotFlashImage.color = tempFlashColor;
                screenshotFlashImage2.color = tempFlashColor;
            } else
            {
                isFlashIncreasing = false;
            }
        } else
        {
            if (tempFlashColor.a > 0)
            {
                tempFlashColor.a -= Time.deltaTime * (flashSpeed * 0.25f);
                if (orientationType == OrientationType.LANDSCAPE)
                {
                    screenshotFlashImage.color = tempFlashColor;
                }
                else
                {
                    screenshotFlashImage2.color = tempFlashColor;
                }
            }
            else {
                isFlashing = false;
                tempFlashColor.a = 0;
                if (orientationType == OrientationType.LANDSCAPE)
                {
                    screenshotFlashImage.color = tempFlashColor;
                }
                else
                {
                    screenshotFlashImage2.color = tempFlashColor;
                }
                screenshotFlash.SetActive(false);
                screenshotFlash2.SetActive(false);
            }
        }
    }
    #endregion

    #region Skin panel
    /// <summary>
    /// Shows the unlock screen for the active orientation. It sets the background and sword
    /// sprites, waits for the skeleton, applies the skin with the flag slots hidden, then unlocks
    /// the skin, refreshes the skin button, sends analytics and captures a screenshot.
    /// SkinUnlockScreenSaver then turns that capture into the shareable image.
    /// </summary>
    public IEnumerator getSkinUnlockScreen(SkinController unlockedSkin)
    {
        if (orientationType == OrientationType.PORTRAIT)
        {
            skinUnlockedScreen2.SetActive(true);
            unlockedSkinBackgroundImage2.sprite = unlockedSkin.background;
            unlockedSkinSwordImage2.sprite = unlockedSkin.swordSprite;
            yield return new WaitWhile(() => unlockedSkinImage2.Skeleton == null);
            unlockedSkinImage2.Skeleton.SetSkin(unlockedSkin.skinName);
            unlockedSkinImage2.Skeleton.SetToSetupPose();

            unlockedSkinFlagSlot2 = unlockedSkinImage2.Skeleton.FindSlot("flag/flag_walking_f0");
            unlockedSkinFlag2Slot2 = unlockedSkinImage2.Skeleton.FindSlot("flag/flag_idle_f0");
            unlockedSkinFlagPoleSlot2 = unlockedSkinImage2.Skeleton.FindSlot("flag/flagPole");
            unlockedSkinFlagSlot2.SetColor(transparent);
            unlockedSkinFlag2Slot2.SetColor(transparent);
            unlockedSkinFlagPoleSlot2.SetColor(transparent);
        } else
        {
            skinUnlockedScreen.SetActive(true);
            unlockedSkinBackgroundImage.sprite = unlockedSkin.background;
            unlockedSkinSwordImage.sprite = unlockedSkin.swordSprite;
            yield return new WaitWhile(() => unlockedSkinImage.Skeleton == null);
            unlockedSkinImage.Skeleton.SetSkin(unlockedSkin.skinName);
            unlockedSkinImage.Skeleton.SetToSetupPose();

            unlockedSkinFlagSlot = unlockedSkinImage.Skeleton.FindSlot("flag/flag_walking_f0");
            unlockedSkinFlag2Slot = unlockedSkinImage.Skeleton.FindSlot("flag/flag_idle_f0");
            unlockedSkinFlagPoleSlot = unlockedSkinImage.Skeleton.FindSlot("flag/flagPole");
            unlockedSkinFlagSlot.SetColor(transparent);
            unlockedSkinFlag2Slot.SetColor(transparent);
            unlockedSkinFlagPoleSlot.SetColor(transparent);
        }
        // Stored in lastUnlockedSkin before unlockSkin runs.
        lastUnlockedSkin = unlockedSkin;

        unlockedSkin.unlockSkin();
        StartCoroutine(unlockedSkin.RemoveFlag());
        StartCoroutine(SetSkinButtonAnimation(orientationType));

        AnalyticManager.SendEvent("GD_Player_Progress_Skins_Unlocked_" + unlockedSkin.header);
        AnalyticManager.SendEvent("UI_Popup_UnlockedSkin_" + unlockedSkin.header);
        CaptureScreenshot.instance.TakeScreenshot();
        StartCoroutine(SkinUnlockScreenSaver());
        yield return null;
    }

    /// <summary>
    /// Waits until the capture has finished and a texture exists, then builds the logo version used
    /// by the share buttons and the screenshot popups.
    /// </summary>
    private IEnumerator SkinUnlockScreenSaver()
    {
        yield return new WaitWhile(() => !CaptureScreenshot.instance.isDone || CaptureScreenshot.instance.ScreenshotTexture == null);
        CaptureScreenshot.instance.CreateScreenshotwithLogo();
        screenshotImage.texture = CaptureScreenshot.instance.ScreenshotWithLogoTexture;
        screenshotImage2.texture = CaptureScreenshot.instance.ScreenshotWithLogoTexture;
    }

    /// <summary>
    /// Shows the next queued unlock if there is one. Otherwise it clears the active orientation's
    /// unlock screen and releases the captures.
    /// </summary>
    public void closeSkinUnlockedScreen()
    {
        if(unlockedSkinList.Count > 0)
        {
            if(unlockedSkinList.Count > 0)
            {
                StartCoroutine(getSkinUnlockScreen(skinsList[unlockedSkinList[0]]));
                unlockedSkinList.Remove(unlockedSkinList[0]);
            }
        } else
        {
            if (orientationType == OrientationType.LANDSCAPE)
            {
                StartCoroutine(ClearUnlockedSkinImage(unlockedSkinImage, unlockedSkinSwordImage, unlockedSkinBackgroundImage, skinUnlockedScreen));
            }
            else
            {
                StartCoroutine(ClearUnlockedSkinImage(unlockedSkinImage2, unlockedSkinSwordImage2, unlockedSkinBackgroundImage2, skinUnlockedScreen2));
            }
            CaptureScreenshot.instance.ClearScreenshots();
        }
    }

    /// <summary>
    /// Resets the preview to the default skin and clears both sprites, then waits two end-of-frame
    /// ticks before deactivating the screen.
    /// </summary>
    private IEnumerator ClearUnlockedSkinImage(SkeletonGraphic skeletonGraphic, Image swordImage, Image backgroundImage, GameObject screen)
    {
        skeletonGraphic.Skeleton.SetSkin("default");
        swordImage.sprite = null;
        backgroundImage.sprite = null;
        for (int i = 0; i < 2; i++)
        {
            yield return wfeof;
        }
        screen.SetActive(false);
    }
    #endregion

    #region Rate|Share|Facebook|Twitter

    /// <summary>
    /// A fromMainMenu of 1 is logged as the main menu and any other value as the popup. It stores
    /// the rated flag, hides the rate UI on both canvases and opens the store page, then shows the
    /// screenshot popup if a capture is pending, or else the dead scene.
    /// </summary>
    public void rateGame(int fromMainMenu)
    {
        if (fromMainMenu == 1)
        {
            AnalyticManager.SendEvent("UI_Button_RateApp_MainMenu");
        } else
        {
            AnalyticManager.SendEvent("UI_Button_RateApp_Popup");
        }
        PlayerPrefs.SetInt("GameRated", 1);
        isRated = true;
		ratePopUpShowed = false;
		rateButton.SetActive(false);
		ratePopUp.SetActive (false);
        rateButton2.SetActive(false);
        ratePopUp2.SetActive(false);
        Application.OpenURL(Utils.StorePageURLRate);

		if (screenshotTaken) {
			getScreenshotScreen ();
		} else {
			deadScene.SetActive (true);
            deadScene2.SetActive(true);
		}
	}

    /// <summary>
    /// Logs the source, stores the like flag, advances the social cycle to twitter and opens the
    /// page. Then, for every locked skin in either list that unlocks through this like, it
    /// schedules an unlock screen 1.2 s later.
    /// </summary>
    public void likeFacebook(int fromMenuScreen = 1)
    {
        if (fromMenuScreen == 1)
        {
            AnalyticManager.SendEvent("UI_Button_facebook_like_MainMenu");
        } else
        {
            AnalyticManager.SendEvent("UI_Button_facebook_like_SkinMenu");
        }
        PlayerPrefs.SetInt("FacebookLiked", 1);
        SaveManager.Instance.SetSocialButtonNextId(1);
        ChangeSocialPlatformButton(twitterLikeButton, twitterLikeButton2);
        
        Utils.instance.OpenFacebookPage();
		for(int i = 0; i < skinsList.Count; i++) {
            
			if(skinsList[i].isLikeFacebookSkin && skinsList[i].isLocked) {
                StartCoroutine(getSkinUnlockedWithLatency(skinsList[i]));
			}
        }

        for (int i = 0; i < skinsList2.Count; i++)
        {

            if (skinsList2[i].isLikeFacebookSkin && skinsList2[i].isLocked)
            {
                StartCoroutine(getSkinUnlockedWithLatency(skinsList2[i]));
            }
        }
    }
    /// <summary>
    /// The same pattern for twitter: the cycle moves on to youtube, and the follow-twitter skins
    /// are scheduled.
    /// </summary>
    public void followTwitter(int fromMenuScreen = 1)
    {
        if (fromMenuScreen == 1)
        {
            AnalyticManager.SendEvent("UI_Button_twitter_follow_MainMenu");
        } else
        {
            AnalyticManager.SendEvent("UI_Button_twitter_follow_SkinMenu");
        }
        PlayerPrefs.SetInt("FollowTwitter", 1);
        SaveManager.Instance.SetSocialButtonNextId(2);
        ChangeSocialPlatformButton(youtubeButton, youtubeButton2);
        Utils.instance.OpenTwitterPage();
        for (int i = 0; i < skinsList.Count; i++)
        {

            if (skinsList[i].isFollowTwitterSkin && skinsList[i].isLocked)
            {
                StartCoroutine(getSkinUnlockedWithLatency(skinsList[i]));
            }
        }


        for (int i = 0; i < skinsList2.Count; i++)
        {

            if (skinsList2[i].isFollowTwitterSkin && skinsList2[i].isLocked)
            {
                StartCoroutine(getSkinUnlockedWithLatency(skinsList2[i]));
            }
        }
    }

    /// <summary>
    /// The same pattern for youtube: the cycle moves on to instagram, and the youtube skins are
    /// scheduled.
    /// </summary>
    public void SubscribeToYoutube(int fromMenuScreen = 1)
    {
        if (fromMenuScreen == 1)
        {
            AnalyticManager.SendEvent("UI_Button_youtube_like_MainMenu");
        } else
        {
            AnalyticManager.SendEvent("UI_Button_youtube_like_SkinMenu");
        }
        PlayerPrefs.SetInt("SubscribeYoutube", 1);
        SaveManager.Instance.SetSocialButtonNextId(3);
        ChangeSocialPlatformButton(instagramButton, instagramButton2);

        Utils.instance.OpenYoutubePage();
        for (int i = 0; i < skinsList.Count; i++)
        {

            if (skinsList[i].isYoutubeSkin && skinsList[i].isLocked)
            {
                StartCoroutine(getSkinUnlockedWithLatency(skinsList[i]));
            }
        }


        for (int i = 0; i < skinsList2.Count; i++)
        {

            if (skinsList2[i].isYoutubeSkin && skinsList2[i].isLocked)
            {
                StartCoroutine(getSkinUnlockedWithLatency(skinsList2[i]));
            }
        }
    }

    /// <summary>
    /// The same pattern for instagram: the cycle wraps back to facebook, and the instagram skins
    /// are scheduled.
    /// </summary>
    public void FollowInstagram(int clickedFromMainMenu = 1)
    {
        if (clickedFromMainMenu == 1)
        {
            AnalyticManager.SendEvent("UI_Button_instagram_follow_MainMenu");
        } else
        {
            AnalyticManager.SendEvent("UI_Button_instagram_follow_SkinMenu");
        }

        PlayerPrefs.SetInt("FollowInstagram", 1);
        SaveManager.Instance.SetSocialButtonNextId(0);
        ChangeSocialPlatformButton(facebookLikeButton, facebookLikeButton2);
        Utils.instance.OpenInstagramPage();
        for (int i = 0; i < skinsList.Count; i++)
        {

            if (skinsList[i].isInstagramSkin && skinsList[i].isLocked)
            {
                StartCoroutine(getSkinUnlockedWithLatency(skinsList[i]));
            }
        }


        for (int i = 0; i < skinsList2.Count; i++)
        {

            if (skinsList2[i].isInstagramSkin && skinsList2[i].isLocked)
            {
                StartCoroutine(getSkinUnlockedWithLatency(skinsList2[i]));
            }
        }
    }

    /// <summary>
    /// Hides all four social buttons on both canvases, then shows only the chosen pair.
    /// </summary>
    private void ChangeSocialPlatformButton(GameObject nextSocialButton, GameObject nextSocialButton2)
    {
        twitterLikeButton.SetActive(false);
        facebookLikeButton.SetActive(false);
        youtubeButton.SetActive(false);
        instagramButton.SetActive(false);

        twitterLikeButton2.SetActive(false);
        facebookLikeButton2.SetActive(false);
        youtubeButton2.SetActive(false);
        instagramButton2.SetActive(false);

        nextSocialButton.SetActive(true);
        nextSocialButton2.SetActive(true);
    }

    /// <summary>
    /// Delays the unlock screen by 1.2 s of scaled time.
    /// </summary>
    private IEnumerator getSkinUnlockedWithLatency(SkinController skin)
    {
        yield return new WaitForSeconds(1.2f);
        StartCoroutine(getSkinUnlockScreen(skin));
    }

    /// <summary>
    /// Logs the tap and opens the platform leaderboard through SocialPlatformsManager.
    /// </summary>
    public void getLeaderboard()
    {
        AnalyticManager.SendEvent("UI_Button_Leaderboard");
        SocialPlatformsManager.instance.ShowLeaderboard();
    }

    /// <summary>
    /// Wraps the share call in the preloader. The shared image is the logo capture built by
    /// getScreenshotScreen or SkinUnlockScreenSaver.
    /// </summary>
    public void shareScreenShotFacebook()
    {
        AnalyticManager.SendEvent("UI_Button_Facebook_Screenshot");
        MNP.ShowPreloader("Please Wait", "Loading...");
        UM_ShareUtility.FacebookShare("Hey! Look at that awesome screenshot from #goonsio !" + Utils.StorePageURL, CaptureScreenshot.instance.ScreenshotWithLogoTexture);
        MNP.HidePreloader();
    }

    /// <summary>
    /// Shows the share filter before opening the twitter share, so the UI is covered while the
    /// share runs.
    /// </summary>
    public void shareScreenShotTwitter()
    {
        AnalyticManager.SendEvent("UI_Button_Twitter_Screenshot");
        StartCoroutine(OpenShareFilter());
        UM_ShareUtility.TwitterShare("Hey! Look at that awesome screenshot from #goonsio ! " + Utils.StorePageURL, CaptureScreenshot.instance.ScreenshotWithLogoTexture);
    }

    /// <summary>
    /// Shares a text with the store link, no image.
    /// </summary>
    public void shareGame()
    {
        AnalyticManager.SendEvent("UI_Button_Share_Game_Link");
        UM_ShareUtility.ShareMedia("Share...", "Check out this game I have just found ! #goonsio " + Utils.StorePageURL);
    }

    /// <summary>
    /// Shows the share filter on both canvases for up to 3 seconds. OnApplicationPause hides it
    /// sooner when the app comes back to the foreground.
    /// </summary>
    private IEnumerator OpenShareFilter()
    {
        shareFilter.SetActive(true);
        shareFilter2.SetActive(true);
        yield return new WaitForSeconds(3.0f);
        if (shareFilter.activeSelf)
        {
            shareFilter.SetActive(false);
            shareFilter2.SetActive(false);
        }
    }

    /// <summary>
    /// On resume (pause is false), an open share filter is hidden on both canvases.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if(!pause)
        {
            if(shareFilter.activeSelf)
            {
                shareFilter.SetActive(false);
                shareFilter2.SetActive (false);
            }
        }
        
    }

    /// <summary>
    /// The same as the screenshot share, with skin-unlock text.
    /// </summary>
    public void shareSkinOnFacebook()
    {
        AnalyticManager.SendEvent("UI_Button_facebook_SkinShare");
        MNP.ShowPreloader("Please Wait", "Loading...");
        UM_ShareUtility.FacebookShare("Hey! Check out #goonsio ! I've got a new skin ! " + Utils.StorePageURL, CaptureScreenshot.instance.ScreenshotWithLogoTexture);
        MNP.HidePreloader();
    }

    /// <summary>
    /// The same as the screenshot twitter share, with skin-unlock text.
    /// </summary>
    public void shareSkinOnTwitter()
    {
        AnalyticManager.SendEvent("UI_Button_twitter_SkinShare");
        StartCoroutine(OpenShareFilter());
        UM_ShareUtility.TwitterShare("Hey! Check out #goonsio ! I've got a new skin ! " + Utils.StorePageURL, CaptureScreenshot.instance.ScreenshotWithLogoTexture);
    }

    #endregion

    #region ScreenshotButtonMover

    /// <summary>
    /// Slides the active orientation's screenshot button by 7.5 units every 0.01 s step, to x = 25
    /// when opening or x = 220 when closing, then snaps it exactly there. A full slide from 220 to
    /// 25 takes 26 steps (195 ÷ 7.5).
    /// </summary>
    private IEnumerator takeScreenshotButtonMover(bool isOpening)
    {
        if(orientationType == OrientationType.LANDSCAPE)
        {
            // tempPos is a shared field, so the button's current position is read in first.
            tempPos = takeScreenshotButton.anchoredPosition;
            if (isOpening)
            {
                while (takeScreenshotButton.anchoredPosition.x > 25)
                {
                    tempPos.x -= 7.5f;
                    takeScreenshotButton.anchoredPosition = tempPos;
                    yield return wfs;
                }
                tempPos.x = 25;
                takeScreenshotButton.anchoredPosition = tempPos;
            }
            else
            {
                while (takeScreenshotButton.anchoredPosition.x < 220)
                {
                    tempPos.x += 7.5f;
                    takeScreenshotButton.anchoredPosition = tempPos;
                    yield return wfs;
                }
                tempPos.x = 220;
                takeScreenshotButton.anchoredPosition = tempPos;
            }
        } else if (orientationType == OrientationType.PORTRAIT)
        {
            tempPos = takeScreenshotButton2.anchoredPosition;
            if (isOpening)
            {
                while (takeScreenshotButton2.anchoredPosition.x > 25)
                {
                    tempPos.x -= 7.5f;
                    takeScreenshotButton2.anchoredPosition = tempPos;
                    yield return wfs;
                }
                tempPos.x = 25;
                takeScreenshotButton2.anchoredPosition = tempPos;
            }
            else
            {
                while (takeScreenshotButton2.anchoredPosition.x < 220)
                {
                    tempPos.x += 7.5f;
                    takeScreenshotButton2.anchoredPosition = tempPos;
                    yield return wfs;
                }
                tempPos.x = 220;
                takeScreenshotButton2.anchoredPosition = tempPos;
            }
        }
    }

    #endregion

    /// <summary>
    /// Hides the rate popup, shows the rate button, clears isRated and shows the first pending
    /// unlock. It then opens the screenshot popup if a capture is pending, or else the dead scene.
    /// </summary>
    public void closeRatePopup() {
		ratePopUpShowed = false;
		ratePopUp.SetActive (false);
		rateButton.SetActive (true);
		shareGameButton.SetActive (false);
        ratePopUp2.SetActive(false);
        rateButton2.SetActive(true);
        shareGameButton2.SetActive(false);
        isRated = false;
        if (unlockedSkinList.Count > 0){
			StartCoroutine (getSkinUnlockScreen (skinsList [unlockedSkinList [0]]));
			unlockedSkinList.Remove (unlockedSkinList [0]);
		}

		if (screenshotTaken) {
			getScreenshotScreen ();
		} else {
			deadScene.SetActive (true);
            deadScene2.SetActive(true);
		}
	}

    //Settings button
    public void getSettingsScene() {

        if(mainScene.activeSelf)
        {
            mainScene.SetActive(false);
            settingsType = 0;
        } else if(deadScene.activeSelf || deadScene2.activeSelf)
        {
            deadScene.SetActive(false);
            deadScene2.SetActive(false);
            settingsType = 1;
        } else
        {
            settingsType = 2;
        }
		settingsScene.SetActive(true);
        settingsScene2.SetActive(true);
		changeOrientation ();
	}

    /// <summary>
    /// Shows the orientation animation and OK button on both canvases, lets the screen rotate to
    /// all four orientations and starts the polling coroutine that follows the device.
    /// </summary>
    public void changeOrientation()
    {
        settingsChangeOrientationButton.SetActive(false);
        settingsOkButton.SetActive(true);
        lockOpenAnimation.gameObject.SetActive(false);
        orientationAnimation.gameObject.SetActive(true);
        settingsLockImage.SetActive(false);
        settingsRotateText.SetActive(true);

        settingsChangeOrientationButton2.SetActive(false);
        settingsOkButton2.SetActive(true);
        lockOpenAnimation2.gameObject.SetActive(false);
        orientationAnimation2.gameObject.SetActive(true);
        settingsLockImage2.SetActive(false);
        settingsRotateText2.SetActive(true);

        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
        Screen.autorotateToPortrait = true;
        Screen.autorotateToPortraitUpsideDown = true;

        StartCoroutine(orientationChanger());
    }

    //Close settings scene
    public void closeSettingsScene()
    {
        settingsScene.SetActive(false);
        settingsScene2.SetActive(false);
        if (settingsType == 0)
        {
            mainScene.SetActive(true);
            mainScene2.SetActive(true);
        }
        else if (settingsType == 1)
        {
            deadScene.SetActive(true);
            deadScene2.SetActive(true);
        }
        else if (settingsType == 2)
        {
            startGame();
        }

        if(orientationType == OrientationType.LANDSCAPE)
        {
            Screen.autorotateToLandscapeLeft = true;
            Screen.autorotateToLandscapeRight = true;
            Screen.autorotateToPortrait = false;
            Screen.autorotateToPortraitUpsideDown = false;
        } else if(orientationType == OrientationType.PORTRAIT)
        {
            Screen.autorotateToLandscapeLeft = false;
            Screen.autorotateToLandscapeRight = false;
            Screen.autorotateToPortrait = true;
            Screen.autorotateToPortraitUpsideDown = true;
        }
        AnalyticManager.SendEvent("UI_Orientation_Select", (int)orientationType);
       
        StartCoroutine(SetSkinButtonAnimation(orientationType));
    }

    /// <summary>
    /// Polls once per frame while either settings scene is open. Landscape left or right selects
    /// the landscape canvas, and portrait or upside-down selects the portrait canvas; face-up,
    /// face-down and unknown leave the current choice.
    /// </summary>
    private IEnumerator orientationChanger()
    {
        while (settingsScene.activeSelf || settingsScene2.activeSelf)
        {
            if (Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.LandscapeRight)
            {
                orientationType = GameManager.OrientationType.LANDSCAPE;
                UICanvasPortrait.SetActive(false);
                UICanvasLandscape.SetActive(true);
            } else if(Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown)
            {
                orientationType = GameManager.OrientationType.PORTRAIT;
                UICanvasLandscape.SetActive(false);
                UICanvasPortrait.SetActive(true);
            }

            yield return null;
        }
    }

    //Skins button
    public void getSkinsScene() {
        eventSystem.pixelDragThreshold = 50;
        AnalyticManager.SendEvent("UI_Button_SkinMenu");

        if(orientationType == OrientationType.LANDSCAPE)
        {
            if (PlayerPrefs.GetInt("SlideToPosition" + skinsNewIconPrefId + "Update") == 0)
            {
                PlayerPrefs.SetInt("SlideToPosition" + skinsNewIconPrefId + "Update", 1);
                skinsSlider.DOAnchorPosX(canvas.sizeDelta.x * -3.86f, 1f).SetDelay(0.2f);
            }
            else
            {
                skinsSlider.localPosition = Vector3.zero;
            }

            deadScene.SetActive(false);
            skinsScene.SetActive(true);
        } else if (orientationType == OrientationType.PORTRAIT)
        {
            if (PlayerPrefs.GetInt("SlideToPosition" + skinsNewIconPrefId + "Update") == 0)
            {
                PlayerPrefs.SetInt("SlideToPosition" + skinsNewIconPrefId + "Update", 1);
                // The portrait slide target is −6.93 times the landscape canvas width.
                skinsSlider2.DOAnchorPosX(canvas.sizeDelta.x * -6.93f, 1f).SetDelay(0.2f);
            }
            else
            {
                skinsSlider2.localPosition = Vector3.zero;
            }

            deadScene2.SetActive(false);
            skinsScene2.SetActive(true);
        }

        if (PlayerPrefs.GetInt(skinsNewIconPrefId) == 0)
        {
            skinsButtonNewIcon.SetActive(false);
            skinsButtonNewIcon2.SetActive(false);
            PlayerPrefs.SetInt(skinsNewIconPrefId, 1);
        }

        if (!AdManager.Instance.IsRewardedAdLoaded())
        {
            AdManager.Instance.RequestRewardedAd(null);
        }
    }

    //Close skins scene
    public void closeSkinsScene()
    {
        eventSystem.pixelDragThreshold = 15;
        skinsScene.SetActive(false);
        deadScene.SetActive(true);

        skinsScene2.SetActive(false);
        deadScene2.SetActive(true);
        StartCoroutine(SetSkinButtonAnimation(orientationType));
    }

    /// <summary>
    /// Turns both canvases off, waits two end-of-frame ticks and turns on only the active
    /// orientation's canvas. It then shows both dead scenes and the first pending unlock.
    /// </summary>
    private IEnumerator resetCanvases()
    {
        UICanvasPortrait.SetActive(false);
        UICanvasLandscape.SetActive(false);

        yield return wfeof;
        yield return wfeof;

        if (orientationType == OrientationType.PORTRAIT)
        {
            UICanvasPortrait.SetActive(true);
        }
        else
        {
            UICanvasLandscape.SetActive(true);
        }

        deadScene.SetActive(true);
        deadScene2.SetActive(true);

        if (unlockedSkinList.Count > 0)
        {
            StartCoroutine(getSkinUnlockScreen(skinsList[unlockedSkinList[0]]));
            unlockedSkinList.Remove(unlockedSkinList[0]);
        }
    }

    /// <summary>
    /// Fills both revive popups with the snapshotted score and kills and shows them.
    /// </summary>
    private void getRevivePopup()
    {
        reviveScoreText.text = tempPlayerScore.ToString();
        reviveKillText.text = tempPlayerKill.ToString();
        getPreviousLevelPopup.SetActive(true);
        AnalyticManager.SendEvent("UI_Popup_Revive");

        reviveScoreText2.text = tempPlayerScore.ToString();
        reviveKillText2.text = tempPlayerKill.ToString();
        getPreviousLevelPopup2.SetActive(true);
    }

    /// <summary>
    /// Closing the popup counts as a normal close, so an interstitial may still follow.
    /// </summary>
    public void CloseGetPreviousLevelPopup()
    {
        StartCoroutine(CloseRevive());
    }

    /// <summary>
    /// Asks for notification permission once per install. That happens at the first round end after
    /// at least two plays, once no interstitial from this class is on screen.
    /// </summary>
    private void CheckAndInitializeNotification()
    {
        if(!isNotificationPermissionShown && playCount >= 2 && isReturnedFromInterstitial)
        {
            NotificationHandler.Initialize();
            isNotificationPermissionShown = true;
            PlayerPrefs.SetInt("IsNotificationPermissionShown", 1);
        }
    }

    /// <summary>
    /// Closes the revive offer. After a normal close an interstitial may show first; a failed
    /// rewarded ad passes false and skips it. The snapshot is then cleared, the gate closed and the
    /// canvases rebuilt into the dead scene.
    /// </summary>
    private IEnumerator CloseRevive(bool isSuccess = true)
    {
        if(isSuccess)
        {
            if(AdManager.Instance.CanShowInterstitialAd(playerDieTime))
            {
                AdManager.Instance.ShowInterstitialAd();
                isReturnedFromInterstitial = false;
                yield return new WaitForSeconds(1.0f);
            }
            CheckAndInitializeNotification();
        }

        getPreviousLevelPopup.SetActive(false);
        getPreviousLevelPopup2.SetActive(false);

        tempPlayerDieTime = 0;
        tempPlayerScore = 0;
        tempPlayerKill = 0;
        tempPlayerSlimeKillCount = 0;
        tempPlayerCollectPieceCount = 0;
        tempPlayerHitDummyCount = 0;
        tempPlayerSwordSize = minSwordSize;

        isStartBiggerReady = false;
        PlayerPrefs.SetInt("StartBiggerReady", 0);
        yield return StartCoroutine(resetCanvases());
    }

    //Fyber ad container

    public void OnEnable()
    {
        AdManager.OnRewardedAdResult += AdManager_OnRewardedAdResult;
        AdManager.OnRewardedAdRemoved += AdManager_OnRewardedAdRemoved;
        AdManager.OnBannerShow += AdManager_OnBannerShow;
    }

    public void OnDisable()
    {
        AdManager.OnRewardedAdResult -= AdManager_OnRewardedAdResult;
        AdManager.OnRewardedAdRemoved -= AdManager_OnRewardedAdRemoved;
        AdManager.OnBannerShow -= AdManager_OnBannerShow;
    }

    /// <summary>
    /// Hides the revive popup and plays a rewarded ad. With tempAdSkin null and try mode off, a
    /// finished ad comes back through AdManager_OnRewardedAdResult as revive.
    /// </summary>
    public void ShowIncentivizedAd()
    {
        getPreviousLevelPopup.SetActive(false);
        getPreviousLevelPopup2.SetActive(false);
        AnalyticManager.SendEvent("UI_Button_Revive");
        AdManager.Instance.ShowRewardedAd();
    }

    /// <summary>
    /// Logs the required watches and the upcoming watch number: a skin needing 3 ads with 1 watched
    /// logs UI_Button_WatchAd3_2. It then plays a rewarded ad outside the round flow.
    /// </summary>
    public void ShowOutOfFlowIncentivizedAd()
    {
        if (tempAdSkin != null)
        {
            AnalyticManager.SendEvent("UI_Button_WatchAd" + tempAdSkin.adWatchCount + "_" + (PlayerPrefs.GetInt("AdWatchCount" + tempAdSkin.skinName) + 1));
        } else if (isInTryMode)
        {
            AnalyticManager.SendEvent("AD_TrySkinAd_ShowAd");
        }
        AdManager.Instance.ShowOutOfFlowRewardedAd();
    }

    /// <summary>
    /// Resumes the last round. startGame(true) runs first because it zeroes the counters and
    /// activates the player. The snapshot is then copied back, the player's level is restored from
    /// the score, and the snapshot is zeroed.
    /// </summary>
    public void revive()
    {
        if (!player.gameObject.activeSelf)
        {
            getPreviousLevelPopup.SetActive(false);
            getPreviousLevelPopup2.SetActive(false);
            isStartBiggerReady = false;
            PlayerPrefs.SetInt("StartBiggerReady", 0);
            playerController.isStartingFromRevive = true;
            startGame(true);

            playerSwordSize = tempPlayerSwordSize;
            playerKillCount = tempPlayerKill;
            playerDieTime = tempPlayerDieTime;
            playerFlagTime = tempPlayerFlagTime;
            playerScore = tempPlayerScore;
            playerSlimeKillCount = tempPlayerSlimeKillCount;
            playerCollectPieceCount = tempPlayerCollectPieceCount;
            playerHitDummyCount = tempPlayerHitDummyCount;
            playerController.getPreviousLevel(tempPlayerScore);
            tempPlayerScore = 0;
            tempPlayerKill = 0;
            tempPlayerDieTime = 0;
            tempPlayerSlimeKillCount = 0;
            tempPlayerCollectPieceCount = 0;
            tempPlayerHitDummyCount = 0;
            tempPlayerSwordSize = minSwordSize;
        }
    }

    /// <summary>
    /// A finished ad is counted for the open skin ad panel first, then for try mode, otherwise as a
    /// revive. Any other result refreshes the skin panel, closes the try panel with a new ad
    /// request, or closes the revive offer without an interstitial.
    /// </summary>
    private void AdManager_OnRewardedAdResult(string placementId, AdStatus status, AdManager.RewardedVideoResult result)
    {
        if (result == AdManager.RewardedVideoResult.CLOSE_FINISHED)
        {
            if (tempAdSkin != null)
            {
                AnalyticManager.SendEvent("AD_WatchAd" + tempAdSkin.adWatchCount + "_" + (PlayerPrefs.GetInt("AdWatchCount" + tempAdSkin.skinName) + 1) + "_Showed");
                StartCoroutine(onSkinAdWatched());
            }
            else if (isInTryMode)
            {
                AnalyticManager.SendEvent("AD_TrySkin_Showed");
                TrySkinGameStarter();
            } else
            {
                revive();
                AnalyticManager.SendEvent("AD_Revive_Showed");
            }
        }
        else
        {
            if (tempAdSkin != null)
            {
                AnalyticManager.SendEvent("AD_WatchAd" + tempAdSkin.adWatchCount + "_" + (PlayerPrefs.GetInt("AdWatchCount" + tempAdSkin.skinName) + 1) + "_NotShowed");
                GetSkinAdPanel(tempAdSkin.skinName, tempAdSkin.adWatchCount, tempAdSkin);
            }
            else if (isInTryMode)
            {
                CloseTrySkinPanel(true);
            }
            else
            {
                StartCoroutine(CloseRevive(false));
                AnalyticManager.SendEvent("AD_Revive_Not_Showed");
            }
        }
    }

    /// <summary>
    /// If the rewarded ad disappears while the revive popup is open, the popup closes as if
    /// dismissed.
    /// </summary>
    private void AdManager_OnRewardedAdRemoved()
    {
        if (getPreviousLevelPopup.activeSelf || getPreviousLevelPopup2.activeSelf)
        {
            CloseGetPreviousLevelPopup();
        }
    }

    /// <summary>
    /// Hides the portrait dead-scene title and, if the portrait scoreboard is active, slides it
    /// down so the banner does not cover it.
    /// </summary>
    private void AdManager_OnBannerShow()
    {
        portraitDeadSceneTitle.SetActive(false);
        if(scoreboard2.gameObject.activeSelf)
        {
            StartCoroutine(bannerShowed());
        }
    }

    /// <summary>
    /// Lowers the portrait scoreboard by 15 units per step until its y is 0 or below. Starting from
    /// 65, it passes through 50, 35, 20 and 5 and stops at −10 after five steps.
    /// </summary>
    private IEnumerator bannerShowed()
    {
        tempLeaderboardPos = scoreboard2.GetComponent<RectTransform>().anchoredPosition;
        while (scoreboard2.GetComponent<RectTransform>().anchoredPosition.y > 0)
        {
            tempLeaderboardPos.y -= 15;
            scoreboard2.GetComponent<RectTransform>().anchoredPosition = tempLeaderboardPos;
            yield return new WaitForSeconds(Time.deltaTime * 0.2f);
        }
    }

    #region Scoreboard

    /// <summary>
    /// Scratch state for the leaderboard rebuild. The 2-suffixed copies belong to printScores2;
    /// playerRank and playerCount are shared by both methods.
    /// </summary>
    private Vector3 tempPos;
    private Vector2 tempLeaderboardPos;
    private int max;
    private int maxIndex;
    private int tempScore;
    private int playerCount;
    int tempId;
    string tempName;
    bool firstRankFlag;

    private int max2;
    private int maxIndex2;
    private int tempScore2;
    int tempId2;
    string tempName2;
    bool firstRankFlag2;

    List<int> scores = new List<int>();
    List<int> ids = new List<int>();
    List<string> names = new List<string>();

    List<int> scores2 = new List<int>();
    List<int> ids2 = new List<int>();
    List<string> names2 = new List<string>();


    /// <summary>
    /// Step delay for takeScreenshotButtonMover. Each wait lasts at least one frame, so the slide
    /// is frame-bound at high frame rates.
    /// </summary>
    private WaitForSeconds wfs = new WaitForSeconds(0.01f);
    private Color greyColor = new Color(0.4627451f, 0.4627451f, 0.4627451f, 1);

    /// <summary>
    /// Rebuilds the landscape leaderboard every frame. It copies score, id and name of every ninja
    /// into three parallel lists, sorts them together by score from high to low, and records the
    /// player's rank. It then writes the top rows with the player's row highlighted and turns on
    /// the rank cursor of the leading ninja only.
    /// </summary>
    public void printScores()
    {
        ids.Clear(); scores.Clear(); names.Clear();

        for (int i = 0; i < ninjas.Count; i += 1)
        {
            scores.Add(ninjas[i].score);
            ids.Add(ninjas[i].ninjaId);
            names.Add(ninjas[i].ninjaName);
        }

        // Selection sort: each pass finds the largest remaining score and swaps it into place,
        // swapping ids and names too so the three lists stay aligned. For example, [5, 9, 7]
        // becomes [9, 5, 7] and then [9, 7, 5]. Because the comparison is strict, equal scores
        // keep their relative order.
        for (int i = 0; i < scores.Count; i += 1)
        {
            max = scores[i];//take one element as maximum
            maxIndex = i;//take the index of this max element
            for (int k = i; k < scores.Count; k += 1)
            {
                if (scores[k] > max)//if any element is greater than temMax then assign it to temMax
                {
                    max = scores[k];
                    maxIndex = k;//also change the maxIndex to that index
                }
            }
            tempScore = scores[i];
            scores[i] = scores[maxIndex];
            scores[maxIndex] = tempScore;//replace the temporary sorted elements to actual array

            tempId = ids[i];
            ids[i] = ids[maxIndex];
            ids[maxIndex] = tempId;

            tempName = names[i];
            names[i] = names[maxIndex];
            names[maxIndex] = tempName;

            if (ids[i] == player.ninjaId)
            {
                // The rank is updated only once the player has scored, so the random starting rank
                // stays until then.
                if (playerScore != 0)
                {
                    playerRank = i + 1;
                }
                if (playerRank != 1)
                {
                    player.firstRankCursor.SetActive(false);
                }
                else
                {
                    player.firstRankCursor.SetActive(true);
                }
            }
        }

        // While the player has no score, a random rank from 22 to 27 is drawn once per round and
        // shown. startGame clears firstRankFlag.
        if(playerScore == 0 && !firstRankFlag)
        {
            firstRankFlag = true;
            playerRank = UnityEngine.Random.Range(NUMBER_OF_NINJAS - 5, NUMBER_OF_NINJAS + 1);
        }

        // Three rows are written when the player is outside the top three, and then row 3 is the
        // player's own row with playerRank. Four sorted rows are written when the player is in the
        // top three. The leaderboard needs at least four rows.
        playerCount = 3;

        for (int i = 0; i < 3; i++)
        {
            if (ids[i] == player.ninjaId)
            {
                playerCount = 4;
            }
        }

        for (int i = 0; i < playerCount; i++)
        {
            if (i == 0)
            {
                // Only the ninja with ids[0], the current leader, gets its first-rank cursor on.
                for (int j = 0; j < ninjas.Count; j++)
                {
                    if (ids[0] == ninjas[j].ninjaId)
                    {
                        ninjas[j].firstRankCursor.SetActive(true);
                    }
                    else
                    {
                        ninjas[j].firstRankCursor.SetActive(false);
                    }
                }
            }

            if (playerCount == 4)
            {

                if (ids[i] == player.ninjaId)
                {
                    leaderBoard.GetChild(i).GetChild(0).gameObject.SetActive(true);
                    if (gameMode == GameMode.TEAM)
                    {
                        leaderboardNames[i].color = player.ninjaColor;
                        leaderboardScores[i].color = player.ninjaColor;
                    } else
                    {
                        leaderboardNames[i].color = Color.white;
                        leaderboardScores[i].color = Color.white;
                    }
                }
                else
                {
                    leaderBoard.GetChild(i).GetChild(0).gameObject.SetActive(false);
                    if (gameMode == GameMode.TEAM)
                    {
                        // In team mode, a ninja's row takes its own color, found by matching
                        // ninjaId.
                        leaderboardNames[i].color = ninjas.Find(x => x.ninjaId == ids[i]).ninjaColor;
                        leaderboardScores[i].color = leaderboardNames[i].color;
                    } else
                    {
                        leaderboardNames[i].color = greyColor;
                        leaderboardScores[i].color = greyColor;
                    }
                }

                // Names of 13 characters or more are cut to 12 and end with a period, so a
                // 15-character name shows its first 12 characters followed by ".".
                if (names[i].Length < 13)
                {
                    leaderboardNames[i].text = (i + 1) + ". " + names[i];
                }
                else
                {
                    leaderboardNames[i].text = (i + 1) + ". " + names[i].Substring(0, 12) + ".";
                }
                leaderboardScores[i].text = string.Empty + scores[i];
            }
            else
            {
                leaderBoard.GetChild(i).GetChild(0).gameObject.SetActive(false);
                if (gameMode == GameMode.TEAM)
                {
                    leaderboardNames[i].color = ninjas.Find(x => x.ninjaId == ids[i]).ninjaColor;
                    leaderboardScores[i].color = leaderboardNames[i].color;
                } else
                {
                    leaderboardNames[i].color = greyColor;
                    leaderboardScores[i].color = greyColor;
                }

                if (names[i].Length < 13)
                {
                    leaderboardNames[i].text = (i + 1) + ". " + names[i];
                }
                else
                {
                    leaderboardNames[i].text = (i + 1) + ". " + names[i].Substring(0, 12) + ".";
                }
                leaderboardScores[i].text = string.Empty + scores[i];

                // The player's row is written at index 3 with playerRank instead of a sorted
                // position, and highlighted in white or the player's team color.
                leaderBoard.GetChild(3).GetChild(0).gameObject.SetActive(true);
                if (gameMode == GameMode.TEAM)
                {
                    leaderboardNames[3].color = player.ninjaColor;
                    leaderboardScores[3].color = player.ninjaColor;
                } else
                {
                    leaderboardNames[3].color = Color.white;
                    leaderboardScores[3].color = Color.white;
                }
                if (player.ninjaName.Length < 13)
                {
                    leaderboardNames[3].text = playerRank + ". " + player.ninjaName;
                }
                else
                {
                    leaderboardNames[3].text = playerRank + ". " + player.ninjaName.Substring(0, 12) + ".";
                }
                leaderboardScores[3].text = string.Empty + playerScore;
            }


        }

        // The small player board shows the kill count and the whole seconds survived.
        playerboardKillText.text = playerKillCount.ToString();
        playerboardTimeText.text = ((int)playerDieTime).ToString();
    }

    /// <summary>
    /// The portrait version of printScores, writing to leaderBoard2. It sorts the same way and
    /// stops the top-three check at the first match, but does not switch the player's cursor inside
    /// the sort loop.
    /// </summary>
    public void printScores2()
    {
        ids2.Clear(); names2.Clear(); scores2.Clear();

        for (int i = 0; i < ninjas.Count; i += 1)
        {
            scores2.Add(ninjas[i].score);
            names2.Add(ninjas[i].ninjaName);
            ids2.Add(ninjas[i].ninjaId);
        }

        for (int i = 0; i < scores2.Count; i += 1)
        {
            max2 = scores2[i];//take one element as maximum
            maxIndex2 = i;//take the index of this max element
            for (int k = i; k < scores2.Count; k += 1)
            {
                if (scores2[k] > max2)//if any element is greater than temMax then assign it to temMax
                {
                    max2 = scores2[k];
                    maxIndex2 = k;//also change the maxIndex to that index
                }
            }
            tempScore2 = scores2[i];
            scores2[i] = scores2[maxIndex2];
            scores2[maxIndex2] = tempScore2;//replace the temporary sorted elements to actual array

            tempId2 = ids2[i];
            ids2[i] = ids2[maxIndex2];
            ids2[maxIndex2] = tempId2;

            tempName2 = names2[i];
            names2[i] = names2[maxIndex2];
            names2[maxIndex2] = tempName2;

            if (ids2[i] == player.ninjaId)
            {
                if (playerScore != 0)
                {
                    playerRank = i + 1;
                }
            }
        }

        if (playerScore == 0 && !firstRankFlag2)
        {
            firstRankFlag2 = true;
            playerRank = UnityEngine.Random.Range(NUMBER_OF_NINJAS - 5, NUMBER_OF_NINJAS + 1);
        }

        playerCount = 3;

        for (int i = 0; i < 3; i++)
        {
            if (ids2[i] == player.ninjaId)
            {
                playerCount = 4;
                break;
            }
        }

        for (int i = 0; i < playerCount; i++)
        {
            if (i == 0)
            {
                for (int j = 0; j < ninjas.Count; j++)
                {
                    if (ids2[0] == ninjas[j].ninjaId)
                    {
                        ninjas[j].firstRankCursor.SetActive(true);
                    }
                    else
                    {
                        ninjas[j].firstRankCursor.SetActive(false);
                    }
                }
            }

            if (playerCount == 4)
            {

                if (ids2[i] == player.ninjaId)
                {
                    leaderBoard2.GetChild(i).GetChild(0).gameObject.SetActive(true);
                    if (gameMode == GameMode.TEAM)
                    {
                        leaderboardNames2[i].color = player.ninjaColor;
                        leaderboardScores2[i].color = player.ninjaColor;
                    }
                    else
                    {
                        leaderboardNames2[i].color = Color.white;
                        leaderboardScores2[i].color = Color.white;
                    }
                }
                else
                {
                    leaderBoard2.GetChild(i).GetChild(0).gameObject.SetActive(false);
                    if (gameMode == GameMode.TEAM)
                    {
                        leaderboardNames2[i].color = ninjas.Find(x => x.ninjaId == ids2[i]).ninjaColor;
                        leaderboardScores2[i].color = leaderboardNames2[i].color;
                    }
                    else
                    {
                        leaderboardNames2[i].color = greyColor;
                        leaderboardScores2[i].color = greyColor;
                    }
                }

                if (names2[i].Length < 13)
                {
                    leaderboardNames2[i].text = (i + 1) + ". " + names2[i];
                }
                else
                {
                    leaderboardNames2[i].text = (i + 1) + ". " + names2[i].Substring(0, 12) + ".";
                }
                leaderboardScores2[i].text = string.Empty + scores2[i];
            }
            else
            {
                leaderBoard2.GetChild(i).GetChild(0).gameObject.SetActive(false);
                if (gameMode == GameMode.TEAM)
                {
                    leaderboardNames2[i].color = ninjas.Find(x => x.ninjaId == ids2[i]).ninjaColor;
                    leaderboardScores2[i].color = leaderboardNames2[i].color;
                }
                else
                {
                    leaderboardNames2[i].color = greyColor;
                    leaderboardScores2[i].color = greyColor;
                }

                if (names2[i].Length < 13)
                {
                    leaderboardNames2[i].text = (i + 1) + ". " + names2[i];
                }
                else
                {
                    leaderboardNames2[i].text = (i + 1) + ". " + names2[i].Substring(0, 12) + ".";
                }
                leaderboardScores2[i].text = string.Empty + scores2[i];

                leaderBoard2.GetChild(3).GetChild(0).gameObject.SetActive(true);
                if (gameMode == GameMode.TEAM)
                {
                    leaderboardNames2[3].color = player.ninjaColor;
                    leaderboardScores2[3].color = player.ninjaColor;
                }
                else
                {
                    leaderboardNames2[3].color = Color.white;
                    leaderboardScores2[3].color = Color.white;
                }
                if (player.ninjaName.Length < 13)
                {
                    leaderboardNames2[3].text = playerRank + ". " + player.ninjaName;
                }
                else
                {
                    leaderboardNames2[3].text = playerRank + ". " + player.ninjaName.Substring(0, 12) + ".";
                }
                leaderboardScores2[3].text = string.Empty + playerScore;
            }
        }

        playerboardKillText2.text = playerKillCount.ToString();
        playerboardTimeText2.text = ((int)playerDieTime).ToString();
    }

    #endregion

    #region Team Mode

    /// <summary>
    /// Recomputes both percentages and raises the saved team-mode maximum when the player's team
    /// share beats it. Called every frame in team mode, so the maximum tracks the best share
    /// reached.
    /// </summary>
    private void CalculateTeamStatistics()
    {
        CalculatePercentages();

        //Set player's max percentage
        if(player.teamId == 1)
        {
            if (team1Percentage > SaveManager.Instance.state.teamModeMaxPercentage)
            {
                SaveManager.Instance.SetTeamModeMaxPercentage(team1Percentage);
            }
        } else
        {
            if (team2Percentage > SaveManager.Instance.state.teamModeMaxPercentage)
            {
                SaveManager.Instance.SetTeamModeMaxPercentage(team2Percentage);
            }
        }
    }

    /// <summary>
    /// Adds up the score of every ninja into team 1 (teamId 1) or team 2 (any other id), then
    /// rounds each team's share to a whole percent. Mathf.RoundToInt rounds .5 to the even integer,
    /// so totals 1 and 7 give 12% and 88%.
    /// </summary>
    public void CalculatePercentages()
    {
        team1TotalScore = 0;
        team2TotalScore = 0;
        for (int i = 0; i < ninjas.Count; i++)
        {
            if (ninjas[i].teamId == 1)
            {
                team1TotalScore += ninjas[i].score;
            }
            else
            {
                team2TotalScore += ninjas[i].score;
            }
        }

        teamModeTotalScore = team1TotalScore + team2TotalScore;

        // While neither team has scored, both percentages are 0. Example: totals 30 and 70 give
        // 30% and 70%.
        team1Percentage = teamModeTotalScore == 0 ? 0 : Mathf.RoundToInt((float)team1TotalScore / teamModeTotalScore * 100f);
        team2Percentage = teamModeTotalScore == 0 ? 0 : Mathf.RoundToInt((float)team2TotalScore / teamModeTotalScore * 100f);
    }

    /// <summary>
    /// The team 2 bar's fill is its share divided by 100, so 67% fills 0.67 of the bar. The score
    /// and percent labels are refreshed too.
    /// </summary>
    private void SetTeamModeBars()
    {
        CalculateTeamStatistics();

        team2Bar.fillAmount = team2Percentage / 100f;

        team1Score.text = team1TotalScore.ToString();
        team2Score.text = team2TotalScore.ToString();

        team1PercentageText.text = team1Percentage + "%";
        team2PercentageText.text = team2Percentage + "%";
    }

    /// <summary>
    /// The portrait copy of SetTeamModeBars.
    /// </summary>
    private void SetTeamModeBars2()
    {
        CalculateTeamStatistics();

        team2Bar2.fillAmount = team2Percentage / 100f;

        team1Score2.text = team1TotalScore.ToString();
        team2Score2.text = team2TotalScore.ToString();

        team1PercentageText2.text = team1Percentage + "%";
        team2PercentageText2.text = team2Percentage + "%";
    }

    #endregion

    #region Skin Ads

    /// <summary>
    /// Linear search by exact name match. It returns null when no entry matches.
    /// </summary>
    private SkinRefList GetSkin(string skinName)
    {
        for (int i = 0; i < skinRefList.Count; i++)
        {
            if (skinRefList[i].SkinName.Equals(skinName))
            {
                return skinRefList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Opens the ad panel for a skin on the active canvas. It shows the watch count, for example
    /// "(1/3)", and the skin's image. If the last watch, read from the skin's AdTime pref, is still
    /// inside the cooldown, a countdown shows. Otherwise the panel shows ready when an ad is
    /// loaded, or a no-video notice. It hides the skins grid and exit button and records the skin
    /// in tempAdSkin.
    /// </summary>
    public void GetSkinAdPanel(string skinName, int watchCount, SkinController selectedSkin)
    {
        AnalyticManager.SendEvent("UI_Popup_WatchAd" + selectedSkin.adWatchCount);

        if(orientationType == OrientationType.LANDSCAPE)
        {
            skinAdWatchCountText.text = "(" + PlayerPrefs.GetInt("AdWatchCount" + skinName) + "/" + watchCount + ")";

            skinAdCharacterImage.sprite = selectedSkin.adPopupImage;

            if (PlayerPrefs.GetString(skinName + "AdTime") != string.Empty)
            {
                // The stored value is a DateTime.ToBinary long written as text by onSkinAdWatched,
                // and it must parse as Int64.
                tempAdDateTime = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString(skinName + "AdTime")));
                tempAdAddedTime = selectedSkin.adWatchCooldown;
                if (DateTime.Compare(tempAdDateTime.AddHours(selectedSkin.adWatchCooldown), DateTime.Now) > 0)
                {
                    skinAdTimeDifference = tempAdDateTime.AddHours(selectedSkin.adWatchCooldown) - DateTime.Now;
                    skinAdCooldownText.text = new DateTime(skinAdTimeDifference.Ticks).ToString("HH:mm:ss");
                }
            }

            // An empty pref short-circuits before the date compare, so a tempAdDateTime left over
            // from another skin is not used for a skin that was never watched.
            if (PlayerPrefs.GetString(skinName + "AdTime") == string.Empty || (DateTime.Compare(tempAdDateTime.AddHours(selectedSkin.adWatchCooldown), DateTime.Now) <= 0))
            {
                if (AdManager.Instance.IsRewardedAdLoaded())
                {
                    skinAdWaitingPanel.SetActive(false);
                    skinAdReadyPanel.SetActive(true);
                }
                else
                {
                    skinAdWaitingPanel.SetActive(true);
                    skinAdReadyPanel.SetActive(false);
                    skinAdCooldownText.gameObject.SetActive(false);
                    skinAdWaitDescriptionText.text = "There is no video :(\nCheck back soon!";
                }
            }
            else
            {
                skinAdWaitingPanel.SetActive(true);
                skinAdReadyPanel.SetActive(false);
                skinAdCooldownText.gameObject.SetActive(true);
                skinAdWaitDescriptionText.text = "New video is coming in:";
            }

            skinsExitButton.SetActive(false);
            watchSkinAdPanel.SetActive(true);
            skinsParent.gameObject.SetActive(false);
        }
        else
        {
            skinAdWatchCountText2.text = "(" + PlayerPrefs.GetInt("AdWatchCount" + skinName) + "/" + watchCount + ")";

            skinAdCharacterImage2.sprite = selectedSkin.adPopupImage;

            if (PlayerPrefs.GetString(skinName + "AdTime") != string.Empty)
            {
                tempAdDateTime = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString(skinName + "AdTime")));
                tempAdAddedTime = selectedSkin.adWatchCooldown;
                if (DateTime.Compare(tempAdDateTime.AddHours(selectedSkin.adWatchCooldown), DateTime.Now) > 0)
                {
                    skinAdTimeDifference = tempAdDateTime.AddHours(selectedSkin.adWatchCooldown) - DateTime.Now;
                    skinAdCooldownText2.text = new DateTime(skinAdTimeDifference.Ticks).ToString("HH:mm:ss");
                }
            }

            if (PlayerPrefs.GetString(skinName + "AdTime") == string.Empty || (DateTime.Compare(tempAdDateTime.AddHours(selectedSkin.adWatchCooldown), DateTime.Now) <= 0))
            {
                if (AdManager.Instance.IsRewardedAdLoaded())
                {
                    skinAdWaitingPanel2.SetActive(false);
                    skinAdReadyPanel2.SetActive(true);
                }
                else
                {
                    skinAdWaitingPanel2.SetActive(true);
                    skinAdReadyPanel2.SetActive(false);
                    skinAdCooldownText2.gameObject.SetActive(false);
                    skinAdWaitDescriptionText2.text = "There is no video :(\nCheck back soon!";
                }
            }
            else
            {
                skinAdWaitingPanel2.SetActive(true);
                skinAdReadyPanel2.SetActive(false);
                skinAdCooldownText2.gameObject.SetActive(true);
                skinAdWaitDescriptionText2.text = "New video is coming in:";
            }

            skinsExitButton2.SetActive(false);
            watchSkinAdPanel2.SetActive(true);
            skinsParent2.gameObject.SetActive(false);
        }

        tempAdSkin = selectedSkin;
    }

    /// <summary>
    /// Hides the ad panel, restores the skins grid and exit button on the active canvas and clears
    /// tempAdSkin so later ad results are no longer counted for that skin.
    /// </summary>
    public void closeSkinAdPanel() {
        if(orientationType == OrientationType.LANDSCAPE)
        {
            watchSkinAdPanel.SetActive(false);
            skinsParent.gameObject.SetActive(true);
            skinsExitButton.SetActive(true);
        } else
        {
            watchSkinAdPanel2.SetActive(false);
            skinsParent2.gameObject.SetActive(true);
            skinsExitButton2.SetActive(true);
        }
        tempAdSkin = null;
    }

    /// <summary>
    /// Counts a finished ad for tempAdSkin. Reaching the required count runs the unlock screen and
    /// closes the panel; otherwise the current time is stored to start the cooldown and the panel
    /// is refreshed. It then preloads an ad if another ad skin is ready to be watched.
    /// </summary>
    private IEnumerator onSkinAdWatched()
    {
        PlayerPrefs.SetInt("AdWatchCount" + tempAdSkin.skinName, PlayerPrefs.GetInt("AdWatchCount" + tempAdSkin.skinName) + 1);
        if (PlayerPrefs.GetInt("AdWatchCount" + tempAdSkin.skinName) >= tempAdSkin.adWatchCount)
        {
            // The nested coroutine runs inline through this one, so the unlock screen is set up
            // before the analytics event and closeSkinAdPanel.
            yield return getSkinUnlockScreen(tempAdSkin);
            AnalyticManager.SendEvent("GD_Ad_Skin_Unlocked" + tempAdSkin.adWatchCount);
            closeSkinAdPanel();
        }
        else
        {
            PlayerPrefs.SetString(tempAdSkin.skinName + "AdTime", DateTime.Now.ToBinary().ToString());
            GetSkinAdPanel(tempAdSkin.skinName, tempAdSkin.adWatchCount, tempAdSkin);
        }

        // After an unlock, closeSkinAdPanel has already cleared tempAdSkin, so null is passed and
        // every ad skin is checked.
        checkForRewardLoad(tempAdSkin);
        if (hasExtraAd)
        {
            if (!AdManager.Instance.IsRewardedAdLoaded())
            {
                AdManager.Instance.RequestRewardedAd(null);
            }
        }

        tempAdSkin = null;
    }

    /// <summary>
    /// For each locked ad skin other than the excluded one, it requests a rewarded ad if none is
    /// loaded and the skin was never watched or its cooldown is over.
    /// </summary>
    private void checkForRewardLoad(SkinController exludingCheckSkin)
    {
        for (int i = 0; i < adSkinsList.Count; i++)
        {
            if (exludingCheckSkin == null || (exludingCheckSkin != null && adSkinsList[i] != exludingCheckSkin))
            {
                if (adSkinsList[i].isLocked)
                {
                    if (PlayerPrefs.GetString(adSkinsList[i].skinName + "AdTime") != string.Empty)
                    {
                        tempAdCheckDateTime = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString(adSkinsList[i].skinName + "AdTime")));
                        if (DateTime.Compare(tempAdCheckDateTime.AddHours(adSkinsList[i].adWatchCooldown), DateTime.Now) > 0)
                        {
                            skinAdCheckTimeDifference = tempAdCheckDateTime.AddHours(adSkinsList[i].adWatchCooldown) - DateTime.Now;
                        }
                    }

                    // An empty AdTime pref short-circuits the date compare, as in GetSkinAdPanel.
                    if (PlayerPrefs.GetString(adSkinsList[i].skinName + "AdTime") == string.Empty || (DateTime.Compare(tempAdCheckDateTime.AddHours(adSkinsList[i].adWatchCooldown), DateTime.Now) <= 0))
                    {
                        if (!AdManager.Instance.IsRewardedAdLoaded())
                        {
                            AdManager.Instance.RequestRewardedAd(null);
                        }
                    }
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Remembers the skin being tried and swaps the active canvas's skins grid and exit button for
    /// the try panel.
    /// </summary>
    public void OpenTrySkinPanel(SkinController tryingSkin)
    {
        trySkin = tryingSkin;

        if(orientationType == OrientationType.LANDSCAPE)
        {
            skinsExitButton.SetActive(false);
            skinsParent.gameObject.SetActive(false);
            trySkinPanel.SetActive(true);
        } else
        {
            skinsExitButton2.SetActive(false);
            skinsParent2.gameObject.SetActive(false);
            trySkinPanel2.SetActive(true);
        }

        AnalyticManager.SendEvent("UI_Button_TrySkin_" + tryingSkin.header);
    }

    /// <summary>
    /// Puts the skins grid back and hides the try panel on the active canvas. If isRequestingAd is
    /// true and no rewarded ad is loaded, it asks for one.
    /// </summary>
    public void CloseTrySkinPanel(bool isRequestingAd)
    {
        if(orientationType == OrientationType.LANDSCAPE)
        {
            skinsParent.gameObject.SetActive(true);
            skinsExitButton.SetActive(true);
            trySkinPanel.SetActive(false);
        } else
        {
            skinsParent2.gameObject.SetActive(true);
            skinsExitButton2.SetActive(true);
            trySkinPanel2.SetActive(false);
        }
        
        if(isRequestingAd)
        {
            if (!AdManager.Instance.IsRewardedAdLoaded())
            {
                AdManager.Instance.RequestRewardedAd(null);
            }
        }
    }

    /// <summary>
    /// Runs after the try-skin ad finishes. It closes the try and skins panels, restores the
    /// in-game drag threshold and starts a round; startGame does nothing if one is already running.
    /// </summary>
    public void TrySkinGameStarter()
    {
        CloseTrySkinPanel(false);
        eventSystem.pixelDragThreshold = 15;
        if (orientationType == OrientationType.LANDSCAPE)
        {
            skinsScene.SetActive(false);
            skinsParent.gameObject.SetActive(true);
            skinsExitButton.SetActive(true);
            trySkinPanel.SetActive(false);
        }
        else
        {
            skinsScene2.SetActive(false);
            skinsParent2.gameObject.SetActive(true);
            skinsExitButton2.SetActive(true);
            trySkinPanel2.SetActive(false);
        }

        startGame();
    }

    /// <summary>
    /// Stores the new reachability result and notifies listeners, but only when it differs from the
    /// stored one.
    /// </summary>
    private void ChangeMobileNetworkStatus(bool newStatus)
    {
        if(hasInternetConnection != newStatus)
        {
            hasInternetConnection = newStatus;
            if (OnMobileNetworkChanged != null)
            {
                OnMobileNetworkChanged(hasInternetConnection);
            }
        }
    }

    /// <summary>
    /// Shows a short Android toast through JNI: UnityPlayer.currentActivity gives the application
    /// context, and Toast.makeText with LENGTH_SHORT is then shown. These calls reach Java only in
    /// an Android player.
    /// </summary>
    private void ShowToast(string toastText)
    {
        UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        context = currentActivity.Call<AndroidJavaObject>("getApplicationContext");
        Toast = new AndroidJavaClass("android.widget.Toast");
        javaString = new AndroidJavaObject("java.lang.String", toastText);
        toast = Toast.CallStatic<AndroidJavaObject>("makeText", context, javaString, Toast.GetStatic<int>("LENGTH_SHORT"));
        toast.Call("show");
    }

    //Tutoral things


    public GameObject tutorialAttackButton;
    public GameObject tutorialBlinkButton;
    public GameObject tutorialBlinkBar;

    //Web Tutorial things
    public GameObject tutorialAttackButton2;
    public GameObject tutorialBlinkButton2;
    public GameObject tutorialBlinkBar2;
    /// <summary>
    /// Caption texts that setTutorialScene rewrites as the tutorial video reaches frame 0 and frame
    /// 106.
    /// </summary>
    public Text tutorialText;
    public Text tutorialText2;
}
