/*
 * Connects Lua scripts to a voice chat SDK reached through VideoTroopsAPI.Instance. Awake
 * subscribes to the SDK's notification events; most handlers only parse and log the payload, and
 * voice messages are also forwarded to the Lua function set through OnVoiceMessage. Each request
 * method logs, calls the SDK and passes a lambda that runs when the SDK answers, so the Lua
 * callback fires later and not before the method returns. Most callbacks parse the SDK's string
 * reply into a JsonObject first, while the playback, send-voice and recognition callbacks hand Lua
 * the raw string.
 */
using System;
using UnityEngine;
using TalveTro;
using LuaInterface;
using SimpleJson;
using UnityEngine.UI;

public class RealTimeVoiceManager : MonoBehaviour
{

    #region Lua回调
    /// <summary>
    /// These fields are set inside the SDK response lambdas, only when a non-null function was
    /// passed, and each later request replaces the stored function.
    /// </summary>
    private LuaFunction initCB;
    private LuaFunction loginCB;
    private LuaFunction logoutCB;
    private LuaFunction micModeSettingCB;
    private LuaFunction onVoiceMessage;
    private LuaFunction chatMicCB;

    #endregion

    private static TalveTro.Callback<System.Object> call1;
    private static TalveTro.Callback<System.Object> call2;
    private static TalveTro.Callback<System.Object> call3;
    private static TalveTro.Callback<System.Object> call4;
    private static TalveTro.Callback<System.Object> call5;
    private static TalveTro.Callback<System.Object> call6;
    private static TalveTro.Callback<System.Object> call7;

    /// <summary>
    /// Each handler turns the payload into a string and parses it. The "as" cast yields null when
    /// the payload is not a JSON object, and the logging call then receives null.
    /// </summary>
    void Awake()
    {
        // 添加实时语音回调事件监听
        YvEventListenerManager.AddListener(YvListenerEven.SendRealTimeVoiceMessageErrorNotify, (object obj) =>
        {
            JsonObject callback = SimpleJson.SimpleJson.DeserializeObject(obj.ToString()) as JsonObject;
            UtilEx.PrintJsonObject("RealTimeVoice onSendRealTimeVoiceMessageError:", callback);
        });
        YvEventListenerManager.AddListener(YvListenerEven.ReceiveRealTimeVoiceMessageNofify, (object obj) =>
        {
            JsonObject callback = SimpleJson.SimpleJson.DeserializeObject(obj.ToString()) as JsonObject;
            UtilEx.PrintJsonObject("RealTimeVoice onRealTimeVoiceMessageNotify:", callback);
        });
        YvEventListenerManager.AddListener(YvListenerEven.ReceiveTextMessageNotify, (object obj) =>
        {
        });
        YvEventListenerManager.AddListener(YvListenerEven.ReceiveVoiceMessageNotify, (object obj) =>
        {
            JsonObject callback = SimpleJson.SimpleJson.DeserializeObject(obj.ToString()) as JsonObject;
            UtilEx.PrintJsonObject("RealTimeVoice onRealTimeVoiceMessageNotify:", callback);
            // This is the only notification that reaches Lua. Until OnVoiceMessage has stored a
            // function, voice messages are only logged.
            if (onVoiceMessage != null)
                onVoiceMessage.Call(callback);
        });
        YvEventListenerManager.AddListener(YvListenerEven.MicModeChangeNotify, (object obj) =>
        {
            JsonObject callback = SimpleJson.SimpleJson.DeserializeObject(obj.ToString()) as JsonObject;
            UtilEx.PrintJsonObject("RealTimeVoice onMicModeChangeNotify:", callback);
        });
        YvEventListenerManager.AddListener(YvListenerEven.UserStateNotify, (object obj) =>
        {
            JsonObject callback = SimpleJson.SimpleJson.DeserializeObject(obj.ToString()) as JsonObject;
            UtilEx.PrintJsonObject("RealTimeVoice onUserStateNotify:", callback);
        });
        YvEventListenerManager.AddListener(YvListenerEven.KickOutNotify, (object obj) =>
        {
            JsonObject callback = SimpleJson.SimpleJson.DeserializeObject(obj.ToString()) as JsonObject;
            UtilEx.PrintJsonObject("RealTimeVoice onKickOutNotify:", callback);
        });
        YvEventListenerManager.AddListener(YvListenerEven.ReceiveRichMessageNotify, (object obj) =>
        {
            Debug.Log("收到识别消息：" + obj.ToString());
        });
    }

