/*
 * Exposes static account operations: listening for login status changes, fetching a profile,
 * showing the login view, logging in with a game user and updating a profile. Each of these finds
 * or attaches one KTAccountManager component on the KTPlay GameObject, stores the caller's
 * delegate in that component, and forwards the request to KTAccountManagerCommon with
 * onAccountManager as the string callback. A reply arrives as one string, which
 * KTAccountManagerCallbackParams parses. The reply is then routed by event type to the matching
 * stored delegate. Logout, login state, the current account and profile locks skip the component
 * and call KTAccountManagerCommon directly.
 */
using UnityEngine;

public class KTAccountManager : MonoBehaviour
{
    /// <summary>
    /// There is one stored delegate per event kind, and a new request of the same kind overwrites
    /// it. If two profile fetches overlap, both replies go to the second caller's delegate.
    /// </summary>
    private KTLoginStatusChangeDelegate ktLoginStatusChangeDelegate;
    private KTGetUserProfileDelegate ktGetUserProfileDelegate;
    private KTShowLoginViewDelegate ktShowLoginViewDelegate;
    private KTLoginWithGameUserDelegate ktLoginWithGameUserDelegate;
    private KTUpdateProfileDelegate ktUpdateProfileDelegate;
    /// <summary>
    /// These values are powers of two, so they can be OR-ed into one int, e.g. NICKNAME | GENDER =
    /// 1 | 4 = 5.
    /// </summary>
    public const int KT_USERPROFILE_PROPERTY_NICKNAME = 1;
    public const int KT_USERPROFILE_PROPERTY_AVATAR = 2;
    public const int KT_USERPROFILE_PROPERTY_GENDER = 4;

    /// <summary>
    /// Once this cached component is set, later calls skip the scene search.
    /// </summary>
    private static KTAccountManager instance = null;
    private static GameObject ktplayObj;

    /// <summary>
    /// A GameObject named KTPlay must exist on the first call; otherwise ktplayObj is null and
    /// GetComponent throws. An existing KTAccountManager on that object is reused before a new one
    /// is added.
    /// </summary>
    private static KTAccountManager GetInstance()
    {
        if (KTAccountManager.instance == null)
        {
            ktplayObj = GameObject.Find("KTPlay");
            KTAccountManager component = ktplayObj.GetComponent<KTAccountManager>();
            KTAccountManager.instance = ((!(component == null)) ? component : ktplayObj.AddComponent<KTAccountManager>());
        }
        return KTAccountManager.instance;
    }


    public static void SetLoginStatusChangeDelegate(KTLoginStatusChangeDelegate delegateMethod)
    {
        GetInstance().SetLoginStatusChangeCallback(delegateMethod);
    }

    void SetLoginStatusChangeCallback(KTLoginStatusChangeDelegate delegateMethod)
    {
        // A null delegate leaves the earlier one in place, so this request's reply goes to
        // whatever delegate was set before, or nowhere if none was.
        if (delegateMethod != null)
        {
            ktLoginStatusChangeDelegate = delegateMethod;
        }
        // This runs even when the delegate is null, so the component is still passed as the
        // receiver of status changes.
        KTAccountManagerCommon.SetLoginStatusChange(this, onAccountManager);
    }

    public static void GetUserProfile(string userId, KTGetUserProfileDelegate delegateMethod)
    {
        GetInstance().GetUserProfileCallback(userId, delegateMethod);
    }

    void GetUserProfileCallback(string userId, KTGetUserProfileDelegate delegateMethod)
    {
        if (delegateMethod != null)
        {
            ktGetUserProfileDelegate = delegateMethod;
        }
        KTAccountManagerCommon.UserProfile(userId, this, onAccountManager);
    }

    public static void ShowLoginView(bool closeable, KTShowLoginViewDelegate delegateMethod)
    {
        GetInstance().ShowLoginViewCallback(closeable, delegateMethod);
    }

    void ShowLoginViewCallback(bool closeable, KTShowLoginViewDelegate delegateMethod)
    {
        if (delegateMethod != null)
        {
            ktShowLoginViewDelegate = delegateMethod;
        }
        KTAccountManagerCommon.ShowLoginView(closeable, this, onAccountManager);
    }

    public static void LoginWithGameUser(string gameUserId, KTLoginWithGameUserDelegate delegateMethod)
    {
        GetInstance().LoginWithGameUserCallback(gameUserId, delegateMethod);
    }

