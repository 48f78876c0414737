// Stand-in for TalkingData Game Analytics (TalkingDataGA): keeps whether a session is open; nothing is sent.
using UnityEngine;

public static class TalkingDataGA
{
    private static bool sessionStarted;

    public static void OnStart(string appId, string channelId)
    {
        sessionStarted = true;
        Debug.Log("[TalkingDataGA] session started (no analytics service): " + channelId);
    }

    public static void OnEnd()
    {
        if (sessionStarted)
            Debug.Log("[TalkingDataGA] session ended");
        sessionStarted = false;
    }
}
