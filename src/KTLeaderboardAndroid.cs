/*
 * Reports a score to the Java adapter along with the name of the callback's GameObject and the
 * name of its method. If either the object or the callback is null, nothing is reported.
 */
using UnityEngine;

public class KTLeaderboardAndroid : MonoBehaviour {

    #region Static Method for developer

    public static void ReportScore(long score, string leaderboardId, string scoreTag, MonoBehaviour obj, KTLeaderboardCommon.Callback callbackMethod)
    {
        if (obj != null && callbackMethod != null)
        {
            GameObject objectWithCallback = obj.gameObject;
            if (objectWithCallback != null && callbackMethod != null)
            {
                // Only the method's name is sent, not the delegate's target object.
                string callbackMethodName = callbackMethod.Method.Name;
                if (callbackMethodName != null)
                {
                    KTPlayAndroid.joKTPlayAdapter.CallStatic("reportScore", score, leaderboardId, scoreTag, objectWithCallback.name, callbackMethodName);
                }
            }
        }
    }

    #endregion
}