    void LoginWithGameUserCallback(string gameUserId, KTLoginWithGameUserDelegate delegateMethod)
    {
        if (delegateMethod != null)
        {
            ktLoginWithGameUserDelegate = delegateMethod;
        }
        KTAccountManagerCommon.loginWithGameUser(gameUserId, this, onAccountManager);
    }

    public static void UpdateProfile(string nickname, string avatarPath, int gender, KTUpdateProfileDelegate delegateMethod)
    {
        GetInstance().UpdateProfileCallback(nickname, avatarPath, gender, delegateMethod);
    }

    void UpdateProfileCallback(string nickname, string avatarPath, int gender, KTUpdateProfileDelegate delegateMethod)
    {
        if (delegateMethod != null)
        {
            ktUpdateProfileDelegate = delegateMethod;
        }
        KTAccountManagerCommon.UpdateProfile(nickname, avatarPath, gender, this, onAccountManager);
    }

    /// <summary>
    /// Unlike the request methods, this takes no delegate and does not create the component;
    /// properties is the combined KT_USERPROFILE_PROPERTY_* mask.
    /// </summary>
    public static void setUserProfileLocks(int properties)
    {
        KTAccountManagerCommon.setUserProfileLocks(properties);
    }

    public static void Logout()
    {
        KTAccountManagerCommon.Logout();
    }

    public static bool isLoggedIn()
    {
        return KTAccountManagerCommon.IsLoggedIn();
    }

    public static KTUser CurrentAccount()
    {
        return KTAccountManagerCommon.CurrentAccount();
    }

    /// <summary>
    /// This is the single entry point for every account reply. The event type picks which stored
    /// delegate runs, and an event with no matching case, or one whose delegate is null, is dropped
    /// silently.
    /// </summary>
    void onAccountManager(string param)
    {
        KTAccountManagerCallbackParams response = new KTAccountManagerCallbackParams(param);

        switch (response.accountManagerEventResult)
        {
            case KTAccountManagerCallbackParams.KTAccountManagerEvent.KTPlayAccountEventUserProfile:
                {
                    KTError error = response.userProfileError;
                    // oneUser is shared by the profile, login-view and game-user-login events,
                    // while status changes read statusUser and profile updates read profileUser.
                    KTUser user = response.oneUser;
                    if (ktGetUserProfileDelegate != null)
                    {
                        ktGetUserProfileDelegate(user, error);
                    }
                }
                break;

            case KTAccountManagerCallbackParams.KTAccountManagerEvent.KTPlayAccountEventStatusChange:
                {
                    KTUser user = response.statusUser;
                    if (ktLoginStatusChangeDelegate != null)
                    {
                        ktLoginStatusChangeDelegate(response.isLogin, user);
                    }
                }
                break;

            case KTAccountManagerCallbackParams.KTAccountManagerEvent.KTPlayAccountEventLoginViewLogin:

                {
                    KTError error = response.loginViewError;
                    KTUser user = response.oneUser;
                    if (ktShowLoginViewDelegate != null)
                    {
                        ktShowLoginViewDelegate(user, error);
                    }
                }
                break;

            case KTAccountManagerCallbackParams.KTAccountManagerEvent.KTPlayAccountEventLoginWhithGameUser:

                {
                    KTError error = response.loginWhithGameUserError;
                    KTUser user = response.oneUser;
                    if (ktLoginWithGameUserDelegate != null)
                    {
                        ktLoginWithGameUserDelegate(user, error);
                    }
                }
                break;

            case KTAccountManagerCallbackParams.KTAccountManagerEvent.KTPlayAccountEventUpdateProfile:

                {
                    KTError error = response.accountEventUpdateProfileError;
                    // Only the update event carries a success flag alongside the error.
                    bool isSuccess = response.isSuccess;
                    KTUser user = response.profileUser;
                    if (ktUpdateProfileDelegate != null)
                    {
                        ktUpdateProfileDelegate(isSuccess, user, error);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// These are the signatures callers implement; each receives the fields onAccountManager reads
    /// for that event.
    /// </summary>
    public delegate void KTLoginStatusChangeDelegate(bool isLoggedIn, KTUser user);

    public delegate void KTGetUserProfileDelegate(KTUser user, KTError error);

    public delegate void KTShowLoginViewDelegate(KTUser user, KTError error);

    public delegate void KTLoginWithGameUserDelegate(KTUser user, KTError error);

    public delegate void KTUpdateProfileDelegate(bool isSuccess, KTUser user, KTError error);

}
