/*
 * Static hooks for start, login and role-creation events; each tests for a non-editor platform,
 * and that branch holds no statements, so none of the calls does anything.
 */
using UnityEngine;

public class TalkingDataAD
{
	public static void OnStart (string channelId) {
		if (Application.platform != RuntimePlatform.OSXEditor &&
		   Application.platform != RuntimePlatform.WindowsEditor)
		{
		}
	}
	
	internal static void OnLogin (string account) {
		if (Application.platform != RuntimePlatform.OSXEditor &&
		   Application.platform != RuntimePlatform.WindowsEditor)
		{
		}
	}
	
	internal static void OnCreateRole (string roleName) {
		if (Application.platform != RuntimePlatform.OSXEditor &&
		    Application.platform != RuntimePlatform.WindowsEditor)
		{
		}
	}
}
