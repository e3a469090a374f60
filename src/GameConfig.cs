/*
 * Holds app-wide settings as public static fields: game identity, store and ad unit identifiers,
 * in-app purchase settings and server addresses. The fields are neither const nor readonly, so any
 * code can change them at runtime, and every reader sees the change.
 */
using UnityEngine;

public class GameConfig {

    public static int GameId = 28;

    public static string VersionString = "1.0.6";

    public static string iOSAppId = "YOUR_IOS_APP_ID";

    public static string GameName = "3 Lines 3 Words";

    public static string FanPageId = "YOUR_FAN_PAGE_ID";

    /// <summary>
    /// Plain int read by other code; nothing in this class ties it to the prefix below.
    /// </summary>
    public static int NumberOfCurrencyIAPs = 5;

    public static string CurrencyIAPPrefix = "bb.thlthw.gold_";

    public static bool NeedOnlineLevelFile = false;

    public static string AndroidAdmobInterstitialID = "YOUR_ANDROID_ADMOB_INTERSTITIAL_ID";

    public static string AndroidAdmobRewardedID = "YOUR_ANDROID_ADMOB_REWARDED_ID";

    public static string AmazonAdmobInterstitialID = "YOUR_AMAZON_ADMOB_INTERSTITIAL_ID";

    public static string AmazonAdmobRewardedID = "YOUR_AMAZON_ADMOB_REWARDED_ID";

    public static string IOSAdmobInterstitialID = "YOUR_IOS_ADMOB_INTERSTITIAL_ID";

    public static string IOSAdmobRewardedID = "YOUR_IOS_ADMOB_REWARDED_ID";

    /// <summary>
    /// There is one purchase verification address per store: iOS, Android and Amazon.
    /// </summary>
    public static string IOSIAPVerifyUrl = "https://game-server.example/casual_vpi";

    public static string AndroidIAPVerifyUrl = "https://game-server.example/casual_vpgp";

    public static string AmazonIAPVerifyUrl = "https://game-server.example/casual_vpamz";

    public static string ShareLevelUrl = "https://game-server.example/3lines3words_level_og";

    public static string LevelFileInfoUrl = "https://game-server.example/thlthw_levels_version";

    public static string OurGamesInfoUrl = "https://game-server.example/get_our_games";

    public static string TestAccessToken = "YOUR_TEST_ACCESS_TOKEN";
}
