/*
 * Receives the account requests forwarded by KTAccountManager. Here the bodies do nothing and
 * never invoke callbackMethod, IsLoggedIn returns false, and CurrentAccount returns null.
 */
using UnityEngine;

public class KTAccountManagerCommon : MonoBehaviour
{
	/// <summary>
	/// This is the shape of the string handler, such as onAccountManager, passed with each request.
	/// </summary>
	public delegate void Callback(string s);

	public static void SetLoginStatusChange(MonoBehaviour obj, Callback callbackMethod)
	{
	}

	public static void UserProfile(string userId, MonoBehaviour obj, Callback callbackMethod)
	{
	}

	public static void ShowLoginView(bool closeable, MonoBehaviour obj, Callback callbackMethod)
	{
	}

	public static void loginWithGameUser(string gameUserId, MonoBehaviour obj, Callback callbackMethod)
	{
	}

	public static void Logout()
	{
	}

	public static bool IsLoggedIn()
	{
		return false;
	}

	public static KTUser CurrentAccount()
	{
		return null;
	}

	public static void UpdateProfile(string nickname, string avatarPath, int gender, MonoBehaviour obj, Callback callbackMethod)
	{
	}

	public static void setUserProfileLocks(int properties)
	{
	}
}
