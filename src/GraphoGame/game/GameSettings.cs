namespace GraphoGame.game
{
    using Graphogame.levels;
    using System;
    using UnityEngine;
    using GraphoGame.adaptation;
    using GraphoGame.levelchooser;
    using GraphoGame.player.stats;
    using GraphoGame.files;
    using GraphoGame.player.alerts;
    using GraphoGame.adaptation.dimension;
    using GraphoGame.contentmanagement.scenemanagement;

    /// <summary>
    /// Defines the games common behaviour and controls the flow. Makes the games state its main task to ensure that the game is never in an unwanted state.
    /// </summary>
    public class GameSettings
    {
        // Settings by GameID
        static private ItemCase letterCase = ItemCase.ORIGINAL;
        /// <summary>
        /// Starts as ORIGINAL; every game case except DefaultSettings assigns it. Only the Ekapeli
        /// and Competition_Android cases set ShowPlayerLetterCaseSetting, and no case sets it back
        /// to false.
        /// </summary>
        static public ItemCase LetterCase { get { return letterCase; } }
        static public bool ShowPlayerLetterCaseSetting { get; private set; }

        // Font
        static private string defaultFont = null;
        static public string DefaultFont { get { return defaultFont; } }

        // Feedback screen
        static private bool showFeedbackScreen = true;
        static public bool ShowFeedbackScreen { get { return showFeedbackScreen; } }

        // Sticker
        static private GraphoGame.game.Reward.RewardType defaultReward = GraphoGame.game.Reward.RewardType.None;
        static public GraphoGame.game.Reward.RewardType DefaultReward { get { return defaultReward; } }

        // Score meter
        static private ScoreMeterType scoreMeterType = ScoreMeterType.RADIAL_BOTH;
        static public ScoreMeterType ScoreMeterType { get { return scoreMeterType; } }

        // Launch
        // NOTE: This can be changed later on.
        static private bool allowIngameRegistration = false;
        static private bool allowLocalMode = true;
        static public bool AllowIngameRegistration { get { return allowIngameRegistration; } }
        /// <summary>
        /// True whenever local-only mode is forced, even if allowLocalMode is false.
        /// </summary>
        static public bool AllowLocalMode { get { return allowLocalMode || forceLocalModeOnly; } }
        static public bool forceLocalModeOnly { get; private set; } // If true Local only mode is forced
        static public string forcedUsername { get; private set; } // If LocalOnly mode has credentials, player credentials can be forced to take place
        static public string forcedPassword { get; private set; }

        static private bool testPlayerEnabled = true;
        static public bool TestPlayerEnabled { get { return testPlayerEnabled; } }

        // Level selection
        static public LevelSelectionSettings levelSelection { get; private set; }

        // Visuals
        public static float minButtonSizeCM = 1.35f;

        // Coin bonus
        static private float rewardCoinMultiplier = 1f;
        static private bool showCoinBonusValue = false;
        static public bool ShowCoinBonusValue { get { return showCoinBonusValue; } }

        // Exposure time
        static private long targetExposureSeconds = -1;
        static public long TargetExposureSeconds { get { return targetExposureSeconds; } }
        static private long sessionExposureSeconds = -1;
        static public long SessionExposureSeconds { get { return sessionExposureSeconds; } }

        // Level timing
        static private long sessionLevelTimeSeconds = -1;
        /// <summary>
        /// Stays -1 for GameIDs whose case does not assign it (Ekapeli, Eink, Eink_Android,
        /// FeedbackWebTool, DefaultSettings), unless an earlier LoadSettings call set it.
        /// </summary>
        static public long SessionLevelTimeSeconds { get { return sessionLevelTimeSeconds; } }

        // Syncing
        // NOTE: Additionally, no syncing if forceLocalModeOnly is set
        private static bool syncAutomatically = true;
        public static bool SyncAutomatically { get { return !forceLocalModeOnly && syncAutomatically; } }

        // Dimensions
        private static DimensionSettings _dimensionSettings = null;
        public static DimensionSettings dimensionSettings { get { return _dimensionSettings; } }

        // Research
        public static ResearchSettings researchSettings { get; private set; }

        // LOGGING
        private static LoggingLevel loggingLevel { get; set; }

        // Send local logs to Graphogame servers
        public static bool SendLogs { get; private set; }
        public static bool SendLogsAfterEachLevel { get; private set; } // Provides better data access to researchers

        // Letter Sounds
        public static string DefaultSoundFolder { get; private set; }
        
        // Show nagging screen
        private static bool showNaggingScreen = false;
        public static bool ShowNaggingScreen { get { return showNaggingScreen; } }
		
        // Used for ekapeli to build LetterScreen
        public static string[] LetterScreenLetters { get; private set; }

        // New player rewards
        public static NewPlayerReward newPlayerReward { get; private set; }

        // Player creation
        private static PlayerCreationSettings _playerCreation = new PlayerCreationSettings();
        public static PlayerCreationSettings PlayerCreation { get { return _playerCreation; } }

        // Cards
        public static CardSettings cardSettings { get; private set; }

        // Shops
        public static ShopSettings shopSettings { get; private set; }

        // Instructor (instructor, coach)
        public static InstructorType instructorType { get; private set; }

        // Local player data remove
        public static int ExpirationDays { get; set; }

        // Connection to server
        public static bool RequireLicenseCode { get; private set; }
        public static bool usePCAutoUpdater { get; private set; }

        // End game screen
        public static bool showFireworksReward { get; private set; }

        /// <summary>
        /// Stays 1 unless a case assigns it; only the STARS level-selection builds set it to 2.
        /// </summary>
        public static float RewardCoinMultiplier
        {
            get { return rewardCoinMultiplier; }
            private set { rewardCoinMultiplier = value; }
        }

        // Wait time after a wrong answer
        private static float _defaultWaitAfterWrong = 1f;
        public static float defaultWaitAfterWrong { get { return _defaultWaitAfterWrong; } }

        // Reading level settings
        public static ReadingLevelSetting[] ReadingLevelSettingsAvailable = null;

        // Updater information
        public static string UpdateInfoURL { get; private set; }

        // Level summary
        public static bool showLevelSummary { get; internal set; }

        /// <summary>
        /// GameIDs, which are for Ekapeli against Java
        /// </summary>
        internal static bool IsEkapeli()
        {
            return isEkapeli;
        }

        /// <summary>
        /// GameIDs, which are for Grapho game instead
        /// </summary>
        internal static bool IsGraphoGame()
        {
            return !isEkapeli;
        }

        /// <summary>
        /// Only the two Ekapeli cases assign this, setting it to true; every other case leaves its
        /// current value.
        /// </summary>
        private static bool isEkapeli = false;

        public static int ConstantCoinsRewardAmount
        {
            get
            {
                return constantCoinsRewardAmount;
            }
            private set
            {
                constantCoinsRewardAmount = value;
            }
        }
        /// <summary>
        /// Only used as a setting value by the Ekapeli cases (5) and Competition_Android (50), both
        /// of which choose the ConstantCoins reward type.
        /// </summary>
        private static int constantCoinsRewardAmount = 5;

        // Set these to True in every launch config that is also added as a GameID -enum
        public static bool isGame = true;

        // Check requested logging level
        public static bool CheckLoggingLevel(LoggingLevel level)
        {
            // True only when every bit of level is present. With MiniLogs | FullLogs set, asking
            // for FullLogs passes, but asking for FullLogs | Console fails unless Console is also
            // set.
            return (loggingLevel & level) == level;
        }

        // Game pause timeouts etc:
        public static float gamePauseTimeoutMins = 30f;
        public static float autoPauseSeconds = 60f; // Pause game automatically after 60 seconds of inactivity.

        /// <summary>
        /// Should we show server intro message after logging to Graphogame?
        /// </summary>
        public static bool ShowServerIntroMessage { get; private set; } = true;

        /// <summary>
        /// Are servers used, i.e. local mode is not forced and an authentication server is configured?
        /// </summary>
        public static bool useServers
        {
            get
            {
                // Reads LaunchConfig.Instance, which LoadSettings assigns first. Forcing local
                // mode turns this false even when a server name is configured.
                return !forceLocalModeOnly && LaunchConfig.Instance.AuthServerSettings != null && LaunchConfig.Instance.AuthServerSettings.ServerName != null;
            }
        }

        /// <summary>
        /// Eink, Eink_Android, FeedbackWebTool and DefaultSettings never assign this, so on a first
        /// load with those IDs it stays null.
        /// </summary>
        public static IPlayerStatsProvider PlayerStatsProvider { get; private set; }
        public static PlayerDataProcessor PlayerDataProcessor { get; private set; }

        // Player PIN
        public static bool enablePinSetting
        {
            get;
            internal set;
        }

        // NOTE: All settings must be explictly defined in the function, so no function default overrides are used. This initializes state for the whole app!
        public static void LoadSettings(GameID gameID = GameID.Ekapeli)
        {
            // LaunchConfig.Instance must be assigned before DataStorage is created from it, and
            // before useServers is read.
            LaunchConfig.Instance = new LaunchConfig(gameID);
            DataStorage.CreateInstance(LaunchConfig.Instance); // Load data storage as soon as possible

            // New instances on every call, so blacklists, card category flags and data listeners
            // never carry over from an earlier load. The other static fields do carry over.
            cardSettings = new CardSettings();
            shopSettings = new ShopSettings();
            PlayerDataProcessor = new PlayerDataProcessor();

            // Each case is the full configuration for its GameID. A field that a case leaves out
            // keeps its initializer value, or whatever an earlier call set. A new setting
            // therefore has to be assigned in every case.
            switch (gameID)
            {
                case GameID.Ekapeli:
                case GameID.EkapeliMaahanmuuttaja_Android:
                    // Both Ekapeli IDs share this block and branch on gameID only where they
                    // differ.
                    isEkapeli = true;

                    // Generic settings
                    showFeedbackScreen = true;
                    ShowPlayerLetterCaseSetting = true;
                    // Both Ekapeli IDs blacklist these four card IDs;
                    // EkapeliMaahanmuuttaja_Android blacklists one more.
                    cardSettings.BlacklistCardIDs(new int[] { -29362334, -730106562, 1673640702, -1673905632 });
                    if (gameID == GameID.EkapeliMaahanmuuttaja_Android) {
                        cardSettings.BlacklistCardIDs(new int[] { -448323733 });
                    }

                    // updater information:
                    UpdateInfoURL = "http://updates.example/updateInfoEkapeli.xml";

                    // Shops
                    shopSettings.shopPriceMultiplier = 0.1f;
                    shopSettings.progressType = ShopSettings.ProgressType.Dynamic;
                    shopSettings.showLockedItems = false;

                    // Launch
                    allowLocalMode = true;
                    allowIngameRegistration = true;
                    forceLocalModeOnly = false;

                    // Game specific behaviour:
                    if (gameID == GameID.EkapeliMaahanmuuttaja_Android)
                    {
                        // This ID shows capital letters and uses its own level chooser, with no
                        // assessment category. It also gets no ReadingLevelSettingsAvailable list.
                        letterCase = ItemCase.CAPITAL_LETTER;

                        // This is where EkapeliMaahanmuuttaja_Android begins
                        levelSelection = new LevelSelectionSettings(LevelSelectorType.MAP, null, null, -1, false,
                            new EkapeliMaahanmuuttajaLevelChooser("Practice", "StoryRewards")
                        );

                        DefaultSoundFolder = "sound";
                        // Only this ID turns the intro message off. All other cases keep the
                        // current value, which is true from its initializer.
                        ShowServerIntroMessage = false;
                    }
                    else
                    {
                        letterCase = ItemCase.SMALL_LETTER;

                        levelSelection = new LevelSelectionSettings(LevelSelectorType.MAP, "Practice", "Assessment", -1, false,
                            new EkapeliAlkuLevelChooser("Practice", "Words", "Fluency", "ExtraPractice:AuditoryDuration"));

                        DefaultSoundFolder = "sound/kirjainaanet";
                        // This is the only place ReadingLevelSettingsAvailable is assigned; other
                        // IDs keep null, or an earlier call's array.
                        ReadingLevelSettingsAvailable = new ReadingLevelSetting[] { ReadingLevelSetting.Automatic, ReadingLevelSetting.Letters, ReadingLevelSetting.Words, ReadingLevelSetting.AuditoryDuration, ReadingLevelSetting.Fluency };
                    }

                    // Score meter & rewards:
                    scoreMeterType = ScoreMeterType.RADIAL;

                    defaultReward = GraphoGame.game.Reward.RewardType.ConstantCoins;
                    ConstantCoinsRewardAmount = 5;

                    // Temporarily let's log here...
                    SendLogs = true;
                    // With both flags set, CheckLoggingLevel passes for MiniLogs, for FullLogs, or
                    // for both together.
                    loggingLevel = LoggingLevel.MiniLogs | LoggingLevel.FullLogs;

                    _defaultWaitAfterWrong = 2f;

                    showLevelSummary = true; // Researchers need to receive the code

                    // LetterScreen + LetterLearnedGraph letters:
                    LetterScreenLetters = new string[] { "A", "B", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "R", "S", "T", "U", "V", "Y", "Ä", "Ö" };

                    // LetterScreenLetters must be assigned above this line, because the provider,
                    // LetterMistakeAlertProcessor and LetterLearnedGraph all receive the array.
                    // Moving the assignment below them would hand them null on a first load.
                    PlayerStatsProvider = new EkapeliAlkuPlayerStatsProvider(LetterScreenLetters);

                    // Data listeners:
                    PlayerDataProcessor.AddListener(PlayerStatsProvider, true);
                    PlayerDataProcessor.AddListener(new LetterMistakeAlertProcessor(LetterScreenLetters), true);
                    PlayerDataProcessor.AddListener(new ReverseReadingAlertProcessor(), true);
                    PlayerDataProcessor.AddListener(new AuditoryDurationAlertProcessor(), true);
                    PlayerDataProcessor.AddListener(new LetterLearnedGraph(LetterScreenLetters));
                    PlayerDataProcessor.AddListener(new ReadingLevelGraph());
                    break;

                // Both PC IDs share one configuration and run in forced local mode.
                case GameID.Debug_PC: // Ekapeli Grapho on PC with full server logging enabled, for debugging purposes!
                case GameID.Release_PC:

                    // Player interface
                    letterCase = ItemCase.ORIGINAL;
                    showFeedbackScreen = false;

                    // Launch
                    allowIngameRegistration = false;
                    allowLocalMode = true;
                    // With this set, useServers and SyncAutomatically are false and AllowLocalMode
                    // is true, even though SendLogsAfterEachLevel is on.
                    forceLocalModeOnly = true;
                    SendLogsAfterEachLevel = true;

                    // Level selection
                    levelSelection = new LevelSelectionSettings(LevelSelectorType.STARS);

                    // Enable only lennu card
                    cardSettings.availableCardCategories &= ~CardCategory.pool_card; 
                    // Clearing with &= ~ removes only these two categories from the fresh
                    // CardSettings; every other default category stays enabled.
                    cardSettings.availableCardCategories &= ~CardCategory.eink_card;

                    // Shop
                    shopSettings.progressType = ShopSettings.ProgressType.PassedLevelsPercentage;
                    shopSettings.showLockedItems = true;

                    // Score meter & rewards:
                    scoreMeterType = ScoreMeterType.RADIAL_BOTH;
                    defaultReward = GraphoGame.game.Reward.RewardType.Coins;
                    shopSettings.shopPriceMultiplier = 1f;
                    RewardCoinMultiplier = 2f;

                    // LOGGING
                    // NOTE: Possible loggingLevel = LoggingLevel.None / LoggingLevel.Console
                    loggingLevel = LoggingLevel.MiniLogs | LoggingLevel.FullLogs;

                    // Don't send logs
                    SendLogs = false;

                    // Player creation, by default form is ready
                    _playerCreation.playerCreationScene = SceneName.ThemeChooser;
                    _playerCreation.askPlayerCode = true;

                    sessionLevelTimeSeconds = 600; // 10 mins

                    // This is Lennu:
                    instructorType = InstructorType.Starling;
                    // minButtonSizeCM is a public field that starts at 1.35. Cases that don't
                    // assign it (Ekapeli, Eink, Eink_Android, FeedbackWebTool, DefaultSettings)
                    // keep 1.35, or an earlier call's value.
                    minButtonSizeCM = 0.9f;

                    researchSettings = new ResearchSettings();
                    researchSettings.limitExtraActivitySeconds = 180f; // 180 seconds  = 3 * 60

                    // End game screen
                    showFireworksReward = true;

                    showLevelSummary = true;

                    enablePinSetting = true;

                    PlayerStatsProvider = new GGPlayerStatsProvider();

                    PlayerStatsProvider.showCorrectPercentageSorting = true;
                    PlayerDataProcessor.AddListener(PlayerStatsProvider, true);
                    PlayerDataProcessor.AddListener(new OverallPercentageAlertProcessor(), true);
                    PlayerDataProcessor.AddListener(new LastPlayedAlertProcessor(), true);
                    PlayerDataProcessor.AddListener(new LevelTimeAlertProcessor(), true);
                    break;

                // Same configuration as the PC builds, except that this build shows the feedback
                // screen, allows in-game registration and is not forced local, so servers and
                // automatic sync stay available.
                case GameID.Debug_Android: // Ekapeli Grapho on Android with full server logging enabled, for debugging purposes!

                    // Player interface
                    letterCase = ItemCase.SMALL_LETTER;
                    showFeedbackScreen = true;

                    // Launch
                    allowLocalMode = true;
                    allowIngameRegistration = true; // Possibly open ingame registration for the Android releases!
                    forceLocalModeOnly = false;
                    SendLogsAfterEachLevel = true;
                    SendLogs = true; // Send logs to the server!

                    // Level selection
                    levelSelection = new LevelSelectionSettings(LevelSelectorType.STARS);

                    // Enable only lennu card
                    cardSettings.availableCardCategories &= ~CardCategory.pool_card;
                    cardSettings.availableCardCategories &= ~CardCategory.eink_card;

                    // Shop
                    shopSettings.progressType = ShopSettings.ProgressType.PassedLevelsPercentage;
                    shopSettings.showLockedItems = true;

                    // Score meter & rewards:
                    scoreMeterType = ScoreMeterType.RADIAL_BOTH;
                    defaultReward = GraphoGame.game.Reward.RewardType.Coins;
                    shopSettings.shopPriceMultiplier = 1f;
                    RewardCoinMultiplier = 2f;

                    // LOGGING
                    // NOTE: Possible loggingLevel = LoggingLevel.None / LoggingLevel.Console
                    loggingLevel = LoggingLevel.MiniLogs | LoggingLevel.FullLogs;

                    sessionLevelTimeSeconds = 600; // 10 mins See SmileyBar

                    // Player creation, by default form is ready
                    _playerCreation.playerCreationScene = SceneName.ThemeChooser;
                    _playerCreation.askPlayerCode = true;
                    minButtonSizeCM = 0.9f;

                    DefaultSoundFolder = "sound/ItemSounds";

                    // This is Lennu:
                    instructorType = InstructorType.Starling;

                    // End game screen
                    showFireworksReward = true;
                    showLevelSummary = true;
                    enablePinSetting = true;

                    researchSettings = new ResearchSettings();
                    researchSettings.limitExtraActivitySeconds = 180f; // 180 seconds  = 3 * 60

                    PlayerStatsProvider = new GraphoGame.player.stats.GGPlayerStatsProvider();

                    PlayerStatsProvider.showCorrectPercentageSorting = true;
                    PlayerDataProcessor.AddListener(PlayerStatsProvider, true);
                    PlayerDataProcessor.AddListener(new GraphoGame.player.alerts.OverallPercentageAlertProcessor(), true);
                    PlayerDataProcessor.AddListener(new GraphoGame.player.alerts.LastPlayedAlertProcessor(), true);
                    PlayerDataProcessor.AddListener(new GraphoGame.player.alerts.LevelTimeAlertProcessor(), true);
                    break;

                case GameID.Release_EinkTablets: // Local only, no logs sent

                    // Player interface
                    letterCase = ItemCase.SMALL_LETTER;
                    showFeedbackScreen = true;

                    // Launch
                    allowLocalMode = true;
                    allowIngameRegistration = false;
                    // Forced local mode turns off server use and automatic sync, regardless of the
                    // logging settings.
                    forceLocalModeOnly = true;
                    SendLogsAfterEachLevel = false;
                    SendLogs = false;

                    // Level selection
                    levelSelection = new LevelSelectionSettings(LevelSelectorType.STARS);

                    // Enable only lennu card
                    cardSettings.availableCardCategories &= ~CardCategory.pool_card;
                    cardSettings.availableCardCategories &= ~CardCategory.eink_card;

                    // Shop
                    shopSettings.progressType = ShopSettings.ProgressType.PassedLevelsPercentage;
                    shopSettings.showLockedItems = true;

                    // Score meter & rewards:
                    scoreMeterType = ScoreMeterType.RADIAL_BOTH;
                    defaultReward = GraphoGame.game.Reward.RewardType.Coins;
                    shopSettings.shopPriceMultiplier = 1f;
                    RewardCoinMultiplier = 2f;

                    // LOGGING
                    loggingLevel = LoggingLevel.MiniLogs | LoggingLevel.FullLogs;

                    sessionLevelTimeSeconds = 600; // 10 mins

                    // Player creation, by default form is ready
                    _playerCreation.playerCreationScene = SceneName.ThemeChooser;
                    _playerCreation.askPlayerCode = true;
                    minButtonSizeCM = 0.9f;

                    DefaultSoundFolder = "sound/ItemSounds";

                    // This is Lennu:
                    instructorType = InstructorType.Starling;

                    // End game screen
                    showFireworksReward = true;
                    showLevelSummary = true;
                    enablePinSetting = true;

                    researchSettings = new ResearchSettings();
                    researchSettings.limitExtraActivitySeconds = 180f; // 180 seconds  = 3 * 60

                    PlayerStatsProvider = new GraphoGame.player.stats.GGPlayerStatsProvider();

                    PlayerStatsProvider.showCorrectPercentageSorting = true;
                    PlayerDataProcessor.AddListener(PlayerStatsProvider, true);
                    PlayerDataProcessor.AddListener(new GraphoGame.player.alerts.OverallPercentageAlertProcessor(), true);
                    PlayerDataProcessor.AddListener(new GraphoGame.player.alerts.LastPlayedAlertProcessor(), true);
                    PlayerDataProcessor.AddListener(new GraphoGame.player.alerts.LevelTimeAlertProcessor(), true);
                    break;

                // Unlike Ekapeli, both blacklists apply here unconditionally. isEkapeli is not
                // set, so IsGraphoGame() holds after a first load with this ID.
                case GameID.Competition_Android:
                    ShowPlayerLetterCaseSetting = true;

					cardSettings.BlacklistCardIDs(new int[]{ -29362334, -730106562, 1673640702, -1673905632 });

					cardSettings.BlacklistCardIDs(new int[] { -448323733 });

					shopSettings.shopPriceMultiplier = 1f;
                    shopSettings.progressType = ShopSettings.ProgressType.Dynamic;
                    shopSettings.showLockedItems = false;

                    allowIngameRegistration = false; // If set ingame registration is allowed
                    allowLocalMode = true; // Necessitate to be able to log local usernames, that are sent later now
                    // Forced local mode makes useServers and SyncAutomatically false, even though
                    // SendLogs is true below.
                    forceLocalModeOnly = true; // Game is played offline

                    letterCase = ItemCase.SMALL_LETTER;

                    levelSelection = new LevelSelectionSettings(LevelSelectorType.MAP, "Practice", "Assessment", -1, false,
                        new DefaultLevelChooser());

                    DefaultSoundFolder = "sound";

                    scoreMeterType = ScoreMeterType.RADIAL;

                    defaultReward = GraphoGame.game.Reward.RewardType.ConstantCoins;
                    // Ten times the Ekapeli constant reward of 5.
                    ConstantCoinsRewardAmount = 50;

                    // Temporarily let's log here...
                    SendLogs = true;
                    loggingLevel = LoggingLevel.MiniLogs | LoggingLevel.FullLogs;

                    _defaultWaitAfterWrong = 2f;

                    showLevelSummary = true; // Researchers need to receive the code

                    sessionLevelTimeSeconds = 600; // 10 mins
					
					researchSettings = new ResearchSettings();
                    researchSettings.limitExtraActivitySeconds = 180f; // 180 seconds  = 3 * 60

                    // Default instructor:
                    instructorType = InstructorType.Starling;
                    minButtonSizeCM = 0.9f;

                    showLevelSummary = true;
                    enablePinSetting = true;

                    PlayerStatsProvider = new GraphoGame.player.stats.GGPlayerStatsProvider();

                    PlayerStatsProvider.showCorrectPercentageSorting = true;
                    PlayerDataProcessor.AddListener(PlayerStatsProvider, true);
                    PlayerDataProcessor.AddListener(new GraphoGame.player.alerts.OverallPercentageAlertProcessor(), true);
                    PlayerDataProcessor.AddListener(new GraphoGame.player.alerts.LastPlayedAlertProcessor(), true);
                    PlayerDataProcessor.AddListener(new GraphoGame.player.alerts.LevelTimeAlertProcessor(), true);
                    break;

                // This case creates no researchSettings and no PlayerStatsProvider, and registers
                // no data listeners, so the fresh PlayerDataProcessor stays empty.
                case GameID.Eink:

                    // Player creation:
                    letterCase = ItemCase.SMALL_LETTER;
                    showFeedbackScreen = true;

                    // Pelican: 
                    instructorType = InstructorType.Pelican;

                    // Launch
                    allowIngameRegistration = false; // Handled with Java servlet
                    allowLocalMode = true;
                    forceLocalModeOnly = false;

                    levelSelection = new LevelSelectionSettings(LevelSelectorType.DESK);

                    // Only pool_card is cleared, so eink_card remains available here, unlike the
                    // STARS builds.
                    cardSettings.availableCardCategories &= ~CardCategory.pool_card; // Enable only eink card

                    // Player creation, by default form is ready
                    _playerCreation.playerCreationScene = SceneName.ThemeChooser;
                    _playerCreation.askPlayerCode = true;

                    // Score meter & rewards:
                    scoreMeterType = ScoreMeterType.RADIAL_BOTH;

                    defaultReward = GraphoGame.game.Reward.RewardType.Coins;

                    // Logging:
                    loggingLevel = LoggingLevel.FullLogs;

                    DefaultSoundFolder = "sound/kirjain-aanne";

                    break;

                // Like Eink, but with the Starling instructor, the STARS selector, per-level log
                // sending and MiniLogs added. It also has no stats provider or listeners.
                case GameID.Eink_Android: // NOTE: All settings must be explictly defined in every case section!

                    // Player creation:
                    letterCase = ItemCase.SMALL_LETTER;
                    showFeedbackScreen = true;

                    // Default instructor:
                    instructorType = InstructorType.Starling;

                    // Launch
                    allowIngameRegistration = false;
                    allowLocalMode = true;
                    forceLocalModeOnly = false;
                    SendLogsAfterEachLevel = true;

                    levelSelection = new LevelSelectionSettings(LevelSelectorType.STARS);

                    cardSettings.availableCardCategories &= ~CardCategory.pool_card; // Enable only eink card

                    // Player creation, by default form is ready
                    _playerCreation.playerCreationScene = SceneName.ThemeChooser;
                    _playerCreation.askPlayerCode = true;

                    // Score meter & rewards:
                    scoreMeterType = ScoreMeterType.RADIAL_BOTH;

                    defaultReward = GraphoGame.game.Reward.RewardType.Coins;

                    // Logging:
                    loggingLevel = LoggingLevel.MiniLogs | LoggingLevel.FullLogs;

                    showLevelSummary = true; // Researchers need to receive the code

                    DefaultSoundFolder = "sound/kirjain-aanne";

                    break;

                case GameID.FeedbackWebTool: // NOTE: All settings must be explictly defined in every case section!

                    // Player creation:
                    letterCase = ItemCase.ORIGINAL;
                    showFeedbackScreen = false;

                    // Launch
                    allowIngameRegistration = false;
                    allowLocalMode = true;
                    forceLocalModeOnly = false;

                    levelSelection = new LevelSelectionSettings(LevelSelectorType.LIST);

                    scoreMeterType = ScoreMeterType.NONE;

                    defaultReward = GraphoGame.game.Reward.RewardType.Coins;

                    // Logging:
                    loggingLevel = LoggingLevel.None;

                    // Only FeedbackWebTool and DefaultSettings assign isGame; every other case
                    // keeps its current value, which starts as true.
                    isGame = false;

                    // The complement of none sets every bit outside CardCategory.none, so no
                    // category or feature is filtered out.
                    cardSettings.availableCardCategories = ~CardCategory.none; // Enable any card
                    cardSettings.availableCardFeatures = ~CardFeature.none; // Enable any card

                    break;

                // This case leaves letterCase, levelSelection, scoreMeterType and defaultReward
                // unassigned. On a first load, levelSelection stays null.
                case GameID.DefaultSettings: // Default parameters
                    showFeedbackScreen = false;

                    // Launch
                    allowIngameRegistration = false;
                    allowLocalMode = true;
                    forceLocalModeOnly = false;

                    loggingLevel = LoggingLevel.None;

                    isGame = false;

                    cardSettings.availableCardCategories = ~CardCategory.none; // Enable any card
                    cardSettings.availableCardFeatures = ~CardFeature.none; // Enable any card

                    break;

                default:
                    // Execution continues after the error. The app runs on initializer values, or
                    // on an earlier call's values, with an empty card, shop and data-processor
                    // setup.
                    Debug.LogError("No settings for GameID " + gameID);
                    break;


            }
        }
    }
}
