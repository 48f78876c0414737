/*
 * Pool key constants plus a helper that appends "Pool" to a key, so "FX" becomes "FXPool".
 */
using System;

public class PoolKey
{
	public const string MONSTER = "Monster";
	public const string UIAVATAR = "UIAvatar";
	public const string FX = "FX";
    public const string REWARD = "Reward";
    public const string PUPPET = "Puppet";

    public static string MakePoolName(string poolKey)
	{
		return String.Format("{0}Pool", poolKey);
	}
}
