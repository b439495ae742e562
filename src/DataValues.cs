using System.Collections.Generic;

/// <summary>
/// The game's named values: bundle ids, share texts and links, the sections and the parts of
/// analytics event ids, and the texts shown to the player.
/// </summary>
public static class DataValues
{
    // Bundle ids of the two Android stores' builds
    public const string GOOGLE_BUNDLE_ID = "com.deepsea.game";
    public const string AMAZON_BUNDLE_ID = "com.deepsea.game.amazon";

    // Store pages linked in the shares
    public const string ANDROID_SHARE_URL = "https://play.google.com/store/apps/details?id=" + GOOGLE_BUNDLE_ID;
    public const string IOS_SHARE_URL = "https://apps.apple.com/app/" + GOOGLE_BUNDLE_ID;

    // The fixed post about the submarine
    public const string RUSTY_FBSHARE_LNAME = "Dive with me!";
    public const string RUSTY_FBSHARE_CAPTION = "An endless dive through a sea of mines and lasers.";
    public const string RUSTY_FBSHARE_DESCRIPTION = "How far can your submarine go?";
    public const string RUSTY_FBSHARE_PICURL = "https://deepsea.example/share.png";

    // Deferred app links: the key of the link in the extras, and the parameters it can carry
    public const string APPLINK_NATIVE_URL = "com.facebook.platform.APPLINK_NATIVE_URL";
    public static readonly List<string> DeferredParamsList = new List<string> { "startercoins" };

    // Sections that a server request comes from
    public const string INIT_SECTION = "INIT";
    public const string FACEBOOK_SECTION = "FACEBOOK";
    public const string GOOGLE_SECTION = "GOOGLE";

    // Parts of analytics event ids
    public const string DEVICE = "Device";
    public const string OS = "OS";
    public const string GAME = "Game";
    public const string RUN = "Run";
    public const string START = "Start";
    public const string FACEBOOK = "Facebook";
    public const string SHARE = "Share";
    public const string INVITE = "Invite";
    public const string ACHIEVEMENT = "Achievement";
    public const string COMPLETE = "Complete";

    public const string ERROR_NOID_BUNDLE = "Consumed product has no known bundle id";

    public const string DEFAULT_PLAYER_NAME = "Captain";

    // Loader texts of a purchase: started, validating, validated, denied
    public static readonly List<string> LoaderTextsPurchase = new List<string>
    {
        "Purchasing...",
        "Validating purchase...",
        "Purchase complete!",
        "Purchase failed!"
    };

    public static readonly List<string> LocalNotificationTexts = new List<string>
    {
        "Your submarine misses you!",
        "The sea is calm today. Time for a dive?",
        "New missions are waiting below the surface."
    };
}
