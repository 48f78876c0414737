/*
 * Receives score reports from KTLeaderboard; ReportScore does nothing and never calls
 * callbackMethod.
 */
using UnityEngine;

public class KTLeaderboardCommon : MonoBehaviour
{
	public delegate void Callback(string s);

	public static void ReportScore(long score, string leaderboardId, string scoreTag, MonoBehaviour obj, Callback callbackMethod)
	{
	}
}