    //初始化视频语音SDK
    public void Init(uint appid, LuaFunction func)
    {
        Debug.Log("------>>>>>> RealTimeVoiceManager Init:" + appid);
        // An appid of 0 switches to the fixed id "300000" with the second flag true. Any other
        // value is passed as its decimal string with the flag false.
        if (appid == 0)
        {
            VideoTroopsAPI.Instance.YvChatSDKInit("300000", true, (string msg) =>
            {
                // The audio tools are initialised inside the SDK callback, after the SDK reports
                // its init result, whether or not a Lua function was given.
                VideoTroopsAPI.Instance.AudioToolsInit();
                Debug.Log(" ------>>>>>> RealTimeVoiceManager Init CB：" + msg);
                if (func != null)
                {
                    initCB = func;
                    func.Call();
                    Debug.Log("onSDKInitDidFinish 初始化Complete... appid:" + appid);
                }
            });
        }
        else
        {
            VideoTroopsAPI.Instance.YvChatSDKInit(appid.ToString(), false, (string msg) =>
            {
                VideoTroopsAPI.Instance.AudioToolsInit();
                Debug.Log(" ------>>>>>> RealTimeVoiceManager Init CB：" + msg);
                if (func != null)
                {
                    initCB = func;
                    func.Call();
                    Debug.Log("onSDKInitDidFinish 初始化Complete... appid:" + appid);
                }
            });
        }
    }
    //用户名登陆
    public void Login(string seq, LuaFunction func)
    {
        Debug.Log("------>>>>>> RealTimeVoiceManager Login:" + seq);
        // The Lua callback gets the parsed reply, or null if the reply is not a JSON object. The
        // success log is written whenever func is non-null, without inspecting the reply.
        VideoTroopsAPI.Instance.LoginWithSeq(seq, (string data) =>
        {
            if (func != null)
            {
                loginCB = func;
                Debug.Log(string.Format("------>>>>>> RealTimeVoiceManager Login:{0} success", seq));
                JsonObject callback = SimpleJson.SimpleJson.DeserializeObject(data) as JsonObject;
                UtilEx.PrintJsonObject("RealTimeVoice onLoginResp:", callback);
                if (loginCB != null)
                    loginCB.Call(callback);
            }
        });
    }

    //绑定用户登陆
    public void LoginBindingWithTT(string tt, string seq, LuaFunction func)
    {
        Debug.Log("------>>>>>> RealTimeVoiceManager LoginBindingWithTT:" + seq);
        // Unlike Login, the Lua function is called straight from the closure and is not kept in a
        // field.
        VideoTroopsAPI.Instance.LoginBindingWithTT(tt, seq, (string data) =>
        {
            if (func != null)
            {
                Debug.Log(string.Format("------>>>>>> RealTimeVoiceManager Login:{0} success", seq));
                JsonObject callback = SimpleJson.SimpleJson.DeserializeObject(data) as JsonObject;
                UtilEx.PrintJsonObject("RealTimeVoice onLoginBindingWithTTResp:", callback);
                func.Call(callback);
            }
        });
    }
    /// <summary>
    /// 现在开发者接口，未用
    /// </summary>
    /// <param name="timeLimit"></param>
    /// <param name="expand"></param>
    /// <param name="func"></param>
    public void ChatMicWithTimeLimit(int timeLimit, string expand, LuaFunction func)
    {
        Debug.Log("------>>>>>> RealTimeVoiceManager ChatMicWithTimeLimit:" + timeLimit);
        VideoTroopsAPI.Instance.ChatMicWithTimeLimit(timeLimit, expand, (string data) =>
        {
            if (func != null)
            {
                JsonObject callback = SimpleJson.SimpleJson.DeserializeObject(data) as JsonObject;
                UtilEx.PrintJsonObject("RealTimeVoice ChatMicWithTimeLimit:", callback);
                func.Call(callback);
            }
        });
    }

    //登出
    public void Logout(LuaFunction func)
    {
        Debug.Log("------>>>>>> RealTimeVoiceManager Logout");
        // The reply is parsed only when a Lua function was supplied; with null, the SDK logout
        // still runs but nothing is logged here.
        VideoTroopsAPI.Instance.Logout((string data) =>
        {
            if (func != null)
            {
                logoutCB = func;
                JsonObject callback = SimpleJson.SimpleJson.DeserializeObject(data) as JsonObject;
                UtilEx.PrintJsonObject("RealTimeVoice onLogoutResp:", callback);

                if (logoutCB != null)
                    logoutCB.Call(callback);
            }
        });
    }
    //麦克风
    public void ChatMic(bool onOff, string expand, LuaFunction func)
    {
        Debug.Log("------>>>>>> RealTimeVoiceManager ChatMic onOff:" + onOff);
        // chatMicCB is stored and then called directly, so the stored function is always the one
        // from the latest ChatMic call that passed a non-null func.
        VideoTroopsAPI.Instance.ChatMic(onOff, string.Empty, (string data) =>
        {
            if (func != null)
            {
                chatMicCB = func;
                JsonObject callback = SimpleJson.SimpleJson.DeserializeObject(data) as JsonObject;
                UtilEx.PrintJsonObject("RealTimeVoice onChatMicResp:", callback);
                chatMicCB.Call(callback);
            }
        });
    }

