/*
 * Fetches the server config from up to two URLs in turn inside a coroutine that Init starts. It
 * stores the first JSON object it gets, sets updateState and calls onReady once at the end,
 * whether or not a config was loaded.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The launcher's manager: fetches the server config (Const.ServerConfigAPIUrl, else
/// Const.ServerConfigAPIUrl2) into Const.serverConfig before the launcher UI opens. updateState is
/// CheckVersionOK once a config arrived, else CheckVersionFailed.
/// </summary>
public class LauncherManager : MonoBehaviour
{
    public UpdateState updateState = UpdateState.Check;

    public void Init(Action onReady)
    {
        StartCoroutine(LoadServerConfig(onReady));
    }

    private IEnumerator LoadServerConfig(Action onReady)
    {
        updateState = UpdateState.Check;
        // The second URL is tried only after the first fails. Empty URLs are skipped, so with both
        // empty the state ends as CheckVersionFailed.
        foreach (string url in new string[] { Const.ServerConfigAPIUrl, Const.ServerConfigAPIUrl2 })
        {
            if (string.IsNullOrEmpty(url)) continue;
            WWW www = new WWW(url);
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                SimpleJson.JsonObject config = SimpleJson.SimpleJson.DeserializeObject(www.text) as SimpleJson.JsonObject;
                if (config != null)
                {
                    Const.serverConfig = config;
                    updateState = UpdateState.CheckVersionOK;
                    break;
                }
            }
            // This also runs when the download worked but the text is not a JSON object. In that
            // case the logged error part is empty.
            DebugEx.LogErrorFormatted("server config not loaded from {0}: {1}", url, www.error);
        }
        if (updateState != UpdateState.CheckVersionOK)
        {
            updateState = UpdateState.CheckVersionFailed;
        }
        // onReady runs after every attempt has finished, on success and on failure alike, so it
        // must check updateState.
        if (onReady != null) onReady();
    }
}
