// Stand-in for the KTPlay SDK's KTPlayAndroid: the Java adapter class the Android scripts call (it answers nothing off Android) and the pause hand-off.
using UnityEngine;

public class KTPlayAndroid : MonoBehaviour
{
    private static AndroidJavaClass adapter;

    public static AndroidJavaClass joKTPlayAdapter
    {
        get
        {
            if (adapter == null)
                adapter = new AndroidJavaClass("com.ktplay.open.KTPlayAdapter");
            return adapter;
        }
    }

    /// <summary>
    /// The SDK is told about pauses only on Android, where its Java side runs.
    /// </summary>
    public static void HanldeApplicationPause(bool pauseStatus)
    {
        if (Application.platform == RuntimePlatform.Android)
            joKTPlayAdapter.CallStatic(pauseStatus ? "onPause" : "onResume");
    }
}