    //收听其他人的语音
    public void SetPausePlayRealAudio(bool pause)
    {
        Debug.Log("------>>>>>> RealTimeVoiceManager SetPausePlayRealAudio pause:" + pause);
        // This is a straight pass-through with no callback. IsPausePlayRealAudio reads the same
        // state back from the SDK.
        VideoTroopsAPI.Instance.SetPausePlayRealAudio(pause);
    }
    //收听其他人的语音 查询
    public bool IsPausePlayRealAudio()
    {
       return  VideoTroopsAPI.Instance.IsPausePlayRealAudio();
    }

    //设置麦克风类型
    public void MicModeSettingReq(int modeType, LuaFunction func)
    {
        Debug.Log("------>>>>>> RealTimeVoiceManager MicModeSettingReq modeType:" + modeType);
        // modeType is forwarded unchanged; this class does no range check.
        VideoTroopsAPI.Instance.MicModeSettingReq(modeType, (string data) =>
        {
            if (func != null)
            {
                micModeSettingCB = func;
                JsonObject callback = SimpleJson.SimpleJson.DeserializeObject(data) as JsonObject;
                UtilEx.PrintJsonObject("RealTimeVoice onMicModeSettingResp:", callback);
                if (micModeSettingCB != null)
                    micModeSettingCB.Call(callback);
            }
        });
    }

    //实时语音回调
    public void OnVoiceMessage(LuaFunction func)
    {
        // Passing null keeps the previously registered handler instead of clearing it.
        if (func != null)
            onVoiceMessage = func;

    }
    /// <summary>
    /// 设置音频输出流
    /// </summary>
    /// <param name="streamType">1:与媒体音量相关,2: 与通话音量相关</param>
    public void SetAudioPlayStreamType(int streamType)
    {
        Debug.Log("------>>>>>> RealTimeVoiceManager SetAudioPlayStreamType streamType:" + streamType);
        VideoTroopsAPI.Instance.SetAudioPlayStreamType(streamType);
    }

    /// <summary>
    /// 录制音频文件
    /// </summary>
    public void AudioToolsStartRecord(int minMillSeconds, int maxMillSeconds, LuaFunction func)
    {
        // The trailing slash makes the SDK receive a directory under persistentDataPath, and the
        // min and max lengths are forwarded in milliseconds. Here the reply is parsed and logged
        // even when func is null.
        string path = Application.persistentDataPath + "/";
        Debug.Log(path);
        VideoTroopsAPI.Instance.AudioToolsStartRecord(path, minMillSeconds, maxMillSeconds, (string data) =>
        {
            JsonObject callback = SimpleJson.SimpleJson.DeserializeObject(data) as JsonObject;
            UtilEx.PrintJsonObject("RealTimeVoice onChatMicResp:", callback);
            if (func != null)
                func.Call(callback);
        });
    }

    //录制音频文件 结束
    public void AudioToolsStopRecord()
    {
        VideoTroopsAPI.Instance.AudioToolsStopRecord();
    }

    //播放音频文件
    public void AudioToolsPlayAudio(string filePath, LuaFunction func)
    {
        // Playback results reach Lua as the raw SDK string, not as a parsed JsonObject.
        VideoTroopsAPI.Instance.AudioToolsPlayAudio(filePath, (string data) =>
        {
            if (func != null)
                func.Call(data);
        });
    }

    /// <summary>
    /// 发送语音文件
    /// </summary>
    public void SendVoiceMessage(string filePath, int voiceDuration, string expand, LuaFunction func)
    {
        // The reply goes to Lua unparsed, and the log line is written even when no function was
        // given.
        VideoTroopsAPI.Instance.SendVoiceMessage(filePath, voiceDuration, string.Empty, (string data) =>
        {
            Debug.Log("SendVoiceMessage CallBack");
            if (func != null)
                func.Call(data);
        });
    }
    /// <summary>
    /// 发送语音识别请求
    /// </summary>
    public void VoiceRecognizeReq(int recognizeLanguage, int outputTextLanguageType, string voiceFilePath, int voiceDuration, string expand, LuaFunction func)
    {
        // expand is forwarded here, and the reply reaches Lua as a raw string. Payloads of the
        // ReceiveRichMessageNotify event, which Awake logs as recognition messages, are only
        // logged and never passed to Lua.
        VideoTroopsAPI.Instance.VoiceRecognizeReq(recognizeLanguage, outputTextLanguageType, voiceFilePath, voiceDuration, expand, (string data) =>
        {
            Debug.Log("VoiceRecognizeReq CallBack");
            if (func != null)
                func.Call(data);
        });
    }

}
