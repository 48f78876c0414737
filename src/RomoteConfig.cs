/*
 * Data exchanged with a third-party SDK: role details, order results and payment parameters. The
 * file also declares callbacks reporting init, login, logout, quit, payment, product and activity
 * outcomes.
 */
using UnityEngine;


/// <summary>
/// Every field, including level and times, is a string, so numbers must be formatted before
/// assignment.
/// </summary>
public struct RoleData
{
    public string roleId;
    public string roleName;
    public string roleLevel;
    public string roleParty;
    public string rolePartyId;
    public string partyRoleId;
    public string partyRoleName;
    public string friendList;
    public string currency;
    public string creationTime;
    public string levelUpTime;
    public string zoneId;
    public string zoneName;
    public string roleClass;
    public string accountId;
    public string gseId;
    public string vipLevel;
    public string page;
};

public struct OrderData
{
    public string orderSN;
    public string orderPrice;
    public string extraInfo;
};

/// <summary>
/// Counts and prices are strings as well, and the struct does no validation.
/// </summary>
public struct PayParams
{
    public string roleId;
    public string roleName;
    public string orderId;
    public string buyCount;
    public string productPerPrice;
    public string totalPrice;
    public string productName;
    public string productDesc;
    public string gseId;
    public string payCallbackUrl;
    public string extraInfo;
    public string currencyType;
    public string payType;
    public string isThirdparty;
};

public delegate void ThirdPartyInitCallback(bool success, string channleId);
/// <summary>
/// Login reports sid, token and an int sdkID besides the success flag.
/// </summary>
public delegate void ThirdPartyLoginCallback(bool success, string sid, string token, int sdkID);
public delegate void ThirdPartyLogoutCallback(bool success);
/// <summary>
/// Quit reports two flags: whether it was handled and whether it succeeded.
/// </summary>
public delegate void ThirdPartyQuitCallback(bool handled, bool success);
/// <summary>
/// The order is a nullable OrderData, so a handler must check HasValue before reading it.
/// </summary>
public delegate void ThirdPartyPayCallback(bool success, OrderData? order);
public delegate void ThirdPartyProductInfoCallback(bool success, string data);
public delegate void ThirdPartyActivityCallback(bool success, string data);
