/*
 * Reports a score through the one KTLeaderboard component on the KTPlay GameObject. ReportScore
 * stores the caller's delegate and forwards the request to KTLeaderboardCommon with OnLeaderboard
 * as the string callback. OnLeaderboard parses the reply with KTLeaderboardCallbackParams and
 * passes the leaderboard id and error to that delegate.
 */
using UnityEngine;

public class KTLeaderboard : MonoBehaviour
{
    /// <summary>
    /// Outside code cannot use new, so the component is reached through GetInstance.
    /// </summary>
    private KTLeaderboard ()
    {
    }

    private KTReportScoreDelegate ktReportScoreDelegate;

    private static KTLeaderboard instance = null;
    private static GameObject ktplayObj;

    /// <summary>
    /// A GameObject named KTPlay must exist on the first call; an existing component on it is
    /// reused before a new one is added.
    /// </summary>
    private static KTLeaderboard GetInstance()
    {
        if (KTLeaderboard.instance == null)
        {
            ktplayObj = GameObject.Find("KTPlay");
            KTLeaderboard component = ktplayObj.GetComponent<KTLeaderboard>();
            KTLeaderboard.instance = ((!(component == null)) ? component : ktplayObj.AddComponent<KTLeaderboard>());
        }
        return KTLeaderboard.instance;
    }

    public static void ReportScore(long score, string leaderboardId, string scoreTag, KTReportScoreDelegate delegateMethod)
    {
        GetInstance().ReportScoreCallback(score, leaderboardId, scoreTag, delegateMethod);
    }

    void ReportScoreCallback(long score, string leaderboardId, string scoreTag, KTReportScoreDelegate delegateMethod)
    {
        // A null delegate keeps the previous one, which then receives this report's result.
        if (delegateMethod != null)
        {
            ktReportScoreDelegate = delegateMethod;
        }
        KTLeaderboardCommon.ReportScore(score, leaderboardId, scoreTag, this, OnLeaderboard);
    }

    void OnLeaderboard(string param)
    {
        KTLeaderboardCallbackParams response = new KTLeaderboardCallbackParams(param);

        switch (response.leaderboardEventResult)
        {
            case KTLeaderboardCallbackParams.KTLeaderboardEvent.KTPlayLeaderboardEventReportScore:
            {
                string leaderboardId = response.leaderboardId;
                KTError error = response.reportScoreLeaderboardError;
                if (ktReportScoreDelegate != null)
                {
                    ktReportScoreDelegate(leaderboardId, error);
                }
            }
            break;
        }
    }

    public delegate void KTReportScoreDelegate(string leaderboardId, KTError error);

}
