/*
 * Contract a platform SDK bridge implements, covering setup and debug mode, account login and
 * switching, several payment entry points, store, support and web links, stats, sharing, push
 * tokens and Facebook friend calls.
 */
using UnityEngine;

/// <summary>
/// 可以用C#直接获取到android语言
/// </summary>
public interface MobileSDKInterface
{
    /// <summary>
    /// sdkType is a plain int here and in InvokeSDKMethod and Stat, with no enum tying the three
    /// together.
    /// </summary>
    void Init(int sdkType);

    void SetLanguage(string language);

    void InvokeSDKMethod(int sdkType, string content);

    void Login();

    void Logout();

    /// <summary>
    /// Takes one of the four HelpShiftType values, 0 to 3.
    /// </summary>
    void CallHelpShift(HelpShiftType type);

    bool IsLogined();

    void SetDebugMode();

    void GoToStore(string extra);
    
    void UniPay(string content);
    
    /// <summary>
    /// Three Pay overloads differ by parameter list; each call site binds to one at compile time by
    /// argument types.
    /// </summary>
    void Pay(string orderId, string itemId);

    void Pay(string username, string token, int serverid, float total, string extendInfo);

    void Pay(string product_id, string serverId, string roleId, string extendInfo, string adjustTrackToken, double adjustTrackAmount);

    void PayConfirm(string orderId, string itemId, double price, string extra);

    void SetScreenOrientation(int orientation);

    void EnterPlatform(string extra);

    void BugReport(string extra);

    void EnterAppBBS(string extra);

    void SwitchAccount();

    void GoURL(string url);

    void RateApp();

    void ConfirmExit();

    void Exit();

    void Stat(int sdkType, string content);

    void Share(string content, string imagePath);
    
    void LoadAppShop(string itemIds);

    string GetPushToken();

    bool IsOpenWebPay(string content);

    string GetThirdChannel();

    void SetAccount(string accountId, string accountName, string serverId, int level);

    void GetIABProducts(string products);

    void GetFCMToken();

    void FbLogin();

    void FbLogout();

    void GetMyFbPlayFriends();

    void GetInvitableFriends();

    void DoGameRequest(string message,string inviteTokens);
    
    bool IsFbLoggedIn();
}
