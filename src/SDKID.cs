/// <summary>
/// Integer identifiers for the supported SDK variants, numbered 0 to 11 with no repeats; some SDKs
/// have a separate identifier for their iOS build.
/// </summary>
public class SDKID
{
    public const int ORINIAL = 0;

    // GameCenter SDK
    public const int GAME_CENTER = 1;

    public const int IOS_GUEST = 2;

    // UC SDK
    public const int UC = 3;

    // UC SDK DEBUG
    public const int UC_DEBUG = 4;

    // 魅族 SDK
    public const int MEIZU = 5;

    public const int YEHUO = 6;

    public const int YEHUO_IOS = 7;

    public const int PELRILIO = 8;

    public const int PELRILIO_IOS = 9;

    public const int WANDA = 10;

    public const int WANDA_IOS = 11;
}
